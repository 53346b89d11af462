/*
 * Loads and saves lists of Criteria as XML files and tracks whether a file is open, read-only or
 * dirty. Open first tries XmlSerializer on the whole file. If that throws
 * InvalidOperationException, it rereads the same file with an XmlTextReader in an older layout,
 * building each Criteria from its element and its Filter, AllFilter and Grading children and
 * adding it at the closing tag. Save always writes the serializer format, so a file read the older
 * way is written in the serializer format when saved. Reads and writes share one lock object, so
 * file access through the same instance does not interleave. This class only clears the public
 * isDirty; callers set it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using GALDEVIOCommon;
using GALDEVIOCommon.Objects;

namespace GALDEVIOInternal.Objects
{
    /// <summary>
    /// Summary description for FileManager.
    /// </summary>
    public class CriteriaFileManager
    {
        /// <summary>
        /// Becomes true after a successful Open and is not reset by any method here.
        /// </summary>
        private bool isFileOpen;
        private bool isReadOnly;
        /// <summary>
        /// Recorded as soon as Open starts, even if the open then fails.
        /// </summary>
        private string openCriteriaFileName = "";
        public bool isDirty;       
        
        /// <summary>
        /// Serializes file access within one instance only; separate instances each have their own
        /// lock.
        /// </summary>
        private readonly object lockObject = new object();

        public CriteriaFileManager()
        {
            isFileOpen = false;
            isReadOnly = false;          
        }

    
        public bool isOpen()
        {
            return isFileOpen;
        }

        /// <summary>
        /// A successful Open overwrites this from the file's read-only attribute, so a value set
        /// beforehand does not survive it.
        /// </summary>
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { isReadOnly = value; }
        }

        /// <summary>
        /// Opens an existing GALDEVIO Criteria (*.spac) file
        /// </summary>
        public bool Open(ref List<Criteria> criteriaList, string criteriaFilename)
        {
            // Holds the Criteria being built by the element-by-element reader between its start
            // tag and its end tag.
            Criteria criteria = null;
            try
            {  
                openCriteriaFileName = criteriaFilename;
                bool updateExisting = false;
                try
                {
                    // try to load new spac formatted file...
                    lock (lockObject)
                    {
                        using (TextReader reader = new StreamReader(criteriaFilename))
                        {

                            // Deserialize wraps format errors, such as a root element that does
                            // not match List<Criteria>, in InvalidOperationException, which
                            // switches to the older reader below; I/O errors such as a missing
                            // file are not caught here and make Open return false.
                            XmlSerializer serializer = new XmlSerializer(typeof(List<Criteria>));
                            criteriaList = (List<Criteria>)serializer.Deserialize(reader);
                        }
                    }
                }
                catch (InvalidOperationException)
                {
                    updateExisting = true;
                }
                // In this path entries are appended to the list passed in, so it must not be null;
                // a null list throws on the first Add and the open fails.
                if (updateExisting)
                {
                    // either old spac or broken pcra
                    // read the old spac format element by element
                    lock (lockObject) 
                    {
                        using (XmlTextReader textReader = new XmlTextReader(criteriaFilename))
                        {
                            // With no resolver the reader does not fetch external DTDs or entities
                            // referenced by the file.
                            textReader.XmlResolver = null;
                            while (textReader.Read())
                            {
                                if (textReader.NodeType == XmlNodeType.Element)
                                {
                                    // Filter, AllFilter and Grading apply to the most recent
                                    // Criteria start tag; if one appears before any Criteria,
                                    // criteria is null and the open returns false.
                                    if (textReader.Name.Equals("Criteria"))
                                    {
                                        criteria = new Criteria();
                                        criteria.Name = textReader.GetAttribute("name");
                                        criteria.Description = textReader.GetAttribute("description");

                                        // check for CriteriaID first since this could be either the old galdevio version with criteriaId saved as a Guid
                                        // or could be hte new version where criteriaId and FilterId are strings saved in the criteria element
                                        if (textReader.MoveToAttribute("criteriaId"))
                                        {
                                            criteria.CriteriaId = textReader.GetAttribute("criteriaId");
                                        }
                                        else
                                        {
                                            // Files without criteriaId get a fresh Guid string, so
                                            // the id differs on every load until the file is
                                            // saved.
                                            criteria.CriteriaId = Guid.NewGuid().ToString();
                                        }

                                        // check for ScoreType first since this could be either the old galdevio version with only the basic scorecard variation
                                        // or could be hte new version where scoreCard variations are listable sources
                                        if (textReader.MoveToAttribute("ScoreType"))
                                        {
                                            // Only CountOnly decides the type; the ScoreType
                                            // attribute's own value is not read. A missing
                                            // CountOnly gives null, which Convert.ToBoolean turns
                                            // into false, so Percentage; "True" gives TaskCount; a
                                            // non-boolean string throws and fails the open.
                                            // Without ScoreType the property is left as
                                            // constructed.
                                            bool countOnly = Convert.ToBoolean(textReader.GetAttribute("CountOnly"));
                                            if (countOnly)
                                            {
                                                criteria.ScoreType = ScoreType.TaskCount;
                                            }
                                            else
                                            {
                                                criteria.ScoreType =ScoreType.Percentage;
                                            }
                                        }

                                        if (textReader.MoveToAttribute("FilterId"))
                                        {
                                            criteria.FilterId = textReader.GetAttribute("FilterId");
                                        }
                                        else
                                        {
                                            // Same fallback as for criteriaId: a new Guid on each
                                            // load when the attribute is absent.
                                            criteria.FilterId = Guid.NewGuid().ToString();
                                        }
                                       
                                      
                                       

                                    }
                                    else if (textReader.Name.Equals("Filter"))
                                    {
                                        criteria.FilterName = textReader.GetAttribute("name");
                                    }
                                    else if (textReader.Name.Equals("AllFilter"))
                                    {
                                        criteria.AllFilterName = textReader.GetAttribute("name");
                                    }
                                    else if (textReader.Name.Equals("Grading"))
                                    {
                                        string attributeValue = textReader.GetAttribute("type");
                                        // Enum.Parse throws on a missing or unknown name, as
                                        // int.Parse does for a missing or non-numeric left or
                                        // middle; any of these makes Open return false.
                                        criteria.Grading = (GradingType)Enum.Parse(typeof(GradingType), attributeValue);
                                        attributeValue = textReader.GetAttribute("left");
                                        criteria.LeftValue = int.Parse(attributeValue);
                                        attributeValue = textReader.GetAttribute("middle");
                                        criteria.MiddleValue = int.Parse(attributeValue);
                                        if (textReader.MoveToAttribute("scoringSource"))
                                        {
                                            attributeValue = textReader.GetAttribute("scoringSource");
                                        }
                                        if (textReader.MoveToAttribute("end"))
                                        {
                                            attributeValue = textReader.GetAttribute("end");
                                            // end is optional; without it EndValue keeps the value
                                            // the Criteria already had. The value is parsed as
                                            // base 10.
                                            criteria.EndValue = Convert.ToInt32(attributeValue, 10);
                                        }
                                        if (textReader.MoveToAttribute("CriteriaId"))
                                        {
                                            // A CriteriaId on Grading, spelled with a capital C,
                                            // overrides the id taken or generated from the
                                            // Criteria element, because Grading is read
                                            // afterwards.
                                            criteria.CriteriaId = textReader.GetAttribute("CriteriaId");
                                        }
                                 
                                    }
                                }
                                else if (textReader.NodeType == XmlNodeType.EndElement)
                                {
                                    if (textReader.Name.Equals("Criteria"))
                                    {
                                        // An entry is added only at its closing Criteria tag, so a
                                        // Criteria cut off by a truncated file never reaches the
                                        // list; the resulting XmlException fails the open, though
                                        // entries already appended stay in the caller's list.
                                        criteriaList.Add(criteria);
                                    }
                                }
                            }
                        }
                    }
                }
            }            
            catch (Exception)
            {
                // Every failure, parse or I/O, becomes false, leaving isFileOpen, isDirty and
                // isReadOnly untouched.
                return false;
            }
            
         
            isFileOpen = true;
            isDirty = false;

            isReadOnly = false;
            // Read-only is taken from the file attribute; a missing file has already failed the
            // read above.
            FileInfo fi = new FileInfo(criteriaFilename);
            // Bitwise test of the ReadOnly flag; for example Archive combined with ReadOnly still
            // has that bit set, so the result is non-zero.
            if ((fi.Attributes & FileAttributes.ReadOnly) > 0)
            {
                isReadOnly = true;
            }
            return true;
        }

        /// <summary>
        /// Saves the given criteria*.spac file
        /// </summary>
        public bool Save(List<Criteria> criteriaList, string fileName)
        {
         
            lock (lockObject)
            {
              // A StreamWriter opened on a path overwrites an existing file. Exceptions from
              // opening or serializing reach the caller instead of producing false, so a returned
              // true always means the write finished.
              using (TextWriter tw = new System.IO.StreamWriter(fileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<Criteria>));
                    serializer.Serialize(tw, criteriaList);
                }
            }
          
            // Cleared only after the write completes; Save does not change isFileOpen or the
            // recorded file name.
            isDirty = false;
            return true;
        }

      
    }
}
