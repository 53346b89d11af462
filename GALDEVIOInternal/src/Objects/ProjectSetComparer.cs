/*
 * Matches project set items by Id alone. Because reading an empty Id assigns a new GUID, two fresh
 * items never compare equal.
 */
namespace GALDEVIOInternal.Objects
{
	using System.Collections.Generic;

	public class ProjectSetComparer : IEqualityComparer<ProjectSetItem>
	{
		#region IEqualityComparer<ProjectSetItem> Members

		public bool Equals(ProjectSetItem x, ProjectSetItem y)
		{
			return x.Id == y.Id;
		}

		public int GetHashCode(ProjectSetItem item)
		{
			return item.Id.GetHashCode();
		}

		#endregion
	}
}
