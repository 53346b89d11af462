/*
 * Holds three criteria settings together: a field type, an input type and a designation. The
 * constructor sets all of them, and the properties read and write the backing fields directly with
 * no checks. A value set through a property is seen at once by every holder of the same instance.
 */
#region Namespaces

using System.IO;
using System.IO.Packaging;
using System.Xml.Serialization;
using Path = System.IO.Path;

#endregion

/************************************************************************************/
namespace GALDEVIOCommon {
    public class CriteriaFieldDefinition {
        private CriteriaFieldType fieldType;
        private CriteriaInputType inputType;
        private CriteriaFieldDesignation designation;

        public CriteriaFieldType FieldType {
            get { return this.fieldType; }
            set { this.fieldType = value; }
        }
        public CriteriaInputType InputType {
            get { return this.inputType; }
            set { this.inputType = value; }
        }
        public CriteriaFieldDesignation Designation {
            get { return this.designation; }
            set { this.designation = value; }
        }
        /// <summary>
        /// No parameterless constructor is declared, so every instance must be created with all
        /// three values supplied.
        /// </summary>
        public CriteriaFieldDefinition(CriteriaFieldType fieldType,
                                       CriteriaInputType inputType,
                                       CriteriaFieldDesignation designation) {
            this.fieldType = fieldType;
            this.inputType = inputType;
            this.designation = designation;
        }
    } // public class CriteriaFieldDefinition
}
