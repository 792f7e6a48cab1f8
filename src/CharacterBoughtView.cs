/*
 * Celebration screen shown after a character is bought. Show fires the purchase event, plays a
 * sound and confetti, and saves the skin's old parent and layer. It then borrows the character's
 * skin by reparenting it under characterPivot and moving it to this view's layer. CloseClicked
 * restores the saved parent and layer, returns the skin to the main menu idle and marks the view
 * finished. The share button is refreshed with a reward derived from the price, and SkipSharing
 * stands in for the sharing step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterBoughtView : View, IGameView 
{
    public UILabel characterName;

    public ParticleSystem confetti;

    public Transform characterPivot;
    
    public Instantiator2 shareButton;

    public Instantiator2 background;

    private bool finished;

    public bool Finished { get { return finished; } }

    private Game game;

    private AnimationDatabase.AnimationEntry idle;

    private Transform oldTransform;

    private GamePlayerSkin skin;

    private int skinLayer;

    private AnimationDatabase.AnimationEntry claim;

    public void CloseClicked()
    {
        // The finished flag turns repeated closes into no-ops, so the skin is restored only once.
        if (!finished)
        {
            finished = true;

            confetti.Stop();
            skin.transform.parent = oldTransform;
            skin.transform.localScale = Vector3.one;
            skin.transform.localRotation = Quaternion.identity;
            skin.transform.localPosition = Vector3.zero;
            NGUITools.SetLayer(skin.gameObject, skinLayer);
            skin.animationPlayer.Play(skin.animationPlayer.GetAnimation("MainMenuIdle"), false, 0f, false);
            skin = null;
        }
    }
    
    public void Initialize(GameMenu gameMenu)
    {        
        game = gameMenu.Game;

        // Init share button.
        shareButton.DisableAutomaticInstanceCreation = true;
        // Automatic instance creation is switched off before the instance is fetched and given the
        // game.
        shareButton.GetInstanceAs<ShareButton>().Initialize(game);
    }

    public void Show(Character character)
    {
        finished = false;

        game.Director.GameEventManager.FireEvent(GameEventType.BuyCharacter, 1, true, character.Definition.SkinModel.characterType.ToString());

        characterName.text = character.Definition.Name;
        game.Director.Sounds.levelUp.Play();

        // Confetti.
        confetti.Stop();
        // Resetting the time and simulating a tiny step restarts the burst from its beginning
        // before Play.
        confetti.time = 0f;
        confetti.Simulate(0.001f);
        confetti.Play();

        // Character skin.
        skin = character.Definition.SkinModel;
        skinLayer = skin.gameObject.layer;
        oldTransform = skin.transform.parent;

        skin = character.Definition.SkinModel;
        skin.transform.parent = characterPivot;
        skin.transform.localScale = Vector3.one;
        skin.transform.localPosition = Vector3.zero;
        skin.transform.localRotation = Quaternion.identity;
        NGUITools.SetLayer(skin.gameObject, gameObject.layer);
        skin.gameObject.SetActive(true);
        idle = skin.animationPlayer.GetAnimation("LevelUpIdle");
        claim = skin.animationPlayer.GetAnimation("LevelUpClaim");
        skin.animationPlayer.Play(claim, false, 0f, false);
        skin.animationPlayer.Play(idle, true, 0f, false);

        // Characters bought through IAP's do not have a price.
        if (!string.IsNullOrEmpty(character.Definition.PartialIAPIdentifier))
        {
            shareButton.GetInstanceAs<ShareButton>().Refresh(10, false, SkipSharing, true);
        }
        else
        {
            bool isCoinPrice = character.Definition.Price.CoinPrice > 0;
            int price = isCoinPrice ? character.Definition.Price.CoinPrice : character.Definition.Price.BucksPrice;
            // The reward is a tenth of the coin price, or of the bucks price when the coin price
            // is zero. Example: 2500 coins gives 250; 35 bucks gives 3.5, which rounds to 4.
            price = Mathf.RoundToInt(price * 0.1f);

            shareButton.GetInstanceAs<ShareButton>().Refresh(price, isCoinPrice, SkipSharing, true);

            // Refresh buttons.
            ControllerInputManager.Instance.RefreshGroups();
        }
        
        // Background.
        background.GetInstanceAs<CelebrationBackground>().UpdateUI(CelebrationBackground.TapToContinueState.Left);
    }

    private IEnumerator SkipSharing(SocialSharingHelper.ServiceType service, Action<bool> didShareCallback)
    {
        yield return null;
    }
}
