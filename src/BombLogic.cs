/*
 * Explodes every spawned enemy inside a radius around a position and gives score per enemy. The
 * radius is squared once so each distance check uses sqrMagnitude.
 */
using UnityEngine;

public class BombLogic
{
    private Game game;

    public BombLogic(Game game)
    {
        this.game = game;
    }

    public void BombEnemies(Vector3 position, float radius)
    {
        radius *= radius;

        foreach (GameElementTraits gameElementTraits in this.game.LevelSpawner.GameElementSpawner.SpawnedElements) {
            IEnemy enemy = gameElementTraits as IEnemy;

            if (enemy != null) {
                // The test is strict: with radius 3 the limit is 9, so an enemy 2 away (4)
                // explodes and one exactly 3 away does not.
                if ((position - gameElementTraits.transform.position).sqrMagnitude < radius) {
                    enemy.Explode ();
                    this.game.Session.GiveScore (this.game.settings.PointsPerEnemy);
                }
            }
        }
    }
}
