// The start: does Unity's part. Builds the scenes, loads Menu, plays the steps given and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using CoverShooter;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Console harness for the scenes: each command-line step is applied, then one more frame runs
/// (except after wait) and Show prints the screen.
/// </summary>
public static class Program
{
    /// <summary>
    /// Objects seen by the previous Show, diffed against the current ones to print what appeared
    /// and what vanished.
    /// </summary>
    static HashSet<GameObject> shown = new HashSet<GameObject>();

    public static void Main(string[] args)
    {
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        // LoadScene only records the name, so this frame builds and wakes the Menu before the
        // first Show reads it.
        Engine.Frame();
        Show("start");
        foreach (var step in args)
        {
            Play(step);
            Show(step);
        }
    }

    /// <summary>click:button, wait:seconds, touch:object, die:killer, leave:player, drop.</summary>
    public static void Play(string step)
    {
        // Splitting on the first colon only lets an argument hold colons itself; a step with no
        // colon gets an empty argument.
        var parts = step.Split(':', 2);
        string arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "click":
                // FindObjectsOfType sees only active objects, so a button under an inactive parent
                // is reported missing.
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == arg);
                if (button == null) Console.WriteLine("no active button " + arg);
                else
                    try { button.onClick.Invoke(); }
                    catch (Exception e) { Debug.LogError(e); }
                break;
            case "wait":
                // Each frame advances the clock a tenth of a second, so wait:1.5 runs
                // Math.Round(15) = 15 frames; returning here skips the extra frame the other steps
                // get.
                for (int i = 0; i < Math.Round(float.Parse(arg) * 10); i++) Engine.Frame();
                return;
            case "touch":
                // Sends the trigger message straight to the named object with the local player's
                // collider, as if the player walked in; First throws when no object has that name.
                Object.FindObjectsOfType<Transform>().First(t => t.name == arg).gameObject
                    .SendMessage("OnTriggerEnter", IngameManager.myPlayer.GetComponent<Collider>());
                break;
            case "die":
                // Kills the local player's character, naming the room player with that nickname as
                // killer.
                IngameManager.myPlayer.GetComponent<CharacterHealth>().Die(Player(arg).ID);
                break;
            case "leave":
                PhotonServer.Leave(Player(arg));
                break;
            case "drop":
                PhotonServer.Drop();
                break;
        }
        Engine.Frame();
    }

    /// <summary>
    /// First throws when no player in the room has that nickname.
    /// </summary>
    static PhotonPlayer Player(string nickName) => PhotonNetwork.playerList.First(p => p.NickName == nickName);

    static void Show(string step)
    {
        Console.WriteLine("> " + step);
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name);
        foreach (var text in Object.FindObjectsOfType<Text>()) Console.WriteLine("text " + text.name + ": " + text.text);
        var camera = Camera.main;
        if (camera) Console.WriteLine("camera on " + (camera.transform.parent ? camera.transform.parent.name : "nothing") + " at " + camera.transform.position);
        var now = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToList();
        Changes("+", now.Where(g => !shown.Contains(g)));
        Changes("-", shown.Where(g => !now.Contains(g)));
        shown = new HashSet<GameObject>(now);
    }

    static void Changes(string sign, IEnumerable<GameObject> objects)
    {
        // Same-named objects are grouped: several print a count, such as "+ WeaponSpawnPoint x80",
        // while a single one prints its position unless it is already destroyed, since a destroyed
        // object tests false.
        foreach (var group in objects.GroupBy(g => g.name))
            Console.WriteLine(sign + " " + group.Key + (group.Count() > 1 ? " x" + group.Count() : group.First() ? " at " + group.First().transform.position : ""));
    }
}
