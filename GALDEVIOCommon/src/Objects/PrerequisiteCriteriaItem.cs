/*
 * Holds one prerequisite entry as three plain values: a filter id, an IsEqual flag and a scorecard
 * color. It is marked Serializable and has an empty public constructor, so it can be created blank
 * and then filled through its properties, none of which check their input.
 */
#region Namespaces

using System;
using System.IO;
using System.IO.Packaging;
using System.Xml.Serialization;
using Path = System.IO.Path;

#endregion
/************************************************************************************/
namespace GALDEVIOCommon.Objects {
    [Serializable()]
    public class PrerequisiteCriteriaItem {
        private string filterId;
        private bool isEqual;
        private ScorecardColors scoreCardColor;

        public string FilterId {
            get { return this.filterId; }
            set { this.filterId = value; }
        }
        public bool IsEqual {
            get { return this.isEqual; }
            set { this.isEqual = value; }
        }
        public ScorecardColors ScoreCardColor {
            get { return this.scoreCardColor; }
            set { this.scoreCardColor = value; }
        }

        public PrerequisiteCriteriaItem() { }
    }
}
