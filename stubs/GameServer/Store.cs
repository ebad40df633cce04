// Stand-in for the game's backend: the data it keeps (players, tokens, game data, cloud cells and their files,
// controller configs, news articles, store purchases and verified payments), in memory for as long as the server runs.
using System.Security.Cryptography;

namespace GameServer;

public sealed class Player { public string Id, Name; public int Role, Age; }   // Role 0 = free (PhoenixSDK.UserRole default); Age 0 = not set yet
public sealed class Token { public string Access, Refresh, PlayerId; public DateTime Expires; }
public sealed class GameData { public string Id, PlayerId, GameInfoId, GameKey; }
public sealed class Cell
{
    public string Id, PlayerId, GameKey, GameDataId /* v1 only */, Checksum = "", Platform = "", FileName, UploadToken;
    public int Hours; public DateTime Created, Updated; public byte[] File;
}
public sealed class ControllerConfig { public string Id, PlayerId, GameDataId; public byte[] File; }
public sealed class Article { public string Id, Title; public DateTime Date; }
public sealed class Payment { public string Id, PlayerId; public int Role; }   // a verified purchase; Role: 1 this game, 2 all-games subscription

public sealed class State
{
    public Dictionary<string, Player> Players = new();
    public Dictionary<string, Token> Tokens = new();
    public List<GameData> GameData = new();
    public List<Cell> Cells = new();
    public List<ControllerConfig> Configs = new();
    public HashSet<string> UsedAuthCodes = new();
    public HashSet<string> Subscribers = new();
    public List<Article> Articles = new() { new Article { Id = "1", Title = "Welcome", Date = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc) } };
    public Dictionary<string, string> Purchases = new();   // the store's purchases, purchase token -> SKU; only a test records one
    public List<Payment> Payments = new();
}

public sealed class Store
{
    public readonly object Lock = new();
    public State S = new();

    /// <summary>A 24-hex id like the backend's ids (e.g. PhoenixSDK.ControllerConfigID).</summary>
    public static string NewId(int bytes = 12) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

    public Player Player(string id)
    {
        if (!S.Players.TryGetValue(id, out var p)) S.Players[id] = p = new Player { Id = id, Name = id };
        return p;
    }

    public Token Issue(string playerId, TimeSpan life)
    {
        Player(playerId);
        var t = new Token { Access = "at-" + NewId(24), Refresh = "rt-" + NewId(24), PlayerId = playerId, Expires = DateTime.UtcNow.Add(life) };
        S.Tokens[t.Access] = t;
        return t;
    }

    public GameData GameDataFor(Player p, string gameInfoId, string gameKey)
    {
        var gd = S.GameData.FirstOrDefault(g => g.PlayerId == p.Id && g.GameInfoId == gameInfoId);
        if (gd == null) S.GameData.Add(gd = new GameData { Id = NewId(), PlayerId = p.Id, GameInfoId = gameInfoId, GameKey = gameKey });
        return gd;
    }

    public Cell NewCell(Player p, string gameKey, string gameDataId, string platform)
    {
        var now = Server.Now();
        var c = new Cell { Id = NewId(), PlayerId = p.Id, GameKey = gameKey, GameDataId = gameDataId, Platform = platform ?? "", Created = now, Updated = now };
        S.Cells.Add(c);
        return c;
    }
}
