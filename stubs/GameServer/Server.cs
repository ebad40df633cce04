// Stand-in for the game's backend: the HTTP server and the endpoints the game's PhoenixSDK, CloudSaveManager,
// WebviewManager and MainMenuScene call. The engine stand-in sends every http(s) request here (env GAME_SERVER),
// same path and query, the original host in X-Forwarded-Host; so routing is by path.
//
// Replies use the envelope PhoenixSDK parses: {status, code, message, data}; success is status 200 (code 200).
// An API error is still sent as HTTP 200 so the game reads the envelope (Unity's WWW turns an HTTP error into
// an exception and the body would be lost): unauthorized = {status 401, code 141 (PhoenixSDK.ERR_TOKEN_INVALID)}
// or 142 (ERR_TOKEN_EXPIRED); rejected sign-in = {401, 140 (ERR_AUTH_FAILED)}. Unknown routes, missing files
// and refused storage uploads are real HTTP errors (404/403) with the envelope as body.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace GameServer;

public sealed class Server : IDisposable
{
    public const string DateFormat = "dd/MM/yyyy HH:mm:ss";          // TokenResult.expireDate, cell dates (UTC)
    public static readonly TimeSpan TokenLife = TimeSpan.FromHours(12);
    const int AUTH_FAILED = 140, TOKEN_INVALID = 141, TOKEN_EXPIRED = 142;
    static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };

    public Store Store { get; } = new();
    public string Url { get; private set; }
    // The force-update answer: versions (in the game's form, "1.0" = 10) below MinVersion are unsupported; default all supported.
    public int MinVersion = int.TryParse(Environment.GetEnvironmentVariable("GAME_MIN_VERSION"), out var v) ? v : 0;
    public string StoreUrl = Environment.GetEnvironmentVariable("GAME_STORE_URL") is { Length: > 0 } u ? u : "https://store.example/app";
    WebApplication app;

    /// <summary>Starts listening on 127.0.0.1:port (0 = any free port); returns the bound URL, e.g. http://127.0.0.1:8085.</summary>
    public string Start(int port)
    {
        var b = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
        b.Services.AddSingleton<IHostLifetime, HostLifetime>();   // leave process signals (Ctrl+C, SIGTERM) to the caller
        b.WebHost.UseKestrelCore().ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
        app = b.Build();
        app.Run(Handle);
        app.StartAsync().GetAwaiter().GetResult();
        Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
        return Url;
    }

    public void Stop()
    {
        var a = app; app = null;
        if (a == null) return;
        a.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)a).Dispose();
    }

    public void Dispose() => Stop();

    sealed class HostLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken c) => Task.CompletedTask;
        public Task StopAsync(CancellationToken c) => Task.CompletedTask;
    }

    public static DateTime Now() { var n = DateTime.UtcNow; return n.AddTicks(-(n.Ticks % TimeSpan.TicksPerSecond)); }
    static string D(DateTime t) => t.ToString(DateFormat, CultureInfo.InvariantCulture);

    // ---------------------------------------------------------------- request / reply plumbing

    sealed class Req
    {
        public string Method, Base, GameKey, Bearer, Body; public bool BasicAuth; public string[] Seg;
        public IQueryCollection Query; public Dictionary<string, string> Form = new(); public IFormFile File;
        public string F(string k) => Form.TryGetValue(k, out var v) ? v : "";
        public string Q(string k) => Query[k].ToString();
    }

    sealed record Reply(int Http, object Body, string Note = null, byte[] Bytes = null);

    static Reply Ok(object data) => new(200, new { status = 200, code = 200, message = "OK", data });
    static Reply Err(int status, int code, string message, int http = 200) =>
        new(http, new { status, code, message, data = (object)null }, $"[{status}/{code} {message}]");
    static Reply NotFound(string what = "Not found") => Err(404, 404, what, 404);

    async Task Handle(HttpContext ctx)
    {
        var rq = ctx.Request;
        var r = new Req
        {
            Method = (rq.Headers["X-HTTP-Method-Override"].FirstOrDefault() ?? rq.Method).ToUpperInvariant(),
            Base = $"{rq.Scheme}://{rq.Host}",
            GameKey = rq.Headers["X-Game"].ToString(),
            Seg = rq.Path.Value!.Split('/', StringSplitOptions.RemoveEmptyEntries),
            Query = rq.Query,
        };
        var auth = rq.Headers["X-Authorization"].FirstOrDefault() ?? rq.Headers.Authorization.FirstOrDefault() ?? "";
        if (auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) r.Bearer = auth[7..].Trim();
        r.BasicAuth = rq.Headers.Authorization.ToString().StartsWith("Basic ", StringComparison.OrdinalIgnoreCase);
        Reply reply;
        try
        {
            rq.EnableBuffering();
            r.Body = await new StreamReader(rq.Body, Encoding.UTF8, false, 4096, true).ReadToEndAsync();
            rq.Body.Position = 0;
            if (rq.HasFormContentType)
            {
                var form = await rq.ReadFormAsync();
                foreach (var kv in form) r.Form[kv.Key] = kv.Value.ToString();
                r.File = form.Files.GetFile("file");
            }
            else if (r.Body.Length > 0 && !r.Body.TrimStart().StartsWith('{'))      // form body sent without a content type
                foreach (var kv in QueryHelpers.ParseQuery(r.Body)) r.Form[kv.Key] = kv.Value.ToString();
            lock (Store.Lock) reply = Route(r);
        }
        catch (Exception e) when (e is InvalidDataException or IOException or BadHttpRequestException)
        {
            reply = Err(400, 400, "Bad request: " + e.Message, 400);
        }
        catch (Exception e)
        {
            reply = Err(500, 500, "Server error: " + e.Message, 500);
        }
        Console.WriteLine($"[server] {r.Method} {rq.Path}{rq.QueryString} -> {reply.Http}{(reply.Note == null ? "" : " " + reply.Note)}");
        ctx.Response.StatusCode = reply.Http;
        if (reply.Bytes != null)
        {
            ctx.Response.ContentType = "application/octet-stream";
            await ctx.Response.Body.WriteAsync(reply.Bytes);
        }
        else
        {
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(JsonSerializer.Serialize(reply.Body, Json));
        }
    }

    // ---------------------------------------------------------------- routes

    Reply Route(Req r)
    {
        var s = r.Seg; var m = r.Method;
        bool Is(string method, params string[] p) => m == method && s.Length == p.Length &&
            p.Select((x, i) => x == "*" || string.Equals(x, s[i], StringComparison.OrdinalIgnoreCase)).All(b => b);
        string Last() => s.Length > 0 ? s[^1] : "";

        // --- gosso (auth server): https://prd.server.example/gosso/
        if (Is("POST", "gosso", "api", "auth", "google")) return SignIn(r);
        // A payment is verified only for a store purchase the server holds (same token and SKU; only a test records one):
        // a product raises the role to 1 (this game), a subscription to 2 (all games)
        if (Is("POST", "gosso", "api", "payments", "*", "*") && s[3] is "google" && s[4] is "product" or "subscription")
            return Authed(r, p =>
            {
                if (!Store.S.Purchases.TryGetValue(r.F("purchaseToken"), out var sku) || sku != r.F("sku")) return Err(404, 404, "Payment not found");
                var pay = new Payment { Id = Store.NewId(), PlayerId = p.Id, Role = s[4] == "subscription" ? 2 : 1 };
                Store.S.Payments.Add(pay);
                return Ok(pay.Id);
            });
        if (Is("POST", "gosso", "payment", "price"))
            return OnePF.StorePrices.List.FirstOrDefault(p => p.StoreSku == r.F("itemSku")) is { Sku: not null } item
                ? Ok(new { price = item.Price, currencyCode = item.Currency }) : Err(404, 404, "Item not found");

        // --- api (cloud server): https://prd.server.example/api/ — player
        if (Is("GET", "api", "games", "players", "me")) return Authed(r, PlayerInfo);
        if (Is("PUT", "api", "games", "players", "me", "payment", "google", "*")) return Authed(r, p =>   // ClampUserRole: this player's verified payment
        {
            if (Store.S.Payments.FirstOrDefault(x => x.Id == s[6] && x.PlayerId == p.Id) is not { } pay) return Err(404, 404, "Payment not found");
            p.Role = Math.Max(p.Role, pay.Role);
            return PlayerInfo(p);
        });
        if (Is("PUT", "api", "games", "players", "me", "age"))
            return Authed(r, p => int.TryParse(r.F("age"), out var a) ? Ok(p.Age = a) : Err(400, 400, "age must be an integer"));
        if (Is("GET", "api", "common", "update", "force", "*", "*"))
            return int.TryParse(s[5], out var ver) ? Ok(new { supported = ver >= MinVersion, downloadUrl = StoreUrl, version = ver })
                                                  : Err(400, 400, "version must be an integer");

        // --- cloud saves v1
        if (Is("POST", "api", "createGameData")) return Authed(r, p => Ok(GD(Store.GameDataFor(p, r.F("gameInfoId"), r.GameKey))));
        if (Is("POST", "api", "gameDataInfo"))     // lists the player's game data for gameInfoId (made on first ask)
            return Authed(r, p => Datas(new[] { GD(Store.GameDataFor(p, r.F("gameInfoId"), r.GameKey)) }));
        if (Is("POST", "api", "createGameCell"))
            return Authed(r, p => MyGameData(p, r.F("gameDataId")) is { } gd ? Ok(V1(Store.NewCell(p, r.GameKey, gd.Id, ""), r)) : Err(404, 404, "Game data not found"));
        if (Is("GET", "api", "getGameCellByGameData"))
            return Authed(r, p => MyGameData(p, r.Q("gameDataId")) is { } gd
                ? Datas(Store.S.Cells.Where(c => c.GameDataId == gd.Id).Select(c => V1(c, r)).ToArray()) : Err(404, 404, "Game data not found"));
        if (Is("POST", "api", "saveGameCell")) return Authed(r, p =>
        {
            if (MyCell(p, r.F("gameCellId")) is not { } c) return CellNotFound();
            if (r.File == null) return Err(400, 400, "file required");
            c.File = ReadFile(r.File); c.FileName = r.File.FileName; c.Updated = Now();
            c.Hours = int.TryParse(r.F("hoursNumber"), out var h) ? h : c.Hours;
            if (r.F("platformOs") != "") c.Platform = r.F("platformOs");
            return Ok(new { datePlayUpdate = D(c.Updated), fileUrl = FileUrl(c, r), cellName = c.FileName, id = c.Id });
        });
        if (Is("POST", "api", "createControllerConfig")) return Authed(r, p =>
        {
            if (MyGameData(p, r.F("gameDataId")) is not { } gd) return Err(404, 404, "Game data not found");
            var cc = new ControllerConfig { Id = Store.NewId(), PlayerId = p.Id, GameDataId = gd.Id };
            Store.S.Configs.Add(cc);
            return Ok(Cfg(cc, r));
        });
        if (Is("POST", "api", "updateControllerConfig")) return Authed(r, p =>   // creates the config under that id if it is new
        {
            var id = r.F("controllerConfigId");
            if (id == "" || r.File == null) return Err(400, 400, "controllerConfigId and file required");
            var cc = MyConfig(p, id);
            if (cc == null)
            {
                if (Store.S.Configs.Any(x => x.Id == id)) return Err(404, 404, "Controller config not found");
                Store.S.Configs.Add(cc = new ControllerConfig { Id = id, PlayerId = p.Id, GameDataId = "" });
            }
            cc.File = ReadFile(r.File);
            return Ok(Cfg(cc, r));
        });

        // --- cloud saves v2
        if (Is("GET", "api", "games", "cloud", "download", "cells", "data")) return Authed(r, p =>
            Ok(Store.S.Cells.Where(c => c.PlayerId == p.Id && c.GameDataId == null && c.GameKey == r.GameKey)
                .Select(c => new { gameCellId = c.Id, dateUpdate = D(c.Updated), checksum = c.Checksum, url = FileUrl(c, r) }).ToArray()));
        if (Is("POST", "api", "games", "cloud", "cells")) return Authed(r, p => Ok(V2(Store.NewCell(p, r.GameKey, null, r.F("platform")))));
        if (Is("GET", "api", "games", "cloud", "upload", "header", "cells", "*")) return Authed(r, p =>
        {
            if (MyCell(p, s[6]) is not { } c) return CellNotFound();
            c.UploadToken = Store.NewId(16);    // the storage form fields: posted back with the file, without auth headers
            return Ok(new { actionUrl = r.Base + "/storage/upload", key = c.Id, uploadToken = c.UploadToken });
        });
        if (Is("PUT", "api", "games", "cloud", "cells", "*")) return Authed(r, p =>
        {
            if (MyCell(p, s[4]) is not { } c) return CellNotFound();
            if (r.F("checksum") != "") c.Checksum = r.F("checksum");
            if (int.TryParse(r.F("hoursNumber"), out var h)) c.Hours = h;
            if (r.F("platform") != "") c.Platform = r.F("platform");
            c.Updated = long.TryParse(r.F("updateDate"), out var u) && u > 0      // unix time, seconds (or ms)
                ? DateTimeOffset.FromUnixTimeMilliseconds(u > 100_000_000_000 ? u : u * 1000).UtcDateTime : Now();
            return Ok(V2(c));
        });

        // --- storage: the v2 upload target and the files the cell/config URLs name (public, like a storage bucket)
        if (Is("POST", "storage", "upload"))
        {
            var c = Store.S.Cells.FirstOrDefault(x => x.Id == r.F("key"));
            if (c == null || c.UploadToken == null || c.UploadToken != r.F("uploadToken") || r.File == null)
                return Err(403, 403, "Upload not authorized", 403);
            c.File = ReadFile(r.File); c.FileName = r.File.FileName; c.UploadToken = null;
            return Ok(new { key = c.Id });
        }
        if (Is("GET", "files", "cells", "*"))
            return Store.S.Cells.FirstOrDefault(x => x.Id == s[2])?.File is { } cb ? new Reply(200, null, null, cb) : NotFound("File not found");

        // --- config storage: https://config-prod.storage.example/PhoenixStandalone/config.txt (PhoenixSDK.RegionList)
        if (Is("GET", "PhoenixStandalone", "config.txt")) return new Reply(200, new
        {
            RESPONSE = new[] { new { country = "US", age = "13", upper = "13", lower = "0" } },
            configuration = new { uselocalname = "1", name = "Game", enableadvancedcontrolsetting = "1" },
        });

        // --- legal links (WebviewManager._LoadLinks, the "Legals" row of Resources/Configs/url): any GET whose last
        //     path segment is "legals" or "legals.json"; a bare MiniJSON list of {title, link}
        if (m == "GET" && Last().ToLowerInvariant() is "legals" or "legals.json") return new Reply(200, new[]
        {
            new { title = "Terms of Use", link = "https://legal.example/terms-of-use" },
            new { title = "Privacy Policy", link = "https://legal.example/privacy-policy" },
            new { title = "FAQ", link = "https://legal.example/faq" },
            new { title = "Credits", link = "https://legal.example/credits" },
        });

        // --- news (AccountManager.LoadNewsUpdate, the "New Articles Check" row): GET <lang>/check, the latest article
        //     held, bare {id, title, date}
        if (Is("GET", "*", "check"))
            return Store.S.Articles.OrderBy(a => a.Date).LastOrDefault() is { } art
                ? new Reply(200, new { id = art.Id, title = art.Title, date = D(art.Date) }) : NotFound("No articles");

        // --- newsletter (MainMenuScene.SubscribeNews): mailchimp-like POST .../3.0/lists/<id>/members/
        if (Is("POST", "3.0", "lists", "*", "members")) return Newsletter(r, s[2]);

        return NotFound();
    }

    // ---------------------------------------------------------------- handlers and helpers

    /// <summary>
    /// authCode must look like "authcode-&lt;playerId&gt;-&lt;tail&gt;", with a non-empty playerId (it may hold '-')
    /// and a non-empty tail after the LAST '-' (so the tail has no '-', e.g. a counter or a GUID in "N" form).
    /// The Play Games stand-in mints its server auth codes that way. Each code works once, as a real one does.
    /// </summary>
    Reply SignIn(Req r)
    {
        var code = r.F("authCode");
        var mt = Regex.Match(code, "^authcode-(.+)-([^-]+)$");
        if (!mt.Success || !Store.S.UsedAuthCodes.Add(code)) return Err(401, AUTH_FAILED, "Authentication failed");
        var t = Store.Issue(mt.Groups[1].Value, TokenLife);
        return Ok(new { accessToken = t.Access, refreshToken = t.Refresh, expireDate = D(t.Expires) });
    }

    Reply Authed(Req r, Func<Player, Reply> f)
    {
        if (r.Bearer == null || !Store.S.Tokens.TryGetValue(r.Bearer, out var t)) return Err(401, TOKEN_INVALID, "Unauthorized: invalid token");
        if (t.Expires < DateTime.UtcNow) return Err(401, TOKEN_EXPIRED, "Unauthorized: token expired");
        return f(Store.Player(t.PlayerId));
    }

    static Reply PlayerInfo(Player p) => Ok(new { playerId = p.Id, username = p.Name, role = p.Role });

    // v1 lists go under "datas": PhoenixSDK cuts the text from "datas" to the last ']'
    static Reply Datas(object[] list) => new(200, new { status = 200, code = 200, message = "OK", datas = list });
    static Reply CellNotFound() => Err(404, 404, "Game cell not found");

    GameData MyGameData(Player p, string id) => Store.S.GameData.FirstOrDefault(g => g.Id == id && g.PlayerId == p.Id);
    Cell MyCell(Player p, string id) => Store.S.Cells.FirstOrDefault(c => c.Id == id && c.PlayerId == p.Id);
    ControllerConfig MyConfig(Player p, string id) => Store.S.Configs.FirstOrDefault(c => c.Id == id && c.PlayerId == p.Id);

    static byte[] ReadFile(IFormFile f) { using var ms = new MemoryStream(); f.CopyTo(ms); return ms.ToArray(); }
    static string FileUrl(Cell c, Req r) => c.File == null ? "" : $"{r.Base}/files/cells/{c.Id}";

    static object GD(GameData g) => new { _id = g.Id, gameId = g.GameInfoId, userId = g.PlayerId, status = "ACTIVE" };
    static object V1(Cell c, Req r) => new
    {
        _id = c.Id, gameDataId = c.GameDataId, datePlayUpdate = D(c.Updated), fileUrl = FileUrl(c, r), checkSum = c.Checksum,
        hoursNumber = c.Hours, platformOS = c.Platform, status = "ACTIVE", flagSaveAmazonS3 = c.File != null,
    };
    static object V2(Cell c) => new
    {
        checksum = c.Checksum, dateCreate = D(c.Created), dateUpdate = D(c.Updated), gameCellId = c.Id,
        hoursNumber = c.Hours, platformOS = c.Platform, status = "ACTIVE",
    };
    static object Cfg(ControllerConfig cc, Req r) => new
    {
        _id = cc.Id, gameDataId = cc.GameDataId, userId = cc.PlayerId, status = "ACTIVE",
        fileUrl = cc.File == null ? "" : $"{r.Base}/files/configs/{cc.Id}",
    };

    /// <summary>Needs Basic auth; body JSON {"status":"subscribed","email_address":...}. Errors are HTTP 4xx with
    /// {type,title,status,detail} (MainMenuScene shows title); success is HTTP 200 with the member.</summary>
    Reply Newsletter(Req r, string listId)
    {
        static Reply Problem(int st, string title, string detail) => new(st, new { type = "https://mailchimp.example/problem", title, status = st, detail, instance = "" }, $"[{title}]");
        if (!r.BasicAuth) return Problem(401, "API Key Missing", "Basic authorization is required.");
        string email = null;
        try { using var doc = JsonDocument.Parse(r.Body); email = doc.RootElement.GetProperty("email_address").GetString(); } catch (Exception) { }
        if (email == null || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return Problem(400, "Invalid Resource", "Please provide a valid email address.");
        if (!Store.S.Subscribers.Add(listId + "/" + email.ToLowerInvariant())) return Problem(400, "Member Exists", email + " is already a list member.");
        var id = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(email.ToLowerInvariant()))).ToLowerInvariant();
        return new(200, new { id, email_address = email, status = "subscribed", list_id = listId });
    }
}
