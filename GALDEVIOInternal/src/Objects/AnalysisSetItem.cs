/*
 * Names an analysis set and lists its project sets and report items; both lists start null.
 */
namespace GALDEVIOInternal.Objects
{
	using System;
	using System.Collections.Generic;
	using System.Xml.Serialization;

	[Serializable]
	public class AnalysisSetItem
	{
		public string AnalysisSetName { get; set; }

		public List<ProjectSetItem> ProjectSets { get; set; }
		public List<ReportSetItem> ReportItems { get; set; }
	}
}
