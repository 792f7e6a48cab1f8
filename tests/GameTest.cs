using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// Base of the tests that start the game: each test has its own save file and server store and
/// boots through the host's scene set-up, as `dotnet run --project host` does.
/// </summary>
public abstract class GameTest : IDisposable {
    protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
    protected readonly string serverFile = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N") + ".json");

    protected Game Start(int frames = 30) {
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
    protected static bool Press(string name) {
        bool pressed = HostScene.Press(name);
        HostScene.RunFrames(1);
        return pressed;
    }

    /// <summary>
    /// Runs frames until done holds, at most 2000.
    /// </summary>
    protected static void RunUntil(Func<bool> done) {
        for (int i = 0; i < 2000 && !done(); i++) {
            HostScene.RunFrames(1);
        }
        Xunit.Assert.True(done());
    }

    protected JsonNode SavedSettings() {
        return JsonNode.Parse((string)JsonNode.Parse(File.ReadAllText(this.prefsFile))["UserSettings"]);
    }

    protected JsonNode Server() {
        return JsonNode.Parse(File.ReadAllText(this.serverFile));
    }

    public void Dispose() {
        File.Delete(this.prefsFile);
        File.Delete(this.serverFile);
    }
}
