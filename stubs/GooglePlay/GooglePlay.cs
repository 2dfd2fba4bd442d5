// Stand-in for Google Play Games (GooglePlayGames) and the GMS binding types src names: sign-in state lives in the UnityEngine.Social stand-in.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Debug.Log("[PlayGames] Activate");
            return Instance;
        }

        public void SignOut()
        {
            Social.SignOut();
        }
    }
}

// Only named by src's unused binding interfaces (Com/Google/Android/Gms/Common/Api/Status.cs).
namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient { }
    public class Status { }
    public interface PendingResult<R> { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}
