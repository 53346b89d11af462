/*
 * Defines the abstract base shared by project, analysis and report sets, plus an equality comparer
 * for sets. The XmlInclude attributes let XmlSerializer write and read those derived types
 * wherever a SetBase is declared, such as a tree node's SetItem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace GALDEVIOInternal.Objects
{
    [Serializable]
    [XmlInclude(typeof(ProjectSetItem))]
    [XmlInclude(typeof(AnalysisSetItem))]
    [XmlInclude(typeof(ReportSetItem))]
    public abstract class SetBase : ISet
    {
        /// <value>The name.</value>
        public abstract string Name { get; set; }

        /// <value>The description.</value>
        public abstract string Description { get; set; }

        public abstract string Id { get; set; }

        public abstract bool Singleton { get; set; }

        public abstract SetItemType SetType { get; }

        public abstract SetBase Clone();

        public abstract bool TopMost { get; set; }

        public abstract string ImageName { get; }
    }

    public class SetComparer : IEqualityComparer<SetBase>
    {
        /// <summary>
        /// Two sets are equal exactly when their Id strings match; Name and the other members are
        /// not compared here.
        /// </summary>
        public bool Equals(SetBase x, SetBase y)
        {
            return x.Id == y.Id;
        }

        public int GetHashCode(SetBase item)
        {
            return item.Id.GetHashCode();
        }
    }
}
