/*
 * Bundles the tasks, the extracted tasks per project, the report items, the criteria and the
 * project information; every property starts null until assigned.
 */
namespace GALDEVIOInternal
{
	using System.Collections.Generic;
	using GALDEVIOCommon;
	using GALDEVIOCommon.Objects;
	using GALDEVIOInternal.Objects;

	public class ScoringInputItems
	{
		public List<IBelrovelTask> Tasks { get; set; }
		public Dictionary<string, List<IBelrovelTask>> ExtractedTasksByProject { get; set; }
		public List<ReportSetItem> ReportItems { get; set; }
		public List<Criteria> CriteriaList { get; set; }
		public Dictionary<string, ProjectInformation> ProjectInfo { get; set; }
	}
}
