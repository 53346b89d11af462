/*
 * Writes lines to a text log file and keeps a copy of each written line in memory. The file is
 * opened on the first line that passes the level filter, either truncated or appended to according
 * to Append, and stays open until Close. WriteLogLine compares the message level with the
 * instance's threshold, ensures a CRLF ending and optionally prefixes a local timestamp. Flush,
 * ClearCachedLogLines and Close act on the open writer or on the cache.
 */
using System.Collections.Generic;
using System.IO;
using System;

namespace GALDEVIOInternal
{

    /// <summary>
    ///  Class used to contain a single instance of a SPLog object
    /// </summary>        
    public class SPLog
    {

        public bool Append { get; set; }
        private List<string> logLines;
        public List<string> LogLines
        {
            get
            {
                // Created on first access, so the cache exists even before anything has been
                // logged.
                if (logLines == null)
                {
                    logLines = new List<string>();
                }
                return logLines;
            }
        }
        private string logLocation;
        public string LogLocation
        {
            get
            {
                return this.logLocation;
            }
        }

        private string logFileName;
        public string LogFileName
        {
            get
            {
                return this.logFileName;
            }
        }
        /// <summary>
        /// Appends a trailing backslash to logLocation on first read and keeps it. For example,
        /// logs with spag2.log gives logs\spag2.log. A null logLocation throws here.
        /// </summary>
        public string FullFileName
        {
            get
            {
                if (!this.logLocation.EndsWith("\\"))
                {
                    this.logLocation = this.logLocation + "\\";
                }
                return this.logLocation + this.logFileName;
            }

        }
        private bool autoFlush;
        public bool AutoFlush
        {
            get { return autoFlush; }
            // Also applied to a writer that is already open; before the first write the value is
            // only stored, and it is applied when the file opens.
            set
            {
                autoFlush = value;
                if (logFile != null)
                {
                    logFile.AutoFlush = autoFlush;
                }
            }

        }

        /// <summary>
        /// Public lowercase wrapper over the private AddTimestamp field, which decides whether
        /// WriteLogLine prefixes a timestamp.
        /// </summary>
        public bool addTimestamp
        {
            get { return this.AddTimestamp; }
            set
            {
                this.AddTimestamp = value;
            }
        }
        private LogType logType;
        public LogType LogType
        {
            get
            {
                return logType;
            }
            set
            {
                this.logType = value;
            }
        }

        /// <summary>
        ///  Default constructor for SplLog class
        /// </summary>
        /// <param name="logLocation">Path of Log file </param>
        public SPLog(string logLocation, LogType logType)
        {
            this.logLocation = logLocation;
            // File name used when the caller gives none.
            this.logFileName = "spag2.log";

            this.logType = logType;
            this.autoFlush = true;
            this.addTimestamp = true;
            this.Append = false;
        }

        public SPLog(string logLocation, string logFileName, LogType logType)
        {
            this.logLocation = logLocation;
            this.logFileName = logFileName;
            this.logType = logType;
            this.autoFlush = true;
            this.addTimestamp = true;
            this.Append = false;
        }
        public SPLog(string logLocation, string logFileName, LogType logType, bool append)
        {
            this.logLocation = logLocation;
            this.logFileName = logFileName;
            this.logType = logType;
            this.autoFlush = true;
            this.addTimestamp = true;
            this.Append = append;
        }

        /// <summary>
        /// Sets string to be written to the log at specified detail level
        /// </summary>
        public void WriteLogLine(LogType logType, string logLine)
        {

            // Levels are compared by LogType's numeric order against the threshold; a message
            // passed as Off is never written, whatever the threshold.
            if (logType >= this.logType && logType != LogType.Off)
            {
                if (logFile == null)
                {
                    System.IO.FileStream fsFile = null;

                    // Append continues an existing file; Create truncates it. FileShare.ReadWrite
                    // lets other processes open the file while it is being written.
                    if (Append)
                    {
                        fsFile
                        = new System.IO.FileStream(
                        FullFileName,
                        System.IO.FileMode.Append,
                        System.IO.FileAccess.Write,
                        System.IO.FileShare.ReadWrite);

                    }
                    else
                    {
                        fsFile
                        = new System.IO.FileStream(
                        FullFileName,
                        System.IO.FileMode.Create,
                        System.IO.FileAccess.Write,
                        System.IO.FileShare.ReadWrite);
                    }

                    logFile = new System.IO.StreamWriter(fsFile);
                    logFile.AutoFlush = this.autoFlush;
                }

                // A line already ending in CRLF is left alone; one ending only in LF still gets
                // CRLF added after it.
                if (!logLine.EndsWith("\r\n"))
                {
                    logLine += "\r\n";
                }

                if (AddTimestamp)
                {
                    #region add timestamp
                    #region Create Timestamp
                    DateTime now = DateTime.Now;
                    // Month/day/year then 24-hour time, with no zero padding, so 9:05:07 is
                    // written as 9:5:7.
                    string dateString = now.Month.ToString()
                    + "/" + now.Day.ToString() + "/"
                    + now.Year + " " + now.Hour.ToString()
                    + ":" + now.Minute.ToString() + ":"
                    + now.Second.ToString();
                    #endregion
                    string finalLogLine = dateString + " " + logLine;
                    logFile.Write(finalLogLine);
                    // Flushed after every line, whatever AutoFlush is set to.
                    logFile.Flush();
                    // The cached copy includes the timestamp and the line break.
                    LogLines.Add(finalLogLine);
                    #endregion
                }
                else
                {
                    logFile.Write(logLine);
                    logFile.Flush();
                    LogLines.Add(logLine);
                }
            }
        }

        /// <summary>
        /// Does nothing if nothing has been written yet, since the file is only opened on the first
        /// logged line.
        /// </summary>
        public void Flush()
        {
            if (logFile != null)
            {
                logFile.Flush();
            }
        }


        /// <summary>
        /// Removes all LogLines(cached strings written to logfile since last clear)
        /// </summary>
        public void ClearCachedLogLines()
        {
            // Empties only the in-memory cache; the file keeps its contents.
            LogLines.Clear();
        }

        /// <summary>
        /// Closes Log File
        /// </summary>
        public void Close()
        {
            // logFile keeps the closed writer afterwards, so this instance cannot log again once
            // closed.
            if (logFile != null)
            {
                logFile.Flush();
                logFile.Close();
            }
        }


        /// <summary>
        /// Backing field for addTimestamp; every constructor sets it to true.
        /// </summary>
        private bool AddTimestamp;
        private StreamWriter logFile;


    }

}
