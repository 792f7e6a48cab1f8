/*
 * Main-menu tab for the daily event, drawn from game.Director.UserSettings.DailyEvent. It shows
 * the prize, the missions, the claim state and a countdown. OnInitialize stores the game and calls
 * TabShown, which checks for a day change and then redraws. Update polls for changes and refreshes
 * the timer about once a second, and DailyEventChanged causes a full redraw while the tab is
 * enabled. Claiming marks and saves the prize as claimed, then a coroutine on FiberCtrl.Pool shows
 * the reward overlays before the tab redraws and saves again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyEventTab : MainMenuTab
{
    #region Inspector

    /// <summary>
    /// The mission items shown for the daily event, for row 1,2,3 in the mission view.
    /// </summary>
    public MissionItem[] missionItems;

    /// <summary>
    /// Fed by UpdatePrizeMenu with the prize resolved through GetRealPrize.
    /// </summary>
    public DailyEventPrizeMenu prizeMenu;

    /// <summary>
    /// UpdateUI makes exactly one of these two visible, following PrizeClaimed.
    /// </summary>
    public GameObject claimedPivot;
    public GameObject notClaimedPivot;

    public UILabel endTimer;

    public GameObject claimButton;
    /// <summary>
    /// Visible only while notClaimedPivot is active, so the missions hide once the prize is
    /// claimed.
    /// </summary>
    public GameObject missionsPivot;

    /// <summary>
    /// UpdateUI copies one of these two local positions onto prizeMenu, choosing the claim location
    /// when every mission is complete.
    /// </summary>
    public Transform priceMenuLocationNoClaim;
    public Transform priceMenuLocationClaim;

    #endregion

    #region Base overrides

    /// <summary>
    /// The badge shows only when every active mission is complete and the prize is still unclaimed.
    /// </summary>
    protected override bool BadgeShouldBeShown()
    {
        return game.Director.UserSettings.DailyEvent.NeedBadge;
    }

    #endregion

    #region Private fields

    /// <summary>
    /// Blocks a second claim until the reward coroutine calls back. TabShown also resets it.
    /// </summary>
    private bool claimClicked;
    private Game game;
    /// <summary>
    /// Day count last written to the timer label; UpdateUI sets it to -1 so the next UpdateTimer
    /// always rewrites the text.
    /// </summary>
    private int lastDays;
    /// <summary>
    /// Time.time of the last poll in Update, used to run the poll about once per second.
    /// </summary>
    private float lastTime;
    #endregion

    #region Private methods

    /// <summary>
    /// The prize is marked claimed and saved before any reward view appears. The reward given is
    /// the one GetRealPrize returns from the configured tokens and the user's tokens.
    /// </summary>
    public void ClaimClicked()
    {
        if (!claimClicked)
        {
            if (game.Director.UserSettings.DailyEvent.CurrentEvent != null)
            {
                claimClicked = true;
                game.Director.UserSettings.DailyEvent.ClaimPrize();
                game.SaveUserSettings();

                DailyEventDefinition dailyEvent = game.Director.UserSettings.DailyEvent.CurrentEvent.GetRealPrize(game.Director.ConfigurationManager.Config.Tokens, game.Director.UserSettings.Tokens);
                FiberCtrl.Pool.Run(ClaimPrize(dailyEvent, delegate
                {
                    claimClicked = false;
                    UpdateUI();
                    game.SaveUserSettings();
                }));
            }
        }
    }

    /// <summary>
    /// Runs one of three branches and then calls finished. finished also runs when nothing is
    /// shown, as for an unknown token ID or an empty item list.
    /// </summary>
    private IEnumerator ClaimPrize(DailyEventDefinition dailyEvent, Action finished)
    {
        if (dailyEvent.Prize == DailyEventPrize.GearBox || dailyEvent.Prize == DailyEventPrize.SuperGearBox)
        {
            GearBoxView.BoxType boxType = dailyEvent.Prize == DailyEventPrize.GearBox ? GearBoxView.BoxType.GearBox : GearBoxView.BoxType.SuperGearBox;

            // Gear box prizes open one box per unit, each waited on until Finished. For example,
            // PrizeAmount 3 shows three boxes one after another, and 0 shows none.
            for (int i = 0; i < dailyEvent.PrizeAmount; i++)
            {
                GearBoxView view = game.GameMenu.OverlayViews.PushView<GearBoxView>();
                view.Show(boxType, null);

                while (!view.Finished)
                {
                    yield return null;
                }
            }
        }
        else if (dailyEvent.Prize == DailyEventPrize.Token)
        {
            // For token prizes, PrizeData holds the token ID, looked up among the configured
            // tokens.
            TokenDefinition tokenToGive = GetTokenFromID(dailyEvent.PrizeData);
            if (tokenToGive != null)
            {
                // Push a gear box view with the tokens
                GearBoxView view = game.GameMenu.OverlayViews.PushView<GearBoxView>();
                view.CustomTokenToGive = tokenToGive;
                view.CustomTokenAmount = dailyEvent.PrizeAmount;
                view.Show(GearBoxView.BoxType.Custom, null);
                while (!view.Finished)
                {
                    yield return null;
                }
            }
        }
        else
        {
            // Coins, bucks and the three power-up prizes become shop items, shown together in one
            // custom box.
            List<ShopItem> customList = GetShopItemListFromDailyEvent(dailyEvent);

            if (customList != null && customList.Count > 0)
            {
                // Push a gear box view with the events
                GearBoxView view = game.GameMenu.OverlayViews.PushView<GearBoxView>();
                view.CustomBoxList = customList;
                view.Show(GearBoxView.BoxType.Custom, null);
                while (!view.Finished)
                {
                    yield return null;
                }
            }
        }

        finished();
    }

    /// <summary>
    /// Returns at most one item. The list is empty for gear box prizes and for any type not matched
    /// below.
    /// </summary>
    private List<ShopItem> GetShopItemListFromDailyEvent(DailyEventDefinition dailyEvent)
    {
        List<ShopItem> shopItemToGive = new List<ShopItem>();
        switch (dailyEvent.Prize)
        {
            case DailyEventPrize.Coins:
                ShopItem coins = new ShopItem();
                coins.Type = ShopItemType.BuyCoins;
                coins.Amount = dailyEvent.PrizeAmount;
                shopItemToGive.Add(coins);
                break;

            case DailyEventPrize.Bucks:
                ShopItem bucks = new ShopItem();
                bucks.Type = ShopItemType.BuyDiamonds;
                bucks.Amount = dailyEvent.PrizeAmount;
                shopItemToGive.Add(bucks);
                break;

            case DailyEventPrize.GearBox:
                // Gearboxes and supergearboxes are handled using push views instead. 
                break;

            case DailyEventPrize.SuperGearBox:
                // Gearboxes and supergearboxes are handled using push views instead. 
                break;

            case DailyEventPrize.FinalBlast:
                ShopItem explosive = new ShopItem();
                explosive.Type = ShopItemType.FinalBlast;
                explosive.Amount = dailyEvent.PrizeAmount;
                shopItemToGive.Add(explosive);
                break;

            case DailyEventPrize.Headstart:
                ShopItem headstart = new ShopItem();
                headstart.Type = ShopItemType.Headstart;
                headstart.Amount = dailyEvent.PrizeAmount;
                shopItemToGive.Add(headstart);
                break;

            case DailyEventPrize.Shield:
                ShopItem shield = new ShopItem();
                shield.Type = ShopItemType.Shield;
                shield.Amount = dailyEvent.PrizeAmount;
                shopItemToGive.Add(shield);
                break;

            default:
                // Just an empty list
                break;
        }

        return shopItemToGive;
    }

    /// <summary>
    /// Linear search through the configured tokens that returns the first token with a matching ID,
    /// or null when there is none.
    /// </summary>
    private TokenDefinition GetTokenFromID(string id)
    {
        for (int i = 0; i < game.Director.ConfigurationManager.Config.Tokens.Count; i++)
        {
            TokenDefinition token = game.Director.ConfigurationManager.Config.Tokens[i];
            if (token.ID == id)
            {
                return token;
            }
        }

        return null;
    }

    private void HandleDailyEventChanged()
    {
        UpdateUI();
    }

    private void OnDisable()
    {
        if (game != null)
        {
            game.Director.UserSettings.DailyEvent.DailyEventChanged -= HandleDailyEventChanged;
        }
    }

    /// <summary>
    /// Subscribes only once game is set, so an enable that comes before OnInitialize adds no
    /// handler.
    /// </summary>
    private void OnEnable()
    {
        if (game != null)
        {
            game.Director.UserSettings.DailyEvent.DailyEventChanged += HandleDailyEventChanged;
        }
    }

    /// <summary>
    /// Resets the tab to its parent's origin before the first redraw.
    /// </summary>
    protected override void OnInitialize(Game game)
    {
        this.game = game;

        transform.localPosition = new Vector3(0f, 0f, 0f);

        TabShown();
    }

    /// <summary>
    /// The first time a completed but unclaimed event is seen, a message box appears and the flag
    /// is saved so it does not appear again. CheckForChanges runs before the redraw, so a new day's
    /// event is what gets drawn.
    /// </summary>
    private void TabShown()
    {
        if (game.Director.UserSettings.DailyEvent.NeedBadge && !game.Director.UserSettings.DailyEvent.DailyEventShownBefore)
        {
            game.Director.UserSettings.DailyEvent.DailyEventShownBefore = true;
            game.SaveUserSettings();
            game.GameMenu.OverlayViews.PushView<MessageBoxView>().ShowMessage(Language.Get("MESSAGE_BOX_DAILY_EVENT"), Language.Get("OK_BTN"));
        }

        game.Director.UserSettings.DailyEvent.CheckForChanges();

        UpdateUI();
        claimClicked = false;
    }

    private void Update()
    {
        // Runs only while the event has an end time, at most about once per second of game time.
        if (game != null && game.Director.UserSettings.DailyEvent.HasEndTime && Time.time - lastTime > 1f)
        {
            lastTime = Time.time;
            game.Director.UserSettings.DailyEvent.CheckForChanges();
            UpdateTimer();
        }
    }

    private void UpdateMissionItems()
    {
        for (int i = 0; i < missionItems.Length; i++)
        {
            MissionItem missionItem = missionItems[i];
            // Rows beyond the number of active missions are hidden, and missions beyond the number
            // of rows are not shown.
            bool active = i < game.Director.UserSettings.DailyEvent.Missions.ActiveMissions.Count;
            missionItem.gameObject.SetActive(active);

            if (active)
            {
                missionItem.Initialize(game, i, game.Director.UserSettings.DailyEvent.Missions.ActiveMissions[i], null, false, true);
            }
        }
    }

    private void UpdatePrizeMenu()
    {
        DailyEventDefinition dailyEvent = game.Director.UserSettings.DailyEvent.CurrentEvent;

        if (dailyEvent != null)
        {
            dailyEvent = dailyEvent.GetRealPrize(game.Director.ConfigurationManager.Config.Tokens, game.Director.UserSettings.Tokens);

            string icon = null;
            string extraInfo = null;

            if (dailyEvent.Prize == DailyEventPrize.Token)
            {
                TokenDefinition token = GetTokenFromID(dailyEvent.PrizeData);
                if (token != null)
                {
                    icon = token.Icon;
                    extraInfo = game.Director.UserSettings.Tokens.GetTokenEntityName(token);
                }
            }

            prizeMenu.UpdateUI(dailyEvent.Prize, dailyEvent.PrizeAmount, icon, extraInfo);
        }
    }

    private void UpdateTimer()
    {
        // EndTime is a local midnight, so the difference from DateTime.Now is the time left in the
        // local day.
        TimeSpan timeDiff = game.Director.UserSettings.DailyEvent.EndTime - DateTime.Now;

        int days = timeDiff.Days;
        // Once the end time has passed, the label is blanked until a poll switches the event.
        if (timeDiff.TotalSeconds < 0)
        {
            endTimer.text = string.Empty;
        }
        else
        {
            bool prizeClaimed = game.Director.UserSettings.DailyEvent.PrizeClaimed;

            // With less than a day left, the label is rewritten on every tick. For example, 5 h 3
            // min 2 s left passes 5, 3 and 2.
            if (days < 1)
            {
                endTimer.text = string.Format(Language.Get(prizeClaimed ? "DAILY_EVENT_NEXT_TIMER" : "END_TIMER"), timeDiff.Hours, timeDiff.Minutes, timeDiff.Seconds);
            }
            else if (days != lastDays)
            {
                // Keep the label from updating often
                lastDays = days;
                // Whole days are rounded up by one: 1 day and 4 hours left shows 2. The text
                // changes only when the day count changes.
                endTimer.text = string.Format(Language.Get(prizeClaimed ? "DAILY_EVENT_NEXT_TIMER_DAYS" : "END_TIMER_DAYS"), days + 1);
            }
        }
    }

    private void UpdateUI()
    {
        UpdatePrizeMenu();
        UpdateMissionItems();

        bool claimed = game.Director.UserSettings.DailyEvent.PrizeClaimed;
        bool complete = game.Director.UserSettings.DailyEvent.IsCompleted;

        // Shown whenever every mission is complete, whatever the claim state.
        claimButton.SetActive(complete);
        claimedPivot.SetActive(claimed);
        notClaimedPivot.SetActive(!claimed);
        // Reads the active flag that was just set, so the missions follow the not-claimed state.
        missionsPivot.SetActive(notClaimedPivot.activeSelf);

        UpdateBadge();
        endTimer.gameObject.SetActive(game.Director.UserSettings.DailyEvent.HasEndTime);
        // A claim or a new event redraws the timer, whatever the day count.
        lastDays = -1;
        UpdateTimer();

        prizeMenu.transform.localPosition = (complete) ? priceMenuLocationClaim.localPosition : priceMenuLocationNoClaim.localPosition;
    }

    #endregion
}
