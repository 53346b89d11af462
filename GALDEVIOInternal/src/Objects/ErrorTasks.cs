/*
 * Holds one task's ID, project and name as a value type. Only TaskName can change after
 * construction, and because this is a struct, changing a copy leaves other copies as they were.
 */
using pculib;

namespace GALDEVIOInternal.Objects
{
    public struct ErrorTasks
    {
        int taskID;
        string project;
        string taskName;

        public ErrorTasks(int taskID, string project, string taskName)
        {
            this.taskID = taskID;
            this.project = project;
            this.taskName = taskName;
        }

        public int TaskID
        {
            get { return taskID; }
        }

        public string Project
        {
            get { return project; }
        }

        public string TaskName
        {
            get { return taskName; }
            set { taskName = value; }
        }
    }
}
