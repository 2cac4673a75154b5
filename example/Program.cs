using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the Unity player's part. It builds the menu (scene 0), then reads commands, one a line,
/// until quit or the end of the input. PlayerPrefs are kept in game.prefs (or the file the first argument
/// names) between runs.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        PlayerPrefs.UseFile(args.Length > 0 ? args[0] : "game.prefs");
        SceneManager.LoadScene(0);
        Engine.Run(2 * Engine.step);
        Console.WriteLine(Commands.help);
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            string answer = Commands.Run(line);
            if (answer == null) break;
            Console.WriteLine(answer);
        }
        PlayerPrefs.Save();
    }
}
