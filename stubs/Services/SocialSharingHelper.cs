// Stand-in for story posting and tweeting: every request is recorded in Requests and reports
// "not posted" (the callback gets false). A Facebook story is first shown in the game's
// PostToFacebookView, where the player posts or closes it.
using System;
using System.Collections;
using System.Collections.Generic;

public static class SocialSharingHelper
{
    public enum ServiceType
    {
        Facebook,
        Twitter
    }

    public static readonly List<string> Requests = new List<string>();

    public static IEnumerator PostSkateNewYorkSkylineStory(Game game, int score, int distance, ServiceType service, Action<bool> didShare)
    {
        return NotPosted(game, service, "SkateNewYorkSkyline " + score + " " + distance, string.Format(Language.Get("STORY_SKYLINE"), score, distance), didShare);
    }

    public static IEnumerator TweetScreenShotToTwitter(Game game, string text, Action<bool> didShare)
    {
        return NotPosted(game, ServiceType.Twitter, "ScreenShot " + text, text, didShare);
    }

    public static IEnumerator PostBeatFriendStory(Game game, int score, string friendName, int friendScore, string friendFacebookId, ServiceType service, Action<bool> didShare)
    {
        return NotPosted(game, service, "BeatFriend " + score + " " + friendName + " " + friendScore, string.Format(Language.Get("STORY_BEAT_FRIEND"), score, friendName, friendScore), didShare);
    }

    public static IEnumerator PostUpgradeBoardStory(Game game, Board board, ServiceType service, Action<bool> didShare)
    {
        return NotPosted(game, service, "UpgradeBoard " + board.Definition.Name + " " + board.Level, string.Format(Language.Get("STORY_UPGRADE"), board.Definition.Name, board.Level), didShare);
    }

    public static IEnumerator PostPurchaseBoardStory(Game game, Board board, ServiceType service, Action<bool> didShare)
    {
        return NotPosted(game, service, "PurchaseBoard " + board.Definition.Name, string.Format(Language.Get("STORY_UNLOCK"), board.Definition.Name), didShare);
    }

    public static IEnumerator PostUpgradePowerupStory(Game game, string powerupName, CharacterDatabase.PowerupValue powerupValue, int level, ServiceType service, Action<bool> didShare)
    {
        return NotPosted(game, service, "UpgradePowerup " + powerupName + " " + level, string.Format(Language.Get("STORY_UPGRADE"), powerupName, level), didShare);
    }

    public static IEnumerator PostUnlockPowerupStory(Game game, string powerupName, CharacterDatabase.PowerupValue powerupValue, ServiceType service, Action<bool> didShare)
    {
        return NotPosted(game, service, "UnlockPowerup " + powerupName, string.Format(Language.Get("STORY_UNLOCK"), powerupName), didShare);
    }

    private static IEnumerator NotPosted(Game game, ServiceType service, string request, string story, Action<bool> didShare)
    {
        Requests.Add(service + " " + request);
        if (service == ServiceType.Facebook)
        {
            PostToFacebookView view = game.GameMenu.OverlayViews.PushView<PostToFacebookView>();
            view.ShowMessage(story, Language.Get("POST"));
            while (!view.Finished)
            {
                yield return null;
            }
        }
        didShare(false);
    }
}
