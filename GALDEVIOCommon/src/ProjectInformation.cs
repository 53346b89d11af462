/*
 * Holds one project-level value, DayDuration, as a double.
 */
using System.IO;
using System.IO.Packaging;
using System.Xml.Serialization;
using Path = System.IO.Path;

namespace GALDEVIOCommon
{
    public class ProjectInformation
    {
        public double DayDuration { get; set; }
    }
}
