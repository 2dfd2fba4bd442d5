// Stand-in for AppAdvisory VSRATE (AppAdvisory.VSRATE.RateUsManager): the rate-us window only logs a line.
using UnityEngine;

namespace AppAdvisory.VSRATE
{
    public static class RateUsManager
    {
        public static void ShowRateUsWindows() { Debug.Log("[RateUs] show rate-us window"); }
        public static void HideRateUsWindows() { Debug.Log("[RateUs] hide rate-us window"); }
    }
}
