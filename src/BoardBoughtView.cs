/*
 * Shows the celebration screen after a board is bought. Initialize must run first to cache the
 * Game and set up the share button. Each Show call spawns the board's prefab under a pivot,
 * restarts the confetti and sets the share reward. Finished stays false from Show until
 * CloseClicked, so a caller can poll it to learn when the player dismissed the screen.
 */
using System;

using UnityEngine;

public class BoardBoughtView : View, IGameView
{
	public UILabel boardName;
	public ParticleSystem confetti;
	public Transform boardPivot;
	public Transform scooterPivot;
	public Instantiator2 shareButton;
	public GameObject specialBoardSticker;
	private GameObject boardObject;
	private bool finished;
	private Game game;
	public bool Finished
	{
		get
		{
			return this.finished;
		}
	}
	public void CloseClicked()
	{
		// The guard makes repeated close clicks harmless, so the spawned board is destroyed only
		// once per Show.
		if (!this.finished)
		{
			this.finished = true;
			this.confetti.Stop();
			UnityEngine.Object.Destroy(this.boardObject);
		}
	}
	public void Initialize(GameMenu gameMenu)
	{
		this.game = gameMenu.Game;
		this.shareButton.DisableAutomaticInstanceCreation = true;
		this.shareButton.GetInstanceAs<ShareButton>().Initialize(this.game);
	}
	public void Show(Board board)
	{
		this.finished = false;
		this.boardName.text = board.Definition.Name;
		this.game.Director.Sounds.levelUp.Play();
		// Stopping, rewinding and simulating a tiny step before Play restarts the confetti from
		// its beginning on every Show instead of continuing an earlier burst.
		this.confetti.Stop();
		this.confetti.time = 0f;
		this.confetti.Simulate(0.001f);
		this.confetti.Play();
		this.boardObject = (GameObject)UnityEngine.Object.Instantiate(board.Definition.prefab);
		// Only skateboards go under boardPivot; scooters and head-start boards both use
		// scooterPivot.
		this.boardObject.transform.parent = ((board.Definition.boardClass != BoardDefinition.BoardClass.Skateboard) ? this.scooterPivot : this.boardPivot);
		this.boardObject.transform.localScale = Vector3.one;
		this.boardObject.transform.localPosition = Vector3.zero;
		this.boardObject.transform.localRotation = Quaternion.identity;
		NGUITools.SetLayer(this.boardObject.gameObject, base.gameObject.layer);
		this.boardObject.gameObject.SetActive(true);
		this.scooterPivot.gameObject.SetActive(board.Definition.boardClass == BoardDefinition.BoardClass.Scooter);
		// Boards sold as an in-app product get a fixed share reward of 10 with useCoins false,
		// plus the upgrade story.
		if (!string.IsNullOrEmpty(board.Definition.PartialIAPIdentifier))
		{
			this.shareButton.GetInstanceAs<ShareButton>().Refresh(10, false, (SocialSharingHelper.ServiceType serviceType, Action<bool> didShareCallback) => SocialSharingHelper.PostUpgradeBoardStory(this.game, board, serviceType, didShareCallback), true);
		}
		else
		{
			// Coin price takes precedence: 2500 coins gives RoundToInt(250) = 250 coins, while a
			// bucks-only price of 45 gives RoundToInt(4.5) = 4, because Unity rounds halves to
			// even.
			bool useCoins = board.Definition.Price.CoinPrice > 0;
			int price = (!useCoins) ? board.Definition.Price.BucksPrice : board.Definition.Price.CoinPrice;
			int shareReward = Mathf.RoundToInt(price * 0.1f);
			this.shareButton.GetInstanceAs<ShareButton>().Refresh(shareReward, useCoins, (SocialSharingHelper.ServiceType serviceType, Action<bool> didShareCallback) => SocialSharingHelper.PostPurchaseBoardStory(this.game, board, serviceType, didShareCallback), true);
		}
		ControllerInputManager.Instance.RefreshGroups();
		this.specialBoardSticker.SetActive(board.Definition.CategoryID == "Special");
	}
}
