/*
 * Static helpers that reuse the plugin list cached by TaskProviderPluginManager rather than
 * loading the plugins themselves.
 */
namespace GALDEVIOInternal
{
	using System.Collections.Generic;
	using PluginManager;
	using GALDEVIOCommon;
	using GALDEVIOInternal.Objects;

	public class TaskHelpers
	{
		#region Public Methods
		/// <summary>
		/// Load all of the plugins from the application folder.
		/// </summary>
		public static List<ITaskProvider> LoadProviderPlugins()
		{
			return TaskProviderPluginManager.Instance.GetTaskProviderList();
		}

		/// <summary>
		/// Gets the names of their available filters.
		/// </summary>
		/// <returns>List of the filter names.</returns>
		public static List<string> LoadProjectCustomFilters(string projectFile)
		{
			List<ITaskProvider> plugins =
				TaskProviderPluginManager.Instance.GetTaskProviderList();
			List<string> filters = new List<string>();

			// Not very OO, but I don't want to put project specific
			// stuff in a the base filter here. So we just look for the
			// project plugin and get its filter list.
			foreach (ITaskProvider provider in plugins)
			{
				// The filters come from the last provider named exactly "Project". If there is no
				// such provider, an empty list is returned and projectFile is never passed to any
				// provider.
				if (provider.ProviderName == "Project")
				{
					filters = provider.GetFilterList(projectFile);
				}
			}

			return filters;
		}
		#endregion	
	}
}
