/*
 * Drives the game through whole runs and checks the rules of play: scoring, coins, grinding,
 * deaths, continues, pausing, powerups, boosts, the tutorial, module order and spawning, and the
 * high score. StartRun boots a game and can first put a custom level made of named modules into
 * the static Game.PlayThisLevel. It records the type of every game event raised into a shared list
 * and presses Play, then Go unless the run skips boost selection. The helpers TapAt, JumpTheGap,
 * Die and EndRun run frames until the player's x position or the menus reach a target and then
 * act, so the tests chain them in play order. Dispose clears PlayThisLevel so a custom level does
 * not carry into the next test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a run and the rules it rests on. The playing level starts with the Start
/// module (-2..42: a rail at 22..32), then Flat (42..62), Gap (hole at 68..71), Powerups (76..112),
/// Letters (112..136), Ramp, CloudBridge, Enemy and Wall.
/// </summary>
public class RunTests : GameTest, IDisposable
{
    /// <summary>
    /// Set by StartRun; Player and X read through it, so neither may be used before a run is
    /// started.
    /// </summary>
    Game game;
    /// <summary>
    /// Every GameEventType raised after StartRun subscribes, in arrival order; tests only ask
    /// whether a type occurred.
    /// </summary>
    readonly List<GameEventType> events = new List<GameEventType>();

    GamePlayer Player
    {
        get { return this.game.Player; }
    }

    /// <summary>
    /// The player's world x, in the same units as the module ranges in the class summary; almost
    /// every wait and tap is keyed to it.
    /// </summary>
    float X
    {
        get { return Player.transform.position.x; }
    }

    /// <summary>
    /// Boots with a profile past its tutorial (or a new one), then plays: intro, and Go in the
    /// boost selection. With modules, the run is a level of those modules (Game.PlayThisLevel),
    /// which skips the intro, the boost selection and the tutorial.
    /// </summary>
    void StartRun(bool tutorial = false, Action<Game> setUp = null, params string[] modules)
    {
        // Seeding Unity's random stream with 7 before boot makes pool picks and spawns repeat, so
        // fixed positions such as 67.6 or the 8 coins by x 16 hold every time.
        UnityEngine.Random.InitState(7);
        if (modules.Length > 0)
        {
            Level level = ScriptableObject.CreateInstance<Level>();
            foreach (string module in modules)
            {
                // Each named module becomes its own one-item pool with Count 1, so the modules
                // play in the given order, and by the pool rules tested below the last one then
                // repeats.
                level.pools.Add(new ModulePool { Count = 1, modules = new List<ModulePoolItem> { new ModulePoolItem { module = module } } });
            }
            // Must be set before Start so the boot picks the level up; Dispose resets it.
            Game.PlayThisLevel = level;
        }
        this.game = Start();
        // Set after boot, so it overrides whatever the profile stored, and before Play, which
        // reads it.
        this.game.Director.UserSettings.TutorialActive = tutorial;
        if (setUp != null)
        {
            // Runs after boot and before Play, so changes to currency or owned boosts are seen by
            // the run; events it raises are not recorded because the handler is attached
            // afterwards.
            setUp(this.game);
        }
        this.game.Director.GameEventManager.OnEvent += (manager, type, amount, absolute, data) => this.events.Add(type);
        Assert.True(Press("Play"));
        // A tutorial or a PlayThisLevel run skips the boost view, so Go is only pressed on a
        // normal run.
        if (!tutorial && modules.Length == 0)
        {
            RunUntil(() => HostScene.Screen().Contains("OverlayViews: BoostView"));
            Assert.True(Press("Go"));
        }
    }

    void TapAt(float x)
    {
        // The tap lands on the first frame at or past x, so the real tap point can be slightly
        // beyond it.
        RunUntil(() => X >= x);
        Input.TapKey(KeyCode.Space);
    }

    /// <summary>
    /// A double jump over the hole of the Gap module.
    /// </summary>
    void JumpTheGap()
    {
        // The first jump starts just before the hole at 68..71 and the second tap, eight frames
        // later, is made in the air as the double jump; passing x 72 while still Playing shows the
        // hole was cleared.
        TapAt(67.6f);
        HostScene.RunFrames(8);
        Input.TapKey(KeyCode.Space);
        RunUntil(() => X > 72);
        Assert.Equal(Game.State.Playing, this.game.CurrentState);
    }

    void Die()
    {
        // Does not cause a death; it only waits until the run ends by itself and the continue
        // offer shows.
        RunUntil(() => this.game.GameMenu.OverlayViews.ActiveView is ContinueView);
    }

    /// <summary>
    /// Declines the continue offer, skips the results, claims finished missions and presses Next.
    /// </summary>
    void EndRun()
    {
        // Close declines the continue offer, which must leave the game in GameOver.
        Assert.True(Press("Close"));
        Assert.Equal(Game.State.GameOver, this.game.CurrentState);
        Assert.True(Press("SkipResults"));
        // Next may be blocked by mission celebrations, so up to four times it waits 30 frames and
        // tries Claim; Claim's result is ignored because there may be nothing to claim.
        for (int i = 0; i < 4 && !Press("Next"); i++)
        {
            HostScene.RunFrames(30);
            Press("Claim");
        }
        // Five frames let the switch back to the main menu finish before the state is checked.
        HostScene.RunFrames(5);
        Assert.Equal(Game.State.MainMenu, this.game.CurrentState);
    }

    [Fact]
    public void TheRunScoresDistanceCoinsAndGrindsAndADoubleJumpClearsTheGapAndTheNextRunPlaysToo()
    {
        StartRun();
        RunUntil(() => X > 16);
        Assert.Equal(8, this.game.Session.Coins);
        // Tapping at 21.5 jumps just before the Start module's rail at 22..32, so the player lands
        // on it and grinds at a height of 0.6.
        TapAt(21.5f);
        RunUntil(() => Player.IsGrinding);
        Assert.Equal(0.6f, Player.transform.position.y, 2);
        RunUntil(() => !Player.IsGrinding);
        // The rail carries coins, so the total goes from 8 to at least 16.
        Assert.True(this.game.Session.Coins >= 16);
        RunUntil(() => this.events.Contains(GameEventType.Grind));
        Assert.True(this.game.Session.GrindScore > 0);
        JumpTheGap();
        Assert.Contains((GameEventType)InternalGameEventType.DoubleJump, this.events);
        string screen = HostScene.Screen();
        Assert.Contains("MainViews: InGameUI", screen);
        Assert.Contains("Score: " + this.game.Session.ScoreDisplayValue, screen);
        Assert.Contains("Coins: " + this.game.Session.Coins, screen);
        Assert.Contains("Distance: " + this.game.Session.SkateDistanceDisplay, screen);
        Assert.True(this.game.Session.Score > this.game.Session.SkateDistanceDisplayValue);
        // A second run of the same start skates past its Start module too.
        Die();
        EndRun();
        Assert.True(Press("Play"));
        // Go is pressed as soon as the boost view accepts it, then the run must get past x 45,
        // beyond its Start module, still Playing.
        RunUntil(() => HostScene.Press("Go"));
        RunUntil(() => X > 45 || this.game.CurrentState != Game.State.Playing);
        Assert.Equal(Game.State.Playing, this.game.CurrentState);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FallingIntoTheGapEndsTheRunAndTheGameOverCreditsIt()
    {
        StartRun();
        // With no input the player falls into the Gap's hole; the first continue offer costs 2.
        RunUntil(() => this.game.CurrentState == Game.State.FallingDown);
        Die();
        Assert.Contains("Price: 2", HostScene.Screen());
        GameSession session = this.game.Session;
        Assert.True(Press("Close"));
        RunUntil(() => this.game.GameMenu.MainViews.ActiveView is GameOverView);
        Assert.True(Press("SkipResults"));
        HostScene.RunFrames(20);
        string screen = HostScene.Screen();
        Assert.Contains("Distance: " + session.SkateDistanceDisplay, screen);
        Assert.Contains("Value: " + session.FinalScoreAfterGameOverView, screen);
        Assert.Contains("Value: " + session.Coins, screen);
        Assert.Contains(GameEventType.DieAt, this.events);
        // The profile starts with 1000 coins, and the run's coins are added to it at game over.
        Assert.Equal(1000 + session.Coins, this.game.Director.UserSettings.Currency.Coins);
        Assert.Equal(session.FinalScoreAfterGameOverView, TactilePlayerPrefs.GetInt("HiScore", 0));
        Assert.Contains(Server()["leaderboards"].AsObject(), board => (int)board.Value["Player"] == session.FinalScoreAfterGameOverView);
        Press("Claim");
        // Tries Next for up to 200 frames, giving the results time to finish.
        RunUntil(() => Press("Next"), 200);
        HostScene.RunFrames(5);
        Assert.Equal(Game.State.MainMenu, this.game.CurrentState);
        Assert.Equal(1000 + session.Coins, (int)SavedSettings()["currency"]["coins"]);
        Assert.Equal(1, (int)SavedSettings()["stats"]["totalRuns"]);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PayingDiamondsOnTheContinueOfferResumesTheRun()
    {
        StartRun();
        Die();
        Assert.True(Press("Continue"));
        RunUntil(() => Player.IsFlying, 5);
        Assert.Equal(Game.State.Playing, this.game.CurrentState);
        // The profile's 5 diamonds less the first price of 2 leave 3.
        Assert.Equal(3, this.game.Director.UserSettings.Currency.Diamonds);
        Assert.Equal(1, this.game.Session.ContinuesUsed);
        float x = X;
        HostScene.RunFrames(30);
        // After the continue the player flies on: more than 8 units in 30 frames without dropping
        // below y -1.
        Assert.True(X > x + 8 && Player.transform.position.y > -1);
        Assert.Contains("MainViews: InGameUI", HostScene.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PauseShowsThePauseMenuAndResumeCountsDownBackToPlay()
    {
        StartRun();
        HostScene.RunFrames(30);
        // The x read one frame after the pause must still hold after the 30 frames that follow and
        // through the countdown.
        EngineLoop.SendApplicationPause(true);
        HostScene.RunFrames(1);
        float x = X;
        HostScene.RunFrames(30);
        EngineLoop.SendApplicationPause(false);
        HostScene.RunFrames(1);
        Assert.Contains("OverlayViews: PauseMenuView", HostScene.Screen());
        Assert.True(Press("Resume"));
        // Resume starts a three-second countdown; after 60 frames the game is still paused and x
        // has not moved.
        Assert.Contains("Seconds: 3", HostScene.Screen());
        HostScene.RunFrames(60);
        Assert.True(this.game.Paused);
        Assert.Equal(x, X);
        RunUntil(() => !this.game.Paused, 40);
        HostScene.RunFrames(2);
        Assert.True(X > x);
        Assert.Contains("OverlayViews: -", HostScene.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void EachPowerupDoesItsPartAndTheLettersStartSuperSkate()
    {
        StartRun();
        JumpTheGap();
        // The Powerups module lies at 76..112; coins are counted at x 77 so that by x 86 the
        // magnet can be shown to have pulled in exactly 5 more.
        RunUntil(() => X > 77);
        int coins = this.game.Session.Coins;
        RunUntil(() => X > 79);
        Assert.True(Player.IsPowerUpActive(PowerupType.Magnet));
        RunUntil(() => X > 86);
        Assert.Equal(coins + 5, this.game.Session.Coins);
        Assert.Contains("Multiplier: x2", HostScene.Screen());
        RunUntil(() => X > 91);
        // The shield picked up here must stop the hazard around x 91 from killing the player.
        Assert.False(Player.IsDead);
        RunUntil(() => X > 96);
        Assert.True(Player.IsFlying);
        RunUntil(() => X > 110);
        Assert.Equal(0, Player.transform.position.y, 2);
        // Each of the five powerup types was picked up exactly once.
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, Array.ConvertAll(new[] { PowerupType.Magnet, PowerupType.Score2x, PowerupType.Shield, PowerupType.Rocket, PowerupType.Cloud },
            type => this.game.Session.PowerupsPickedUp[type]));
        // The Letters module at 112..136 follows, and collecting them starts super skate.
        RunUntil(() => this.events.Contains(GameEventType.ActivateSuperSkate), 400);
        Assert.Contains("OverlayViews: SuperSkateView", HostScene.Screen());
        RunUntil(() => Player.transform.position.y > 25, 200);
        // Super skate counts as finished once the stats record it; the player then returns to the
        // ground at y 0.
        RunUntil(() => this.game.Director.UserSettings.Stats.TotalSuperSkateTimes == 1, 500);
        RunUntil(() => Player.transform.position.y == 0, 100);
        Assert.False(Player.SuperSkateModeActive);
        Assert.Equal(Game.State.Playing, this.game.CurrentState);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BoostsOwnedBeforeTheRunAreUsedAtItsStart()
    {
        StartRun(false, game =>
        {
            foreach (ShopItemType type in new[] { ShopItemType.Headstart, ShopItemType.Shield, ShopItemType.FinalBlast })
            {
                game.Director.UserSettings.Boosts.AddAmountFromShopItemType(type, 1);
            }
        });
        HostScene.RunFrames(2);
        // Two frames after Go every owned boost has an amount of 0 in the saved settings, so all
        // three were used at the start.
        Assert.All(SavedSettings()["boosts"]["entities"].AsArray(), boost => Assert.Equal(0, (int)boost["amount"]));
        Assert.Contains(GameEventType.ShieldBoostStarted, this.events);
        // The head start flies at three times the speed.
        Assert.True(Player.IsFlying);
        float x = X;
        HostScene.RunFrames(30);
        Assert.True(X - x > 11);
        // The final blast takes the fall at the gap and flies on, without the continue offer.
        RunUntil(() => this.game.CurrentState == Game.State.FallingDown, 600);
        RunUntil(() => X > 86);
        Assert.DoesNotContain(GameEventType.BuyContinue, this.events);
        Assert.Null(Player.GetActiveBoost<FinalBlastBoost>());
        // The shield takes the drone's hit and bombs it.
        Assert.Contains(this.game.LevelSpawner.GameElementSpawner.SpawnedElements, e => e is Enemy);
        // The shield's bomb removes the Enemy module's drone and adds between 100 and 130 points.
        float score = this.game.Session.Score;
        RunUntil(() => X > 90);
        Assert.DoesNotContain(this.game.LevelSpawner.GameElementSpawner.SpawnedElements, e => e is Enemy);
        Assert.InRange(this.game.Session.Score, score + 100, score + 130);
        RunUntil(() => X > 100);
        Assert.Equal(Game.State.Playing, this.game.CurrentState);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ANewProfilePlaysTheTutorialAndThenNormalRuns()
    {
        StartRun(tutorial: true);
        RunUntil(() => this.game.LevelSpawner.GameElementSpawner.CurrentModule.ID == "TutorialJump");
        Assert.False(this.game.InBoostSelectionMode);
        // A fall in the tutorial puts the player back on the roof.
        RunUntil(() => Player.transform.position.y < -5);
        RunUntil(() => Player.transform.position.y > 0.5f);
        Input.TapKey(KeyCode.Space);
        RunUntil(() => !this.game.Director.UserSettings.TutorialActive);
        Assert.False((bool)SavedSettings()["tutorialActive"]);
        // Once the tutorial ends, both in memory and in the save, the level goes on with the Gap
        // module.
        Assert.Equal("Gap", this.game.LevelSpawner.GameElementSpawner.CurrentModule.ID);
        Die();
        EndRun();
        Assert.True(Press("Play"));
        // The next run is a normal one and shows the boost view.
        RunUntil(() => HostScene.Screen().Contains("OverlayViews: BoostView"), 150);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData("Gap", Game.State.FallingDown, GameSession.GameDeathType.Falling)]
    [InlineData("CloudBridge", Game.State.FallingDown, GameSession.GameDeathType.None)]
    [InlineData("Wall", Game.State.Playing, GameSession.GameDeathType.Stumble)]
    [InlineData("Enemy", Game.State.Playing, GameSession.GameDeathType.Drone)]
    public void AFallOrASinkThroughCloudsFallsDownWhileAWallOrAnEnemyKillsInPlace(string module, Game.State state, GameSession.GameDeathType death)
    {
        // A one-module level: Gap and CloudBridge leave the game in FallingDown, while Wall and
        // Enemy end the run still in the Playing state, each with its own death type.
        StartRun(false, null, module);
        Die();
        Assert.Equal(state, this.game.CurrentState);
        Assert.Equal(death, this.game.Session.DeathType);
        EndRun();
    }

    [Fact]
    public void TheContinuePriceDoublesWithEachPaidContinueButNotWithAVideo()
    {
        StartRun(false, game => game.Director.UserSettings.Currency.Diamonds = 20, "Wall");
        // The paid continue at 2 doubles the next price to 4; the video continue does not double
        // it, so the third offer is still 4.
        int[] prices = { 2, 4, 4 };
        for (int i = 0; i < prices.Length; i++)
        {
            Die();
            Assert.Contains("Price: " + prices[i], HostScene.Screen());
            if (i < 2)
            {
                Assert.True(Press(i == 0 ? "Continue" : "Video"));
                // A continue revives the player and clears the overlay within 5 frames.
                RunUntil(() => !Player.IsDead && this.game.GameMenu.OverlayViews.ActiveView == null, 5);
            }
        }
        // 20 diamonds less the single paid price of 2 leave 18, while both continues count as
        // used.
        Assert.Equal(18, this.game.Director.UserSettings.Currency.Diamonds);
        Assert.Equal(2, this.game.Session.ContinuesUsed);
        EndRun();
    }

    [Fact]
    public void ScoreIsAPointAMetreOfOwnMovementAndOnlyABetterRunRaisesTheHighScore()
    {
        StartRun(false, null, "Flat", "Wall");
        float start = X;
        Die();
        GameSession session = this.game.Session;
        // The distance shown is the ceiling of twice the distance moved; for 10.2 units moved it
        // is ceil(20.4) = 21, and the score equals it.
        Assert.Equal(Mathf.CeilToInt(2 * (X - start)), session.SkateDistanceDisplayValue);
        Assert.Equal(session.SkateDistanceDisplayValue, session.ScoreDisplayValue);
        Assert.Equal(12, session.Coins);
        EndRun();
        int best = session.FinalScoreAfterGameOverView;
        // The final score after the game-over view exceeds the score shown during the run, and it
        // becomes the high score.
        Assert.True(best > session.ScoreDisplayValue);
        Assert.Equal(best, TactilePlayerPrefs.GetInt("HiScore", 0));
        // 1000 starting coins plus the 12 picked up on Flat.
        Assert.Equal(1012, this.game.Director.UserSettings.Currency.Coins);
        StartRun(false, null, "Wall");
        Die();
        EndRun();
        // A Wall-only run scores less, so the high score stays and no coins are added.
        Assert.Equal(best, TactilePlayerPrefs.GetInt("HiScore", 0));
        Assert.Equal(1012, (int)SavedSettings()["currency"]["coins"]);
    }

    [Fact]
    public void TheLevelFeedsItsFirstModuleFirstThenEachPoolInTurnAndRepeatsTheLastPool()
    {
        ModuleDatabase database = ScriptableObject.CreateInstance<ModuleDatabase>();
        database.modules = new List<Module>();
        foreach (string id in new[] { "A", "B", "C", "D" })
        {
            database.modules.Add(new Module { ID = id });
        }
        Func<int, string[], ModulePool> pool = (count, ids) => new ModulePool { Count = count, modules = new List<string>(ids).ConvertAll(id => new ModulePoolItem { module = id }) };
        Level level = ScriptableObject.CreateInstance<Level>();
        level.pools.Add(pool(1, new[] { "A", "B" }));
        // Count 0 and an ID missing from the database: the trace "A C D C D C D" shows the first
        // pool giving only its first module once, then the last pool repeating C and D with
        // Missing skipped.
        level.pools.Add(pool(0, new[] { "C", "Missing", "D" }));
        LevelModuleSpawner spawner = new LevelModuleSpawner();
        spawner.SetLevel(level);
        spawner.SetModuleDatabase(database);
        // Calls GetNextModule n times and joins the IDs with spaces.
        Func<int, string> next = n => string.Join(" ", Array.ConvertAll(new int[n], i => spawner.GetNextModule().ID));
        Assert.Equal("A C D C D C D", next(7));
        // Reset starts the level over at its first module.
        spawner.Reset();
        Assert.Equal("A C", next(2));
    }

    [Fact]
    public void ModulesSpawnAheadAndAreRemovedBehind()
    {
        StartRun();
        ModuleGameElementSpawner spawner = this.game.LevelSpawner.GameElementSpawner;
        List<string> modules = new List<string>();
        // Each frame records the current module when it changes and checks every spawned element
        // against the camera: its bounds centre at most 5.2 behind and its position at most 40
        // ahead; it stops at x 66, just before the hole.
        RunUntil(() =>
        {
            string id = spawner.CurrentModule.ID;
            if (modules.Count == 0 || modules[modules.Count - 1] != id)
            {
                modules.Add(id);
            }
            float camera = this.game.gameCamera.transform.position.x;
            foreach (GameElementTraits element in spawner.SpawnedElements)
            {
                Assert.InRange(element._transform.position.x + element.offsetToBoundsCenter, camera - 5.2f, float.MaxValue);
                Assert.InRange(element._transform.position.x, float.MinValue, camera + 40);
            }
            return X > 66;
        });
        Assert.Equal(new List<string> { "Start", "Flat", "Gap" }, modules);
        // By then the Start module's elements behind x 30 have been removed and elements more than
        // 8 ahead of the player exist.
        Assert.DoesNotContain(spawner.SpawnedElements, e => e.transform.position.x < 30);
        Assert.Contains(spawner.SpawnedElements, e => e.transform.position.x > X + 8);
        Assert.True(UnityEngine.Object.FindObjectsOfType<BackgroundEffect>().Length > 0);
    }

    /// <summary>
    /// Declared with new rather than override; because RunTests lists IDisposable itself, calls
    /// through the interface reach this method, which clears the static level before the base
    /// cleanup.
    /// </summary>
    public new void Dispose()
    {
        Game.PlayThisLevel = null;
        base.Dispose();
    }
}
