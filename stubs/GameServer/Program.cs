// Stand-in for the game's backend: runs the server until killed.
// Usage: GameServer [port]   (port also from env GAME_SERVER_PORT, default 8085; data in memory while it runs)
namespace GameServer;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 8085;
        string p = args.Length > 0 && args[0] != "" ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
        if (!string.IsNullOrEmpty(p) && !int.TryParse(p, out port)) { Console.Error.WriteLine("bad port: " + p); return 2; }
        var server = new Server();
        Console.WriteLine("[server] listening on " + server.Start(port));
        var done = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => done.Set();
        done.Wait();
        server.Stop();
        return 0;
    }
}
