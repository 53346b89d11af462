/*
 * Holds two criteria field types, named as the unique fields for schedule comparison.
 */
using GALDEVIOCommon;
using GALDEVIOInternal;

namespace GALDEVIO.Tools
{
	public class ScheduleCompareSettings
	{
		public CriteriaFieldType UniqueFieldType1 { get; set; }
		public CriteriaFieldType UniqueFieldType2 { get; set; }
	}
}
