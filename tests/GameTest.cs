/*
 * Provides the base for game tests. The constructor starts one item server for the whole run on a
 * free loopback port, resets the engine and the static game state, and points the data and cache
 * paths into a fresh temporary folder made current. Helpers advance frames at 30 per game second
 * until a condition holds and query the engine log. Dispose resets the engine again, restores the
 * working folder and tries to delete the temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: a reset engine, its own data folders and working folder, the game started at Loading.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Static so that every test in the run shares the one server, which is started by the first
    /// constructor.
    /// </summary>
    static HttpListener server;
    protected static int port;
    protected string root;
    readonly string cwd = Directory.GetCurrentDirectory();

    protected GameTest()
    {
        if (server == null)
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped so that the
            // server can bind that port next.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = ItemServer.Start(port, null);
        }
        Engine.Reset();
        root = Path.Combine(Path.GetTempPath(), "voxeltest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        Directory.SetCurrentDirectory(root);
        Application.persistentDataPath = Path.Combine(root, "data");
        Application.temporaryCachePath = Path.Combine(root, "cache");
        GobalController.NetList.Clear();
        GobalController.dic.Clear();
        GobalController.clickItemTimes = 0;
        GPAdsManager.MoveUp = false;
        GPAdsManager.rewardedAvailable = false;
        GPAdsManager._isCompleteWatchAds = false;
        Facebook.Unity.FB.IsInitialized = false;
        android.content.ClipboardManager.text = null;
        // Clears the private static OnUnLockSucceed field of HeaderBanner, so handlers added in an
        // earlier test are not invoked in the next one.
        typeof(HeaderBanner).GetField("OnUnLockSucceed", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        foreach (string f in new[] { "clickBackButtonTimes", "ClickShareTimes", "IsClicKShare" })
        {
            FieldInfo field = typeof(GameController).GetField(f, BindingFlags.Static | BindingFlags.NonPublic);
            // Bool fields get false and the others get a boxed int 0, so each remaining named
            // field must be an int.
            field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : 0);
        }
    }

    protected static string ServerUrl { get { return "http://127.0.0.1:" + port; } }

    // Starts the game as the program does; without a server the catalogue address refuses.
    protected void StartGame(bool withServer = true)
    {
        Host.Start(withServer ? ServerUrl : "http://127.0.0.1:9");
        // Startup counts as done only once the home controller exists and the item list holds at
        // least one item.
        RunUntil(() => HomeController.instance != null && ResourceUtil.instance.itemList.Count > 0);
    }

    protected static void RunUntil(Func<bool> done, float seconds = 15)
    {
        // One engine frame is one thirtieth of a second of game time, so the default 15 s allows
        // up to 450 frames; the loop stops early once the condition holds, and the assert reports
        // a timeout.
        for (int i = 0; i < seconds * 30 && !done(); i++)
        {
            Engine.Frame();
        }
        Assert.True(done(), "condition not reached in " + seconds + " s of game time");
    }

    protected static string Do(string command)
    {
        return Host.Do(command);
    }

    protected static bool Logged(string text)
    {
        // Substring match on any log line, not equality.
        return Engine.Log.Any(l => l.Contains(text));
    }

    // Exceptions logged so far: the engine logs a throwing message or coroutine step and goes on.
    protected static int Errors
    {
        get { return Engine.Log.Count(l => l.Contains("Exception")); }
    }

    protected string Data(string path)
    {
        return Path.Combine(root, "data", path);
    }

    protected string Cache(string path)
    {
        return Path.Combine(root, "cache", path);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.SetCurrentDirectory(cwd);
        try
        {
            // The delete can fail with an IOException, for example while a file is still open; the
            // folder is then left behind rather than failing the test.
            Directory.Delete(root, true);
        }
        catch (IOException)
        {
        }
    }
}
