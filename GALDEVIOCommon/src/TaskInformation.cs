/*
 * Stores a snapshot of one scheduled task: its identifiers, name, duration, start and finish
 * dates, predecessors and resource names. The static FromTask method builds the snapshot from an
 * IBelrovelTask by copying each member's value at the moment of the call. Later changes to the
 * task do not show in the snapshot.
 */
#region Namespaces

using System;
using System.IO;
using System.IO.Packaging;
using System.Xml.Serialization;
using Path = System.IO.Path;

#endregion

/************************************************************************************/
namespace GALDEVIOCommon {
    [Serializable()]
    public class TaskInformation {
        
        public string UniqueIdentifier { get; set; }
        public string TaskId { get; set; }
        public string TaskName { get; set; }
        public double Duration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime FinishDate { get; set; }
        public string Predecessors { get; set; }
        public string ResourceNames { get; set; }

        /// <summary>
        /// Reads eight members of task in one pass. Task must not be null, because the first member
        /// read on a null reference throws NullReferenceException.
        /// </summary>
        public static TaskInformation FromTask(IBelrovelTask task) {
            TaskInformation ti = new TaskInformation();
            ti.Duration = task.Duration;
            ti.FinishDate = task.Finish;
            ti.Predecessors = task.Predecessors;
            ti.ResourceNames = task.ResourceNames;
            ti.StartDate = task.Start;
            ti.TaskId = task.ID;
            ti.TaskName = task.Name;
            ti.UniqueIdentifier = task.UniqueID;

            return ti;
        }
    } // public class TaskInformation
}
