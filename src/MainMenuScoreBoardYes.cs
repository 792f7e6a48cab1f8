/*
 * Shows a leaderboard in a virtual scroll list whose rows are filled on demand from a score-sorted
 * user list, with an optional empty slot for an invite button and a countdown to a competition
 * end. Initialize must run first: it creates the list and hooks the row callbacks. UpdateList
 * sorts users lowest score first, inserts the placeholder, rebuilds the list, scrolls to the local
 * user and feeds the next-player-to-beat panel. ItemCreated then turns each list index into a
 * displayed rank, and Update refreshes the timer label about once a second.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MainMenuScoreBoardYes : MonoBehaviour
{
    public UIScrollableHorizontalPanelBase scrollPanel;
    public UILabel endTimer;
    public TimerDelegate EndTimerFunction;
    public GetScoreFromUserDelegate GetScoreFunction;
    public GetPlacementPrize GetPlacementFunction;
    public IsLocalUserDelegate IsLocalUser;

    public delegate DateTime TimerDelegate();

    public delegate CloudScore GetScoreFromUserDelegate(CloudUser user);

    public delegate CompetitionPlacementPrize GetPlacementPrize(int placement);

    public delegate bool IsLocalUserDelegate(CloudUser user);

    public ScoreBoardNextPlayerToBeat nextPlayerToBeat;

    /// <summary>
    /// Sorted ascending by score, so the top player is the last entry; after UpdateList it may hold
    /// one null placeholder at InviteButtonIndex.
    /// </summary>
    List<CloudUser> usersInList;
    Vector2? rememberedScrollOffset;
    int localUserIndex;

    GameObject itemPrefab;
    int lastDays;

    VirtualScrollList virtualScrollList;

    /// <summary>
    /// Number of players shown above the invite slot; a negative value means no slot is inserted.
    /// </summary>
    public int InviteButtonPositionFromTop = -1;
    /// <summary>
    /// Index of the null placeholder in usersInList, or -1 when there is none.
    /// </summary>
    int InviteButtonIndex;

    Game game;

    public void Initialize(Game game, GameObject itemPrefab)
    {
        this.game = game;

        itemPrefab.SetActive(false);

        rememberedScrollOffset = null;

        // -1 matches no day count, so the first day-format update always writes the label.
        lastDays = -1;
        lastTime = 0;

        endTimer.text = string.Empty;

        usersInList = new List<CloudUser>();
        localUserIndex = -1;

        this.virtualScrollList = new VirtualScrollList();
        this.virtualScrollList.Initialize(this.scrollPanel, itemPrefab, 1);
        this.virtualScrollList.ElementCreated = ItemCreated;
        this.virtualScrollList.ElementDeleted = ItemDeleted;
    }

    /// <summary>
    /// Called by the virtual list for each row it shows; index is a position in usersInList.
    /// </summary>
    void ItemCreated(GameObject gameObject, int index)
    {
        if (index < 0 || index >= usersInList.Count)
        {
            return;
        }

        var cloudUser = usersInList[index];
        
        // The invite slot gets its colliders enabled like any row but receives no player data.
        if (cloudUser == null && index != InviteButtonIndex)
        {
            return;
        }
        
        var colliders = gameObject.GetComponentsInChildren<Collider>(true);
        foreach (var collider in colliders)
        {
            collider.enabled = true;
        }
        
        // Ranks count down from the end of the list. With 5 users and InviteButtonPositionFromTop
        // 2 the slot sits at index 3 of 6 entries: index 5 gets reverseRank 0 (rank 1), index 4
        // gets rank 2, and index 2 gets 3, less one for the slot above it, so rank 3.
        var reverseRank = usersInList.Count - index - 1;
        var mainMenuScoreboardItem = gameObject.GetComponent<MainMenuScoreBoardItem>();
        var itemTransform = mainMenuScoreboardItem.transform;
        itemTransform.localScale = Vector3.one;

        if (index != InviteButtonIndex)
        {
            if (index < InviteButtonIndex && InviteButtonIndex >= 0)
            {
                reverseRank--;
            }

            mainMenuScoreboardItem.Initialize(game, cloudUser, GetScoreFunction(cloudUser), game.Director.FacebookClient, true);
            mainMenuScoreboardItem.SetRank(reverseRank + 1, IsLocalUser != null && IsLocalUser(cloudUser));
            if (GetPlacementFunction != null)
            {
                // The prize lookup takes a zero-based placement, one less than the shown rank.
                mainMenuScoreboardItem.UpdatePrizeUI(GetPlacementFunction(reverseRank));
            }
            else
            {
                mainMenuScoreboardItem.HidePrizeUI();
            }
        }
    }

    void ItemDeleted(GameObject gameObject, int index)
    {
        return;
    }

    float lastTime;

    void Update()
    {
        // lastTime is in Time.time seconds, so the label is recomputed at most about once a second
        // and only while an end time source is set.
        if (EndTimerFunction != null && Time.time - lastTime > 1.0f)
        {
            lastTime = Time.time;
            UpdateTimer();
        }
    }

    public void UpdateList(List<CloudUser> allUsers)
    {
        // While the panel is inactive the call is dropped entirely and the old list stays.
        if (scrollPanel.gameObject.activeSelf)
        {
            if (usersInList.Count > 0)
            {
                this.rememberedScrollOffset = scrollPanel.ScrollRoot.localPosition;
            }

            usersInList.Clear();

            usersInList.AddRange(allUsers);

            // Users without a score count as 0. Equal scores sort by name in reverse, and since
            // ranks count from the end, the alphabetically earlier name ranks higher.
            // GetScoreFunction must be set before this call.
            usersInList.Sort((CloudUser a, CloudUser b) =>
            {
                CloudScore scoreA = GetScoreFunction(a);
                CloudScore scoreB = GetScoreFunction(b);
                int mainScoreA = scoreA != null ? scoreA.Score : 0;
                int mainScoreB = scoreB != null ? scoreB.Score : 0;
                if (mainScoreA != mainScoreB)
                {
                	return mainScoreA.CompareTo(mainScoreB);
                }
                return b.DisplayName.CompareTo(a.DisplayName);
            });
            
            if (InviteButtonPositionFromTop >= 0)
            {
                if (InviteButtonPositionFromTop < usersInList.Count)
                {
                    // Counted before the placeholder is inserted: 5 users and a value of 2 give
                    // index 3, leaving the top two players above the slot. A value at or beyond
                    // the user count puts the slot at the very bottom.
                    InviteButtonIndex = usersInList.Count - InviteButtonPositionFromTop;
                }
                else
                {
                    InviteButtonIndex = 0;
                }

                usersInList.Insert(InviteButtonIndex, null);
            }
            else
            {
                InviteButtonIndex = -1;
            }
            
            if (null != scrollPanel.ScrollRoot)
            {
                scrollPanel.ScrollRoot.localScale = Vector3.one;

                virtualScrollList.Clear();
                virtualScrollList.SetItemsCount(usersInList.Count);

                virtualScrollList.ScrollToTop();
            }

            // Only try to update user placement if IsLocalUser was set
            if (IsLocalUser != null)
            {
                localUserIndex = -1;
                // The null placeholder is also passed to IsLocalUser, so the delegate has to
                // accept null. The first match wins, and scrolling to it overrides the earlier
                // ScrollToTop.
                for (int i = 0; i < usersInList.Count; i++)
                {
                    if (IsLocalUser(usersInList[i]))
                    {
                        this.virtualScrollList.ScrollToIndex(i);
                        localUserIndex = i;
                        break;
                    }
                }

                // Update nextPlayerToBeat
                if (localUserIndex != -1 && nextPlayerToBeat != null)
                {
                    // The next player to beat is the entry one higher in score, which sits at the
                    // next index, past the invite placeholder; the top player has none.
                    int nextPlayerIdx = localUserIndex + 1 == InviteButtonIndex ? localUserIndex + 2 : localUserIndex + 1;
                    // False when the local user is already on top: localUserIndex = Count - 1
                    // gives nextPlayerIdx = Count.
                    bool showNextPlayerToBeat = nextPlayerIdx < usersInList.Count;
                    nextPlayerToBeat.gameObject.SetActive(showNextPlayerToBeat);
                    if (showNextPlayerToBeat)
                    {
                        CloudUser userToBeat = usersInList[nextPlayerIdx];
                        nextPlayerToBeat.UpdateUI(userToBeat, GetScoreFunction(userToBeat), game.Director.FacebookClient);
                    }
                }
            }
        }
    }

    void UpdateTimer()
    {
        // EndTimerFunction must return a UTC time, since the result is compared against
        // DateTime.UtcNow.
        TimeSpan timeLeft = EndTimerFunction() - DateTime.UtcNow;
        int days = timeLeft.Days;
        
        // Reset if timer is over
        if (timeLeft.TotalSeconds < 0)
        {
            endTimer.text = string.Empty;
        }
        else if (days < 1)
        {
            // With less than a day left, hours, minutes and seconds are rewritten on every tick.
            endTimer.text = string.Format(Language.Get("END_TIMER"), timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
        }
        else if (days != lastDays)
        {
            // Whole days are rounded up for display and written only when the count changes: 2
            // days 5 hours left shows 3.
            lastDays = days;
            endTimer.text = string.Format(Language.Get("END_TIMER_DAYS"), (days) + 1);
        }
    }

    public int LocalUserPlacement
    {
        get
        {
            // Returns a zero-based place with the top at 0, or -1 before Initialize or when the
            // last UpdateList found no local user.
            if (usersInList == null)
            {
                return -1;
            }

            // Example: 6 entries with the slot at 3 and the local user at 2 give 6 - 1 - 2 - 1 =
            // 2, third place.
            if (localUserIndex == -1)
            {
                return -1;
            }

            // UsersInList are ordered smallest to
            // biggest; an invite placeholder above the local user is no player
            return usersInList.Count - 1 - localUserIndex - (localUserIndex < InviteButtonIndex ? 1 : 0);
        }
    }
}
