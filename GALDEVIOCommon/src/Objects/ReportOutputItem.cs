/*
 * Holds one report cell, located by row and column numbers, with its scores, its Criteria and
 * lists of scores keyed by string.
 */
using System;
using System.Collections.Generic;

namespace GALDEVIOCommon.Objects
{
   [Serializable()]
    public class ReportOutputItem
    {
        public int RowNumber { get; set; }
        public int ColumnNumber { get; set; }
        /// <summary>
        /// Unlike FullScoresByProject, this stays null until it is assigned.
        /// </summary>
        public SerializableDictionary<string,Score> Score { get; set; }
        
        private SerializableDictionary<String, List<Score>> fullScoresByProject;
        public SerializableDictionary<String, List<Score>> FullScoresByProject { 
            // Creates an empty dictionary on first read, so callers can add to it without a null
            // check. Setting it to null means the next read creates a fresh empty one.
            get
            {
                if (fullScoresByProject == null)
                {
                    fullScoresByProject = new SerializableDictionary<String, List<Score>>();
                }

                return fullScoresByProject;
            }
            set { fullScoresByProject = value; } 
        }
        public Criteria Criteria { get; set; }
    }
}
