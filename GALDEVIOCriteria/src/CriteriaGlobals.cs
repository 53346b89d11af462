/*
 * Author and version strings returned by the Author and Version methods of the criteria classes.
 */
namespace GALDEVIOCriteria
{
    class CriteriaGlobals
    {
        public static string Author = "Belrovel Software";
        public static string CriteriaVersion = "1.0";
    }
}
