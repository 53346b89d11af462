/*
 * Serializable holder for a single filter name, which starts as an empty string.
 */
using System;

namespace GALDEVIOCommon.Objects
{
    [Serializable]
    public class Filter
    {
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        private string name = "";
    
    }
}
