/*
 * Maps report type id strings to InternalReportType values. Static initializers run in textual
 * order, so the ids are set before ReportType is built. Reassigning an id field later does not
 * change the dictionary keys, and ScorecardId has no entry.
 */
namespace GALDEVIOInternal
{
	using System;
	using System.Collections.Generic;

	public class ReportTypeIds
	{
		public static String SimpleListId = "{E0056F69-7182-4ade-9290-67CFDDE3D06C}";
		public static String MatrixId = "{0A2E54A3-FB7E-479d-BCBB-7EC8601F5CCE}";
		public static string ComparisonId = "{112F4583-51DF-418e-B1F6-073AAEC4AA4D}";
		public static string ScorecardId = "{7E77349D-E33D-4458-9736-63CA183E5F8F}";

		public static Dictionary<string, GALDEVIOCommon.Objects.InternalReportType> ReportType =
			new Dictionary<string, GALDEVIOCommon.Objects.InternalReportType>
		{
			{ SimpleListId, GALDEVIOCommon.Objects.InternalReportType.SimpleList },
			{ MatrixId, GALDEVIOCommon.Objects.InternalReportType.Matrix},
			{ ComparisonId, GALDEVIOCommon.Objects.InternalReportType.Comparison}
		};
	}
}
