// Stand-in for story posting and tweeting: every request is recorded in Requests and reports
// "not posted" (the callback gets false).
using System;
using System.Collections;
using System.Collections.Generic;

public static class SocialSharingHelper {
    public enum ServiceType {
        Facebook,
        Twitter
    }

    public static readonly List<string> Requests = new List<string>();

    public static IEnumerator PostSkateNewYorkSkylineStory(Game game, int score, int distance, ServiceType service, Action<bool> didShare) {
        return NotPosted(service + " SkateNewYorkSkyline " + score + " " + distance, didShare);
    }

    public static IEnumerator TweetScreenShotToTwitter(Game game, string text, Action<bool> didShare) {
        return NotPosted(ServiceType.Twitter + " ScreenShot " + text, didShare);
    }

    public static IEnumerator PostBeatFriendStory(Game game, int score, string friendName, int friendScore, string friendFacebookId, ServiceType service, Action<bool> didShare) {
        return NotPosted(service + " BeatFriend " + score + " " + friendName + " " + friendScore, didShare);
    }

    public static IEnumerator PostUpgradeBoardStory(Game game, Board board, ServiceType service, Action<bool> didShare) {
        return NotPosted(service + " UpgradeBoard " + board.Definition.Name + " " + board.Level, didShare);
    }

    public static IEnumerator PostPurchaseBoardStory(Game game, Board board, ServiceType service, Action<bool> didShare) {
        return NotPosted(service + " PurchaseBoard " + board.Definition.Name, didShare);
    }

    public static IEnumerator PostUpgradePowerupStory(Game game, string powerupName, CharacterDatabase.PowerupValue powerupValue, int level, ServiceType service, Action<bool> didShare) {
        return NotPosted(service + " UpgradePowerup " + powerupName + " " + level, didShare);
    }

    public static IEnumerator PostUnlockPowerupStory(Game game, string powerupName, CharacterDatabase.PowerupValue powerupValue, ServiceType service, Action<bool> didShare) {
        return NotPosted(service + " UnlockPowerup " + powerupName, didShare);
    }

    private static IEnumerator NotPosted(string request, Action<bool> didShare) {
        Requests.Add(request);
        didShare(false);
        yield break;
    }
}
