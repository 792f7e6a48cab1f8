/*
 * Plays the board level-up celebration. Initialize caches the Game, creates a manually stepped
 * fiber and sets up the share button. Show fills the labels for the new level, spawns the board
 * prefab and starts FlowLogic on that fiber, which Update advances once per frame. After a short
 * wait, FlowLogic counts the board's bonus and its type total up from the previous level's values
 * while bouncing both labels in parallel, so Show expects board.Level to already be the new level.
 * CloseClicked sets Finished, destroys the spawned board and terminates the fiber.
 */
using System;
using System.Collections;

using UnityEngine;

using Fibers;

public class BoardLevelUpView : View, IGameView
{
	public UILabel levelLabel;
	public ParticleSystem confetti;
	public Transform boardPivot;
	public Transform scooterPivot;
	public UILabel boardNameLabel;
	public UILabel boardValueLabel;
	public UILabel boardTotalLabel;
	public UILabel typeValueLabel;
	public UILabel typeTotalLabel;
	public GameObject normalPivot;
	public GameObject specialPivot;
	public UILabel specialAbilityLabel;
	public Instantiator2 shareButton;
	public UILabel bonusLabel;
	public UILabel totalBonusLabel;
	public UILabel categoryName;
	public GameObject boardShadow;
	public GameObject scooterShadow;
	public Instantiator2 background;
	public AnimationCurve bounceCurve;
	/// <summary>
	/// The fiber is stepped only from Update, so every animation here advances one step per frame.
	/// </summary>
	private Fiber flowFiber;
	private bool finished;
	private GameObject boardObject;
	private Game game;
	public bool Finished
	{
		get
		{
			return this.finished;
		}
	}
	/// <summary>
	/// Scales the label from zero up to its current scale along bounceCurve while its number counts
	/// up, and finishes when both parallel runs end.
	/// </summary>
	private IEnumerator AnimateAndBounceLabel(UILabel label, int source, int dest, float duration)
	{
		IEnumerator[] enums = new IEnumerator[]
		{
			BoardLevelUpView.AnimateTransform(label.transform, Vector3.zero, label.transform.localScale, this.bounceCurve, duration),
			this.AnimateLabel(label, source, dest, duration)
		};
		yield return FiberHelper.RunParallel(enums);
		yield break;
	}
	private IEnumerator AnimateLabel(UILabel label, int source, int dest, float duration)
	{
		yield return new Fiber.OnExit(delegate()
		{
			label.text = dest + "%";
		});
		float timer = 0f;
		while (true)
		{
			// Example: with source 20, dest 30 and a duration of 1 s, at timer 0.45 the value is
			// Lerp = 24.5, shown as 24%. The check after rendering draws one final frame at dest
			// once timer passes duration.
			float progress = Mathf.Clamp01(timer / duration);
			float value = Mathf.Lerp(source, dest, progress);
			int intValue = Mathf.RoundToInt(value);
			label.text = intValue + "%";
			if (timer > duration)
			{
				break;
			}
			timer += Time.deltaTime;
			yield return null;
		}
		yield break;
	}
	public static IEnumerator AnimateTransform(Transform transform, Vector3 sourceScale, Vector3 destScale, AnimationCurve curve, float duration)
	{
		yield return new Fiber.OnExit(delegate()
		{
			transform.localScale = destScale;
		});
		float timer = 0f;
		while (true)
		{
			// The curve is evaluated at raw seconds, not at timer / duration, so its time axis
			// must span the duration in seconds. Curve values above 1 overshoot destScale, which
			// produces the bounce.
			transform.localScale = BoardLevelUpView.Lerp(sourceScale, destScale, curve.Evaluate(timer));
			if (timer > duration)
			{
				break;
			}
			timer += Time.deltaTime;
			yield return null;
		}
		yield break;
	}
	private void CenterLabels(UILabel label1, UILabel label2)
	{
	}
	public void CloseClicked()
	{
		if (!this.finished)
		{
			this.finished = true;
			this.confetti.Stop();
			UnityEngine.Object.Destroy(this.boardObject);
			this.flowFiber.Terminate();
		}
	}
	private IEnumerator FlowLogic(Board board, float duration)
	{
		// The counting starts after a 0.3 second delay.
		yield return FiberHelper.Wait(0.3f, FiberHelper.WaitFlag.DefaultFlags);
		// Level - 1 gives the type total before this upgrade; the next call relies on
		// GetModifierValueOfType's default level argument.
		float totalSource = this.game.Director.UserSettings.Boards.GetModifierValueOfType(this.game, board.Definition, board.Level - 1);
		float totalDest = this.game.Director.UserSettings.Boards.GetModifierValueOfType(this.game, board.Definition);
		IEnumerator[] enums = new IEnumerator[]
		{
			this.AnimateAndBounceLabel(this.boardValueLabel, Mathf.CeilToInt(board.Definition.GetModifierValue(this.game, board.Level - 1)), Mathf.CeilToInt(board.Definition.GetModifierValue(this.game, board.Level)), duration),
			this.AnimateAndBounceLabel(this.typeValueLabel, Mathf.CeilToInt(totalSource), Mathf.CeilToInt(totalDest), duration)
		};
		yield return FiberHelper.RunParallel(enums);
		// After the animation both labels are overwritten with unrounded values, such as 12.5% in
		// place of the animated ceiling of 13%.
		this.typeValueLabel.text = totalDest + "%";
		float boardValue = board.Definition.GetModifierValue(this.game, board.Level);
		this.boardValueLabel.text = boardValue + "%";
		yield break;
	}
	public void Initialize(GameMenu gameMenu)
	{
		this.game = gameMenu.Game;
		this.flowFiber = new Fiber(FiberBucket.Manual);
		this.shareButton.DisableAutomaticInstanceCreation = true;
		this.shareButton.GetInstanceAs<ShareButton>().Initialize(this.game);
	}
	/// <summary>
	/// This is unclamped, unlike Vector3.Lerp, so t outside 0..1 extrapolates; AnimateTransform
	/// relies on that for its overshoot.
	/// </summary>
	public static Vector3 Lerp(Vector3 s, Vector3 d, float t)
	{
		return new Vector3(s.x + (d.x - s.x) * t, s.y + (d.y - s.y) * t, s.z + (d.z - s.z) * t);
	}
	private IEnumerator Shake(Transform transform, float start, float end, float duration)
	{
		Vector3 position = transform.localPosition;
		float timer = 0f;
		while (true)
		{
			float shakeStrength = Mathf.Lerp(start, end, Mathf.Clamp01(timer / duration));
			Vector3 shake = new Vector3(-1f + UnityEngine.Random.value * 2f, -1f + UnityEngine.Random.value * 2f, -1f + UnityEngine.Random.value * 2f) * shakeStrength;
			base.transform.localPosition = position + shake * UnityEngine.Random.value;
			if (timer > duration)
			{
				break;
			}
			timer += Time.deltaTime;
			yield return null;
		}
		base.transform.localPosition = position;
		yield break;
	}
	public void Show(Board board, int upgradePrice)
	{
		this.finished = false;
		// The displayed level is one-based, so internal Level 0 shows as 1.
		this.levelLabel.text = (board.Level + 1).ToString();
		this.game.Director.Sounds.levelUp.Play();
		this.confetti.Stop();
		this.confetti.time = 0f;
		this.confetti.Simulate(0.001f);
		this.confetti.Play();
		this.boardObject = (GameObject)UnityEngine.Object.Instantiate(board.Definition.prefab);
		this.boardObject.transform.parent = ((board.Definition.boardClass != BoardDefinition.BoardClass.Skateboard) ? this.scooterPivot : this.boardPivot);
		this.boardObject.transform.localScale = Vector3.one;
		this.boardObject.transform.localPosition = Vector3.zero;
		this.boardObject.transform.localRotation = Quaternion.identity;
		NGUITools.SetLayer(this.boardObject.gameObject, base.gameObject.layer);
		if (this.boardShadow != null)
		{
			this.boardShadow.SetActive(board.Definition.boardClass == BoardDefinition.BoardClass.Skateboard);
		}
		if (this.scooterShadow != null)
		{
			this.scooterShadow.SetActive(board.Definition.boardClass == BoardDefinition.BoardClass.Scooter);
		}
		this.boardObject.gameObject.SetActive(true);
		this.boardNameLabel.text = board.Definition.Name;
		// Level 24 sets the cap shown after the slash: startingValue 10 and deltaValue 2.5 give "/
		// 70%".
		float maxModifierValue = board.Definition.GetModifierValue(this.game, 24);
		this.boardTotalLabel.text = string.Format("/ {0}%", Mathf.CeilToInt(maxModifierValue));
		// The localization keys are built from the modifier enum name, so Coin gives COIN_BONUS
		// and COIN_BONUS_TOTAL, and CoinStreak gives COINSTREAK_BONUS.
		this.bonusLabel.text = NGUILocalization.Get(board.Definition.boardType.ModifierType.ToString().ToUpperInvariant() + "_BONUS");
		this.totalBonusLabel.text = NGUILocalization.Get(board.Definition.boardType.ModifierType.ToString().ToUpperInvariant() + "_BONUS_TOTAL");
		string categoryID = board.Definition.CategoryID;
		ThemeTypes theme;
		if (ThemeLocalizations.TryGetThemeFromID(categoryID, out theme))
		{
			this.categoryName.text = ThemeLocalizations.GetName(theme);
		}
		else
		{
			// An unrecognized category shows its raw CategoryID.
			this.categoryName.text = categoryID;
		}
		this.CenterLabels(this.boardValueLabel, this.boardTotalLabel);
		// A type held by only one board gets the special layout, which shows its ability
		// description in place of type totals.
		bool isTypeShared = this.game.Director.boardDatabase.CountBoardsOfType(board.Definition) > 1;
		this.normalPivot.SetActive(isTypeShared);
		this.specialPivot.SetActive(!isTypeShared);
		if (!isTypeShared)
		{
			this.specialAbilityLabel.text = this.game.Director.boardDatabase.GetAbilityData(board.Definition.ability).Description;
		}
		else
		{
			float modifierTotalOfType = this.game.Director.boardDatabase.GetModifierTotalOfType(this.game, board.Definition, 24);
			this.typeTotalLabel.text = string.Format("/ {0}%", Mathf.CeilToInt(modifierTotalOfType));
			this.CenterLabels(this.typeValueLabel, this.typeTotalLabel);
		}
		this.flowFiber.Start(this.FlowLogic(board, 1f));
		// The share reward is 10% of the coin upgrade price, so 1250 gives 125 coins.
		int shareReward = Mathf.RoundToInt(upgradePrice * 0.1f);
		this.shareButton.GetInstanceAs<ShareButton>().Refresh(shareReward, true, (SocialSharingHelper.ServiceType service, Action<bool> didShareCallback) => SocialSharingHelper.PostUpgradeBoardStory(this.game, board, service, didShareCallback), false);
		ControllerInputManager.Instance.RefreshGroups();
		this.background.GetInstanceAs<CelebrationBackground>().UpdateUI(CelebrationBackground.TapToContinueState.Left);
	}
	private void Update()
	{
		if (this.flowFiber != null)
		{
			this.flowFiber.Step();
		}
	}
}
