using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A coin picked up when the player touches it. The coins of one module form a streak: a streak
/// fully collected pays its coins again as streak coins, and a coin left behind counts the streak
/// as missed. A magnet pulls coins toward the player.
/// </summary>
public class Coin : GameElementTraits
{
    public int value = 1;

    private class Streak
    {
        public int coins;
        public int collected;
        public int left;
        public bool missed;
    }

    private static Dictionary<int, Streak> streaks = new Dictionary<int, Streak>();
    private static GameSession streaksSession;

    private Game game;
    private GameSession session;
    private Streak streak;
    private int streakKey;
    private bool collected;
    private bool attracted;
    private float pullSpeed;

    protected override void GameEntered(Game game, int moduleIndex)
    {
        this.game = game;
        session = game.Session;
        collected = attracted = false;
        pullSpeed = 0.0f;
        streakKey = moduleIndex;
        // Module indices start again with each run, so the streaks of an earlier run are dropped.
        if (streaksSession != session)
        {
            streaks.Clear();
            streaksSession = session;
        }
        if (!streaks.TryGetValue(moduleIndex, out streak))
        {
            streak = new Streak();
            streaks.Add(moduleIndex, streak);
        }
        streak.coins++;
        streak.left++;
    }

    public override void GameUpdated()
    {
        if (!WantsToBeDespawned && game.Player.Touches(_transform.position, game.settings.coinPickupRadius))
            Pickup(true);
    }

    public override void GameExited(Game game)
    {
        if (session != null && session == game.Session)
        {
            if (!collected && !streak.missed && _transform.position.x < game.Player._transform.position.x)
            {
                streak.missed = true;
                session.CoinStreaksMissed++;
            }
            if (streak.left == 1 && !streak.missed && streak.collected == streak.coins)
                session.GiveStreak(streak.coins, true);
        }
        Streak current;
        if (--streak.left == 0 && streaks.TryGetValue(streakKey, out current) && current == streak)
            streaks.Remove(streakKey);
    }

    /// <summary>
    /// Takes the coin out of the level; when collected its value goes to the run.
    /// </summary>
    public void Pickup(bool collect)
    {
        if (WantsToBeDespawned)
            return;
        WantsToBeDespawned = true;
        if (collect)
        {
            collected = true;
            streak.collected++;
            game.Session.Coins += value;
            game.Director.GameEventManager.FireEvent(GameEventType.PickupCoin);
        }
    }

    /// <summary>
    /// Once within range, the coin speeds toward the target for as long as it is attracted.
    /// </summary>
    public void Attract(Vector3 target, float range, float acceleration)
    {
        Vector3 diff = target - _transform.position;
        diff.z = 0;
        if (!attracted && diff.sqrMagnitude > range * range)
            return;
        attracted = true;
        pullSpeed += acceleration * Time.deltaTime;
        _transform.position = Vector3.MoveTowards(_transform.position, _transform.position + diff, pullSpeed * Time.deltaTime);
    }
}
