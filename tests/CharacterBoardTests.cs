/*
 * Drives the game through HostScene by pressing named on-screen controls, running frames and
 * reading the screen text, to check missions and ranks, characters and outfits, boards and their
 * upgrades, the rank gate and the spin wheel. Two tests call MissionManager and SpinWheelManager
 * directly instead. Each Start loads the game from this test's own save file, so a second Start
 * within a test shows what the first session saved, and EditSave changes that save in between. The
 * coin counts traced below rest on a fresh profile holding 1000 coins, as the refused outfit
 * purchase confirms.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Missions, characters, boards and the spin wheel, and the rules they rest on.
/// </summary>
public class CharacterBoardTests : GameTest
{
    /// <summary>
    /// The 30 extra frames after the skip let the results screen, with its mission list, show
    /// before the caller reads it.
    /// </summary>
    static void PlayRun(Game game)
    {
        PlayRunToResults(game);
        HostScene.RunFrames(30);
    }

    [Fact]
    public void ARunCompletesAMissionThenClaimAndSkipsRankUp()
    {
        Game game = Start();
        UserSettingsManager settings = game.Director.UserSettings;

        PlayRun(game);
        // One run into the gap is enough: the results list the Skate 50m mission at its goal with
        // a Claim button.
        Assert.Contains("Description: Skate 50m\n  Progress: 50/50\n  Claim: Claim", HostScene.Screen());
        Assert.True(Press("Claim"));
        HostScene.RunFrames(30);
        Assert.True(Press("Next"));
        HostScene.RunFrames(30);
        Assert.Equal(Game.State.MainMenu, game.CurrentState);
        // Back on the main menu the claimed mission is followed by Play 3 runs, already at 1/3
        // from this run, with a skip price of 250.
        Assert.Contains("Description: Play 3 runs\n  Progress: 1/3\n  Price: 250", HostScene.Screen());
        Assert.Contains("Description: Skate 50m\n  Progress: 50/50\n  Outfits", HostScene.Screen());
        Assert.Equal(1, settings.Missions.MissionProgress);
        // Coins are read after the claim so that the check below counts only what the two skips
        // cost.
        int coins = settings.Currency.Coins;

        // Two skips for coins finish the rank: the rank-up message, then the next missions.
        Assert.True(Press("Skip"));
        HostScene.RunFrames(30);
        Assert.True(Press("Skip"));
        HostScene.RunFrames(30);
        Assert.Equal(coins - 500, settings.Currency.Coins);
        Assert.IsType<MessageBoxView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Message: Feng reached rank 2!", HostScene.Screen());
        // Dismissing the rank-up message lets the rank-2 missions appear, which takes the longer
        // wait.
        Assert.True(Press("Button0"));
        HostScene.RunFrames(40);
        Assert.Contains("Rank: 2\n  Description: Collect the daily login bonus", HostScene.Screen());

        game = Start();
        // The stored rank is 1 while the screen showed Rank: 2, so the screen shows one more than
        // the saved rank; saved 25 shows as Rank: 26 further down.
        Assert.Equal(1, game.Director.UserSettings.Characters.Current.Rank);
        // The missions shown after the rank-up are the ones restored by the restart.
        Assert.Equal(new[] { "m_loginbonus", "m_pickupcoin", "m_score" }, game.Director.UserSettings.Missions.ActiveMissions.ConvertAll(m => m.ID));
        Assert.Equal(1, game.Director.UserSettings.Travel.Progress);
        // Read straight from the save file: after this start the first saved active mission
        // already holds progress 1.
        Assert.Equal(1, (int)SavedSettings()["achievements"]["activeMissions"][0]["progress"]);
        // The test also fails if EngineLoop.Exceptions gathered anything during these frames.
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BuyACharacterThenEquipAndBuyOutfits()
    {
        Game game = Start();
        UserSettingsManager settings = game.Director.UserSettings;

        // Next pages from Feng to Mila, who is not owned yet, so her card offers Buy and no Play.
        Assert.True(Press("Next"));
        Assert.Contains("Name: MILA", HostScene.Screen());
        Assert.DoesNotContain("Play: Play", HostScene.Screen());
        Assert.True(Press("Buy"));
        HostScene.RunFrames(2);
        Assert.IsType<CharacterBoughtView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Name: Mila", HostScene.Screen());
        // Mila costs 500, so 1000 starting coins leave 500.
        Assert.Equal(500, settings.Currency.Coins);
        Assert.True(Press("Close"));
        HostScene.RunFrames(2);
        Assert.Null(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Play: Play", HostScene.Screen());
        // Buying makes Mila the current character straight away.
        Assert.Equal("Mila", settings.Characters.Current.Definition.Name);

        // Back to Feng: wear the free Sport outfit, then buy the Gold one, which is worn at once.
        Assert.True(Press("Prev"));
        Assert.True(Press("Outfits"));
        // The Gold card shows its 300-coin price; the first Equip wears Sport, and BuyButton buys
        // Gold, so 500 - 300 leaves 200.
        Assert.Contains("Name: Gold\n  Coins: 300", HostScene.Screen());
        Assert.True(Press("Equip"));
        Assert.Contains("Name: Sport\n  Equipped: Equipped", HostScene.Screen());
        Assert.True(Press("BuyButton"));
        HostScene.RunFrames(15);
        Assert.Contains("Name: Gold\n  Equipped: Equipped", HostScene.Screen());
        Assert.Equal(200, settings.Currency.Coins);

        game = Start();
        Character feng = game.Director.UserSettings.Characters.Current;
        Assert.Equal("Feng", feng.Definition.Name);
        // Gold is saved as outfit ID 2, and paging back to Feng made him the current character
        // again.
        Assert.Equal(2, feng.CurrentOutfitID);
        // Two characters are owned: Feng and the bought Mila.
        Assert.Equal(2, game.Director.UserSettings.Characters.Entities.Count);
        Assert.Equal(200, game.Director.UserSettings.Currency.Coins);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OutfitsNeedTheirRankAndAFreeRankOutfitIsClaimedWhenReached()
    {
        Start();
        Press("Outfits");
        // Pro needs rank 2: buying it is refused with the rank message.
        Assert.Contains("Name: Pro\n  Level: 2", HostScene.Screen());
        // The refused purchase costs nothing, as the unchanged 1000 coins show.
        Assert.True(Press("BuyButton 2"));
        Assert.IsType<MessageBoxView>(HostScene.Game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Message: Reach rank 2 to buy this outfit.", HostScene.Screen());
        Assert.Equal(1000, HostScene.Game.Director.UserSettings.Currency.Coins);

        // Saved rank 1 shows as rank 2, the level Pro asks for; EditSave needs the save the first
        // Start wrote, and the next Start loads the edited one.
        EditSave(s => s["characters"]["entities"][0]["rank"] = 1);
        Start();
        Press("Outfits");
        Assert.Contains("Name: Pro\n  Equip: Equip", HostScene.Screen());
        // Pro now offers Equip instead of a price, and Feng's saved outfit list reads [0,1,2,3].
        Assert.Equal("[0,1,2,3]", SavedSettings()["characters"]["entities"][0]["outfits"].ToJsonString());
    }

    [Fact]
    public void BuyEquipUpgradeBoardsAndGetTheLoginBoardOnce()
    {
        Game game = Start();
        BoardManager boards = game.Director.UserSettings.Boards;

        Assert.True(Press("Boards"));
        // Each category shows boards owned over boards in it: the starter alone makes Newbie 1/2.
        Assert.Contains("Category(Clone): Newbie 1/2\n  Category(Clone): Social 0/1", HostScene.Screen());
        Assert.Contains("Name: Classic", HostScene.Screen());
        // Board(Clone) 2 selects the second board card, which the next line shows is Street Pro.
        Assert.True(Press("Board(Clone) 2"));
        Assert.Contains("Name: Street Pro", HostScene.Screen());
        Assert.True(Press("Buy"));
        HostScene.RunFrames(2);
        Assert.IsType<BoardBoughtView>(game.GameMenu.OverlayViews.ActiveView);
        // Street Pro costs 500, so 1000 leaves 500.
        Assert.Equal(500, game.Director.UserSettings.Currency.Coins);
        Assert.True(Press("Close"));
        HostScene.RunFrames(2);
        // The bought board is equipped at once and completes Newbie at 2/2.
        Assert.Equal("Street Pro", boards.Current.Definition.Name);
        Assert.Contains("Title: Newbie Boards 2/2", HostScene.Screen());

        // Equip the starter again and upgrade it: the level-up view counts its bonus up.
        Assert.True(Press("Board(Clone) 1"));
        Assert.True(Press("Equip"));
        Assert.Equal("Classic", boards.Current.Definition.Name);
        // The 45 frames let the level-up view finish before its text is read; the upgrade costs
        // 100, so 500 leaves 400.
        Assert.True(Press("Upgrade"));
        HostScene.RunFrames(45);
        Assert.IsType<BoardLevelUpView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Level: 2\n  Name: Classic", HostScene.Screen());
        Assert.Contains("BoardValue: 10%", HostScene.Screen());
        Assert.Equal(400, game.Director.UserSettings.Currency.Coins);
        Assert.True(Press("Close"));
        HostScene.RunFrames(2);
        Assert.Contains("Bonus: 20% SCORE\n  Level: 2", HostScene.Screen());

        // The info box offers no login of its own; logging in gives the Social Blast board, once.
        Assert.True(Press("Category(Clone) 2"));
        Assert.DoesNotContain("Log in for a free board", HostScene.Screen());
        // The login grants the board after a few frames, making Social 1/1 and three boards owned.
        Assert.True(Press("FacebookLogin"));
        HostScene.RunFrames(5);
        Assert.Contains("Category(Clone): Social 1/1", HostScene.Screen());
        Assert.Equal(3, boards.Entities.Count);

        game = Start();
        boards = game.Director.UserSettings.Boards;
        // Boards are saved in the order they were got: starter, bought, then login.
        Assert.Equal(new[] { "classic", "streetpro", "socialblast" }, boards.Entities.ConvertAll(b => b.Definition.ID));
        // Saved level 1 was shown as Level: 2, so board levels, like ranks, show one higher than
        // stored.
        Assert.Equal(1, boards.Current.Level);
        Assert.Equal("Classic", boards.Current.Definition.Name);

        // The next run counts the upgraded starter (10%) and the other score board (10%).
        PlayRun(game);
        Assert.Contains("Bonus: +20% Score\n  Board: Newbie", HostScene.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Runs frames until the wheel has stopped and granted its prize (its close button shows).
    /// </summary>
    static void SpinAndStop(Game game)
    {
        SpinTheWheelView view = Assert.IsType<SpinTheWheelView>(game.GameMenu.OverlayViews.ActiveView);
        // Before any tap the wheel keeps its close button hidden; the tap starts the spin, and up
        // to 900 frames are allowed for it to stop.
        HostScene.RunFrames(3);
        Assert.False(view.closeButton.activeSelf);
        Input.TapMouseButton(0);
        RunUntil(() => view.closeButton.activeSelf, 900);
    }

    [Fact]
    public void TheFirstSpinOfTheNewbieWheelWinsANewBoard()
    {
        Game game = Start();
        Press("Boards");
        // The spin costs the 200 shown, leaving 800 of the 1000 coins.
        Assert.Contains("Label: Win a board!\n  Coins: 200", HostScene.Screen());
        Assert.True(Press("Spin"));
        SpinAndStop(game);
        // The open wheel takes the taps: the boards tab's Spin under it is out of reach.
        Assert.False(Press("Spin"));
        Assert.Equal(800, game.Director.UserSettings.Currency.Coins);
        // The guaranteed first Newbie spin gives the one Newbie board not yet owned, Street Pro.
        Assert.Contains("Prize: Street Pro", HostScene.Screen());
        Assert.True(Press("Close"));
        HostScene.RunFrames(2);
        Assert.Null(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Name: Street Pro", HostScene.Screen());
        // The won board is equipped, and with the guarantee spent the label changes to Try your
        // luck!
        Assert.Contains("Label: Try your luck!", HostScene.Screen());

        game = Start();
        Assert.Equal("Street Pro", game.Director.UserSettings.Boards.Current.Definition.Name);
        // The saved Newbie history has bc at 0 after the board prize.
        Assert.Equal(0, (int)SavedSettings()["spinWheel"]["wheelHistories"]["Newbie"]["bc"]);
    }

    [Fact]
    public void MissionsAreChosenByOrderAndEvaluatorAndStartOverWhenAllAreDone()
    {
        var database = ScriptableObject.CreateInstance<MissionDatabase>();
        database.missions.Add(new MissionDefinition { ID = "c", Objective = GameEventType.CoinsSpend, Goal = 10, Order = 3 });
        database.missions.Add(new MissionDefinition { ID = "a", Objective = GameEventType.GameStarted, Goal = 2, Order = 1, acrossSessions = true });
        // daily has no Order set; Begin leaves it out of the active set.
        database.missions.Add(new MissionDefinition { ID = "daily", Objective = GameEventType.GameStarted, Goal = 1 });
        database.missions.Add(new MissionDefinition { ID = "b", Objective = GameEventType.BuyCharacter, Data = "Mila", Goal = 1, Order = 2 });
        database.missions.Add(new MissionDefinition { ID = "d", Objective = GameEventType.MeterSkated, Goal = 100, Order = 4 });
        var events = new GameEventManager();
        var manager = new MissionManager();
        manager.SetDatabaseAndEventManager(database, events);

        manager.Begin();
        // Begin activates a, b and c (orders 1 to 3) but not d (order 4); sorting the IDs keeps
        // the check independent of the list's order.
        Assert.Equal(new[] { "a", "b", "c" }, manager.ActiveMissions.ConvertAll(m => m.ID).OrderBy(id => id));
        events.FireEvent(GameEventType.GameStarted);
        Assert.False(manager.AnyUnclaimedMissions());
        // a needs two game starts: the first leaves it at 1/2 with nothing to claim, the second
        // completes it.
        events.FireEvent(GameEventType.GameStarted);
        Assert.True(manager.AnyUnclaimedMissions());

        // All three done: the next pick skips what the evaluator rejects, and once nothing is left
        // the completed ones come round again.
        foreach (Mission mission in manager.ActiveMissions.ToArray())
        {
            manager.ResolveMission(mission);
        }
        manager.MissionEvaluator = definition => definition.Objective != GameEventType.BuyCharacter;
        // d, the one ordered mission never completed, comes first; then completed missions come
        // round again by Order, a before c, while b is rejected.
        Assert.Equal("d", manager.CreateMission().ID);
        Assert.Equal("a", manager.CreateMission().ID);
        Assert.Equal("c", manager.CreateMission().ID);

        // Once every mission left is active or rejected, even with the completions cleared, the
        // call returns no mission.
        var next = System.Threading.Tasks.Task.Run(() => manager.CreateMission());
        Assert.True(next.Wait(5000));
        Assert.Null(next.Result);
    }

    [Fact]
    public void RankGateStopsRankingUntilItIsBoughtWithCoinsOrDiamonds()
    {
        Start();
        EditSave(s => s["characters"]["entities"][0]["rank"] = 25);
        Game game = Start();
        // Saved rank 25 shows as Rank: 26, where the gate offers to unlock more ranks.
        Assert.Contains("Rank: 26", HostScene.Screen());
        Assert.Contains("Description: Unlock 25 more ranks to keep ranking up.\n  Count: +25\n  UnlockCoins: 1K\n  Or: or\n  UnlockBucks: 10", HostScene.Screen());

        Assert.True(Press("UnlockCoins"));
        // Unlocking with coins spends the 1K price, all 1000 starting coins, and the button
        // disappears.
        Assert.Equal(0, game.Director.UserSettings.Currency.Coins);
        Assert.DoesNotContain("UnlockCoins", HostScene.Screen());
        // 25 ranks reached plus 25 bought gives the saved maxRank of 50.
        Assert.Equal(50, (int)SavedSettings()["characters"]["entities"][0]["maxRank"]);
    }

    [Fact]
    public void ABoardPastItsLastUpgradePriceOffersNoUpgrade()
    {
        Game game = Start();
        Press("Boards");
        // The starter is common: 100 coins, then 200, then it is maxed out.
        for (int i = 0; i < 2; i++)
        {
            Assert.True(Press("Upgrade"));
            HostScene.RunFrames(2);
            Press("Close");
        }
        // The two upgrades cost 100 + 200 = 300, leaving 700; with no third price there is no
        // Upgrade control, so the press finds nothing.
        Assert.Equal(700, game.Director.UserSettings.Currency.Coins);
        Assert.False(Press("Upgrade"));
    }

    [Fact]
    public void TheWheelGuaranteesABoardAfterEnoughBlanksInARow()
    {
        var history = new SpinWheelManager();
        // A new "Newbie" wheel guarantees its first spin; other wheels need blanks first, two
        // plus one for each board of the category owned.
        Assert.True(history.IsBoardGuaranteed("Newbie", 1));
        Assert.False(history.IsBoardGuaranteed("Rio", 0));
        history.AddPrize("Rio", true);
        history.AddPrize("Rio", true);
        // Two blanks reach Rio's threshold of two when no Rio board is owned; with one owned the
        // threshold is three.
        Assert.True(history.IsBoardGuaranteed("Rio", 0));
        Assert.False(history.IsBoardGuaranteed("Rio", 1));
        history.AddPrize("Rio", false);
        // After a board prize, passed as false, Rio is no longer guaranteed.
        Assert.False(history.IsBoardGuaranteed("Rio", 0));
        history.AddPrize("Newbie", false);
        // The Newbie first-spin guarantee is gone once that wheel has a prize, and a null category
        // gives false.
        Assert.False(history.IsBoardGuaranteed("Newbie", 1));
        Assert.False(history.IsBoardGuaranteed(null, 0));
    }
}
