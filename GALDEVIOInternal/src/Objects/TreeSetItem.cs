/*
 * A node in a tree of sets that can be written to XML. The wrapped set and its children are
 * serialized, while Parent and Selected are marked XmlIgnore and live only in memory.
 */
using System;
using System.Xml.Serialization;
using GALDEVIOCommon;
using System.Collections.ObjectModel;

namespace GALDEVIOInternal.Objects
{
    [Serializable]
    public class TreeSetItem
    {
        private SetBase setItem;

        private ObservableCollection<TreeSetItem> children;

        public SetBase SetItem
        {
            get { return setItem; }
            set { setItem = value; }
        }

        [XmlIgnore]
        public TreeSetItem Parent { get; set; }

        [XmlIgnore]
        public bool Selected { get; set; }

        public ObservableCollection<TreeSetItem> Children
        {
            get
            {
                // Created on first read, so Children is never null unless null is assigned through
                // the setter.
                if (children == null)
                {
                    children = new ObservableCollection<TreeSetItem>();
                }
                return children;
            }
            set { children = value; }
        }

        public TreeSetItem()
        {
        }

        public TreeSetItem(SetBase setItem, TreeSetItem parentItem)
        {
            this.setItem = setItem;
            this.Parent = parentItem;
        }

    }
}
