/*
 * Result exposes a Status, ResultCallback receives one typed Result, and Stats loads player stats
 * as a PendingResult, given a GoogleApiClient and a bool flag.
 */
namespace Com.Google.Android.Gms.Common.Api
{

public interface Result
{
    Status getStatus();
}

}
namespace Com.Google.Android.Gms.Common.Api
{

public interface ResultCallback<R> where R : Result
{
    void onResult(R arg_Result_1);
}

}
namespace Com.Google.Android.Gms.Games.Stats
{

public interface Stats
{
    Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
}

}
