/*
 * Wires a MissionManager to a GameEventManager with two missions active, then checks that fired
 * events advance only missions with a matching objective and data, stop at the goal and raise
 * MissionComplete.
 */
using UnityEngine;
using Xunit;

public class MissionProgressTests
{

    [Fact]
    public void EventsMoveAMissionToCompletion()
    {
        var database = ScriptableObject.CreateInstance<MissionDatabase>();
        database.missions.Add(new MissionDefinition { ID = "coins", Objective = GameEventType.PickupCoin, Goal = 3, Order = 1, acrossSessions = true });
        database.missions.Add(new MissionDefinition { ID = "rio", Objective = GameEventType.BuyTheme, Data = "Rio", Goal = 1, Order = 2, acrossSessions = true });
        var events = new GameEventManager();
        var manager = new MissionManager();
        manager.SetDatabaseAndEventManager(database, events);
        manager.ActivateAllMissionsDefined();
        Mission completed = null;
        manager.MissionComplete += (m, mission) => completed = mission;
        Mission coins = manager.ActiveMissions.Find(m => m.ID == "coins");
        Mission rio = manager.ActiveMissions.Find(m => m.ID == "rio");

        events.FireEvent(GameEventType.PickupCoin);
        events.FireEvent(GameEventType.PickupCoin);
        // The data Paris does not match the Rio mission, so its progress stays 0.
        events.FireEvent(GameEventType.BuyTheme, 1, false, "Paris");
        Assert.Equal(2, coins.Progress);
        Assert.False(coins.IsComplete);
        Assert.Equal(0, rio.Progress);

        // Firing 5 on top of progress 2 ends at the goal, 3, not 7.
        events.FireEvent(GameEventType.PickupCoin, 5);
        // Lowercase rio still matches Rio, so the data comparison ignores case.
        events.FireEvent(GameEventType.BuyTheme, 1, false, "rio");
        Assert.True(coins.IsComplete);
        Assert.Equal(3, coins.Progress);
        Assert.True(rio.IsComplete);
        Assert.NotNull(completed);
    }
}
