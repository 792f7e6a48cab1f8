using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop, the boost menu, the daily event, the daily login bonus, the world tour and the
/// attention hints, and the rules they rest on.
/// </summary>
public class ShopEventTravelTests : GameTest
{
    void SetPref(string key, int value)
    {
        JsonNode prefs = JsonNode.Parse(File.ReadAllText(this.prefsFile));
        prefs[key] = value;
        File.WriteAllText(this.prefsFile, prefs.ToJsonString());
    }

    static JsonNode Event(DateTime day, string mission, string prize, int amount)
    {
        return new JsonObject { ["day"] = day.Day, ["month"] = day.Month, ["year"] = day.Year, ["missionIDs"] = new JsonArray(mission), ["prize"] = prize, ["prizeAmount"] = amount, ["prizeData"] = "tok_mila" };
    }

    /// <summary>
    /// Taps the shop item with that title; the items are named in the order they are listed.
    /// </summary>
    static bool PressShopItem(Game game, string title)
    {
        MainMenuShop shop = game.GameMenu.GetView<MainMenuView>().tabs.GetTab<MainMenuShop>();
        foreach (MainMenuShopItem item in shop.GetComponentsInChildren<MainMenuShopItem>())
        {
            if (item.title.text == title)
            {
                return Press(item.name);
            }
        }
        return false;
    }

    [Fact]
    public void ShopBoxesUpgradeStoreVideoAndLink()
    {
        ServerConfiguration(c => c["shopItems"][2]["collection"] = JsonNode.Parse("[{\"Type\": \"BuyDiamonds\", \"Amount\": 2, \"probability\": 1}]"));
        Game game = Start();
        UserSettingsManager settings = game.Director.UserSettings;
        BillingStore.Requests.Clear();
        Assert.True(Press("Shop"));
        Assert.Contains("Title: Gear Box\n  Description: A random prize: coins, bucks, boosts or a board.\n  Price: 300", HostScene.Screen());

        // The gear box costs coins and gives its prize in the gear-box view.
        Assert.True(PressShopItem(game, "Gear Box"));
        HostScene.RunFrames(2);
        Assert.IsType<GearBoxView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Prize: 2 bucks", HostScene.Screen());
        Assert.Equal(700, settings.Currency.Coins);
        Assert.Equal(7, settings.Currency.Diamonds);
        Assert.True(Press("Close"));

        // The super box costs 10 diamonds: refused, the buy-currency view offered, nothing spent.
        Assert.True(PressShopItem(game, "Super Box"));
        HostScene.RunFrames(2);
        Assert.IsType<BuyCurrencyView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Equal(7, settings.Currency.Diamonds);
        Assert.True(Press("Close"));

        // A magnet upgrade: the level-up view fills the new slot; it closes once its flow is done.
        Assert.True(PressShopItem(game, "Magnet"));
        HostScene.RunFrames(2);
        Assert.Contains("Title: MAGNET upgraded!", HostScene.Screen());
        Assert.Equal(500, settings.Currency.Coins);
        HostScene.RunFrames(60);
        Assert.True(Press("Close"));
        HostScene.RunFrames(2);
        Assert.Null(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Title: Magnet\n  Price: 400", HostScene.Screen());

        // The store answers unpaid: nothing is credited.
        Assert.True(PressShopItem(game, "Handful of bucks"));
        HostScene.RunFrames(2);
        Assert.Equal(new[] { InAppProductTactileInfo.IdentifierPrefix + "bucks_small" }, BillingStore.Requests);
        Assert.Equal(7, settings.Currency.Diamonds);

        // The video pays its coins and the item is gone for today; the link item opens its page.
        Assert.True(PressShopItem(game, "Free coins"));
        HostScene.RunFrames(2);
        Assert.Equal(5600, settings.Currency.Coins);
        Assert.DoesNotContain("Free coins", HostScene.Screen());
        Assert.True(PressShopItem(game, "More games"));
        HostScene.RunFrames(2);
        Assert.Contains("web view: https://skaterunner.example/games", HostScene.Screen());

        // The like item opens its page, pays its coins and is gone from then on.
        Assert.True(PressShopItem(game, "Like us"));
        HostScene.RunFrames(2);
        Assert.Contains("web view: " + game.Director.ConfigurationManager.Config.FacebookLikeNormalUrl, HostScene.Screen());
        Assert.Equal(6100, settings.Currency.Coins);

        game = Start();
        settings = game.Director.UserSettings;
        Assert.Equal(2, settings.Powerups.GetPowerupLevel(PowerupType.Magnet));
        Assert.Equal(20f, game.Director.characterDatabase.GetPowerupValue(PowerupType.Magnet, game));
        Assert.Equal(6100, settings.Currency.Coins);
        Assert.True(Press("Shop"));
        Assert.DoesNotContain("Free coins", HostScene.Screen());
        Assert.DoesNotContain("Like us", HostScene.Screen());
        Assert.Contains("Follow us", HostScene.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void PowerupPricesGatesAndRefusals()
    {
        Start();
        EditSave(s => s["powerups"]["levels"]["Magnet"] = 6);
        Game game = Start();
        UserSettingsManager settings = game.Director.UserSettings;
        Assert.True(Press("Shop"));

        // At level 6 the gate costs 5 diamonds and no coins; passing it is the next level.
        Assert.Contains("Title: Magnet\n  Price: 5", HostScene.Screen());
        Assert.True(PressShopItem(game, "Magnet"));
        HostScene.RunFrames(2);
        Assert.Equal(0, settings.Currency.Diamonds);
        Assert.Equal(1000, settings.Currency.Coins);
        Assert.Equal(7, settings.Powerups.GetPowerupLevel(PowerupType.Magnet));
        Assert.Equal(1, settings.Powerups.GetUpgradeGate(PowerupType.Magnet));
        HostScene.RunFrames(60);
        Assert.True(Press("Close"));

        // Past the price list the last price holds; too few coins: refused, nothing spent.
        Assert.True(PressShopItem(game, "Magnet"));
        HostScene.RunFrames(2);
        Assert.Equal(200, settings.Currency.Coins);
        HostScene.RunFrames(60);
        Assert.True(Press("Close"));
        Assert.True(PressShopItem(game, "Magnet"));
        HostScene.RunFrames(2);
        Assert.IsType<BuyCurrencyView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Equal(200, settings.Currency.Coins);
        Assert.Equal(8, settings.Powerups.GetPowerupLevel(PowerupType.Magnet));
        Assert.Equal(1, (int)SavedSettings()["powerups"]["gates"]["Magnet"]);
    }

    [Fact]
    public void StoreItemsCreditOnlyWhenPaid()
    {
        ServerConfiguration(c => c["shopItems"][9]["CoinPrice"] = 100);
        Game game = Start();
        UserSettingsManager settings = game.Director.UserSettings;
        Assert.True(Press("Shop"));

        // A store item with a coin price too is paid in the store alone: unpaid, no coins go.
        Assert.True(PressShopItem(game, "Handful of bucks"));
        HostScene.RunFrames(2);
        Assert.Equal((1000, 5), (settings.Currency.Coins, settings.Currency.Diamonds));

        Assert.True(PressShopItem(game, "Remove ads"));
        HostScene.RunFrames(2);
        Assert.False(settings.PayingUser);
        BillingStore.ApproveForTest(InAppProductTactileInfo.IdentifierPrefix + "remove_ads");
        Assert.True(PressShopItem(game, "Remove ads"));
        HostScene.RunFrames(2);
        Assert.True(settings.PayingUser);
        Assert.DoesNotContain("Remove ads", HostScene.Screen());

        game = Start();
        Assert.True(game.Director.UserSettings.PayingUser);
        Assert.True(Press("Shop"));
        Assert.DoesNotContain("Remove ads", HostScene.Screen());
    }

    [Fact]
    public void DailyLoginBonusOnANewDayOnce()
    {
        // The first session stamps today, so it gets no bonus.
        Game game = Start();
        Assert.Null(game.GameMenu.OverlayViews.ActiveView);

        SetPref("DailyLoginManagerDayID", DateHelper.GetDayID() - 1);
        game = Start();
        Assert.IsType<DailyLoginBonusView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Amount: 1", HostScene.Screen());
        Assert.Equal(6, game.Director.UserSettings.Currency.Diamonds);
        DateTime nineTomorrow = DateHelper.GetLocalTimeFromDayID(DateHelper.GetDayID() + 1).AddHours(9).ToUniversalTime();
        Assert.Equal(nineTomorrow.ToUtcEpoch(), LocalNotificationManager.Scheduled["dailyLoginBonusReady"].WhenEpochSeconds, 3);
        Assert.True(Press("Close"));
        HostScene.RunFrames(2);
        Assert.Null(game.GameMenu.OverlayViews.ActiveView);

        // The same day again: no bonus, the one given is kept.
        game = Start();
        Assert.Null(game.GameMenu.OverlayViews.ActiveView);
        Assert.Equal(6, game.Director.UserSettings.Currency.Diamonds);

        // A clock turned back gives none either.
        SetPref("DailyLoginManagerDayID", DateHelper.GetDayID() + 1);
        game = Start();
        Assert.Null(game.GameMenu.OverlayViews.ActiveView);
        Assert.Equal(6, game.Director.UserSettings.Currency.Diamonds);
    }

    [Fact]
    public void BuyATravelToItThenPlayThere()
    {
        Game game = Start();
        Assert.True(Press("Travel"));
        HostScene.RunFrames(40);
        Assert.Contains("Name: Feng\n  Bucks: 3\n  Locked: Locked\n  Name: Mila\n  Locked: Locked\n  Here: You are here", HostScene.Screen());

        Assert.True(Press("BuyTheme"));
        HostScene.RunFrames(2);
        Assert.IsType<ThemeUnlockedView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Name: Rio", HostScene.Screen());
        Assert.Equal(2, game.Director.UserSettings.Currency.Diamonds);
        Assert.True(Press("Close"));
        Assert.True(Press("TravelTo"));
        HostScene.RunFrames(2);
        Assert.Equal(ThemeTypes.Rio, ThemeManager.Instance.CurrentTheme);
        Assert.Contains("Here: You are here\n  Locked: Locked\n  Name: Mila\n  Locked: Locked\n  TravelHome: Travel home", HostScene.Screen());

        game = Start();
        Assert.Equal(ThemeTypes.Rio, ThemeManager.Instance.CurrentTheme);
        Assert.True(game.Director.UserSettings.Travel.IsThemeOwned(ThemeTypes.Rio));

        // Every theme that the travel world lists can be travelled to; back in Rio for the run.
        foreach (TravelCharacter character in game.Director.travelWorld.Characters)
        {
            foreach (TravelTheme theme in character.Themes)
            {
                game.TravelToTheme(theme.ThemeType);
                HostScene.RunFrames(2);
                Assert.Equal(Game.State.MainMenu, game.CurrentState);
            }
        }
        game.TravelToTheme(ThemeTypes.Rio);
        game.Director.UserSettings.TutorialActive = false;
        Assert.True(Press("Play"));
        RunUntil(() => HostScene.Press("Go"));
        Assert.Equal(5f, game.Settings.SkateSpeed);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ThemesAndCharactersOpenWithProgressThemesCostTheirPrice()
    {
        Start();
        EditSave(s => s["travel"]["progress"] = 2);
        Game game = Start();
        Assert.True(Press("Travel"));
        HostScene.RunFrames(40);
        Assert.Contains("Name: Feng\n  Bucks: 3\n  Locked: Locked\n  Name: Mila\n  Locked: Locked", HostScene.Screen());

        // One step on, SF opens at the price of a theme the configuration does not price.
        EditSave(s => s["travel"]["progress"] = 3);
        game = Start();
        Assert.True(Press("Travel"));
        HostScene.RunFrames(40);
        Assert.Contains("Name: Feng\n  Bucks: 3\n  Bucks: 25\n  Name: Mila\n  Locked: Locked", HostScene.Screen());

        // At the end of Feng's stretch Mila is offered, also where her ranks go on from Feng's;
        // buying leads to her on the characters tab.
        EditSave(s => s["travel"]["progress"] = 7);
        game = Start();
        TravelCharacter mila = game.GameMenu.GetView<MainMenuView>().GetComponentsInChildren<TravelWorld>(true)[0].Characters[1];
        (mila.StartRank, mila.EndRank) = (10, 20);
        Assert.True(Press("Travel"));
        HostScene.RunFrames(40);
        Assert.True(Press("BuyCharacter"));
        HostScene.RunFrames(30);
        Assert.Contains("Name: MILA", HostScene.Screen());
        Assert.Contains("Coins: 500", HostScene.Screen());
    }

    [Fact]
    public void BuyAHeadStartInTheBoostMenuThenTheRunUsesIt()
    {
        Game game = Start();
        UserSettingsManager settings = game.Director.UserSettings;
        settings.TutorialActive = false;
        Assert.True(Press("Play"));
        RunUntil(() => game.GameMenu.OverlayViews.ActiveView is BoostView);
        Assert.Contains("Name: Head Start\n  Amount: 0\n  CoinPrice: 250", HostScene.Screen());

        Assert.True(Press("Boost(Clone)"));
        HostScene.RunFrames(2);
        Assert.Contains("Name: Head Start\n  Amount: 1", HostScene.Screen());
        Assert.Equal(750, settings.Currency.Coins);

        // The free video boost gives one more of a boost that is not on yet.
        Assert.True(Press("FreeBoost"));
        Assert.Equal(2, settings.Boosts.Entities.FindAll(b => b.Amount == 1 && b.IsActivated).Count);

        Assert.True(Press("Go"));
        HostScene.RunFrames(2);
        Assert.NotNull(game.Player.GetActiveBoost<HeadStartBoost>());
        Assert.Equal(2, game.Player.ActiveBoosts.Count);
        Assert.True(settings.Boosts.Entities.TrueForAll(b => b.Amount == 0));

        game = Start();
        Assert.Equal(750, game.Director.UserSettings.Currency.Coins);
        Assert.True(game.Director.UserSettings.Boosts.Entities.TrueForAll(b => b.Amount == 0));

        // With every boost in stock and on, a video has nothing left to give: no free boost.
        foreach (ShopItemType type in new[] { ShopItemType.Headstart, ShopItemType.Shield, ShopItemType.FinalBlast })
        {
            game.Director.UserSettings.Boosts.AddAmountFromShopItemType(type, 1);
        }
        game.Director.UserSettings.TutorialActive = false;
        Assert.True(Press("Play"));
        RunUntil(() => game.GameMenu.OverlayViews.ActiveView is BoostView);
        Assert.False(HostScene.Press("FreeBoost"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AttentionBadgeAndHandGoOnceMarked()
    {
        Start();
        EditSave(s => s["stats"]["totalRuns"] = 1);
        Game game = Start();

        // After a run with no powerup upgraded, the shop wants attention; opening it marks it.
        Assert.Contains("Shop: Shop\n  Badge: !", HostScene.Screen());
        Assert.True(Press("Shop"));
        Assert.DoesNotContain("Shop: Shop\n  Badge: !", HostScene.Screen());
        Assert.Contains("Message: Upgrade your powerups in the shop to make them last longer!", HostScene.Screen());
        Assert.True(Press("Button0"));
        Assert.Equal(1, (int)SavedSettings()["attention"]["attentionData"]["Powerups"]["runs"]);

        // A mission made claimable gets the hand after a while; claiming it removes the hand.
        Assert.True(PressShopItem(game, "Gear Box"));
        HostScene.RunFrames(2);
        Assert.True(Press("Close"));
        Assert.True(PressShopItem(game, "Magnet"));
        HostScene.RunFrames(60);
        Assert.True(Press("Close"));
        Assert.Contains("Characters: Characters\n  Badge: !", HostScene.Screen());
        Assert.True(Press("Characters"));
        HostScene.RunFrames(100);
        Assert.DoesNotContain("Hint: tap here", HostScene.Screen());
        HostScene.RunFrames(100);
        Assert.Contains("Claim: Claim\n  Description: Play 3 runs\n  Progress: 0/3\n  Description: Skate 50m\n  Progress: 0/50\n  Hint: tap here", HostScene.Screen());
        Assert.True(Press("Claim"));
        HostScene.RunFrames(30);
        Assert.DoesNotContain("Hint: tap here", HostScene.Screen());

        game = Start();
        Assert.DoesNotContain("Shop: Shop\n  Badge: !", HostScene.Screen());

        // From the second run on, with one board only, the boards tab wants attention.
        EditSave(s => s["stats"]["totalRuns"] = 2);
        Start();
        Assert.Contains("Boards: Boards\n  Badge: !", HostScene.Screen());
        Assert.True(Press("Boards"));
        Assert.DoesNotContain("Boards: Boards\n  Badge: !", HostScene.Screen());
        Assert.Equal(2, (int)SavedSettings()["attention"]["attentionData"]["BoardsNonePurchased"]["runs"]);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DailyEventFollowsTheDayAndResetsOnANewOne()
    {
        DateTime today = DateTime.Today;
        ServerConfiguration(c => c["dailyEvents"] = new JsonArray(Event(today.AddDays(-1), "d_runs", "Coins", 1000), Event(today, "d_coins", "GearBox", 1)));
        Start();

        // Yesterday's event was claimed and played; today's event starts afresh.
        EditSave(s =>
        {
            s["dailyEvent"]["eventID"] = DateHelper.GetDayIDFromDate(today.AddDays(-1));
            s["dailyEvent"]["claimed"] = true;
            s["dailyEvent"]["missions"]["activeMissions"] = JsonNode.Parse("[{\"id\": \"d_runs\", \"progress\": 3}]");
        });
        Game game = Start();
        DailyEventManager daily = game.Director.UserSettings.DailyEvent;
        Assert.Equal(DailyEventPrize.GearBox, daily.CurrentEvent.Prize);
        Assert.False(daily.PrizeClaimed);
        Assert.Equal("d_coins", Assert.Single(daily.Missions.ActiveMissions).ID);
        Assert.True(Press("Daily"));
        Assert.Contains("Amount: Gear Box x 1\n  Description: Pick up 100 coins\n  Progress: 0/100", HostScene.Screen());

        // Today's event claimed stays claimed the same day; a list that starts later wraps round.
        EditSave(s =>
        {
            s["dailyEvent"]["eventID"] = DateHelper.GetDayIDFromDate(today);
            s["dailyEvent"]["claimed"] = true;
        });
        ServerConfiguration(c => c["dailyEvents"] = new JsonArray(Event(today.AddDays(1), "d_runs", "Coins", 1000), Event(today.AddDays(2), "d_runs", "Bucks", 5), Event(today, "d_coins", "GearBox", 1)));
        game = Start();
        daily = game.Director.UserSettings.DailyEvent;
        Assert.Equal(DailyEventPrize.GearBox, daily.CurrentEvent.Prize);
        Assert.True(daily.PrizeClaimed);

        // A configuration that lists no events keeps the event the player has.
        ServerConfiguration(c => c["dailyEvents"] = new JsonArray());
        game = Start();
        Assert.Empty(game.Director.ConfigurationManager.Config.DailyEvents);
        Assert.NotNull(game.Director.UserSettings.DailyEvent.CurrentEvent);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void DailyEventMissionsTokensFromARunAndThePrizeOnce()
    {
        ServerConfiguration(c => c["dailyEvents"] = new JsonArray(Event(DateTime.Today, "d_spend", "Token", 2)));
        Game game = Start();
        UserSettingsManager settings = game.Director.UserSettings;
        Assert.True(Press("Daily"));
        Assert.Contains("Amount: 2 tokens for Mila\n  Description: Spend 300 coins\n  Progress: 0/300", HostScene.Screen());
        Assert.DoesNotContain("ClaimPrize", HostScene.Screen());

        // Spending 300 coins completes the event's mission.
        Assert.True(Press("Shop"));
        Assert.True(PressShopItem(game, "Gear Box"));
        HostScene.RunFrames(2);
        Assert.True(Press("Close"));

        // A run picks up one of the tokens the prize is made of; back in the menu the daily tab
        // shows its badge and, once, a message.
        PlayRunToResults(game);
        LeaveResults(game);
        TokenDefinition mila = game.Director.ConfigurationManager.Config.Tokens[0];
        Assert.Same(mila, settings.Tokens.TokenPickedUp);
        Assert.Contains("Daily: Daily\n  Badge: !", HostScene.Screen());
        Assert.True(Press("Daily"));
        MessageBoxView message = Assert.IsType<MessageBoxView>(game.GameMenu.OverlayViews.ActiveView);
        // A second message box while this one shows is a copy, placed under the UI root too.
        MessageBoxView copy = game.GameMenu.OverlayViews.PushView<MessageBoxView>();
        Assert.NotSame(message, copy);
        Assert.Same(message.transform.parent, copy.transform.parent);
        game.GameMenu.OverlayViews.PopView();
        Assert.True(Press("Button0"));
        Assert.Contains("ClaimPrize: Claim", HostScene.Screen());

        // The prize: two more tokens make three, which unlock Mila.
        Assert.True(Press("ClaimPrize"));
        HostScene.RunFrames(2);
        Assert.IsType<GearBoxView>(game.GameMenu.OverlayViews.ActiveView);
        Assert.Contains("Prize: 2 tokens for Mila", HostScene.Screen());
        Assert.True(Press("Close"));
        HostScene.RunFrames(2);
        Assert.Contains("Claimed: Prize claimed", HostScene.Screen());
        Assert.DoesNotContain("ClaimPrize", HostScene.Screen());
        Assert.DoesNotContain("Daily: Daily\n  Badge: !", HostScene.Screen());

        game = Start();
        settings = game.Director.UserSettings;
        Assert.True(settings.DailyEvent.PrizeClaimed);
        Assert.True(settings.Tokens.IsTokenUnlocked(mila));
        Assert.Equal(2, settings.Characters.Entities.Count);
        Assert.True(Press("Daily"));
        Assert.Contains("Claimed: Prize claimed", HostScene.Screen());
        Assert.DoesNotContain("ClaimPrize", HostScene.Screen());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
