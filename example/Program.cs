using System;
using UnityEngine;

/// <summary>
/// Does the engine's part: builds the scene, starts it, and turns each line typed on standard input
/// into what a player does. The address of the my-games list is the first argument, or the setting
/// MY_GAMES_URL.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var myGamesUrl = args.Length > 0
            ? args[0]
            : Environment.GetEnvironmentVariable("MY_GAMES_URL") ?? "http://127.0.0.1:8000/mygames.json";

        SceneBuilder.Build(myGamesUrl);
        Engine.Step();

        string line;
        while ((line = Console.ReadLine()) != null)
            Console.Write(Commands.Execute(line));
    }
}
