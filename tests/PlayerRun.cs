using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

// Runs the player as a user would: a command script on standard input, its own data folder, and the
// geocoder replacement on this machine behind WEB_HOST.
public static class PlayerRun
{
    static readonly string bin = AppContext.BaseDirectory;
    static string geocoder;
    static Process geocoderProcess;

    public static string Geocoder
    {
        get
        {
            if (geocoder != null) return geocoder;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            geocoderProcess = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(bin, "Geocoder.dll")}\" {port}") { RedirectStandardOutput = true });
            geocoderProcess.StandardOutput.ReadLine();
            AppDomain.CurrentDomain.ProcessExit += (_, _) => geocoderProcess.Kill();
            return geocoder = $"http://127.0.0.1:{port}";
        }
    }

    public static string NewDataPath()
    {
        string path = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    // Returns what the player printed. dataPath is kept between runs when given, as on one phone.
    public static string Run(string script, string dataPath = null, bool debug = false, string webHost = null)
    {
        var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(bin, "player.dll")}\"" + (debug ? " --debug" : ""))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        info.Environment["PERSISTENT_DATA_PATH"] = dataPath ?? NewDataPath();
        info.Environment["WEB_HOST"] = webHost ?? Geocoder;
        using var p = Process.Start(info);
        var stderr = p.StandardError.ReadToEndAsync();
        var stdout = p.StandardOutput.ReadToEndAsync();
        p.StandardInput.Write(script.Replace("\r", ""));
        p.StandardInput.Close();
        if (!p.WaitForExit(180_000)) p.Kill();
        return stdout.Result + stderr.Result;
    }

    // The permission dialogs of a first launch, all allowed.
    public const string AllowAll = "wait 1.6\npermission allow\nwait 0.2\npermission allow\nwait 0.2\npermission allow\nwait 0.2\npermission allow\n";

    // A first launch in Paris, about 800 m from the Eiffel Tower, into the GPS scene.
    public const string ToGPS = "locale en US\nnetwork on\nlocation on\ngps 48.8650 2.3000\n" + AllowAll + "wait 6\n";
}
