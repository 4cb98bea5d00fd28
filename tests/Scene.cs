using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Lean.Localization;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new scene of the game in this process: the engine, the singletons and the language start
/// afresh, and the PlayerPrefs live in a folder of their own.
/// </summary>
public sealed class Scene
{
    public const string NoServer = "http://127.0.0.1:9/mygames.json";

    public Scene(string myGamesUrl = NoServer)
    {
        Engine.Reset();
        GameManager.instance = null;
        MenuUIManager.instance = null;
        InGameUIManager.instance = null;
        FarmManager.instance = null;
        UpdateManager.instance = null;
        AdsManager.instance = null;
        LeanLocalization.CurrentLanguage = "English";
        PlayerPrefs.folder = Directory.CreateTempSubdirectory().FullName;
        Random.InitState(7);
        SceneBuilder.Build(myGamesUrl);
    }

    public static GameManager Game => GameManager.instance;

    public PlayerController Human => Game.playerInGame;

    public PlayerController Ai(int index) => Game.playerList[index];

    /// <summary>
    /// Starts the engine and waits out the loading text.
    /// </summary>
    public Scene Open()
    {
        Engine.Step();
        Engine.Run(1.2f);
        return this;
    }

    /// <summary>
    /// Opens the game past the tutorial and plays a round in the mode.
    /// </summary>
    public Scene Play(GameManager.GameMode mode = GameManager.GameMode.FFA)
    {
        PlayerPrefs.SetInt("FirstPlay", 1);
        Open();
        Game.currentGameMode = mode;
        Do("Menu ClickPlayButton", "wait 1.1");
        return this;
    }

    /// <summary>
    /// Leaves the round through the pause panel and waits for the statistics.
    /// </summary>
    public string Leave() => Do("InGame ClickPauseButton", "InGame ClickExitPanelAnswer true", "wait 2", "show");

    /// <summary>
    /// Leaves only the human in the arena, at its middle, with no food or portals.
    /// </summary>
    public Scene Clear()
    {
        foreach (var obj in FarmManager.instance.foods.Concat(FarmManager.instance.portals))
            obj.SetActive(false);
        FarmManager.instance.foods.Clear();
        foreach (var ai in Game.playerList.Where(player => player != Human))
        {
            ai.CancelInvoke();
            ai.aiController.CancelInvoke();
            ai.gameObject.SetActive(false);
        }

        Place(Human, 0, 0);
        SetScore(Human, 0);
        return this;
    }

    /// <summary>
    /// Brings an AI back into a cleared arena with a score, and waits out its spawn shield.
    /// </summary>
    public PlayerController Spawn(int index, int score, float x, float z)
    {
        var ai = Ai(index);
        ai.gameObject.SetActive(true);
        ai.Initialize();
        Place(ai, x, z);
        SetScore(ai, score);
        Do("wait 0.4");
        return ai;
    }

    public static void SetScore(PlayerController player, int score)
    {
        player.currentScore = score;
        player.CheckInfo();
    }

    public static void Place(Component component, float x, float z) => Place(component.gameObject, x, z);

    public static void Place(GameObject obj, float x, float z)
    {
        obj.transform.position = new Vector3(x, 0, z);
        var body = obj.GetComponent<Rigidbody>();
        if (body != null)
            body.velocity = Vector3.zero;
    }

    public string Do(params string[] commands) => string.Concat(commands.Select(Commands.Execute));

    public string Show() => Commands.Show();
}

/// <summary>
/// The stand-in my-games server, python3 -m http.server over stubs/mygames on a free loopback port,
/// for as long as the test holds it.
/// </summary>
public sealed class MyGamesServer : IDisposable
{
    private readonly Process process;

    public readonly string url;

    public MyGamesServer()
    {
        var folder = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(folder, "stubs", "mygames")))
            folder = Path.GetDirectoryName(folder);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint) listener.LocalEndpoint).Port;
        listener.Stop();

        process = Process.Start(new ProcessStartInfo("python3", $"-m http.server {port} --bind 127.0.0.1 --directory stubs/mygames")
        {
            WorkingDirectory = folder, RedirectStandardOutput = true, RedirectStandardError = true
        });
        url = $"http://127.0.0.1:{port}/mygames.json";

        using var client = new HttpClient();
        for (var i = 0; i < 100; i++)
        {
            try
            {
                client.GetByteArrayAsync(url).Wait();
                return;
            }
            catch (AggregateException)
            {
                Thread.Sleep(100);
            }
        }
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}
