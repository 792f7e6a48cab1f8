/*
 * Tests the game's start-up, the profile it saves, and the cloud sync with the server. Each test
 * can write a server configuration, then calls Start to boot the game. It then checks the game's
 * state, the text from HostScene.Screen, the saved settings and the server's JSON. Order matters:
 * a configuration written before Start arrives at start-up, and one written later is picked up
 * only by a resume-triggered sync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The start, the main menu and the cloud sync.
/// </summary>
public class StartTests : GameTest
{
    /// <summary>
    /// Puts the bundled configuration on the server with one daily event of that prize and a live
    /// version.
    /// </summary>
    void ServerConfiguration(int liveVersion, string prize = "Bucks")
    {
        // The callback overload edits the bundled configuration. This wrapper replaces two keys:
        // the daily events, with one event whose prize is the given name, and the live version.
        ServerConfiguration(config =>
        {
            // The prize name is put straight into the JSON text. The tests later compare it with
            // DailyEventPrize values, so they pass enum names such as Bucks or GearBox.
            config["dailyEvents"] = JsonNode.Parse("[{\"day\": 1, \"month\": 1, \"year\": 2015, \"missionIDs\": [\"d_runs\"], \"prize\": \"" + prize + "\", \"prizeAmount\": 5}]");
            config["liveVersion"] = JsonNode.Parse("{\"versionNumber\": " + liveVersion + "}");
        });
    }

    [Fact]
    public void FirstStartShowsTheMainMenuWithANewProfile()
    {
        Game game = Start();

        Assert.Equal(Game.State.MainMenu, game.CurrentState);
        Assert.IsType<MainMenuView>(game.GameMenu.MainViews.ActiveView);
        Assert.True(game.Director.IsFullyInitialized);
        string screen = HostScene.Screen();
        Assert.Contains("MainViews: MainMenuView", screen);
        Assert.Contains("Coins: 1,000", screen);
        Assert.Contains("Diamonds: 5", screen);
        Assert.Contains("Name: FENG", screen);
        Assert.Contains("Play: Play", screen);
        // The screen text checks what is shown; SavedSettings checks that the same defaults were
        // written to disk on the first start.
        JsonNode saved = SavedSettings();
        Assert.Equal(1000, (int)saved["currency"]["coins"]);
        Assert.Equal(5, (int)saved["currency"]["diamonds"]);
        Assert.True((bool)saved["tutorialActive"]);
        Assert.Equal("feng", (string)Assert.Single(saved["characters"]["entities"].AsArray())["id"]);
        Assert.Equal("classic", (string)Assert.Single(saved["boards"]["entities"].AsArray())["id"]);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ProgressPersistsAcrossStarts()
    {
        Game game = Start();
        List<string> missions = game.Director.UserSettings.Missions.ActiveMissions.ConvertAll(m => m.ID);
        // Approving the product before the press makes the purchase go through. Diamonds go from
        // the starting 5 to 15.
        BillingStore.ApproveForTest(InAppProductTactileInfo.IdentifierPrefix + "bucks_small");
        Assert.True(Press("BuyCurrency"));
        Assert.True(Press("Item(Clone)"));
        // Two frames let the approved purchase finish and credit the diamonds.
        HostScene.RunFrames(2);
        Assert.Equal(15, game.Director.UserSettings.Currency.Diamonds);

        // A second start reads the profile the first one saved. So the bought diamonds and the
        // list of mission IDs must match, with no second character or board added.
        game = Start();

        UserSettingsManager settings = game.Director.UserSettings;
        Assert.Equal(1000, settings.Currency.Coins);
        Assert.Equal(15, settings.Currency.Diamonds);
        Assert.Single(settings.Characters.Entities);
        Assert.Single(settings.Boards.Entities);
        Assert.Equal(missions, settings.Missions.ActiveMissions.ConvertAll(m => m.ID));
        Assert.Contains("Diamonds: 15", HostScene.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void CloudSyncOfflineThenSignedIn()
    {
        // One above the bundle version, so the server reports a newer build and the version notice
        // is armed.
        ServerConfiguration(int.Parse(SystemInfoHelper.BundleVersion) + 1);
        Game game = Start();
        GameDirector director = game.Director;

        // Offline: the device registers, no player does, and the server's configuration arrives.
        Assert.Single(Server()["devices"].AsArray());
        Assert.Null(Server()["players"]);
        Assert.Equal(DailyEventPrize.Bucks, director.UserSettings.DailyEvent.CurrentEvent.Prize);
        Assert.Equal("d_runs", director.UserSettings.DailyEvent.Missions.ActiveMissions[0].ID);
        double end = director.LeagueManager.ActiveLeague.UtcEndTime.ToUtcEpoch();
        // Reminders are scheduled in epoch seconds, 12 hours and 1 hour before the league's end,
        // compared to three decimal places.
        Assert.Equal(end - 12 * 3600, LocalNotificationManager.Scheduled["leagueEndsIn12Hours"].WhenEpochSeconds, 3);
        Assert.Equal(end - 3600, LocalNotificationManager.Scheduled["leagueEndsIn1Hour"].WhenEpochSeconds, 3);
        // The notice is shown once and then reports false until something rearms it.
        Assert.True(director.ShowNotLatestVersion());
        Assert.False(director.ShowNotLatestVersion());

        // Signed in, a resume runs a full sync that loads the configuration again and rearms the
        // version check.
        Assert.True(Press("FacebookLogin"));
        HostScene.RunFrames(5);
        Assert.Equal("Player", (string)Server()["players"][0]["name"]);
        // Only a fresh fetch of the configuration can turn the prize from Bucks into GearBox, so
        // the assertion below proves that the sync ran.
        ServerConfiguration(int.Parse(SystemInfoHelper.BundleVersion) + 1, "GearBox");
        // A pause and unpause, followed by the resume event, start the sync that the next frames
        // complete.
        EngineLoop.SendApplicationPause(true);
        EngineLoop.SendApplicationPause(false);
        ActivityManager.RaiseResume();
        HostScene.RunFrames(5);
        Assert.Contains("UserRegistered(False, fb-Player)", director.Analytics.Events);
        Assert.Equal(DailyEventPrize.GearBox, director.UserSettings.DailyEvent.CurrentEvent.Prize);
        Assert.True(director.ShowNotLatestVersion());

        // The store link opens the buy-currency view over the menu.
        ActivityManager.RaiseOpenUrl(Constants.GAME_URL_SCHEME + "://store");
        Assert.IsType<BuyCurrencyView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SyncWaitsWhileARunIsPlayed()
    {
        Game game = Start();
        DailyEventPrize before = game.Director.UserSettings.DailyEvent.CurrentEvent.Prize;
        // Written after start-up, so nothing reads it until a sync.
        ServerConfiguration(1);

        Assert.True(Press("Play"));
        // The resume arrives while a run is being played, so the prize must stay unchanged during
        // those ten frames.
        ActivityManager.RaiseResume();
        HostScene.RunFrames(10);
        Assert.Equal(Game.State.Playing, game.CurrentState);
        Assert.Equal(before, game.Director.UserSettings.DailyEvent.CurrentEvent.Prize);

        // Back at the menu, as the game-over view's Next button leaves the run.
        game.CurrentState = Game.State.MainMenu;
        // Two frames back at the menu are enough for the deferred sync to apply the Bucks
        // configuration.
        HostScene.RunFrames(2);
        Assert.Equal(DailyEventPrize.Bucks, game.Director.UserSettings.DailyEvent.CurrentEvent.Prize);
    }

    [Fact]
    public void NoNewerVersionNoNotice()
    {
        ServerConfiguration(int.Parse(SystemInfoHelper.BundleVersion));
        Game game = Start();

        // The live version was set to the bundle version, so this shows that the bundle version
        // here is 1 and that an equal version shows no notice.
        Assert.Equal(1, game.Director.ConfigurationManager.Config.LiveVersionConfig.VersionNumber);
        Assert.False(game.Director.ShowNotLatestVersion());
    }

    [Fact]
    public void LeagueRemindersOnlyWhenMoreThan12HoursRemain()
    {
        // The store's league started 162 of its 168 hours ago, so 6 hours remain.
        File.WriteAllText(this.serverFile, "{\"startTime\": " + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 162 * 3600) + ", \"periodHours\": 168}");
        Game game = Start();

        // The end is 6 hours off, minus whatever time the start-up took, hence the range of 5 to 6
        // hours.
        Assert.InRange(game.Director.LeagueManager.ActiveLeague.UtcEndTime - DateTime.UtcNow, TimeSpan.FromHours(5), TimeSpan.FromHours(6));
        // With less than 12 hours left, neither league reminder is scheduled, not even the 1-hour
        // one.
        Assert.Empty(new List<string>(LocalNotificationManager.Scheduled.Keys).FindAll(k => k.StartsWith("league")));
    }
}
