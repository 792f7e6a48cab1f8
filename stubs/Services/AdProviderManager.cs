// Stand-in for the video ad providers: no ad is shown; a rewarded video reports as watched.
using System;
using System.Collections;

public class AdProviderManager
{
    public const string FREE_BOOST_LOCATION = "FreeBoost";
    public const string FREE_COINS_LOCATION = "FreeCoins";
    public const string FREE_CONTINUE_LOCATION = "FreeContinue";

    public AdProviderManager(Game game)
    {
    }

    /// <summary>
    /// There is no video to fetch: ShowVideo answers at once.
    /// </summary>
    public void CacheVideo(string location)
    {
    }

    /// <summary>
    /// Reports one watched video (reward amount 1) well within the timeout.
    /// </summary>
    public IEnumerator ShowVideo(string location, Action<int> onReward, float timeout)
    {
        onReward(1);
        yield break;
    }
}
