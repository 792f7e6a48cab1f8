/*
 * Runs a shield boost whose visual pivot follows the player. Started attaches the pivot and picks
 * an effect. Logic then steps two manually driven fibers every frame: one scales the shield in,
 * the other counts down a regeneration. Activate subscribes to the player's hits, and each hit
 * zeroes damage, bombs nearby enemies and spawns a shockwave. A hit also deactivates the shield
 * unless the player is skating, flying or has the shield powerup. Deactivate either starts a
 * 30-second regeneration that ends by calling Activate again, or ends the boost, and Ended
 * detaches the pivot and stops any regeneration.
 */
using UnityEngine;
using System.Collections;
using Fibers;

public class ShieldBoost : BoostBehaviour
{
    public Transform pivot;
    public Renderer renderer;
    public Transform scaler;
    public AnimationCurve appearCurve;
    public GameObject normalEffect;
    public GameObject redEffect;
	
	/// <summary>
	/// Seconds that Regenerate waits before reactivating, and also the divisor behind
	/// RegenerateTimer.
	/// </summary>
	private static float REGENERATE_TIME = 30;
    /// <summary>
    /// Both fibers use the Manual bucket, so they advance only when Logic steps them each frame.
    /// </summary>
    private Fiber appearFiber;
    private Fiber regenerateFiber;
    private float regenerateTimer;
	
	public void Activate()
	{
		game.Director.Sounds.powerupShieldCollect.Play();
		game.Director.Sounds.boostShield.Play();
        player.OnHit += HandlePlayerOnHit;
		pivot.gameObject.SetActive(true);
        if (appearFiber == null) {
            appearFiber = new Fiber(FiberBucket.Manual);
        }
        // Stepping at once runs Animate up to its first yield, so the shield's scale is already
        // zero before it is next drawn.
        appearFiber.Start(Animate());
        appearFiber.Step();
        SpawnShockwave();
        game.Director.GameEventManager.FireEvent(GameEventType.UseShield);
	}

    private IEnumerator Animate( float delay = 0 )
	{
        // Zeroed before any wait so the shield stays invisible during the delay; it then grows to
        // full size over 0.3 seconds along appearCurve.
        scaler.localScale = Vector3.zero;
        if (delay > 0)
            yield return FiberHelper.Wait(delay);
        yield
			return FiberAnimations.ScaleTransform(scaler, Vector3.zero, Vector3.one, appearCurve, 0.3f);
	}
	
	public void Deactivate()
	{
		pivot.gameObject.SetActive(false);
        player.OnHit -= HandlePlayerOnHit;
		
		// With the regenerate ability the boost stays alive and reactivates after REGENERATE_TIME;
		// otherwise it ends now.
		if (game.IsSpecialAbilityActive(SpecialAbility.RegenerateShield))
		{
            if (regenerateFiber == null) {
                regenerateFiber = new Fiber(FiberBucket.Manual);
            }
            regenerateFiber.Start(Regenerate());
            regenerateFiber.Step();
		}
		else
		{
			End();
		}
	}

    protected override void Ended()
    {
        // Removing the handler again does nothing if Deactivate already removed it, since
        // unsubscribing an absent delegate is a no-op.
        player.OnHit -= HandlePlayerOnHit;
        pivot.parent = transform;
        game.Director.Sounds.enemyPuff.Play();
        if (regenerateFiber != null) {
            regenerateFiber.Terminate();
            regenerateFiber = null;
        }
    }
	
	void HandlePlayerOnHit (GamePlayer player, GamePlayer.HitInfo hitInfo)
	{
        game.Director.ParticleEffects.shockwaveShield.Play(game.Player.transform.position, true);
		hitInfo.Damage = 0;
		
		// Only deactivate if not skating or if powerup is finished
		if (!player.SuperSkateModeActive && !player.IsFlying && !player.IsPowerUpActive(PowerupType.Shield))
		{
            // While skating, flying or under the shield powerup, the hit is still absorbed but the
            // shield stays up, so it can absorb any number of hits.
            Deactivate();
		}
        
		// Bomb enemies
		BombLogic bombLogic = new BombLogic(game);
		bombLogic.BombEnemies(player.transform.position, 5);
        SpawnShockwave();
	}

    protected override IEnumerator Logic() {
        // Replaces any fiber Activate created, starting a scale-in delayed by 0.2 seconds.
        appearFiber = new Fiber(Animate(0.2f), FiberBucket.Manual);
        while (true) {
            appearFiber.Step();
            if (regenerateFiber != null) {
                regenerateFiber.Step();
            }
            yield return null;
        }
    }

    private IEnumerator Regenerate() {
        regenerateTimer = 0;
        while (regenerateTimer < REGENERATE_TIME) {
            regenerateTimer += Time.deltaTime;
            yield return null;
        }
        // Reactivation re-subscribes to hits and replays the appear animation; regenerateFiber
        // stays set, so RegenerateTimer then clamps to 1.
        this.Activate();
    }

    public void ShowVisuals( bool show )
    {
        // While a regeneration is pending the pivot stays hidden whatever show says.
        if( regenerateFiber == null || regenerateFiber.IsTerminated )
        {
            pivot.gameObject.SetActive(show);
        }
    }
	
    private void SpawnShockwave() {
        ParticleSystem particleSystem = game.Director.ParticleEffects.shockwave.Play(player.transform.position, true);
        if (particleSystem != null) {
            particleSystem.transform.parent = player.transform;
        }
    }

    protected override void Started() {
        pivot.parent = game.Player.transform;
        pivot.localPosition = Vector3.zero;
        game.Director.GameEventManager.FireEvent(GameEventType.ShieldBoostStarted);

        // One character type gets the red effect and all others the normal one; exactly one of the
        // two is left active.
        if (game.Director.UserSettings.Characters.Current.Definition.SkinModel.characterType == CharacterType.Feng)
        {
            normalEffect.SetActive(false);
            redEffect.SetActive(true);
        }
        else
        {
            normalEffect.SetActive(true);
            redEffect.SetActive(false);
        }
    }

    public float RegenerateTimer {
        get {
            // Progress from 0 to 1 of the current regeneration, or 1 with no regeneration fiber.
            // Example: 15 seconds into the 30-second wait gives 15 / 30 = 0.5.
            if (regenerateFiber == null) {
                return 1;
            }
            return Mathf.Clamp01(this.regenerateTimer / REGENERATE_TIME);
        }
    }
}
