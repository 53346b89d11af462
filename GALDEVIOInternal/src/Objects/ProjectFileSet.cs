namespace GALDEVIOInternal.Objects
{
	using System;
	using System.Xml.Serialization;

	/// <summary>
	/// Object representation of a Project file.
	/// </summary>
	[Serializable]
	public class ProjectFileSet
	{
		/// <summary>
		/// Gets or sets the file name.
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [using prefilter].
		/// </summary>
		public bool UsingPrefilter { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [use quick filter].
		/// </summary>
		public bool UseQuickFilter { get; set; }

		/// <summary>
		/// Gets or sets the name of the custom filter.
		/// </summary>
		public string CustomFilterName { get; set; }

		/// <summary>
		/// Gets or sets the name of the quick filter.
		/// </summary>
		public string QuickFilterName { get; set; }

		/// <summary>
		/// Gets or sets the quick filter value.
		/// </summary>
		public string QuickFilterValue { get; set; }

		/// <summary>
		/// Gets or sets the type of the operator.
		/// </summary>
		public string OperatorType { get; set; }
	}
}
