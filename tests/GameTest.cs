using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a reset engine with the example's scenes and server.</summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Engine.Reset();
        Scenes.Register();
        // These recordings are static lists that outlive each test, so they are emptied here.
        GGManager.Shown.Clear();
        AndroidJavaClass.Calls.Clear();
    }

    protected static void Load(string scene, int mode = -1)
    {
        // A negative mode leaves the saved Mode as it is.
        if (mode >= 0) PlayerPrefs.SetInt("Mode", mode);
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>Loads a level that holds what the builder makes.</summary>
    protected static void Level(Action build)
    {
        // Replaces any earlier builder under "Level", then loads it.
        Engine.Scenes["Level"] = build;
        Load("Level");
    }

    protected static void Play(params string[] steps)
    {
        foreach (var step in steps) Program.Play(step);
    }

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    protected static GameObject Named(string name) => Array.Find(Object.FindObjectsOfType<Transform>(), t => t.name == name)?.gameObject;

    /// <summary>Active or not.</summary>
    protected static GameObject Any(string name) => Engine.objects.Find(g => g.name == name);

    protected static string Scene => SceneManager.GetActiveScene().name;

    protected static string Text(string name) => Named(name).GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>Online game: Lobby, then the room.</summary>
    protected static IngameManager Online()
    {
        Load("Lobby");
        Play("click:Arena");
        return Find<IngameManager>();
    }
}
