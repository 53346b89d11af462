/*
 * Describes how one result is presented: on screen, in a file, or both, along with its names and
 * image. Each new instance gets its own GUID string as its Id.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Xml.Serialization;
using Path = System.IO.Path;

/************************************************************************************/
namespace GALDEVIOCommon.Objects
{
    /// <summary>
    /// Defines how a result will be output
    /// </summary>
    public class OutputDefinition
    {
        /// <summary>
        /// Only the class can set Id, so it keeps the value the constructor assigned.
        /// </summary>
        public string Id { get; private set; }
        public bool HasOutputDisplay { get; set; }
        public bool HasOutputFile { get; set; }
        public string OutputFileName { get; set; }
        public string InputName { get; set; }
        public string DisplayName { get; set; }
        public string SmallImageFile { get; set; }

        public OutputDefinition()
        {
            Id = Guid.NewGuid().ToString();
        }
    } // public class OutputDefinition
}
