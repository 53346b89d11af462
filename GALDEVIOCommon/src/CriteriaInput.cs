/*
 * Carries one named criteria input: a name, its input type and a value. The value is typed as
 * object, so it can hold any kind of data. The empty constructor lets an instance be created blank
 * and filled property by property, and Clone copies an existing input.
 */
#region Namespaces

using System;
using System.IO;
using System.IO.Packaging;
using System.Xml.Serialization;
using Path = System.IO.Path;

#endregion
/************************************************************************************/
namespace GALDEVIOCommon {
    /// <summary>
    /// Because InputValue is typed as object, XmlInclude lists CriteriaOperatorType so
    /// XmlSerializer can write and read a value of that type.
    /// </summary>
    [Serializable()]
    [XmlInclude(typeof(CriteriaOperatorType))]
    public class CriteriaInput {
        private CriteriaInputType inputType;
        private object inputValue;
        private string inputName;

        public CriteriaInputType InputType {
            get { return this.inputType; }
            set { this.inputType = value; }
        }
        public object InputValue {
            get { return this.inputValue; }
            set { this.inputValue = value; }
        }
        public string InputName {
            get { return this.inputName; }
            set { this.inputName = value; }
        }

        public CriteriaInput() { }

        public CriteriaInput(string inputName, CriteriaInputType inputType, object inputValue) {
            this.inputName = inputName;
            this.inputType = inputType;
            this.inputValue = inputValue;
        }
        /// <summary>
        /// This is a shallow copy: if InputValue refers to a reference-type object, the original
        /// and the clone share it.
        /// </summary>
        public CriteriaInput Clone() { 
            return (CriteriaInput)this.MemberwiseClone();
        }
    } // public class CriteriaInput
}
