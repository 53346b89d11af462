/*
 * Holds one criteria set entry: its name, backing file and enabled flag.
 */
using System.Resources;

namespace GALDEVIOInternal.Objects
{
    public class CriteriaSetItem
    {
        public string CriteriaSetName { get; set; }

        public string CriteriaFile { get; set; }

        public bool Enabled { get; set; }
    }
}
