// Stand-in for the studio's web hosts (the game's server can't be had here), on 127.0.0.1:
//   GET  /timeServer/year.php .. minut.php   the server clock's parts as plain numbers (shifted by ClockShiftMinutes)
//   GET  /bundle/android/lvlmap, b, c         bundle files naming the level maps 1-10, 11-20, 21-30
//   POST /newgames/tactics/game.php          the new-game link the server was started with, empty if none
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class StudioServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();

    public int Port { get; }
    public string Address => "http://127.0.0.1:" + Port;

    /// <summary>Minutes added to the real clock, so a run can see a research come due.</summary>
    public double ClockShiftMinutes { get; set; }

    public string NewGameLink { get; set; } = "";

    /// <summary>The paths asked for, in order.</summary>
    public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

    public StudioServer(int port)
    {
        Port = port;
        listener.Prefixes.Add(Address + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    /// <summary>A port on the loopback that nothing listens on now.</summary>
    public static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            try { Answer(context); }
            catch (Exception e) { Console.Error.WriteLine(e.Message); }
        }
    }

    void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        string method = context.Request.HttpMethod;
        Requests.Enqueue(path);
        string body = Reply(method, path);
        context.Response.StatusCode = body == null ? 404 : 200;
        byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    /// <summary>The reply body for a request, or null when nothing answers it.</summary>
    public string Reply(string method, string path)
    {
        DateTime now = DateTime.Now.AddMinutes(ClockShiftMinutes);
        if (method == "GET")
        {
            switch (path)
            {
                case "/timeServer/year.php": return Number(now.Year);
                case "/timeServer/month.php": return Number(now.Month);
                case "/timeServer/day.php": return Number(now.Day);
                case "/timeServer/hour.php": return Number(now.Hour);
                case "/timeServer/minut.php": return Number(now.Minute);
                case "/bundle/android/lvlmap": return Bundle(1);
                case "/bundle/android/b": return Bundle(11);
                case "/bundle/android/c": return Bundle(21);
            }
        }
        if (method == "POST" && path == "/newgames/tactics/game.php") return NewGameLink;
        return null;
    }

    static string Number(int n) => n.ToString(CultureInfo.InvariantCulture);

    /// <summary>The bundle format the engine stand-in reads: a first line, then one map name a line.</summary>
    static string Bundle(int first) =>
        "StandInAssetBundle\n" + string.Join("\n", Enumerable.Range(first, 10).Select(Number)) + "\n";

    public void Dispose() => listener.Close();

    /// <summary>dotnet run --project stubs/StudioServer -- [port] [clock shift in minutes] [new-game link]</summary>
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
        using var server = new StudioServer(port)
        {
            ClockShiftMinutes = args.Length > 1 ? double.Parse(args[1], CultureInfo.InvariantCulture) : 0,
            NewGameLink = args.Length > 2 ? args[2] : ""
        };
        Console.WriteLine($"Studio server stand-in on {server.Address} (clock shift {server.ClockShiftMinutes} min)");
        Thread.Sleep(Timeout.Infinite);
    }
}
