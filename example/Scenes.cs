// The scenes the code names, built in code with the objects, fields and button wiring their scripts read.
using System;
using System.Linq;
using System.Reflection;
using CoverShooter;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Object = UnityEngine.Object;

/// <summary>
/// Each builder runs inside Engine.Build, so every object and field below is set before any Awake
/// runs; that is why fields can be wired after the components are added.
/// </summary>
public static class Scenes
{
    /// <summary>Registers Menu, Lobby and Game, and opens the server's room: two remote players and what their master left.</summary>
    public static void Register()
    {
        Engine.Scenes["Menu"] = Menu;
        Engine.Scenes["Lobby"] = Lobby;
        Engine.Scenes["Game"] = Game;
        // The room exists before any scene is loaded: Alice gets ID 1 and Bob ID 2, and a later
        // JoinRoom gives the local player ID 3; startTime is read at clock 0, which the timestamp
        // reports as 1000.
        PhotonServer.OpenRoom("Arena", new Hashtable { { "GameTime", 5 }, { "startTime", PhotonNetwork.ServerTimestamp }, { "random", 7 } }, "Alice", "Bob");
    }

    static void Menu()
    {
        var canvas = Obj("Canvas").transform;
        var main = Add<MainScript>("MainScript", null);
        // Six groups, Mode0 to Mode5, each holding a single object under the canvas.
        main.ModeElements = Enumerable.Range(0, 6).Select(i => new MainScript.Elements { e = new[] { Obj("Mode" + i, canvas) } }).ToArray();
        main.GameModeText = Add<Text>("GameModeText", canvas);
        main.RecordText = Add<Text>("RecordText", canvas);
        // Loads Game straight away without a room; the load takes effect on the next frame.
        main.StartBtn = Btn("Start", canvas, () => SceneManager.LoadScene("Game"));
        main.StartBtn.transform.localPosition = new Vector3(0, -300, 0);
        Btn("Mode", canvas, main.NextSelectMode);
        Btn("Online", canvas, () => SceneManager.LoadScene("Lobby"));
        var money = Obj("Money Panel", canvas).transform;
        // Get More and Daily reward do nothing when clicked.
        Btn("Get More", money, () => { });
        Btn("Daily reward", money, () => { });
        var iap = Add<IAPManager>("IAPManager", null);
        // The ids here are the strings the two Buy buttons below pass to BUY_S.
        iap.myProducts = new[]
        {
            new IAPManager.MyProduct { id = "noads", produtType = ProductType.NonConsumable, value = 1 },
            new IAPManager.MyProduct { id = "coins", produtType = ProductType.Consumable, value = 500 }
        };
        Btn("Buy noads", canvas, () => IAPManager.BUY_S("noads"));
        Btn("Buy coins", canvas, () => IAPManager.BUY_S("coins"));
        var restore = Add<Restore>("Restore", canvas);
        // Restore lives on its own object, so the Button is added to that object and its click is
        // wired to Restore.Click.
        restore.gameObject.AddComponent<Button>().onClick.AddListener(restore.Click);
    }

    static void Lobby()
    {
        var canvas = Obj("Canvas").transform;
        var manager = Add<MainCanvasManager>("MainCanvasManager", null);
        var lobby = Add<LobbyCanvas>("LobbyCanvas", canvas);
        // The manager's canvas fields are private, so Set writes them by reflection; this happens
        // before the manager's Awake, which Build defers.
        Set(manager, "_lobbyCanvas", lobby);
        Set(manager, "_currentRoomCanvas", Add<CurrentRoomCanvas>("CurrentRoomCanvas", canvas));
        // One listing per room opened in Register, so one named Arena; its Button gets no listener
        // here.
        foreach (var room in PhotonNetwork.GetRoomList())
        {
            var listing = Add<RoomListing>(room.Name, lobby.transform);
            listing.gameObject.AddComponent<Button>();
            Set(listing, "_roomNameText", Add<Text>("RoomName", listing.transform));
            listing.SetRoomNameText(room.Name);
        }
        // PlayerNetwork's Awake reads the PhotonView, which exists by then because Build wakes
        // components only after all are added; on a second Lobby visit the new copy destroys
        // itself, as an instance is already kept.
        Add<PlayerNetwork>("PlayerNetwork", null).gameObject.AddComponent<PhotonView>();
        // Four slots with index 0 to 3, each calling its own Select when clicked.
        for (int i = 0; i < 4; i++)
        {
            var slot = Slot("Slot" + i, canvas);
            slot.index = i;
            slot.gameObject.AddComponent<Button>().onClick.AddListener(slot.Select);
        }
        var details = Add<WeaponDetails>("WeaponDetails", canvas);
        // The panel starts inactive, and WeaponDetails.Show turns it on.
        details.Panel = Obj("DetailsPanel", details.transform, default, false);
        details.Item = Slot("SelectedItem", details.Panel.transform);
        details.Item.SelectItem = true;
        Btn("Back", canvas, manager.Back);
    }

    /// <summary>
    /// The slot's own object carries ItemImage, and children hold two images and three texts; a
    /// missing item is tinted with grey 0.5.
    /// </summary>
    static MenuItemG Slot(string name, Transform parent)
    {
        var slot = Add<MenuItemG>(name, parent);
        slot.ItemImage = slot.gameObject.AddComponent<Image>();
        slot.notExistColor = new Color(0.5f, 0.5f, 0.5f);
        slot.itembg = Add<Image>("Background", slot.transform);
        slot.itemsprite = Add<Image>("Icon", slot.transform);
        slot.ButtonText = Add<Text>("Name", slot.transform);
        slot.ButtonText2 = Add<Text>("Rarity", slot.transform);
        slot.ButtonText3 = Add<Text>("Damage", slot.transform);
        return slot;
    }

    static void Game()
    {
        var canvas = Obj("Canvas").transform;
        var terrain = Add<Terrain>("Terrain", null);
        // The terrain is 500 by 500, and IngameManager and SpawnHelper both sit at its centre
        // (250, 0, 250).
        terrain.terrainData = new TerrainData { size = new Vector3(500, 100, 500) };
        var ingame = Add<IngameManager>("IngameManager", null);
        ingame.transform.position = new Vector3(250, 0, 250);
        ingame.gameObject.AddComponent<PhotonView>();
        ingame.gameObject.AddComponent<MSSceneControllerFree>();
        ingame.terrain = terrain;
        ingame.Plane = Obj("Plane", null, new Vector3(250, 100, 0)).transform;
        ingame.pivot = Obj("Pivot", ingame.Plane).transform;
        ingame.Camera = Add<ThirdPersonCamera>("Main Camera", null);
        // The tag lets Camera.main, which Program.Show prints, find this camera once it has a
        // Camera component.
        ingame.Camera.tag = "MainCamera";
        ingame.Camera.gameObject.AddComponent<UnityEngine.Camera>();
        ingame.MapCenter = Obj("MapCenter").transform;
        // The storm cylinder starts inactive at the map centre, 400 wide and 500 tall.
        ingame.StormCylinder = Obj("StormCylinder", null, new Vector3(250, 1.22f, 250), false).transform;
        ingame.StormCylinder.localScale = new Vector3(400, 500, 400);
        ingame.SpawnHelper = Obj("SpawnHelper", null, new Vector3(250, 0, 250)).transform;
        ingame.ambient = Add<AudioSource>("Ambient", null);
        ingame.WinGong = Obj("WinGong", null, default, false);
        ingame.TimeText = Add<Text>("TimeText", canvas);
        ingame.ShowWhenJump = new[] { Obj("Controls", canvas, default, false) };
        ingame.FireButton = Obj("Fire", canvas, default, false);
        ingame.Scope = Add<Image>("ScopeImage", canvas);
        ingame.Scope.gameObject.SetActive(false);
        Btn("Scope", canvas, () => ingame.ScopeSetActive(true));
        Btn("Scope Off", ingame.Scope.transform, () => ingame.ScopeSetActive(false));
        // The field name is written as the class spells it.
        Set(ingame, "stromImage", Obj("StormImage", canvas, default, false));
        Button jump = null;
        // jump is declared first so the lambda can capture it and hide its own button after the
        // press.
        jump = Btn("Jump", canvas, () => { ingame.JumpBtnPress(); jump.gameObject.SetActive(false); });
        jump.gameObject.SetActive(false);
        Set(ingame, "JumpButton", jump.gameObject);
        var killCam = Add<Text>("KillCam", canvas);
        killCam.gameObject.SetActive(false);
        Set(ingame, "KillCamDisp", killCam.gameObject);
        Btn("Next", killCam.transform, ingame.NextCam);
        Btn("Prev", killCam.transform, ingame.PrevCam);
        var autoCam = Add<AutoCam>("AutoCam", null);
        Obj("Rig", autoCam.transform);
        Set(ingame, "VehicleAutoCamera", autoCam);
        Btn("Enter", canvas, ingame.VehicleCamera);
        Btn("Exit", canvas, ingame.PlayerCamera);
        // 80 spawn points in a 10 by 8 grid: x = 50 + (i % 10) * 40 runs from 50 to 410 and z = 50
        // + (i / 10) * 50 from 50 to 400; for example, i = 23 gives (170, 0, 150).
        for (int i = 0; i < 80; i++)
            Add<WeaponSpawnPoint>("WeaponSpawnPoint", null).transform.position = new Vector3(50 + i % 10 * 40, 0, 50 + i / 10 * 50);
        Add<SpawnEnemies>("SpawnEnemies", null);
        Add<IngameScript>("IngameScript", null);
        Add<Text>("PlayerCounter", canvas).gameObject.AddComponent<PlayerCounterGui>();
        Add<Text>("Event", canvas).gameObject.AddComponent<EventDisp>();
        Add<Text>("Winner", canvas).gameObject.AddComponent<GuiManager>();
        var endScreen = Add<Animator>("EndScreen", canvas);
        endScreen.enabled = false;
        endScreen.gameObject.AddComponent<EndScreenGui>();
        Add<PlayerManagement>("PlayerManagement", null).gameObject.AddComponent<PhotonView>();
        // The touch step sends OnTriggerEnter to these by name, and VehicleEnter then compares the
        // collider's transform with the local player.
        Add<ToxicArea>("ToxicArea", null).gameObject.AddComponent<Collider>();
        Add<VehicleEnter>("Car", null).gameObject.AddComponent<Collider>();
        // Each remote player's client instantiates its own character.
        if (PlayerPrefs.GetInt("Mode", 1) == 5 && PhotonNetwork.room != null)
            foreach (var player in PhotonNetwork.playerList.Where(p => p != PhotonNetwork.player))
                PhotonServer.Instantiate(player, "Player0", new Vector3(100 + 50 * player.ID, 0, 300));
    }

    /// <summary>
    /// The parent is set before localPosition, so the position is relative to it; an object made
    /// inactive is skipped when Build wakes the new objects.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, Vector3 position = default, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = position;
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new() => Obj(name, parent).AddComponent<T>();

    /// <summary>
    /// The listener is added before the scene wakes, so the click works from the first frame.
    /// </summary>
    static Button Btn(string name, Transform parent, Action click)
    {
        var button = Add<Button>(name, parent);
        button.onClick.AddListener(click);
        return button;
    }

    /// <summary>Sets a private serialized field, as the scene file would.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
