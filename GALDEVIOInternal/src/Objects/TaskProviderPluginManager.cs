/*
 * Loads the ITaskProvider plugins through PluginLoader and hands out the cached list from one
 * shared instance. The creation of the instance and the first load of the list are locked. Every
 * caller gets the same list object, so adding or removing entries changes it for all callers.
 */
namespace GALDEVIOInternal.Objects
{
	using System.Collections.Generic;
	using System.Windows;
	using PluginManager;
	using GALDEVIOCommon;

	/// <summary>
	/// Represents the singleton instance of the type that keeps track of the
	/// plugins that provide task information.
	/// </summary>
	public sealed class TaskProviderPluginManager
	{
		private static TaskProviderPluginManager instance = null;
		private static readonly object lockObject = new object();

		/// <summary>
		/// List of providers that were successfully loaded.
		/// </summary>
		private List<ITaskProvider> taskProviders;

		/// <summary>
		/// Gets the singleton instance of this class, creating it on first use.
		/// </summary>
		public static TaskProviderPluginManager Instance
		{
			get
			{
				lock (lockObject)
				{
					if (instance == null)
					{
						instance = new TaskProviderPluginManager();
					}

					return instance;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the TaskProviderPluginManager class.
		/// This is set to private so the engine cannot be constructed directly
		/// and must be accesed using the singleton property. 
		/// This initialization does not allow it in outside code.
		/// </summary>
		private TaskProviderPluginManager()
		{
		}

		/// <summary>
		/// Attempts to load the task provider plugins, and return a loaded list
		/// of those plugins. This method will only try to load the plugins once.
		/// Subsequent calls will return the same list loaded on the first call.
		/// </summary>
		/// <returns>A list of ITaskProvider plugins.</returns>
		public List<ITaskProvider> GetTaskProviderList()
		{ 
			// If we haven't loaded the list yet, try to
			lock (lockObject)
			{
				if (taskProviders == null)
				{
					taskProviders = new List<ITaskProvider>();

					PluginLoader loader = new PluginLoader();
					// If GetPluginList returns null, taskProviders is null again and the next call
					// repeats the load.
					this.taskProviders =
						loader.GetPluginList<ITaskProvider>(typeof(ITaskProvider));
				}

				return this.taskProviders;
			}
		}
	}
}
