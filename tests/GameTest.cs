using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// Base of the tests that start the game: each test has its own save file and server store and
/// boots through the host's scene set-up, as `dotnet run --project host` does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
    protected readonly string serverFile = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".json");

    protected Game Start(int frames = 30)
    {
        PlayerPrefs.FilePath = this.prefsFile;
        Environment.SetEnvironmentVariable("GAME_SERVER_FILE", this.serverFile);
        LocalNotificationManager.Scheduled.Clear();
        Game game = HostScene.Load();
        HostScene.RunFrames(frames);
        return game;
    }

    /// <summary>
    /// The typed command "press NAME": the tap, then a frame.
    /// </summary>
    protected static bool Press(string name)
    {
        bool pressed = HostScene.Press(name);
        HostScene.RunFrames(1);
        return pressed;
    }

    /// <summary>
    /// Runs frames until done holds; fails when it does not within that many frames.
    /// </summary>
    protected static void RunUntil(Func<bool> done, int frames = 2000)
    {
        for (int i = 0; !done(); i++)
        {
            Xunit.Assert.True(i < frames, "not reached in " + frames + " frames");
            HostScene.RunFrames(1);
        }
    }

    /// <summary>
    /// Plays a run after the tutorial, without input, into the gap, declines the continue offer
    /// and skips to the game-over results.
    /// </summary>
    protected static void PlayRunToResults(Game game)
    {
        game.Director.UserSettings.TutorialActive = false;
        Xunit.Assert.True(Press("Characters"));
        Xunit.Assert.True(Press("Play"));
        RunUntil(() => HostScene.Press("Go"));
        RunUntil(() => game.GameMenu.OverlayViews.ActiveView is ContinueView);
        Xunit.Assert.True(Press("Close"));
        RunUntil(() => HostScene.Press("SkipResults"));
    }

    /// <summary>
    /// From the game-over results back to the main menu: closes the celebrations and claims the
    /// missions the run completed until Next shows.
    /// </summary>
    protected static void LeaveResults(Game game)
    {
        RunUntil(() =>
        {
            HostScene.Press("Close");
            HostScene.Press("Claim");
            return HostScene.Press("Next");
        });
        RunUntil(() => game.CurrentState == Game.State.MainMenu);
    }

    /// <summary>
    /// Changes the saved profile, as if earlier sessions had got there.
    /// </summary>
    protected void EditSave(Action<JsonNode> edit)
    {
        JsonNode prefs = JsonNode.Parse(File.ReadAllText(this.prefsFile));
        JsonNode settings = SavedSettings();
        edit(settings);
        prefs["UserSettings"] = settings.ToJsonString();
        File.WriteAllText(this.prefsFile, prefs.ToJsonString());
    }

    /// <summary>
    /// Puts the bundled configuration, changed by edit, on the server store; it arrives with the
    /// next cloud sync.
    /// </summary>
    protected void ServerConfiguration(Action<JsonNode> edit)
    {
        JsonNode config = JsonNode.Parse(Resources.Load<TextAsset>("Configuration").text);
        edit(config);
        JsonNode server = File.Exists(this.serverFile) ? Server() : new JsonObject();
        server["configuration"] = config;
        File.WriteAllText(this.serverFile, server.ToJsonString());
    }

    protected JsonNode SavedSettings()
    {
        return JsonNode.Parse((string)JsonNode.Parse(File.ReadAllText(this.prefsFile))["UserSettings"]);
    }

    protected JsonNode Server()
    {
        return JsonNode.Parse(File.ReadAllText(this.serverFile));
    }

    public void Dispose()
    {
        File.Delete(this.prefsFile);
        File.Delete(this.serverFile);
    }
}
