using GALDEVIOCommon;

using System.Collections.Generic;
using PluginManager;

namespace GALDEVIOInternal.Objects
{
    /// <summary>
    /// Holds one lazily loaded list of task driver plugins; every converter in the process shares
    /// the same driver objects.
    /// </summary>
    public sealed class TaskDriverPluginManager
    {
        private static TaskDriverPluginManager instance = null;
        private static readonly object lockObject = new object();
        private List<IBelrovelTask> taskDriverList;

        private TaskDriverPluginManager()
        {
        }

        public static TaskDriverPluginManager Instance
        {
            get
            {
                // The lock makes the first concurrent callers get the same instance; later reads
                // still take the lock each time.
                lock (lockObject)
                {
                    if (instance == null)
                        instance = new TaskDriverPluginManager();

                    return instance;
                }
            }
        }

        public List<IBelrovelTask> GetTaskDriverList()
        {
            // Plugins are loaded once; the list is reused until the process ends, so newly added
            // plugins are not seen. The lock keeps concurrent first callers on one loaded list.
            lock (lockObject)
            {
                if (taskDriverList == null)
                {
                    taskDriverList = new List<IBelrovelTask>();
                    PluginLoader loader = new PluginLoader();
                    taskDriverList = loader.GetPluginList<IBelrovelTask>(typeof(IBelrovelTask));
                }

                return taskDriverList;
            }
        }
    }
}
