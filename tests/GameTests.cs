/*
 * Loads the Game scene with a numeric second argument that picks how play starts, drives it with
 * Play scripts such as "wait:0.5", "click:Jump" or "leave:Bob" and with Engine.Frame, then reads
 * the objects, UI labels and static fields the scene leaves behind. Values the scene reads, such
 * as SaveSystem keys, PlayerPrefs gametime or a cleared prefab, are set before Load or before the
 * frame that uses them. Static state such as IngameManager.myPlayer outlives a scene, so a test
 * resets what it relies on. Online() returns the IngameManager of a room shared with Alice and
 * Bob.
 */
using System.Collections.Generic;
using System.Linq;
using CoverShooter;
using UnityEngine;
using UnityStandardAssets.Cameras;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class GameTests : GameTest
{
    [Fact]
    public void OfflineModeSpawnsThePlayerAtOnceWithItsDataAndEnemies()
    {
        // The spawned player carries these keys as its instantiation data in this order, which is
        // why the array below reads 2, 1, 3, 4.
        SaveSystem.SetInt("Hat0", 2);
        SaveSystem.SetInt("ChainS", 1);
        SaveSystem.SetInt("Para", 3);
        SaveSystem.SetInt("Skin0", 4);
        Load("Game", 0);
        Assert.Equal(new Vector3(250, 99, 0), IngameManager.myPlayer.position);
        Assert.Equal(new object[] { 2, 1, 3, 4 }, IngameManager.myPlayer.GetComponent<PhotonView>().instantiationData);
        Assert.Null(Any("Plane"));
        Assert.Null(Any("TimeText"));
        Assert.Null(Any("StormCylinder"));
        // The Enemy tag tells the enemies apart from the player's motor.
        var enemies = Object.FindObjectsOfType<CharacterMotor>().Where(m => m.tag == "Enemy").ToList();
        Assert.Equal(3, enemies.Count);
        Assert.All(enemies, e => Assert.Equal(0, e.transform.position.y));
    }

    [Fact]
    public void OfflineBattleRoyaleDropsFromThePlane()
    {
        Load("Game", 1);
        var ingame = Find<IngameManager>();
        Assert.Equal("Pivot", ingame.Camera.transform.parent.name);
        Assert.Equal(new Vector3(0, 0, -38.4f), ingame.Camera.transform.localPosition);
        Assert.False(IngameManager.myPlayer);
        Assert.Null(Named("Jump"));
        Play("wait:0.5", "click:Jump");
        Assert.Equal(new Vector3(250, 99, 0), IngameManager.myPlayer.position);
        Assert.True(Named("Controls").activeSelf);
        Assert.Null(ingame.Camera.transform.parent);
        // Reseeding with RandomNum replays the scene's two draws for the map centre. Arguments run
        // left to right, so x takes the first draw and z the second, and each offset lies in
        // -100..99 because the int Range excludes its max. For example, draws of 12 and -40 give
        // (262, 1.22, 210).
        Random.InitState(ingame.RandomNum);
        Assert.Equal(new Vector3(250 + Random.Range(-100, 100), 1.22f, 250 + Random.Range(-100, 100)), ingame.MapCenter.position);
    }

    [Fact]
    public void StormTimerCountsDownAndTheInsideTestAndImageFollow()
    {
        PlayerPrefs.SetInt("gametime", 1);
        Load("Game", 1);
        Play("wait:18.5");
        Assert.Equal("0:41", Text("TimeText"));
        Assert.Equal(264, IngameManager.CylinderSize, 0.1);
        var origin = IngameManager.StormOrigin;
        // The safe edge lies between 130 and 131 units from the origin, and a point 50 units up at
        // 130 still counts as safe.
        Assert.False(IngameManager.isOnStorm(origin + new Vector3(130, 50, 0)));
        Assert.True(IngameManager.isOnStorm(origin + new Vector3(131, 0, 0)));
        IngameManager.StormImageState(false); // its state is static and outlives the previous test's scene
        // The dropped player starts in the storm, so the image appears within 0.1 s and is removed
        // once they stand on the origin.
        Play("click:Jump", "wait:0.1");
        Assert.NotNull(Named("StormImage"));
        IngameManager.myPlayer.position = origin;
        Play("wait:0.1");
        Assert.Null(Named("StormImage"));
    }

    [Fact]
    public void StormHoldsAndShrinksOnItsScheduleAtTheBoundaries()
    {
        PlayerPrefs.SetInt("gametime", 1);
        Load("Game", 1);
        var cylinder = Find<IngameManager>().StormCylinder;
        var sizes = new List<double>();
        float start = Time.time;
        foreach (var elapsed in new[] { 0f, 15, 24, 30, 42, 48, 54, 57, 59, 61 })
        {
            // Each call advances the clock to start plus elapsed, whatever earlier frames used, so
            // each reading lands on its own second. For example, after the 15 s sample this asks
            // for about 9 s more to reach 24.
            Engine.Frame(start + elapsed - Time.time);
            sizes.Add(System.Math.Round(cylinder.localScale.x, 1));
            // The cylinder starts at -248.78 and ends at 1.22, the map centre's height in the drop
            // test.
            if (elapsed == 0) Assert.Equal(-248.78f, cylinder.position.y, 0.01);
        }
        Assert.Equal(new[] { 352, 264, 223.8, 164, 120, 100, 45.6, 32, 19.7, 0 }, sizes);
        Assert.Equal(1.22f, cylinder.position.y, 0.01);
    }

    [Fact]
    public void LootSpawnsOnTheNavMeshAndAtSpawnPointsWithItsRarity()
    {
        Load("Game", 1);
        Play("wait:3");
        var items = IngameScript.weaponItems.Items;
        var views = Object.FindObjectsOfType<PhotonView>();
        var loot = views.Where(v => items.Any(i => i.name == v.name)).ToList();
        Assert.Equal(60 + 49, loot.Count);
        Assert.Equal(21, views.Count(v => v.name == "Wood2"));
        Assert.DoesNotContain(loot, v => v.name == "ChainSaw");
        var rarities = new[] { "Uncommon", "Rare", "Epic" };
        // The first instantiation value is the rarity's place in this list plus one. Uncommon
        // gives 1 and Epic gives 3, and a rarity outside the list gives -1 + 1 = 0.
        Assert.All(loot, v => Assert.Equal(System.Array.IndexOf(rarities, items.First(i => i.name == v.name).rarity) + 1, v.instantiationData[0]));
        var spawned = views.Where(v => v.name == "Wood2" || loot.Contains(v)).Select(v => v.transform.position).ToList();
        Assert.All(spawned, p => Assert.Equal(0, p.y));
        // Spawn points lie on the grid x = 50 + 40i and z = 50 + 50j, e.g. (90, 0, 100). Distinct
        // counts each filled point once.
        var onPoints = spawned.Where(p => (p.x - 50) % 40 == 0 && (p.z - 50) % 50 == 0).Distinct();
        Assert.Equal(70, onPoints.Count());
    }

    [Fact]
    public void LootRerollsItemsWithoutPrefab()
    {
        Load("Game", 1);
        Resources.Load("WeaponItems");
        // The test expects an item without a prefab to be drawn again: no Pistol appears, but a
        // Rifle still does.
        IngameScript.weaponItems.Items[0].prefab = null;
        Play("wait:3");
        Assert.Null(Named("Pistol"));
        Assert.NotNull(Named("Rifle"));
    }

    [Fact]
    public void RandomPointFailsWithNothingWalkable()
    {
        Load("Game", 0);
        var ingame = Find<IngameManager>();
        Assert.True(ingame.RandomPoint(ingame.transform.position, 1000, out var point));
        Assert.Equal(0, point.y);
        // Destroy only queues the terrain, so a frame must pass before the stub NavMesh sees no
        // terrain and RandomPoint fails. GetRandomPoint then falls back to Vector3.zero.
        Object.Destroy(Find<Terrain>().gameObject);
        Engine.Frame();
        Assert.False(ingame.RandomPoint(ingame.transform.position, 1000, out point));
        Assert.Equal(Vector3.zero, ingame.GetRandomPoint());
    }

    [Fact]
    public void AfterDeathTheKillerIsFollowedThenNextPreviousAndDeadTargetsReplaced()
    {
        var ingame = Online();
        Play("wait:1", "click:Jump", "die:Alice");
        Assert.Equal("Alice", ingame.Camera.Target.photonView.owner.NickName);
        Assert.True(ingame.Camera.isKillCam);
        Assert.Equal("Alice", Text("KillCam"));
        Assert.True(Find<EndScreenGui>().GetComponent<Animator>().enabled);
        Play("click:Next");
        Assert.Equal("Bob", Text("KillCam"));
        Play("click:Prev");
        Assert.Equal("Alice", Text("KillCam"));
        // With the followed target dead, the camera moves on to the next living one within the 3 s
        // wait.
        ingame.Camera.Target.IsAlive = false;
        Play("wait:3");
        Assert.Equal("Bob", Text("KillCam"));
    }

    [Fact]
    public void DeadKillerIsPassedOverForTheFirstLivingOther()
    {
        var ingame = Online();
        Play("wait:1", "click:Jump");
        ingame.CharacterMotors[0].IsAlive = false;
        Play("die:Alice");
        Assert.Equal("Bob", Text("KillCam"));
    }

    [Fact]
    public void NextAndPrevWrapAndSkipTheDead()
    {
        Load("Game", 0);
        var ingame = Find<IngameManager>();
        var motors = ingame.CharacterMotors;
        motors[0].IsAlive = false;
        var targets = new List<CharacterMotor>();
        // There are four motors and the first is dead. NextCam steps 1, 2, 3, then wraps past 0 to
        // 1, and PrevCam from 1 wraps back past 0 to 3.
        for (int i = 0; i < 4; i++)
        {
            ingame.NextCam();
            targets.Add(ingame.Camera.Target);
        }
        ingame.PrevCam();
        targets.Add(ingame.Camera.Target);
        Assert.Equal(new[] { motors[1], motors[2], motors[3], motors[1], motors[3] }, targets);
    }

    [Fact]
    public void WinnerShownWhenSpectatingStartsAndAtOnceWhileSpectating()
    {
        var ingame = Online();
        Play("wait:1", "click:Jump");
        // A winner sent before spectating stays hidden until the player dies. Each winner shown
        // adds a WinGong clone, two in all.
        ingame.ShowWinner("Bob", new PhotonMessageInfo());
        Assert.Equal("", Text("Winner"));
        Play("die:Alice");
        Assert.Equal("Bob", Text("Winner"));
        ingame.ShowWinner("Alice", new PhotonMessageInfo());
        Assert.Equal("Alice", Text("Winner"));
        Assert.Equal(2, Engine.objects.Count(g => g.name == "WinGong(Clone)"));
    }

    [Fact]
    public void VehicleCameraOnAndOff()
    {
        Load("Game", 1);
        var ingame = Find<IngameManager>();
        var camera = ingame.Camera.transform;
        Play("wait:0.5", "click:Jump", "touch:Car", "click:Enter");
        Assert.Equal("Rig", camera.parent.name);
        Assert.False(ingame.Camera.enabled);
        Assert.True(ingame.GetComponent<MSSceneControllerFree>().enabled);
        Assert.Same(Named("Car").transform, Find<AutoCam>().Target);
        Assert.Equal(new Vector3(0, 0, -4), camera.localPosition);
        Assert.Equal(Quaternion.Euler(7.4f, 0, 0), camera.localRotation);
        Play("click:Exit");
        Assert.Null(camera.parent);
        Assert.True(ingame.Camera.enabled);
        Assert.Null(Named("AutoCam"));
        Assert.False(ingame.GetComponent<MSSceneControllerFree>().enabled);
        // Sending OnTriggerExit by hand with the player's collider stands for walking out of the
        // car's trigger.
        Named("Car").SendMessage("OnTriggerExit", IngameManager.myPlayer.GetComponent<Collider>());
        Assert.Null(VehicleEnter.EnterableVehicle);
    }

    [Fact]
    public void ScopeKeepsTheFireButtonStateUnlessOpenedTwice()
    {
        Load("Game", 1);
        Play("click:Scope");
        Assert.NotNull(Named("Fire"));
        Assert.NotNull(Named("ScopeImage"));
        Play("click:Scope Off");
        Assert.Null(Named("Fire"));
        Assert.Null(Named("ScopeImage"));
        // Scope Off restores the Fire button as it was at the last Scope press. A second press
        // records the button that the first press brought up, so it stays.
        Play("click:Scope", "click:Scope", "click:Scope Off");
        Assert.NotNull(Named("Fire"));
    }

    [Fact]
    public void AmbientVolumeFallsWithHeight()
    {
        Load("Game", 0);
        var ambient = Find<AudioSource>();
        // The full level is 0.55. At the spawn height of 99 it is scaled by 0.31, and each
        // Engine.Frame recomputes it after a move.
        Assert.Equal(0.31f * 0.55f, ambient.volume, 0.001);
        IngameManager.myPlayer.position = new Vector3(250, 20, 0);
        Engine.Frame();
        Assert.Equal(0.55f, ambient.volume, 0.001);
        IngameManager.myPlayer.position = new Vector3(250, 200, 0);
        Engine.Frame();
        Assert.Equal(0, ambient.volume);
    }

    [Fact]
    public void OnlineWithoutPlayerNetworkGoesBackToLobby()
    {
        Load("Game", 5);
        Engine.Frame();
        Assert.Equal("Lobby", Scene);
    }

    [Fact]
    public void OnlineGameTakesTheRoomCountsPlayersWinsAndLeavesWhenDropped()
    {
        var ingame = Online();
        Assert.Equal("4:59", Text("TimeText"));
        Random.InitState(7);
        Assert.Equal(250 + Random.Range(-100, 100), ingame.MapCenter.position.x);
        Assert.Equal("3", Text("PlayerCounter"));
        Play("leave:Alice");
        Assert.Equal("Alice Disconnected", Text("Event"));
        Assert.Equal("2", Text("PlayerCounter"));
        // The win comes between 4 and 5 s after the last other player leaves. After that, "drop"
        // returns to Menu with the room gone.
        Play("leave:Bob", "wait:4");
        Assert.False(Find<PlayerCounterGui>().win);
        Play("wait:1");
        Assert.True(Find<PlayerCounterGui>().win);
        Assert.True(IngameManager.myPlayer);
        Assert.True(ingame.Camera.isKillCam);
        Play("drop");
        Assert.Equal("Menu", Scene);
        Assert.True(MenuScript.Disconnected);
        Assert.Null(PhotonNetwork.room);
    }

    [Fact]
    public void NoWinWhileTwoPlayersRemainAndNamesShowAfterTheBar()
    {
        var ingame = Online();
        Play("leave:Alice", "wait:6");
        Assert.False(Find<PlayerCounterGui>().win);
        // Only the part of the nickname after the bar is shown.
        ingame.OnPhotonPlayerDisconnected(new PhotonPlayer { ID = 9, NickName = "7|Carol" });
        Assert.Equal("Carol Disconnected", Text("Event"));
    }

    [Fact]
    public void ToxicAreaTakesTenHealthOnlyOnTheMaster()
    {
        Online();
        Play("wait:1", "click:Jump", "touch:ToxicArea");
        Assert.Equal(0, PlayerNetwork.Instance.Health);
        Play("leave:Alice", "leave:Bob", "touch:ToxicArea");
        Assert.Equal(20, PlayerNetwork.Instance.Health);
    }
}
