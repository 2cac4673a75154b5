using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the start's scenes as a player would, through its typed commands.</summary>
static class Play
{
    /// <summary>A fresh process state and scene 0 (the menu) or 1 (the match).</summary>
    public static void Fresh(int scene = 0) { Scenes.Fresh(scene); }

    /// <summary>Runs the commands in turn; returns what the last one said.</summary>
    public static string Do(params string[] lines)
    {
        string answer = null;
        foreach (string line in lines) answer = Commands.Run(line);
        return answer;
    }

    public static T The<T>() where T : Component
    {
        return Engine.Objects().Select(g => g.GetComponent<T>()).First(c => c != null);
    }

    public static GameObject Shown(string name) { return Engine.Objects().FirstOrDefault(g => g.name == name); }
}

static class Db
{
    /// <summary>Points the app at that database, as the game's shard choice would.</summary>
    public static void Use(string name)
    {
        Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(Firebase.FirebaseApp.DefaultInstance, "https://" + name + ".firebaseio.com/");
    }

    public static string Get(string path) { return Play.Do("db get " + path); }
    public static void Set(string path, string json) { Play.Do("db set " + path + " " + json); }
}
