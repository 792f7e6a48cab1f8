// Stand-in for the video ad providers: no ad is shown; a rewarded video reports as watched.
using System;
using System.Collections;
using System.Collections.Generic;

public class AdProviderManager {
    public const string FREE_BOOST_LOCATION = "FreeBoost";
    public const string FREE_COINS_LOCATION = "FreeCoins";
    public const string FREE_CONTINUE_LOCATION = "FreeContinue";

    private readonly Game game;

    public AdProviderManager(Game game) {
        this.game = game;
        this.CachedLocations = new List<string>();
        this.ShownLocations = new List<string>();
    }

    /// <summary>
    /// The locations a video was cached for and shown at, in call order.
    /// </summary>
    public List<string> CachedLocations { get; private set; }
    public List<string> ShownLocations { get; private set; }

    public void CacheVideo(string location) {
        CachedLocations.Add(location);
    }

    /// <summary>
    /// Reports one watched video (reward amount 1) well within the timeout.
    /// </summary>
    public IEnumerator ShowVideo(string location, Action<int> onReward, float timeout) {
        ShownLocations.Add(location);
        onReward(1);
        yield break;
    }
}
