using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

/// <summary>
/// The score board, friends and sharing.
/// </summary>
public class ScoreBoardTests : GameTest
{
    /// <summary>
    /// Puts players on the server, "Name" or "Name=tournament score"; "Player" is the one on this device.
    /// </summary>
    void Players(params string[] players)
    {
        JsonArray list = new JsonArray();
        JsonObject scores = new JsonObject();
        foreach (string player in players)
        {
            string[] parts = player.Split('=');
            list.Add(new JsonObject { ["cloudId"] = parts[0].ToLower(), ["name"] = parts[0], ["facebookId"] = "fb-" + parts[0] });
            if (parts.Length > 1)
            {
                scores[parts[0].ToLower()] = int.Parse(parts[1]);
            }
        }
        JsonObject server = new JsonObject { ["players"] = list, ["tournaments"] = new JsonObject { ["0-0"] = scores } };
        File.WriteAllText(this.serverFile, server.ToJsonString());
    }

    /// <summary>
    /// The score board's rows by rank: "rank name score", "you" on the player's own row, then the prize.
    /// </summary>
    static List<string> Rows()
    {
        List<MainMenuScoreBoardItem> rows = new List<MainMenuScoreBoardItem>(HostScene.Game.GameMenu.GetView<MainMenuView>().GetComponentsInChildren<MainMenuScoreBoardItem>());
        rows.Sort((a, b) => int.Parse(a.rankLabel.text).CompareTo(int.Parse(b.rankLabel.text)));
        return rows.ConvertAll(r => r.rankLabel.text + " " + r.nameLabel.text + " " + r.scoreLabel.text + (r.highlight.activeSelf ? " you" : "")
            + (r.prizePivot.activeSelf ? " +" + r.prizeLabel.text + (r.prizeCoinIcon.activeSelf ? " coins" : " bucks") : ""));
    }

    /// <summary>
    /// Plays the first run (the tutorial) from the menu, without input, declines the continue offer
    /// and closes each celebration until Next leads back to the menu; answers the overlays shown.
    /// </summary>
    static List<string> PlayFirstRun(Game game)
    {
        List<string> overlays = new List<string>();
        game.GameMenu.OverlayViews.ActiveViewChanged += d =>
        {
            if (d.ActiveView != null)
            {
                overlays.Add(d.ActiveView.GetType().Name);
            }
        };
        Press("Characters");
        Assert.True(Press("Play"));
        RunUntil(() => game.GameMenu.OverlayViews.ActiveView is ContinueView);
        Press("Close");
        LeaveResults(game);
        return overlays;
    }

    static void ReopenScoreBoard()
    {
        Press("Characters");
        Press("ScoreBoard");
    }

    [Fact]
    public void BeatAFriendShareAndTheNewOrder()
    {
        Players("Anna=100000", "Bob=20", "Player=10");
        Game game = Start();
        Assert.True(Press("ScoreBoard"));
        Assert.Contains("Message: Log in to see your friends' scores", HostScene.Screen());

        Assert.True(Press("ScoreBoardLogin"));
        HostScene.RunFrames(2);
        Assert.Equal(new[] { "1 Anna 100,000 +5 bucks", "2 Bob 20 +2,000 coins", "3 Player 10 you +1,000 coins" }, Rows());
        Assert.DoesNotContain("Log in to see", HostScene.Screen());

        // The first run (the tutorial) ends in a fall; the continue offer is declined.
        Press("Characters");
        Assert.True(Press("Play"));
        RunUntil(() => game.GameMenu.OverlayViews.ActiveView is ContinueView);
        Press("Close");
        RunUntil(() => game.GameMenu.OverlayViews.ActiveView is BeatFriendsView);
        int score = (int)Server()["tournaments"]["0-0"]["player"];
        HostScene.RunFrames(60);
        Assert.Contains("Title: You passed a friend!\n  Rank: 2\n  Name: Player\n  Score: " + Language.FormatNumber(score) + "\n  Rank: 3\n  Name: Bob", HostScene.Screen());

        // Sharing shows the story; posting it answers "not posted", so the reward stays unpaid.
        int coins = game.Director.UserSettings.Currency.Coins;
        Assert.True(Press("ShareFacebook"));
        Assert.Contains("Message: I scored " + score + " points and beat Bob's 20!", HostScene.Screen());
        Assert.True(Press("Post"));
        HostScene.RunFrames(2);
        Assert.Equal("Facebook BeatFriend " + score + " Bob 20", SocialSharingHelper.Requests[SocialSharingHelper.Requests.Count - 1]);
        Assert.IsType<BeatFriendsView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Amount: +1,000", HostScene.Screen());
        Assert.Equal(coins, game.Director.UserSettings.Currency.Coins);

        Assert.True(Press("Close"));
        HostScene.RunFrames(2);
        Assert.Contains("OverlayViews: NewHighScoreView\n  Title: New high score!\n  Score: " + Language.FormatNumber(score), HostScene.Screen());
        Assert.True(Press("Close"));
        LeaveResults(game);
        Press("ScoreBoard");
        Assert.Equal(new[] { "1 Anna 100,000 +5 bucks", "2 Player " + Language.FormatNumber(score) + " you +2,000 coins", "3 Bob 20 +1,000 coins" }, Rows());
        Assert.Empty(UnityEngine.EngineLoop.Exceptions);
    }

    [Fact]
    public void RowsByScoreWithOwnRowPrizesNextToBeatAndEndTimer()
    {
        Players("Anna=1200", "Player=500", "Bob=300", "Dan", "Cat");
        Game game = Start();
        Press("FacebookLogin");
        HostScene.RunFrames(2);
        Press("ScoreBoard");
        HostScene.RunFrames(35);

        // Scoreless players count 0; equal scores go by name. Only the first three places win a prize.
        Assert.Equal(new[] { "1 Anna 1,200 +5 bucks", "2 Player 500 you +2,000 coins", "3 Bob 300 +1,000 coins", "4 Cat 0", "5 Dan 0" }, Rows());
        string screen = HostScene.Screen();
        Assert.Contains("NextToBeat: Anna\n  Score: 1,200", screen);
        Assert.Contains("EndTimer: Ends in 7 days", screen);

        // An invite slot between the player and the next friend up is no player to beat or to
        // count in the player's placement.
        MainMenuScoreBoardYes board = game.GameMenu.GetView<MainMenuView>().GetComponentsInChildren<MainMenuScoreBoardYes>(true)[0];
        board.InviteButtonPositionFromTop = 1;
        ReopenScoreBoard();
        Assert.Contains("NextToBeat: Anna\n  Score: 1,200", HostScene.Screen());
        Assert.Equal(1, board.LocalUserPlacement);
        Assert.Empty(UnityEngine.EngineLoop.Exceptions);
        board.InviteButtonPositionFromTop = -1;

        // On top, nobody is left to beat.
        game.Director.TournamentManager.SubmitScore(5000);
        ReopenScoreBoard();
        Assert.Equal("1 Player 5,000 you +5 bucks", Rows()[0]);
        Assert.Equal("2 Anna 1,200 +2,000 coins", Rows()[1]);
        Assert.DoesNotContain("NextToBeat", HostScene.Screen());
    }

    [Fact]
    public void OnlyASignedInRunIsCelebratedAndOnlyForWhatItPassed()
    {
        Players("Anna=100000", "Player=10");

        // Signed out: nothing is celebrated and the score waits on the device.
        Game game = Start();
        Assert.Equal(new[] { "ContinueView" }, PlayFirstRun(game));
        Assert.Equal(10, (int)Server()["tournaments"]["0-0"]["player"]);

        // Signed in, a new best that passes no friend shows the new high score alone.
        File.Delete(this.prefsFile);
        game = Start();
        Press("FacebookLogin");
        HostScene.RunFrames(2);
        Assert.Equal(new[] { "ContinueView", "NewHighScoreView" }, PlayFirstRun(game));
        Assert.True((int)Server()["tournaments"]["0-0"]["player"] > 10);
    }
}
