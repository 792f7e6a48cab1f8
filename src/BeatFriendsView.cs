/*
 * Celebration screen for overtaking a friend's score. Initialize gets the two score rows, the
 * share button and the background from their instantiators once. Show plays a sound and confetti,
 * fills both rows with their ranks before the overtake, and starts FlowLogic on a manually stepped
 * fiber that Update advances. FlowLogic waits, makes the rows trade places, swaps the ranks and
 * shows the new score halfway through, and ends with a puff effect. CloseClicked stops the
 * confetti and the flow and sets Finished.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public class BeatFriendsView : View, IGameView
{
    public ParticleSystem     confetti;
    public Instantiator2      yourScoreInstantiator;
    public Instantiator2      friendScoreInstantiator;
    public Transform          startPivot;
    public Transform          endPivot;
    public GameObject         cellItem;
    public ParticleSystem     puffParticleEffect;
    public Instantiator2      shareButton;
    public Instantiator2      background;

    private bool              finished;
    private Fiber             flowFiber;
    private MainMenuScoreBoardItem friendScoreItem;
    private Game              game;
    private MainMenuScoreBoardItem yourScoreItem;

    private void CloseClicked(UIEvent e)
    {
        // Acts only once per Show; later clicks are ignored until Show clears the flag.
        if (finished)
        {
            return;
        }
        finished = true;

        confetti.Stop();
        flowFiber.Terminate();
    }

    private IEnumerator FlowLogic(CloudScore yourScore, CloudScore friendScore, int friendRank, int newScore)
    {
        yield return FiberHelper.Wait(0.8f);

        float timer = 1.0f;
        // The player's row keeps a z offset while the two rows cross.
        Vector3 offset = new Vector3(0, 0, -2.0f);
        AnimationCurve ease = AnimationCurve.EaseInOut(0, 0, 1, 1);

        // Both moves and the halfway event run together over the same one-second span.
        IEnumerator[] enums =
        {
            FiberAnimations.MoveTransform(yourScoreInstantiator.transform, startPivot.position + offset, endPivot.position + offset, ease, timer),
            FiberAnimations.MoveTransform(friendScoreInstantiator.transform, endPivot.position, startPivot.position, ease, timer),
            FiberAnimations.TimedEvent(
                timer * 0.5f,
                () =>
                {
                    // Ranks swap halfway through the crossing: with friendRank 4, the rows change
                    // from friend 5 and player 6 to player 5 and friend 6.
                    yourScoreItem.SetRank(friendRank + 1, false);
                    friendScoreItem.SetRank(friendRank + 2, false);
                    yourScoreItem.scoreLabel.text = Language.FormatNumber(newScore);
                }
                ),
        };
        yield return FiberHelper.Compound(enums);
        puffParticleEffect.Play();
    }

    public void Initialize(GameMenu gameMenu)
    {
        game = gameMenu.Game;
        flowFiber = new Fiber(FiberBucket.Manual);
        yourScoreInstantiator.DisableAutomaticInstanceCreation = true;
        yourScoreItem = yourScoreInstantiator.GetInstanceAs<MainMenuScoreBoardItem>();
        friendScoreInstantiator.DisableAutomaticInstanceCreation = true;
        friendScoreItem = friendScoreInstantiator.GetInstanceAs<MainMenuScoreBoardItem>();
        cellItem.SetActive(false);
        shareButton.DisableAutomaticInstanceCreation = true;
        shareButton.GetInstanceAs<ShareButton>().Initialize(game);
        background.GetInstanceAs<CelebrationBackground>().UpdateUI(CelebrationBackground.TapToContinueState.Center);
    }

    public void Show(CloudScore yourScore, CloudScore friendScore, int friendRank, int newScore)
    {
        finished = false;
        game.Director.Sounds.levelUp.Play();

        // start confetti
        confetti.Stop();
        // The confetti is rewound to time zero and stepped a tiny amount so it restarts from the
        // beginning.
        confetti.time = 0;
        confetti.Simulate(0.001f);
        confetti.Play();

        CloudUser user = game.Director.CloudClient.GetUserForCloudId(yourScore.UserId);
        CloudUser friend = game.Director.CloudClient.GetUserForCloudId(friendScore.UserId);
        yourScoreItem.Initialize(game, user, yourScore, game.Director.FacebookClient, false);
        // Before the animation, the player's row sits one rank below the friend's.
        yourScoreItem.SetRank(friendRank + 2, true);
        friendScoreItem.Initialize(game, friend, friendScore, game.Director.FacebookClient, false);
        friendScoreItem.SetRank(friendRank + 1, false);

        flowFiber.Start(FlowLogic(yourScore, friendScore, friendRank, newScore));
        // The share callback posts a story with the new score, the friend's name, score and
        // Facebook ID, and the chosen service.
        shareButton.GetInstanceAs<ShareButton>().Refresh(1000, true, (service, didShareCallback) =>
        {
            return SocialSharingHelper.PostBeatFriendStory(game, newScore, friend.DisplayName, friendScore.Score, friend.FacebookId, service, didShareCallback);
        }, true);
        ControllerInputManager.Instance.RefreshGroups();
    }

    void Update()
    {
        if (flowFiber != null)
        {
            flowFiber.Step();
        }
    }

    public bool Finished
    {
        get
        {
            return finished;
        }
    }
}
