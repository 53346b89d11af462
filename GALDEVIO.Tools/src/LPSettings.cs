/*
 * Holds a longest-path settings object together with an application folder path and an end-date
 * flag.
 */
namespace GALDEVIO.Tools
{
    using Tools = GALDEVIO.Tools;

    public class LPSettings
    {
        public Tools.criticalpath.LongestPathSettings Settings { get; set; }
        public string ApplicationFolder { get; set; }
        public bool UseSettingsEndDate { get; set; }
    }
}
