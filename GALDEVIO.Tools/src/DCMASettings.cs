/*
 * Holds settings as plain auto-properties with no logic: application folder, project file, LOE
 * mapping and filter values, and the detail planning period with its end date.
 */
using System;
using GALDEVIOInternal;

namespace GALDEVIO.Tools
{
    public class DCMASettings
    {
        public string ApplicationFolder { get; set; }
        public MappingRelationship LOEMappingRelationship { get; set; }
        public string LOEFieldName { get; set; }
        public string LOEFieldValue { get; set; }
        public string LOEFilterName { get; set; }
        public string ProjectFileName { get; set; }
        public DetailPlanningPeriod PlanningPeriod { get; set; }
        public DateTime DetailPeriodEndDate { get; set; }

    }
}
