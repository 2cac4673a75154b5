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

    public static health Player() { return Shown("Player").GetComponent<health>(); }

    /// <summary>An offline match with the saved hero, its bots taken away so that only the player acts.</summary>
    public static health OfflineAlone(int hero = 0)
    {
        Fresh();
        PlayerPrefs.SetInt("hero", hero);
        Do("click menuManager offline", "wait 1");
        foreach (ai bot in Engine.Objects().Select(g => g.GetComponent<ai>()).Where(a => a != null)) Object.Destroy(bot.gameObject);
        Do("wait 0.1");
        return Player();
    }

    /// <summary>Room entries of n other players, the first team1 of them on side 1, the rest on side 2.</summary>
    public static string Players(int n, int team1 = 0)
    {
        return string.Join(",", Enumerable.Range(1, n).Select(i => "\"" + i + "\":{\"n\":\"P" + i + "\",\"h\":0,\"t\":" + (i <= team1 ? 1 : 2) + "}"));
    }

    /// <summary>A public 5v5 match: four on side 1 and five on side 2 wait, so this player starts it on side 1.</summary>
    public static health Team5v5()
    {
        Fresh();
        Db.Use("matchdb-az01");
        Db.Set("o55/room7", "{\"search\":1," + Players(9, 4) + "}");
        Do("click menuManager searchRoom5vs5", "wait 1");
        return Player();
    }

    /// <summary>A hit no one can survive, and the second the death takes.</summary>
    public static void Kill(health h)
    {
        Engine.Do(() => h.enterArrow(1000, 0, 0, 0, string.Empty));
        Do("wait 1.1");
    }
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
