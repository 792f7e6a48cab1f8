/*
 * Plays the celebration shown after a powerup is unlocked or upgraded. Initialize must run first:
 * it stores the game, gives the first bar six slots and sets up the share button. Show then clears
 * finished, starts FlowLogic on a fiber, and sets up the share reward and background. FlowLogic
 * sets the title and icon and fills the slot bars to the previous level. It shakes the bar and
 * steps it to the new level, so the new slot glows and ticks, then plays confetti. Clicked marks
 * the view finished only after that fiber has terminated.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public class PowerLevelUpView : View, IGameView
{
    public UILabel titleLabel;
    public UISprite icon;
    public ParticleSystem confetti;
    public SlotProgressBar slotBar;
    public SlotProgressBar slotBar2;
    public ParticleSystem glowParticle;

    public Instantiator2 shareButton;
    public Instantiator2 background;

    private bool finished;
    private Game game;
    private ShopItem shopItem;
    /// <summary>
    /// Runs FlowLogic; its terminated state decides whether Clicked may finish the view.
    /// </summary>
    private Fiber flowFiber = new Fiber();

    public void Clicked()
    {
        if ( flowFiber.IsTerminated )
        {
            finished = true;
            confetti.Stop();
        }
    }

    private IEnumerator FlowLogic()
    {
        game.Director.Sounds.levelUp.Play();

        // Stops and rewinds the confetti so it stays idle until the end of the flow.
        confetti.Stop();
        confetti.time = 0.0f;
        confetti.Simulate( 0.001f );

        int currentPoints = game.Director.UserSettings.Powerups.GetPowerupLevel( shopItem.PowerupType );
        // The level before this purchase; the bar first shows this value and then moves to
        // currentPoints.
        int previousPoints = currentPoints - 1;

        // A level of 1 or less means the item was just unlocked, not upgraded.
        if ( currentPoints <= 1 )
        {
            titleLabel.text = string.Format( NGUILocalization.Get( "ITEM_UNLOCKED" ), shopItem.Title );
        }
        else
        {
            titleLabel.text = string.Format( NGUILocalization.Get( "ITEM_UPGRADED" ), shopItem.Title );
        }


        icon.spriteName = shopItem.Icon;

        // Each bar shows the level minus gateNo*6. At level 4 with gateNo 0, the first bar moves
        // from 3 to 4. At level 9 with gateNo 1, the first bar is full at 6 and the second moves
        // from 2 to 3.
        int gateNo = game.Director.UserSettings.Powerups.GetUpgradeGate( shopItem.PowerupType );

        // Clears callbacks left from an earlier run before the bars are set again.
        slotBar.SlotBehaviour = null;
        slotBar2.SlotBehaviour = null;

        // The second bar appears only above level six, and it also holds six slots.
        slotBar2.gameObject.SetActive( currentPoints > 6 );
        if ( slotBar2.gameObject.activeSelf )
        {
            slotBar2.SlotCount = 6;
        }

        if ( currentPoints <= 6 )
        {
            slotBar.Progress = previousPoints - ( gateNo * 6 );
            slotBar2.Progress = 0;

            // Highlights the slot at index Progress-1, the last filled slot, by placing the glow
            // just in front of it (z -0.2) and playing the tick.
            slotBar.SlotBehaviour = ( slot, active, index ) =>
                                    {
                                        if ( index == slotBar.Progress - 1 )
                                        {
                                            glowParticle.transform.position = slot.transform.position + new Vector3( 0.0f, 0.0f, -0.2f );
                                            glowParticle.Play();
                                            game.Director.Sounds.tutorialStepTick.Play();
                                        }
                                    };

            // Waits half a second, shakes the bar with strength growing from 0 to 0.05 over half a
            // second, then moves the bar to the new level.
            yield return FiberHelper.Wait( 0.5f );

            yield return Shake( slotBar.transform, 0.0f, 0.05f, 0.5f );

            slotBar.Progress = currentPoints - ( gateNo * 6 );
        }
        else
        {
            slotBar.Progress = 6;
            slotBar2.Progress = previousPoints - ( gateNo * 6 );

            slotBar2.SlotBehaviour = ( slot, active, index ) =>
            {
                if ( index == slotBar2.Progress - 1 )
                {
                    glowParticle.transform.position = slot.transform.position + new Vector3( 0.0f, 0.0f, -0.2f );
                    glowParticle.Play();
                    game.Director.Sounds.tutorialStepTick.Play();
                }
            };

            yield return FiberHelper.Wait( 0.5f );

            yield return Shake( slotBar2.transform, 0.0f, 0.05f, 0.5f );

            slotBar2.Progress = currentPoints - ( gateNo * 6 );
        }

        yield return FiberHelper.Wait( 0.3f );


        slotBar.SlotBehaviour = null;
        

        // Confetti starts last; once the fiber ends here, Clicked can finish the view.
        confetti.Play();
    }

    /// <summary>
    /// Must run before Show, because Show and FlowLogic read game and the share button instance.
    /// </summary>
    public void Initialize( GameMenu gameMenu )
    {
        game = gameMenu.Game;
        slotBar.SlotCount = 6;

        shareButton.DisableAutomaticInstanceCreation = true;
        shareButton.GetInstanceAs<ShareButton>().Initialize( game );
    }

    /// <summary>
    /// Each frame moves the transform away from its starting local position. The offset is a random
    /// vector in the unit cube, scaled by a strength blended from start to end over duration and by
    /// a second random factor. Once timer passes duration, it restores the starting position and
    /// stops, so the transform ends where it began.
    /// </summary>
    private IEnumerator Shake( Transform transform, float start, float end, float duration )
    {
        Vector3 position = transform.localPosition;
        float timer = 0.0f;
        while ( true )
        {
            float shakeStrength = Mathf.Lerp( start, end, Mathf.Clamp01( timer / duration ) );
            Vector3 shake = new Vector3(
                -1.0f + ( Random.value * 2.0f ),
                -1.0f + ( Random.value * 2.0f ),
                -1.0f + ( Random.value * 2.0f ) ) * shakeStrength;

            transform.localPosition = position + shake * Random.value;

            if ( timer <= duration )
            {
                timer += Time.deltaTime;
                yield return null;
            }
            else
            {
                transform.localPosition = position;
                break;
            }
        }
    }

    public void Show( ShopItem shopItem )
    {
        finished = false;

        this.shopItem = shopItem;

        flowFiber.Start( FlowLogic() );

        // powerupValues is indexed by the integer value of the powerup type.
        CharacterDatabase.PowerupValue powerupValue = game.Director.characterDatabase.powerupValues[ (int) shopItem.PowerupType ];

        int currentPoints = game.Director.UserSettings.Powerups.GetPowerupLevel( shopItem.PowerupType );
        int previousPoints = currentPoints - 1;

        // The share reward is 10% of the price at index previousPoints, rounded; levels past the
        // end of the price list use the last price. A price of 500 gives 50 coins.
        int coins = Mathf.RoundToInt(  ( previousPoints < shopItem.CoinPricesPerLevel.Count ? shopItem.CoinPricesPerLevel[ previousPoints ] : shopItem.CoinPricesPerLevel[ shopItem.CoinPricesPerLevel.Count - 1 ] )  * 0.1f );

        // Posts an upgrade story above level 1 and an unlock story otherwise, the same split the
        // title uses in FlowLogic.
        shareButton.GetInstanceAs<ShareButton>().Refresh( coins, true, ( service, didShareCallback ) =>
        {
            if ( currentPoints > 1 )
            {
                return SocialSharingHelper.PostUpgradePowerupStory( game, shopItem.Title, powerupValue, currentPoints, service, didShareCallback );
            }
            else
            {
                return SocialSharingHelper.PostUnlockPowerupStory( game, shopItem.Title, powerupValue, service, didShareCallback );
            }
        }, true );

        background.GetInstanceAs<CelebrationBackground>().UpdateUI( CelebrationBackground.TapToContinueState.Center );
    }

    /// <summary>
    /// Becomes true only when Clicked runs after the flow has ended; Show resets it.
    /// </summary>
    public bool Finished
    {
        get
        {
            return finished;
        }
    }
}
