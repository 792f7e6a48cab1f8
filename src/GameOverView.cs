/*
 * Runs the end-of-run results screen: it shows the run's base score and coins, animates a rank
 * bonus and then a board bonus into those totals, and commits the final numbers to local prefs,
 * tournaments, leagues, leaderboards, stats and analytics. It then slides in the mission panel and
 * reveals the Next button. The whole sequence is one coroutine, Flow, on a manually stepped Fiber
 * that Update advances every frame. Initialize must run before Begin, because it supplies the game
 * and the fiber that Enable and Flow use. SkipClicked sets a flag that SkippableCompound reads to
 * fast-forward the bonus animations. Either Next handler stops the flow, destroys the board model
 * and hands off to WaitForFadeOut, which returns to the main menu.
 */
using Fibers;
using FullSerializer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameOverView : View, IGameView
{
    /// <summary>
    /// Each rank adds 10% of the base score, so rank 3 gives +30%. The same 0.1 is also the step
    /// that the "10" abilities add in GetCoinModifier and GetScoreModifier.
    /// </summary>
    public const float ScoreMultiplierPerRank = 0.1f;

    public UILabel scoreLabel;

    public UILabel coinsLabel;

    public UILabel distanceLabel;

    public GameObject nextButton;

    public MissionPanel missionPanel;

    public GameObject currencyBar;

    public Transform currencyBarStart;

    public Transform currencyBarEnd;

    public Transform scoreBouncePivot;

    public Transform coinBouncePivot;

    public AnimationCurve bounceCurve;

    public Transform rankBar;

	public Transform rankPivot;

	public UILabel rankLabel;

	public UILabel rankBarLabel;

	public Transform barRightPosition;

    public Transform boardBar;

    public Transform boardPivot;

    public UILabel boardBarLabel;

    public UILabel boardBarBoardLabel;

    public Transform missionPivot;

    public Transform missionPivotStart;

    public Transform missionPivotEnd;

    public Transform boardLocation;

    public Transform boardPopInStart;

    public Transform boardPopInEnd;

	public GameObject shareFacebook;

	public GameObject shareTwitter;

	public GameObject tokenPivot;

	public UISprite tokenIcon;

    /// <summary>
    /// Set by SkipClicked and cleared only in Begin. SkippableCompound reads it, and so does the
    /// check after the board bonus.
    /// </summary>
    private bool skipClicked;

    /// <summary>
    /// Holds the final score from the last flow so the share handlers can put it in their posts.
    /// </summary>
    private int lastFinalScoreInt;

    /// <summary>
    /// Cleared in Enable each time a flow starts, so Next can be pressed once per results screen.
    /// </summary>
    private bool nextWasClicked;

    private Game game;

    private Fiber flowFiber;

    /// <summary>
    /// The board model instantiated by Flow. The Next handlers destroy it and clear this reference.
    /// </summary>
    private GameObject boardInstance;

	/// <summary>
	/// Picks the distance leaderboard for the current theme, or the single default id when the
	/// theme has no entry in the table.
	/// </summary>
	private string BestDistanceLeaderboardId
	{
		get
		{
			string result;
			if (Constants.GPGS_LEADERBOARDS_DISTANCE_IDS.TryGetValue(ThemeManager.Instance.CurrentTheme, out result))
			{
				return result;
			}
			return Constants.GPGS_LEADERBOARD_DISTANCE_ID;
		}
	}

	/// <summary>
	/// Works the same way as BestDistanceLeaderboardId, using the score leaderboard table and its
	/// default.
	/// </summary>
	private string BestScoreLeaderboardId
	{
		get
		{
			string result;
			if (Constants.GPGS_LEADERBOARDS_SCORE_IDS.TryGetValue(ThemeManager.Instance.CurrentTheme, out result))
			{
				return result;
			}
			return Constants.GPGS_LEADERBOARD_SCORE_ID;
		}
	}

    /// <summary>
    /// Always reports false, so this view ends through the Next handlers rather than through this
    /// property.
    /// </summary>
    public bool Finished
    {
        get
        {
            return false;
        }
    }

    public GameOverView()
	{
	}

    /// <summary>
    /// Slides the bar along its local x axis from rightPosition's local x to 0, keeping its own y
    /// and z.
    /// </summary>
    private IEnumerator AnimateBar(Transform bar, Transform rightPosition, AnimationCurve curve, float duration)
    {
		yield return FiberAnimations.MoveLocalTransform(bar, new Vector3(rightPosition.localPosition.x, bar.localPosition.y, bar.localPosition.z), new Vector3(0f, bar.localPosition.y, bar.localPosition.z), curve, duration);
    }

    /// <summary>
    /// Interpolates linearly by elapsed time and rounds up for display. For example, from 1000 to
    /// 1300 over 0.6 s, the label shows 1150 at 0.3 s.
    /// </summary>
    private IEnumerator AnimateNumber(UILabel label, float source, float dest, AnimationCurve curve, float duration)
    {
        float timer = 0f;

        while (timer <= duration)
        {
            float target = source + (dest - source) * Mathf.Clamp01(timer / duration);
            label.text = Language.FormatNumber(Mathf.CeilToInt(target));

            timer += Time.deltaTime;
            yield return null;
        }

        // The loop stops as soon as the timer passes duration, which may be before the last frame
        // reaches dest. This final write makes sure the label always ends on the exact target.
        label.text = Language.FormatNumber(Mathf.CeilToInt(dest));
    }

    /// <summary>
    /// Flies the pivot from its parent's origin, keeping the pivot's own z, to the target's world x
    /// and y. At the same time it spins the pivot about z from 0 to rotationAngle. Both parts run
    /// together through Compound.
    /// </summary>
    private IEnumerator AnimatePivot(Transform pivot, Transform target, float rotationAngle, AnimationCurve curve, float duration)
    {
        IEnumerator[] enums = new IEnumerator[]
			{
				FiberAnimations.MoveTransform(pivot, pivot.parent.TransformPoint(new Vector3(0f, 0f, pivot.localPosition.z)), new Vector3(target.position.x, target.position.y, pivot.position.z), curve, duration),
				FiberAnimations.RotateTransform(pivot, Vector3.zero, new Vector3(0f, 0f, rotationAngle), AnimationCurve.Linear(0f, 0f, 1f, 1f), duration)
			};

        yield return FiberHelper.Compound(enums);
    }

    /// <summary>
    /// Compares the run with the active tournament's scores, keeping only players the cloud client
    /// can resolve. It shows BeatFriendsView when the new score lifts the player above someone who
    /// ranked higher. It then shows NewHighScoreView when the run beats the player's own listed
    /// score.
    /// </summary>
    private IEnumerator BeatFriendLogic(int oldScore, int newScore, int skateDistance)
    {
        // Without a valid cloud user, neither view is shown.
        if (!game.Director.CloudClient.HasValidUser)
            yield break;

        List<CloudScore> scores = game.Director.TournamentManager.ActiveTournament.Scores;
        List<CloudScore> validCloudScores = new List<CloudScore>();

        for (int i = 0; i < scores.Count; i++)
        {
            if (game.Director.CloudClient.GetUserForCloudId(scores[i].UserId) != null) //We can get the user with this cloud id!
            {
                // The player's own entry is rebuilt with oldScore, which Flow reads before it
                // submits anything. This way the ranking reflects the player's standing before
                // this run.
                if (scores[i].UserId == game.Director.CloudClient.CachedMe.CloudId)
                {
                    CloudScore cloudScore = new CloudScore();
                    cloudScore.UserId = scores[i].UserId;
                    cloudScore.Score = oldScore;
                    validCloudScores.Add(cloudScore);
                }
                else
                {
                    validCloudScores.Add(scores[i]);
                }
            }
        }

        // An empty list means there is no ranking to compare against, so neither view appears.
        if (validCloudScores.Count == 0)
            yield break;

        // Sorts in descending order, so index 0 holds the highest score.
        validCloudScores.Sort((x, y) => y.Score.CompareTo(x.Score));

        // Stays 0 when the player has no entry in the list, which makes the comparisons below run
        // against the top score.
        int currentIndex = 0;

        for (int i = 0; i < validCloudScores.Count; i++)
        {
            if (validCloudScores[i].UserId == game.Director.CloudClient.CachedMe.CloudId)
            {
                currentIndex = i;
                break;
            }
        }

        // Set to the first, and therefore highest-ranked, entry that newScore beats. It stays -1
        // if the run beats nobody.
        int friendIndex = -1;

        for (int i = 0; i < validCloudScores.Count; i++)
        {
            if (newScore > validCloudScores[i].Score)
            {
                friendIndex = i;
                break;
            }
        }

        // For example, with scores 900 (friend), 700 (player's old score) and 500, a new score of
        // 950 gives friendIndex 0 and currentIndex 1, so the friend view appears. A friendIndex at
        // or after currentIndex means no one above the player was passed.
        if ( (friendIndex != -1) && (friendIndex < currentIndex) )
        {
            game.Director.GameEventManager.FireEvent(GameEventType.BeatOwnHighScore);

            var beatFriendsView = game.GameMenu.OverlayViews.PushView<BeatFriendsView>();
            beatFriendsView.Show(validCloudScores[currentIndex], validCloudScores[friendIndex], friendIndex, newScore);

            // Holds the flow until the overlay reports it is done, so later steps never overlap
            // it.
            while (!beatFriendsView.Finished)
            {
                yield return null;
            }

            game.Director.GameEventManager.FireEvent(GameEventType.BeatFriendHighscore);
        }


		// Now do the user score logic
		if (oldScore != 0 && newScore > validCloudScores[currentIndex].Score)
        {
            // This block needs a nonzero previous tournament score and a run that beats the entry
            // at currentIndex. A run that passes a friend can therefore show both views, one after
            // the other.
            game.Director.GameEventManager.FireEvent(GameEventType.BeatOwnHighScore);

			var newHighScoreView = game.GameMenu.OverlayViews.PushView<NewHighScoreView>();
			newHighScoreView.Show(newScore, skateDistance);

			while (!newHighScoreView.Finished)
			{
				yield return null;
			}
		}
    }

    /// <summary>
    /// Clears any skip left from the previous results screen before restarting the flow.
    /// </summary>
    public void Begin()
    {
        skipClicked = false;
        this.Enable(true);
    }

    /// <summary>
    /// Terminates any running flow first, so a repeated Begin never leaves two flows fighting over
    /// the same widgets.
    /// </summary>
    private void Enable(bool enable)
    {
        this.flowFiber.Terminate();

        if (enable)
        {
            this.flowFiber.Start(this.Flow());
            // The first Step runs Flow's synchronous setup right away: labels, hidden bars and
            // board placement. It does not wait for the next Update.
            this.flowFiber.Step();
            this.nextWasClicked = false;
            this.game.Helicopter.FadeRotorSound();
        }
    }

    /// <summary>
    /// Runs the results sequence in this order: set up labels, show the rank bonus, show the board
    /// bonus, commit the numbers, show the friend and high score views, then slide in the mission
    /// panel. Each animated stage waits for the previous one to finish.
    /// </summary>
    private IEnumerator Flow()
    {
        GameSession session = game.Session;

        float scoreModifier = GetScoreModifier();
        // For example, a score of 1000 with one ScoreModifier10 ability gives 1000 + 1000 × 0.1 =
        // 1100.
        float baseScore = session.Score + (session.Score * scoreModifier);

        float coinModifier = GetCoinModifier();
        // Rounded up. For example, 55 coins with a 0.05 modifier gives 57.75, which shows as 58.
        int baseCoins = Mathf.CeilToInt(session.Coins * (1.0f + coinModifier));

        int rankResult = game.Director.UserSettings.Characters.Current.GetRank(game.Director.rankDatabase);
        // The rank shown and applied is one more than GetRank's result, so a result of 0 still
        // grants a 10% bonus.
        int rank = rankResult + 1;

        nextButton.SetActive(false);
		shareFacebook.SetActive(false);
		shareTwitter.SetActive(false);
        scoreLabel.text = Language.FormatNumber(Mathf.CeilToInt(baseScore));
        coinsLabel.text = Language.FormatNumber(baseCoins);
        this.distanceLabel.text = session.SkateDistanceDisplay;

        this.rankBar.gameObject.SetActive(false);
        this.rankPivot.gameObject.SetActive(false);
        this.rankLabel.text = rank.ToString();
        // Rank 3 produces "+30%" followed by the localized SCORE text.
        this.rankBarLabel.text = string.Format("+{0}% " + Language.Get("SCORE"), Mathf.FloorToInt(rank * ScoreMultiplierPerRank * 100f));

        this.boardBar.gameObject.SetActive(false);
        this.boardPivot.gameObject.SetActive(false);

        this.missionPivot.transform.position = this.missionPivotStart.position;
        this.currencyBar.transform.position = this.currencyBarStart.position;

        // Places a copy of the current board's prefab under boardLocation with an identity local
        // transform. Its layer is set to this view's layer so it renders with the rest of this UI.
        GameObject board = (GameObject)Instantiate(game.Director.UserSettings.Boards.Current.Definition.prefab);
        NGUITools.SetLayer(board, this.gameObject.layer);
        board.transform.parent = this.boardLocation;
        board.transform.localPosition = Vector3.zero;
        board.transform.localRotation = Quaternion.identity;
        board.transform.localScale = Vector3.one;
        this.boardInstance = board;

        // Registers cleanup that refreshes controller input groups when the flow exits, including
        // when a Next handler terminates it early.
        yield return new Fiber.OnExit(delegate()
        {
            ControllerInputManager.Instance.RefreshGroups();
        });

        UpdateToken();

        yield return FiberHelper.Wait(0.4f);

        this.game.Director.Sounds.bonusScoreAppear.Play();
        // Resets the badge to its home position before each flight, because AnimatePivot moves and
        // spins it away.
        this.rankPivot.localPosition = Vector3.zero;
        this.rankPivot.localRotation = Quaternion.identity;
        this.rankBar.gameObject.SetActive(true);
        this.rankPivot.gameObject.SetActive(true);

        float duration = 0.5f;

        IEnumerator[] plusAnim = new IEnumerator[]
		{
			FiberAnimations.ScaleTransform(this.rankPivot, Vector3.zero, Vector3.one, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), duration),
			AnimateBar(this.rankBar, this.barRightPosition, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), duration)
		};
		// Badge pop-in and bar slide run together, and Skip can fast-forward them.
		yield return this.SkippableCompound(plusAnim);

        duration = 0.5f;
        // For example, base 1100 at rank 3 gives 1100 + 1100 × 3 × 0.1 = 1430.
        float rankScore = baseScore + (baseScore * rank * ScoreMultiplierPerRank);
		// The badge shrinks while it flies and spins 560° toward the score. At 80% of the flight
		// (0.4 s), the score bounces, the impact sound plays and the number starts counting up
		// over 0.6 s.
		IEnumerator[] rankBonusAnim = new IEnumerator[]
		{
			FiberHelper.Combine(new IEnumerator[]
			{
				FiberHelper.Wait(duration * 0.8f, FiberHelper.WaitFlag.None),
				FiberAnimations.ScaleTransform(this.scoreBouncePivot, Vector3.zero, Vector3.one, bounceCurve, 0.3f)
			}),
			FiberAnimations.ScaleTransform(this.rankPivot, Vector3.one, Vector3.zero, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), duration),
			AnimatePivot(this.rankPivot, this.scoreBouncePivot, 560f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), duration),
			FiberHelper.Combine(new IEnumerator[]
			{
				FiberHelper.Wait(duration * 0.8f, FiberHelper.WaitFlag.None),
				AnimateNumber(this.scoreLabel, baseScore, rankScore, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.6f)
			}),
			FiberAnimations.TimedEvent(duration * 0.8f, delegate()
			{
				game.Director.Sounds.bonusScoreImpact.Play();
			})
		};
		yield return this.SkippableCompound(rankBonusAnim);

		this.rankPivot.gameObject.SetActive(false);

        BoardDefinition boardDef = game.Director.UserSettings.Boards.Current.Definition;

        // A board that is alone in its type is labeled by its own name. Boards that share a type
        // show the theme name, or the raw category ID when that ID does not map to a theme.
        int boardsOfType = game.Director.boardDatabase.CountBoardsOfType(boardDef);
        if (boardsOfType <= 1)
        {
            this.boardBarBoardLabel.text = string.Format("{0}", boardDef.Name.ToUpper());
        }
        else
        {
            string themeID = boardDef.CategoryID;
            ThemeTypes themeType;
            if (!ThemeLocalizations.TryGetThemeFromID(themeID, out themeType))
            {
                this.boardBarBoardLabel.text = themeID;
            }
            else
            {
                this.boardBarBoardLabel.text = ThemeLocalizations.GetName(themeType);
            }
        }

        // The value is in percent. The label rounds it up and adds the localized name of the
        // modifier type.
        var modifierValueOfType = this.game.Director.UserSettings.Boards.GetModifierValueOfType(this.game, boardDef);
        this.boardBarLabel.text = string.Format("+{0}% {1}", Mathf.CeilToInt(modifierValueOfType), Language.Get(boardDef.boardType.ModifierType.ToString().ToUpperInvariant()));
        this.boardPivot.localPosition = Vector3.zero;
        this.boardPivot.localRotation = Quaternion.identity;
        this.boardPivot.gameObject.SetActive(true);
        this.boardBar.gameObject.SetActive(true);
        this.game.Director.Sounds.bonusScoreAppear.Play();
        duration = 0.5f;

        yield return this.SkippableCompound(new IEnumerator[]
		{
			FiberAnimations.ScaleTransform(this.boardPivot, Vector3.zero, Vector3.one, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), duration),
			AnimateBar(this.boardBar, this.barRightPosition, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), duration)
		});

        duration = 0.5f;
        float finalScore = rankScore;
        int finalCoins = baseCoins;
        Transform targetPivot;
        IEnumerator numberMethod;

        // A score modifier takes its percent from baseScore, not rankScore, so the two bonuses add
        // instead of compounding. For example, base 1100, rank 3 and a modifier of 20 give 1100 +
        // 330 + 220 = 1650.
        if (game.Director.UserSettings.Boards.Current.Definition.boardType.ModifierType == BoardDatabase.BoardModifierType.Score)
        {
            finalScore = baseScore + (baseScore * rank * ScoreMultiplierPerRank) + (baseScore * modifierValueOfType * 0.01f);
            targetPivot = this.scoreBouncePivot;
            numberMethod = FiberHelper.Combine(new IEnumerator[]
			{
				FiberHelper.Wait(duration * 0.8f, FiberHelper.WaitFlag.None),
				AnimateNumber(this.scoreLabel, rankScore, finalScore, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.6f)
			});
        }
        else if (game.Director.UserSettings.Boards.Current.Definition.boardType.ModifierType == BoardDatabase.BoardModifierType.Coin)
        {
            // For example, 58 coins with a modifier of 20 gives 69.6, which rounds up to 70.
            finalCoins = Mathf.CeilToInt(baseCoins * (1.0f + modifierValueOfType * 0.01f));
            targetPivot = this.coinBouncePivot;
            numberMethod = FiberHelper.Combine(new IEnumerator[]
			{
				FiberHelper.Wait(duration * 0.8f, FiberHelper.WaitFlag.None),
				AnimateNumber(coinsLabel, baseCoins, finalCoins, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.6f)
			});
        }
        else
        {
            // In this branch the modifier value appears only on the label. The coin total grows by
            // the session's streak coins instead.
            int streakCoins = session.StreakCoins;
            finalCoins += streakCoins;
            targetPivot = this.coinBouncePivot;
            numberMethod = FiberHelper.Combine(new IEnumerator[]
			{
				FiberHelper.Wait(duration * 0.8f, FiberHelper.WaitFlag.None),
				AnimateNumber(coinsLabel, baseCoins, finalCoins, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.6f)
			});
        }

		// Same choreography as the rank bonus, but aimed at whichever total the board affects.
		IEnumerator[] boardBonusAnim = new IEnumerator[]
		{
			FiberHelper.Combine(new IEnumerator[]
			{
				FiberHelper.Wait(duration * 0.8f, FiberHelper.WaitFlag.None),
				FiberAnimations.ScaleTransform(targetPivot, Vector3.zero, Vector3.one, this.bounceCurve, 0.3f)
			}),
			FiberAnimations.ScaleTransform(this.boardPivot, Vector3.one, Vector3.zero, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), duration),
			AnimatePivot(this.boardPivot, targetPivot, 560f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), duration),
			numberMethod,
			FiberAnimations.TimedEvent(duration * 0.8f, delegate()
			{
				game.Director.Sounds.bonusScoreImpact.Play();
			})
		};
		yield return this.SkippableCompound(boardBonusAnim);

        // After a skip the bounce ran fast-forwarded inside SkippableCompound, so it is played
        // once more at normal speed.
        if (skipClicked)
        {
            yield return FiberAnimations.ScaleTransform(targetPivot, Vector3.zero, Vector3.one, this.bounceCurve, 0.3f);
        }

        int finalScoreInt = Mathf.CeilToInt(finalScore);

        this.lastFinalScoreInt = finalScoreInt;

        game.Session.FinalScoreAfterGameOverView = finalScoreInt;

        // The local best is overwritten only when the run is strictly higher and is saved
        // immediately.
        int prevScore = TactilePlayerPrefs.GetInt("HiScore", 0);
        bool isNewHiScore = finalScoreInt > prevScore;
        if (isNewHiScore)
        {
            TactilePlayerPrefs.SetInt("HiScore", finalScoreInt);
            PlayerPrefs.Save();
        }

        // Read before the submissions below, so BeatFriendLogic gets the pre-run score. It is 0
        // when there is no tournament score.
        CloudScore oldCloudScore = game.Director.TournamentManager.GetActiveTournamentScore();
        int oldScore = oldCloudScore != null ? oldCloudScore.Score : 0;

        game.Director.Initialize();
        game.Director.TournamentManager.SubmitScore(finalScoreInt);
        game.Director.LeagueManager.SubmitScore(finalScoreInt);
        game.Director.FacebookClient.SubmitScore(finalScoreInt);
        
        game.Director.GameServiceClient.SubmitScore(this.BestScoreLeaderboardId, finalScoreInt);
        game.Director.GameServiceClient.SubmitScore(this.BestDistanceLeaderboardId, session.SkateDistanceDisplayValue);
        // Taken from TotalRuns before Stats.RunCompleted runs below.
        game.Session.RunId = game.Director.UserSettings.Stats.TotalRuns;

        // The coin grant happens while this flag is set, and the flag is cleared right after.
        game.DisableCurrencyNotification = true;

        CurrencyManager currency = game.Director.UserSettings.Currency;
        currency.Coins += finalCoins;

        game.DisableCurrencyNotification = false;

        game.Director.UserSettings.Stats.RunCompleted(finalScoreInt, session.SkateDistanceDisplayValue, finalCoins);

        game.Director.UserSettings.LeagueParticipationRewards.MarkRun();

        // Saves once after the currency, stats and league changes above, so all of them are
        // written together.
        game.SaveUserSettings();

        // Empty when no module is current. The death position is given relative to the current
        // module's origin, or as zero when there is none.
        string moduleID = (game.LevelSpawner.ModuleGameElementSpawner.CurrentModuleInfo != null && game.LevelSpawner.ModuleGameElementSpawner.CurrentModuleInfo.module != null) ? game.LevelSpawner.ModuleGameElementSpawner.CurrentModuleInfo.module.ID : string.Empty;
        var deathPosition =
            game.LevelSpawner.ModuleGameElementSpawner.CurrentModuleInfo == null
            ? Vector2.zero
            : session.DeathPosition - (Vector2)game.LevelSpawner.ModuleGameElementSpawner.CurrentModuleInfo.position;
        game.Director.Analytics.LogRunCompleted(moduleID, deathPosition, session.SkateDistance, finalScoreInt, session.TimePlayed, finalCoins, session.DeathType);

        // The friend and high score views run only for skateboard-class boards, and the flow waits
        // for them to finish.
        if (game.Director.UserSettings.Boards.Current.Definition.boardClass == BoardDefinition.BoardClass.Skateboard)
        {
            yield return this.BeatFriendLogic(oldScore, finalScoreInt, session.SkateDistanceDisplayValue);
        }

        game.Director.GameEventManager.FireEvent(GameEventType.GetScore, finalScoreInt, true);

        // The panel is filled before it slides in alongside the currency bar and the board model.
        this.missionPanel.Initialize(this.game, true, false);
        boardPivot.localScale = Vector3.one;

        yield return FiberHelper.Compound(new IEnumerator[]
		{
			FiberAnimations.MoveTransform(this.missionPivot, this.missionPivotStart.position, this.missionPivotEnd.position, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.4f),
			FiberAnimations.MoveTransform(this.currencyBar.transform, this.currencyBarStart.position, this.currencyBarEnd.position, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.4f),
			FiberAnimations.MoveTransform(this.boardPivot.transform, this.boardPopInStart.position, this.boardPopInEnd.position, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.4f),
			FiberAnimations.RotateTransform(this.boardPivot.transform, this.boardPopInStart.localRotation, this.boardPopInEnd.localRotation, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f), 0.4f)
		});

        // When missions still need claiming, the Next button stays hidden until the panel reports
        // a change.
        if (missionPanel.ClaimingNeeded)
            missionPanel.ClaimingNeededChanged += HandleMissionPanelClaimingNeededChanged;
        else
            ShowButtonsAfterFlow();

        ControllerInputManager.Instance.RefreshGroups();
        yield break;
    }

    /// <summary>
    /// Adds 0.05 for each CoinModifier5 and 0.1 for each CoinModifier10, checking the character and
    /// the board separately. For example, a CoinModifier10 character on a CoinModifier5 board gives
    /// 0.15, and the largest possible total is 0.2.
    /// </summary>
    private float GetCoinModifier()
    {
        float modifier = 0f;
        if (game.Director.UserSettings.Characters.Current.Definition.Ability == SpecialAbility.CoinModifier5)
        {
            modifier += 0.05f;
        }

        if (game.Director.UserSettings.Boards.Current.Definition.ability == SpecialAbility.CoinModifier5)
        {
            modifier += 0.05f;
        }

        if (game.Director.UserSettings.Characters.Current.Definition.Ability == SpecialAbility.CoinModifier10)
        {
            modifier += ScoreMultiplierPerRank;
        }

        if (game.Director.UserSettings.Boards.Current.Definition.ability == SpecialAbility.CoinModifier10)
        {
            modifier += ScoreMultiplierPerRank;
        }

        return modifier;
    }

    /// <summary>
    /// Adds up score bonuses the same way GetCoinModifier adds coin bonuses, using the
    /// ScoreModifier abilities.
    /// </summary>
    private float GetScoreModifier()
    {
        float modifier = 0f;
        if (game.Director.UserSettings.Characters.Current.Definition.Ability == SpecialAbility.ScoreModifier5)
        {
            modifier += 0.05f;
        }

        if (game.Director.UserSettings.Boards.Current.Definition.ability == SpecialAbility.ScoreModifier5)
        {
            modifier += 0.05f;
        }

        if (game.Director.UserSettings.Characters.Current.Definition.Ability == SpecialAbility.ScoreModifier10)
        {
            modifier += ScoreMultiplierPerRank;
        }

        if (game.Director.UserSettings.Boards.Current.Definition.ability == SpecialAbility.ScoreModifier10)
        {
            modifier += ScoreMultiplierPerRank;
        }

        return modifier;
    }

    /// <summary>
    /// Unsubscribes itself, so the buttons are revealed only once per flow.
    /// </summary>
    private void HandleMissionPanelClaimingNeededChanged(MissionPanel obj)
    {
        missionPanel.ClaimingNeededChanged -= HandleMissionPanelClaimingNeededChanged;
        this.ShowButtonsAfterFlow();
    }

    /// <summary>
    /// Must run before Begin, since Enable and Update use the fiber created here.
    /// </summary>
    public void Initialize(GameMenu gameMenu)
    {
        this.game = gameMenu.Game;
        this.flowFiber = new Fiber(FiberBucket.Manual);
        this.currencyBar.GetComponent<CurrencyBar>().Initialize(gameMenu.Game, gameMenu.Game.Director.UserSettings.Currency, gameMenu.OverlayViews, false);
    }

    /// <summary>
    /// nextWasClicked guards against double taps starting two fade-outs. Like NextButtonClicked,
    /// this path removes boardInstance, so the next game over shows only its own board.
    /// </summary>
    public void NextClicked(UIEvent e)
    {
        if (!this.nextWasClicked)
        {
            this.nextWasClicked = true;

            if (this.flowFiber != null)
            {
                this.flowFiber.Terminate();
            }

            if (this.boardInstance != null)
            {
                UnityEngine.Object.Destroy(this.boardInstance);
                this.boardInstance = null;
            }

            FiberCtrl.Pool.Run(this.WaitForFadeOut());
        }
    }

    /// <summary>
    /// Does the same as NextClicked for callers that pass no UI event, and is guarded by the same
    /// flag.
    /// </summary>
    public void NextButtonClicked()
    {
        if (!this.nextWasClicked)
        {
            this.nextWasClicked = true;

            if (this.flowFiber != null)
            {
                this.flowFiber.Terminate();
            }

            if (this.boardInstance != null)
            {
                UnityEngine.Object.Destroy(this.boardInstance);
                this.boardInstance = null;
            }

            FiberCtrl.Pool.Run(this.WaitForFadeOut());
        }
    }

	/// <summary>
	/// The button is hidden only after a successful share, so a failed attempt can be retried.
	/// </summary>
	private void ShareFacebookClicked(UIEvent e)
	{
		FiberCtrl.Pool.Run(SocialSharingHelper.PostSkateNewYorkSkylineStory
			(
				this.game, 
				this.lastFinalScoreInt, 
				this.game.Session.SkateDistanceDisplayValue, 
				SocialSharingHelper.ServiceType.Facebook,
				(didShare) =>
				{
					if(didShare){
						this.shareFacebook.SetActive(false);
					}
				}
			));
	}

	private void ShareTwitterClicked(UIEvent e)
    {
        string characterName = this.game.Director.UserSettings.Characters.Current.Definition.Name;
        string boardName = game.Director.UserSettings.Boards.Current.Definition.Name;

        // Fills the localized template with the final score, the character name and the board
        // name, in that order.
        string completedText = String.Format(Language.Get ("EVERYPLAY_MESSAGE"), this.lastFinalScoreInt, characterName, boardName);

		FiberCtrl.Pool.Run(SocialSharingHelper.TweetScreenShotToTwitter(this.game, completedText, (didShare) => 
			{ 
				if(didShare){
					this.shareTwitter.SetActive(false);
				}
			}));
    }

    /// <summary>
    /// Shows Next and keeps the Twitter button hidden. The Facebook button stays hidden from the
    /// start of Flow.
    /// </summary>
    private void ShowButtonsAfterFlow()
    {
		this.nextButton.SetActive(true);
		this.shareTwitter.SetActive(false);
    }

    public void SkipClicked()
    {
        skipClicked = true;
    }

    /// <summary>
    /// Steps the animations on a private fiber once per frame until they finish or Skip is pressed.
    /// Because skipClicked stays set until Begin, every later call in the same flow also finishes
    /// in the frame it starts.
    /// </summary>
    private IEnumerator SkippableCompound(params IEnumerator[] enums)
    {
        float timeScale = Time.timeScale;
        var fiber = new Fiber(FiberBucket.Manual);
        // If the outer flow ends early, this handler stops the inner fiber and restores the saved
        // time scale.
        yield return new Fiber.OnExit(delegate()
        {
            fiber.Terminate();
            Time.timeScale = timeScale;
        });
        fiber.Start(FiberHelper.Compound(enums));
        while (!fiber.IsTerminated && !skipClicked)
        {
            fiber.Step();
            yield return null;
        }
        // After a skip, the remaining steps run back to back within this frame at a time scale of
        // 10, and then the saved scale is restored.
        Time.timeScale = 10f;
        while (!fiber.IsTerminated)
        {
            fiber.Step();
        }
        Time.timeScale = timeScale;
        yield break;
    }

    /// <summary>
    /// Drives the flow fiber. Before Initialize the fiber is null and nothing runs.
    /// </summary>
    private void Update()
    {
        if (this.flowFiber != null)
        {
            this.flowFiber.Step();
        }
    }

    private void UpdateToken()
    {
        var token = game.Director.UserSettings.Tokens.TokenPickedUp;
        // The token area is shown only when a token was picked up during the run.
        this.tokenPivot.SetActive(token != null);
        if (token != null)
        {
			this.tokenIcon.spriteName = token.Icon;
			// This one sprite gets a fixed 72×125 size, and every other icon uses its native pixel
			// size.
			if(this.tokenIcon.spriteName == "profiles_ernie")
			{
				this.tokenIcon.width = 72;
				this.tokenIcon.height = 125;
			}
			else
			{
        		this.tokenIcon.MakePixelPerfect();
			}
        }
    }

    /// <summary>
    /// Clears the main views and waits until this object is inactive. Only then does it unload
    /// unused assets, run a collection and switch the game to the main menu.
    /// </summary>
    private IEnumerator WaitForFadeOut()
    {
        this.game.GameMenu.MainViews.ClearViews();

        while (this.gameObject.activeSelf)
        {
            yield return null;
        }

        yield return Resources.UnloadUnusedAssets();
        GC.Collect();
        this.game.CurrentState = Game.State.MainMenu;
        yield break;
    }

    private void WatchReplayClicked(UIEvent e)
    {
    }
}
