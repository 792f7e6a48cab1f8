// Stand-in for the game's server side: players, devices, scores and the configuration kept in a local
// JSON file (GAME_SERVER_FILE, else gameserver.json in the current directory).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

internal class GameServerStore
{
    private const double DefaultPeriodHours = 168;

    private readonly string path;
    private readonly JsonObject root;

    private GameServerStore(string path, JsonObject root)
    {
        this.path = path;
        this.root = root;
    }

    /// <summary>
    /// Reads the file; a new store starts its competition periods now.
    /// </summary>
    public static GameServerStore Load()
    {
        string path = Environment.GetEnvironmentVariable("GAME_SERVER_FILE");
        if (string.IsNullOrEmpty(path))
        {
            path = "gameserver.json";
        }
        JsonObject root = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
        GameServerStore store = new GameServerStore(path, root);
        if (root["startTime"] == null)
        {
            root["startTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            root["periodHours"] = DefaultPeriodHours;
            store.Save();
        }
        return store;
    }

    public void Save()
    {
        File.WriteAllText(path, root.ToJsonString());
    }

    /// <summary>
    /// The configuration JSON text the server holds, or null.
    /// </summary>
    public string Configuration
    {
        get
        {
            JsonNode node = root["configuration"];
            if (node == null)
            {
                return null;
            }
            return node is JsonValue ? node.GetValue<string>() : node.ToJsonString();
        }
    }

    public string AddDevice()
    {
        string deviceId = Guid.NewGuid().ToString("N");
        Table("devices", () => new JsonArray()).AsArray().Add(deviceId);
        return deviceId;
    }

    public CloudUser GetPlayer(string cloudId)
    {
        foreach (CloudUser player in GetPlayers())
        {
            if (player.CloudId == cloudId)
            {
                return player;
            }
        }
        return null;
    }

    public List<CloudUser> GetPlayersExcept(string cloudId)
    {
        List<CloudUser> players = GetPlayers();
        players.RemoveAll(p => p.CloudId == cloudId);
        return players;
    }

    /// <summary>
    /// The player signed in with this Facebook id, added with a new cloud id when unknown.
    /// </summary>
    public CloudUser GetOrAddPlayer(string facebookId, string name)
    {
        JsonArray players = Table("players", () => new JsonArray()).AsArray();
        foreach (JsonNode node in players)
        {
            if ((string)node["facebookId"] == facebookId)
            {
                node["name"] = name;
                return ToUser(node);
            }
        }
        JsonObject player = new JsonObject();
        player["cloudId"] = Guid.NewGuid().ToString("N");
        player["name"] = name;
        player["facebookId"] = facebookId;
        players.Add(player);
        return ToUser(player);
    }

    /// <summary>
    /// Keeps the best score of each player on a board of a group (leaderboards, leagues, tournaments).
    /// </summary>
    public void SubmitScore(string group, string board, string player, int score)
    {
        JsonObject boards = Table(group, () => new JsonObject()).AsObject();
        JsonObject scores = boards[board] as JsonObject;
        if (scores == null)
        {
            scores = new JsonObject();
            boards[board] = scores;
        }
        if (scores[player] == null || (int)scores[player] < score)
        {
            scores[player] = score;
        }
    }

    /// <summary>
    /// The scores of a board, highest first.
    /// </summary>
    public List<CloudScore> GetScores(string group, string board)
    {
        List<CloudScore> result = new List<CloudScore>();
        JsonObject scores = root[group] == null ? null : root[group][board] as JsonObject;
        if (scores != null)
        {
            foreach (KeyValuePair<string, JsonNode> entry in scores)
            {
                CloudScore score = new CloudScore();
                score.UserId = entry.Key;
                score.Score = (int)entry.Value;
                result.Add(score);
            }
        }
        result.Sort((a, b) => b.Score.CompareTo(a.Score));
        return result;
    }

    /// <summary>
    /// The competition of a group and theme running now: periods of periodHours follow one another
    /// from startTime, e.g. the third week of theme 0 is "0-2".
    /// </summary>
    public CloudCompetition GetActiveCompetition(string group, int themeId)
    {
        DateTime start = DateTimeOffset.FromUnixTimeSeconds((long)root["startTime"]).UtcDateTime;
        TimeSpan period = TimeSpan.FromHours((double)root["periodHours"]);
        long index = Math.Max(0L, (long)Math.Floor((DateTime.UtcNow - start).TotalHours / period.TotalHours));
        CloudCompetition competition = new CloudCompetition();
        competition.Id = themeId + "-" + index;
        competition.UtcEndTime = start + TimeSpan.FromTicks(period.Ticks * (index + 1));
        competition.Scores = GetScores(group, competition.Id);
        return competition;
    }

    private List<CloudUser> GetPlayers()
    {
        List<CloudUser> players = new List<CloudUser>();
        JsonArray nodes = root["players"] as JsonArray;
        if (nodes != null)
        {
            foreach (JsonNode node in nodes)
            {
                players.Add(ToUser(node));
            }
        }
        return players;
    }

    private JsonNode Table(string name, Func<JsonNode> create)
    {
        if (root[name] == null)
        {
            root[name] = create();
        }
        return root[name];
    }

    private static CloudUser ToUser(JsonNode node)
    {
        return new CloudUser((string)node["cloudId"], (string)node["name"], (string)node["facebookId"]);
    }
}
