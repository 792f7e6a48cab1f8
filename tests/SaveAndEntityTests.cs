using System.IO;
using UnityEngine;
using Xunit;

public class SaveAndEntityTests {

    static BoardDatabase Boards(params string[] ids) {
        var database = ScriptableObject.CreateInstance<BoardDatabase>();
        database.entities = new System.Collections.Generic.List<BoardDefinition>();
        foreach (string id in ids) {
            database.entities.Add(new BoardDefinition { ID = id, Name = id });
        }
        return database;
    }

    [Fact]
    public void EntityManagerRules() {
        var database = Boards("classic", "rocket");
        var boards = new BoardManager();
        boards.Initialize(database);

        Assert.Null(boards.GetEntityFromDefinition(null));
        Board first = boards.Create(database.entities[0]);
        Board second = boards.Create(database.entities[1]);

        // Create does not choose; Current falls back to the first entity.
        Assert.Same(first, boards.Current);
        boards.Current = second;
        Assert.Same(second, boards.Current);
        Assert.Same(second, boards.GetEntityFromDefinition(database.entities[1]));
        Assert.True(boards.AllEntitiesCreated());
    }

    [Fact]
    public void SaveThenLoadKeepsCurrencyEntitiesCurrentAndMissions() {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "save-" + System.Guid.NewGuid() + ".json");
        EngineLoop.Reset();
        var database = Boards("classic", "rocket");
        var missions = ScriptableObject.CreateInstance<MissionDatabase>();
        missions.missions.Add(new MissionDefinition { ID = "score", Objective = GameEventType.GetScore, Goal = 100, Order = 1, acrossSessions = true });

        var settings = new UserSettingsManager();
        settings.Currency.Coins = 1234;
        settings.Currency.Diamonds = 7;
        settings.Boards.Initialize(database);
        settings.Boards.Create(database.entities[0]);
        Board rocket = settings.Boards.Create(database.entities[1]);
        rocket.Level = 3;
        settings.Boards.Current = rocket;
        settings.Achievements.SetDatabaseAndEventManager(missions, new GameEventManager());
        settings.Achievements.ActivateAllMissionsDefined();
        settings.Achievements.ActiveMissions[0].Progress = 40;
        settings.Save();

        EngineLoop.Reset();
        bool loaded;
        UserSettingsManager again = UserSettingsManager.Load(out loaded);
        again.Boards.Initialize(database);
        again.Achievements.SetDatabaseAndEventManager(missions, new GameEventManager());
        again.Achievements.ActivateAllMissionsDefined();

        Assert.True(loaded);
        Assert.Equal(1234, again.Currency.Coins);
        Assert.Equal(7, again.Currency.Diamonds);
        Assert.Equal(2, again.Boards.Entities.Count);
        Assert.Same(database.entities[1], again.Boards.Current.Definition);
        Assert.Equal(3, again.Boards.Current.Level);
        Assert.Equal(40, again.Achievements.ActiveMissions[0].Progress);
        File.Delete(PlayerPrefs.FilePath);
    }
}
