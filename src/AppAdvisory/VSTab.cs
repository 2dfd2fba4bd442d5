/*
 * Names two tab choices, and Welcome is the zero default.
 */
namespace AppAdvisory
{
    public enum VSTab
    {
	    Welcome, RateSettings
    }
}
