using System;
using System.Collections;

// Class to manage the releases of GALDEVIO to determine when certain features are allowed.
// used when determining the date of licenses, if a license is too new, we will 
// check the version and disallow new licenses.
// Also used to disabling functionality if there was a critical change before our
// release date the customer is licensed to use.

public class ReleaseManager
{
    // released as free , any tasks with a licsense before this 
    // date should be disabled.
	public const String LAST_FREE_RELEASE = "0.0.0.0";
	// Current release, Use this until license is up.
	public const String CURRENT_RELEASE = "0.8.9.0";
	static ArrayList releases;
	
	public ReleaseManager()
	{
		// The list is static but filled by the constructor, so lastVersionAllowed needs an
		// instance created first; each new instance rebuilds the list.
		releases = new ArrayList();
        try
        {
            // Newest release is added first because lastVersionAllowed returns the first match.
            releases.Add(new Release(DateTime.Parse("11/10/06", System.Globalization.CultureInfo.InvariantCulture), CURRENT_RELEASE));
            releases.Add(new Release(DateTime.Parse("10/15/06", System.Globalization.CultureInfo.InvariantCulture), "0.8.1.0"));
        }
        catch { }
	}
	
	
	/// <summary>
	/// Returns the version of the first release, in list order, dated strictly before the licence
	/// date; a licence dated on or before every release gets LAST_FREE_RELEASE.
	/// </summary>
	public static String lastVersionAllowed(DateTime licDate)
	{
        DateTime reldate;
        int len = releases.Count;

        for (int i = 0; i < len; i++)
        {
            Release release = (Release)releases[i];
            reldate = release.getDate();
            if (licDate > reldate)
            {
                return release.getVersion();
            }
        }
       
        return LAST_FREE_RELEASE;
         
	}
    
	
	// Compares two whole-number strings.
	private static int compare(String a, String b)
	{
		// Throws FormatException for input that is not a whole number.
		int p1 = int.Parse(a);
		int p2 = int.Parse(b);
		if (p1 < p2)
			return -1;
		else if (p1 == p2)
			return 0;
		return 1;
	}
}
