using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the start program's scene as a player does, each test from its own fresh PlayerPrefs file
/// and a fixed Random seed.
/// </summary>
static class Player
{
    static string prefsFile;

    // A new player sees the name panel; otherwise the name is set and the tutorial seen.
    public static void Launch(bool newPlayer = false, int seed = 1, Action prefs = null)
    {
        prefsFile = Path.GetTempFileName();
        PlayerPrefs.Load(prefsFile);
        if (!newPlayer)
        {
            PlayerPrefs.SetString("nickname", "tester");
            PlayerPrefs.SetInt("tutorialShown", 1);
        }
        prefs?.Invoke();
        // A closed loopback port, so that no run reaches the internet.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
        UnityEngine.Random.InitState(seed);
        Start();
    }

    // Quits and starts the program again on the same PlayerPrefs file.
    public static void Restart()
    {
        Engine.Quit();
        PlayerPrefs.Load(prefsFile);
        Start();
    }

    static void Start()
    {
        Engine.Reset();
        foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.Name.Contains('<')))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly) field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            type.TypeInitializer?.Invoke(null, null);
        }
        Program.Launch();
        Do("wait 1");
    }

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) Program.Run(command);
    }

    public static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
    public static bool Shown(string name) { return GameObject.Find(name) != null; }
    public static Transform Panda { get { return GameObject.Find("Panda").transform; } }
    public static string Score { get { return Text("ScoreBox", "Score"); } }

    public static string Text(string parent, string name)
    {
        return Scene.texts.Single(t => t.transform.parent?.name == parent && t.name == name).text;
    }

    public static string Worn(int part)
    {
        return Panda.GetChild(0).GetChild(part).GetComponent<SpriteRenderer>().sprite.name;
    }

    public static void Until(Func<bool> condition, float seconds = 20f)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Engine.Frame();
        Assert.True(condition());
    }

    // Taps once the climbing panda is at the height: -1 lands on the next fixed platform, -9.4 is early.
    public static void TapAt(float height)
    {
        Animator animator = Panda.GetChild(0).GetComponent<Animator>();
        Until(() => animator.parameters.TryGetValue("Animations", out object state) && (int)state == 3 && Panda.position.y >= height);
        Do("tap");
    }

    public static void Fall()
    {
        TapAt(-9.4f);
        Until(() => Shown("GameOverPanel"));
    }
}

/// <summary>The leaderboard replacement in stubs/, started on a free loopback port.</summary>
sealed class LeaderboardServer : IDisposable
{
    readonly Process process;
    public readonly string proxy;

    public LeaderboardServer()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        process = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Leaderboard.dll") + " " + port) { RedirectStandardOutput = true });
        process.StandardOutput.ReadLine();
        proxy = "http://127.0.0.1:" + port;
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
