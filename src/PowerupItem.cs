/*
 * Each update checks whether the player touches the box; on the first touch it marks itself for
 * despawn, starts the powerup of its type, tells the session and fires that powerup's pickup
 * event.
 */
using UnityEngine;

/// <summary>
/// A powerup box in the level: touching it starts its powerup.
/// </summary>
public class PowerupItem : GameElementTraits
{
    public PowerupType powerupType;
    public float radius = 0.5f;

    // Indexed by PowerupType.
    private static readonly GameEventType[] pickupEvents =
    {
        GameEventType.PickupMagnet, GameEventType.PickupCloud, GameEventType.PickupScoreDoubler, GameEventType.PickupRocket, GameEventType.PickupShield
    };

    private Game game;

    protected override void GameEntered(Game game, int moduleIndex)
    {
        this.game = game;
    }

    public override void GameUpdated()
    {
        if (!WantsToBeDespawned && game.Player.Touches(_transform.position, radius))
        {
            // Set first, so that updates before the despawn cannot pick up the box a second time.
            WantsToBeDespawned = true;
            game.UsePowerup(game.Powerups.GetPowerupGUIDFromType(powerupType), game.Player);
            game.Session.NotifyPowerupPickedUp(powerupType, game);
            // The enum value indexes pickupEvents, so that array must keep PowerupType's order.
            game.Director.GameEventManager.FireEvent(pickupEvents[(int)powerupType]);
        }
    }
}
