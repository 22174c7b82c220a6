/*
 * Runs one match scene. In Awake it picks offline or online networking from the saved mode and
 * collects, then removes, the weapon spawn markers. It then either sets up a timed storm round
 * with a plane camera and delayed loot, or spawns the player at once and removes the storm, timer
 * and plane. Start time and a random seed come through room custom properties into
 * OnPhotonCustomRoomPropertiesChanged, and Update derives the remaining time and storm size from
 * server time minus StartTime. After death, KillCamOn, NextCam and PrevCam move the camera between
 * live motors in CharacterMotors, and static members expose the storm to other code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CoverShooter;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.AI;
using FunnyBlox;
using UnityStandardAssets.Cameras;
using UnityEngine.Events;

// ReSharper disable once CheckNamespace
// ReSharper disable IteratorNeverReturns
// ReSharper disable once UnusedMember.Global
public class IngameManager : MonoBehaviour
{
    public ThirdPersonCamera Camera;
    public Text TimeText;
    public float TilingX = 450;
    public float RadiusFix = 0.99f;
    public Transform Plane;
    /// <summary>
    /// Static copy of stromImage, so that the static StormImageState can toggle it without an
    /// instance.
    /// </summary>
    private static GameObject StromImage;

    public List<Transform> PickUpWeapons = new List<Transform>();
    public Dictionary<int, Material> PickUpWeaponMats = new Dictionary<int, Material>();
    public static IngameManager instance;

    [SerializeField]private GameObject stromImage;
    /// <summary>
    /// Storm centre with y forced to 0, so isOnStorm compares horizontal distance only.
    /// </summary>
    public static Vector3 StormOrigin;
    public static bool isBattleRoyale;
    public Transform MapCenter;
    public Transform StormCylinder;
    /// <summary>
    /// Current storm diameter, the cylinder's x scale; isOnStorm halves it to get the radius.
    /// </summary>
    public static float CylinderSize;
    private float CylinderFullSize;
    private Vector3 CylinderScale;
    /// <summary>
    /// Remaining round seconds; once StartTime is set, Update recomputes it every frame from
    /// fullTime.
    /// </summary>
    public float GameTime;
    private float fullTime;
    public GameObject[] ShowWhenJump;
    public UnityEvent JumpEvent;
    [SerializeField]
    private GameObject JumpButton;
    /// <summary>
    /// Maps a player ID to the server timestamp taken when that player left before jumping;
    /// Dictionary.Add throws if the same ID is added twice.
    /// </summary>
    public Dictionary<int, int> DeathTimes = new Dictionary<int, int>();
    private PhotonView photonView;
    /// <summary>
    /// Holds a winner name that arrived by RPC before the kill cam was on, so KillCamOn can show it
    /// later.
    /// </summary>
    private string winner = string.Empty;
    private int startTime;
    public Dictionary<int, Transform> CharacterOwners = new Dictionary<int, Transform>();
    public static Transform myPlayer;
    public List<CharacterMotor> CharacterMotors = new List<CharacterMotor>();
    public UnityEngine.UI.Image Scope;
    public Transform pivot;
    public static Transform AiTarget;
    public ClothItems clothItems;
    public GameObject ParachuteModelPrefab;
    public List<int> Jumped = new List<int>();
    public Terrain terrain;

    /// <summary>
    /// Marker positions are copied here because Awake destroys the marker objects right after
    /// reading them.
    /// </summary>
    Vector3[] WeaponSpawnPoints;

    public List<Transform> CharactersforAim;
    [SerializeField]
    private GameObject KillCamDisp;
    [SerializeField]
    private AutoCam VehicleAutoCamera;
    public GameObject FallingTrail;
    public AudioSource ambient;
    public GameObject WinGong;

    private CharacterMotor KillCamCharacter;
    public GameObject FireButton;
    bool lastfireActive;

    public int[] PlayerIDs;
    Vector3 CamOriginPos;

    public Transform SpawnHelper;
    private NavMeshPath path;

    /// <summary>
    /// Set through the "sw" room property, so loot is spawned once per room rather than by every
    /// attempt.
    /// </summary>
    private bool spawnedWeapons;
    /// <summary>
    /// Last state applied to StromImage, so SetActive runs only when the state changes.
    /// </summary>
    private static bool stormState;

    private void Awake()
    {
        path = new NavMeshPath();
        CamOriginPos = Camera.transform.position;

        // Every mode except 5 runs as an offline room, so the same PhotonNetwork calls work
        // without a server.
        if (PlayerPrefs.GetInt("Mode", 1) != 5) //NOT BR
        {
            PhotonNetwork.Disconnect();
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("fde");
        }
        else
        {
            PhotonNetwork.offlineMode = false;
        }

        // An online match with no PlayerNetwork instance goes back to the lobby before instance is
        // assigned.
        if (!PhotonNetwork.offlineMode && !PlayerNetwork.Instance)
        {
            SceneManager.LoadScene("Lobby");
            return;
        }

        instance = this;

        WeaponSpawnPoint[] wsp = FindObjectsOfType<WeaponSpawnPoint>();
        WeaponSpawnPoints = new Vector3[wsp.Length];
        for (int i = 0; i < wsp.Length; i++)
        {
            WeaponSpawnPoints[i] = wsp[i].transform.position;
            Destroy(wsp[i].gameObject);
        }

        // Modes 1 and 5 get the storm round; every other mode takes the else branch.
        if (PlayerPrefs.GetInt("Mode", 1) == 1 || PlayerPrefs.GetInt("Mode", 1) == 5)
        {
            StromImage = stromImage;
            isBattleRoyale = true;
            StormOrigin = StormCylinder.position;
            StormOrigin.y = 0;

            if (PlayerPrefs.GetInt("Mode", 1) == 5)
            {
                // Mode 5 uses a fixed 720 seconds; other storm modes use the saved minutes, so the
                // default of 8 gives 480 seconds.
                GameTime = 720;
            }
            else
            {
                GameTime = PlayerPrefs.GetInt("gametime", 8) * 60;
            }

            if (!PhotonNetwork.offlineMode)
            {
                // A GameTime room property, in minutes, overrides the local choice online.
                if (PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey("GameTime"))
                {
                    GameTime = (int)PhotonNetwork.room.CustomProperties["GameTime"] * 60;
                }
            }

            fullTime = GameTime;

            // The starting scale is captured before Update starts shrinking it; Update scales x
            // and z only and keeps this y.
            CylinderScale = StormCylinder.localScale;
            CylinderSize = StormCylinder.localScale.x;
            CylinderFullSize = CylinderSize;
            StormCylinder.gameObject.SetActive(true);
            // The camera rides the pivot during the plane phase until JumpBtnPress reattaches it
            // to the player.
            Camera.transform.SetParent(pivot);
            Camera.transform.localPosition = new Vector3(0, 0, -38.4f);
            Camera.transform.localRotation = Quaternion.identity;
            StartCoroutine(SpawnWeapons());
            StartCoroutine(JumpButtonShow());
        }
        else
        {
            // Without a storm there is no timer, plane or cylinder, and the player spawns at once.
            Destroy(TimeText.gameObject);
            Destroy(Plane.gameObject);
            JumpBtnPress();
            isBattleRoyale = false;
            Destroy(StormCylinder.gameObject);
        }

        // In the storm modes this Awake has not set myPlayer, because the player is created only
        // on jump.
        FindObjectOfType<SpawnEnemies>().Awake2(myPlayer);
    }

    /// <summary>
    /// Spawns the local player under the plane, shows the jump-time UI and hands the camera back to
    /// the player.
    /// </summary>
    public void JumpBtnPress()
    {
        for (int i = 0; i < ShowWhenJump.Length; i++)
        {
            if (ShowWhenJump[i] != null)
            {
                ShowWhenJump[i].SetActive(true);
            }
        }
        
        PlayerCamera();


        JumpEvent.Invoke();

        float range = Random.Range(0f, 5f);
        

        // Instantiation data sent with the player so every client's copy gets the same cosmetics:
        // the hat and skin of the selected character, plus the ChainS and Para values.
        object[] d = new object[4];
        d[0] = SaveSystem.GetInt("Hat" + SaveSystem.GetInt("Character", 0));
        d[1] = SaveSystem.GetInt("ChainS", 0);
        d[2] = SaveSystem.GetInt("Para", 0);
        d[3] = SaveSystem.GetInt("Skin" + SaveSystem.GetInt("Character",0),0);
        // The prefab name is "Player" plus the character index; the player appears one unit below
        // the plane.
        GameObject player = PhotonNetwork.Instantiate("Player" + SaveSystem.GetInt("Character", 0), Plane.position + Vector3.down,
            Quaternion.identity, 0, d);
        myPlayer = player.transform;


    }

    /// <summary>
    /// Prefers to watch the killer if that player is alive and not local; otherwise it takes the
    /// first live remote motor in the list.
    /// </summary>
    public void KillCamOn()
    {
        int KillerID = myPlayer.GetComponent<CharacterHealth>().killerID;
        if (KillerID != -1)
            foreach (CharacterMotor motor in CharacterMotors)
            {
                if (motor.photonView.owner.ID == KillerID)
                {
                    if (motor.IsAlive && motor.photonView.owner.ID != PhotonNetwork.player.ID)
                        KillCamCharacter = motor;
                    // The search stops at the killer even when the killer is dead, and the
                    // fallback loop below then picks someone else.
                    break;
                }
            }
        if (!KillCamCharacter)
            foreach (CharacterMotor motor in CharacterMotors)
            {
                if (motor.IsAlive && motor.photonView.owner.ID != PhotonNetwork.player.ID)
                {
                    KillCamCharacter = motor;
                    break;
                }
            }
        if (KillCamCharacter)
        {
            Camera.Target = KillCamCharacter;
            Camera.isKillCam = true;
            KillCamDisp.SetActive(true);
            KillCamDisp.GetComponent<Text>().text = KillCamCharacter.photonView.owner.NickName;
            StartCoroutine(AliveCheck());

            EndScreenGui endScreen = FindObjectOfType<EndScreenGui>();
            if (endScreen)
            {
                endScreen.GetComponent<Animator>().enabled = true;
            }
            // A winner buffered by ShowWinner before the kill cam was on is shown now.
            if(winner != string.Empty)
            {
                Instantiate(WinGong);
                GuiManager.instance.ShowWinner(winner);
            }
        }
    }

    /// <summary>
    /// Checks every 3 seconds, for as long as this object lives, and moves on when the watched
    /// character dies.
    /// </summary>
    private IEnumerator AliveCheck()
    {
        while (true)
        {
            yield return new WaitForSeconds(3);
            if (KillCamCharacter && !KillCamCharacter.IsAlive)
            {
                NextCam();
            }
        }
    }

    /// <summary>
    /// Moves to the next live motor after the current one, wrapping around the list. With Count 4
    /// and the current at index 2, it tries 3, 0, then 1, and skips the current one. If the current
    /// one is not found, ind is -1 and the loop checks indices 0 to 3. If none is alive,
    /// KillCamCharacter stays null and the camera target is left as it was.
    /// </summary>
    public void NextCam()
    {
        int ind = -1;
        for (int i = 0; i < CharacterMotors.Count; i++)
        {
            if (CharacterMotors[i] == KillCamCharacter)
            {
                ind = i;
                break;
            }
        }
        KillCamCharacter = null;
        for (int i = 1; i < CharacterMotors.Count + (ind < 0 ? 1 : 0); i++)
        {
            int n = ind + i;
            if (n > CharacterMotors.Count - 1)
                n -= CharacterMotors.Count;
            if (CharacterMotors[n].IsAlive)
            {
                KillCamCharacter = CharacterMotors[n];
                break;
            }
        }
        if (KillCamCharacter)
        {
            Camera.Target = KillCamCharacter;
            KillCamDisp.GetComponent<Text>().text = KillCamCharacter.photonView.owner.NickName;
        }
    }
    /// <summary>
    /// Mirror of NextCam that walks backwards. With Count 4 and ind 1 it tries 0, 3, then 2. When
    /// the current one is not found, i starts at 0, so the order is 3, 2, 1, 0.
    /// </summary>
    public void PrevCam()
    {
        int ind = -1;
        for (int i = 0; i < CharacterMotors.Count; i++)
        {
            if (CharacterMotors[i] == KillCamCharacter)
            {
                ind = i;
                break;
            }
        }
        KillCamCharacter = null;
        for (int i = ind < 0 ? 0 : 1; i < CharacterMotors.Count; i++)
        {
            int n = ind - i;
            if (n < 0)
                n = CharacterMotors.Count + n;
            if (CharacterMotors[n].IsAlive)
            {
                KillCamCharacter = CharacterMotors[n];
                break;
            }
        }
        if (KillCamCharacter)
        {
            Camera.Target = KillCamCharacter;
            KillCamDisp.GetComponent<Text>().text = KillCamCharacter.photonView.owner.NickName;
        }
    }

    /// <summary>
    /// Swaps the third-person camera for the vehicle follow camera. The camera is parented under
    /// the auto cam's first child and aimed at VehicleEnter.EnterableVehicle.
    /// </summary>
    public void VehicleCamera()
    {
        this.VehicleAutoCamera.gameObject.SetActive(true);
        Camera.enabled = false;
        Camera.transform.SetParent(VehicleAutoCamera.transform.GetChild(0));
        Camera.GetComponent<UnityEngine.Camera>().fieldOfView = 60;
        GetComponent<MSSceneControllerFree>().enabled = true;
        VehicleAutoCamera.Target = VehicleEnter.EnterableVehicle.transform;
        VehicleAutoCamera.gameObject.SetActive(true);
        StartCoroutine(VWait());
    }
    /// <summary>
    /// Sets the local offset one tenth of a second after the reparent: 4 units back, tilted 7.4
    /// degrees down.
    /// </summary>
    IEnumerator VWait()
    {
        yield return new WaitForSeconds(0.1f);
        Camera.transform.localPosition = new Vector3(0, 0, -4f);
        Camera.transform.localRotation = Quaternion.Euler(7.4f, 0, 0);
    }

    /// <summary>
    /// Undoes VehicleCamera: the camera is unparented and re-enabled, and the vehicle camera and
    /// scene controller are turned off.
    /// </summary>
    public void PlayerCamera()
    {
        Camera.transform.SetParent(null);
        Camera.enabled = true;
        VehicleAutoCamera.gameObject.SetActive(false);
        GetComponent<MSSceneControllerFree>().enabled = false;
    }

    /// <summary>
    /// Opening the scope saves the fire button's visibility and forces it on; closing restores the
    /// saved value. Two opens in a row overwrite the saved value with true.
    /// </summary>
    public void ScopeSetActive(bool b)
    {
        if(b==true)
        {
            lastfireActive = FireButton.activeSelf;
            FireButton.SetActive(true);
        }
        else
        {
            FireButton.SetActive(lastfireActive);
        }


        Scope.gameObject.SetActive(b);
    } 

    /// <summary>
    /// Every half second, shows the jump button once the terrain under the plane is above -10 in
    /// world height and no player has spawned. It never hides the button and never stops.
    /// </summary>
    IEnumerator JumpButtonShow()
    {
        print(Time.time);
        Terrain terrain = FindObjectOfType<Terrain>();
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (terrain.SampleHeight(Plane.position) + terrain.GetPosition().y > -10 && !myPlayer)
                JumpButton.SetActive(true);
        }
    }

    /// <summary>
    /// Makes up to 1000 tries at a random point within range of center, snapped to the NavMesh
    /// within 200 units. A point is accepted only if its y is above -5 and it has a complete path
    /// to SpawnHelper, which reuses the shared path object. After 1000 failures it returns false
    /// with Vector3.zero.
    /// </summary>
    public bool RandomPoint(Vector3 center, float range, out Vector3 result)
    {
        for (int i = 0; i < 1000; i++)
        {
            Vector3 randomPoint = center + Random.insideUnitSphere * range;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(randomPoint, out hit, 200f, NavMesh.AllAreas))
            {
                if (hit.position.y > -5 && NavMesh.CalculatePath(hit.position, SpawnHelper.position, NavMesh.AllAreas,path))
                {
                    if (path.status == NavMeshPathStatus.PathComplete)
                    {
                        result = hit.position;
                        return true;
                    }
                }
            }
        }
        result = Vector3.zero;
        return false;
    }

    /// <summary>
    /// Ignores RandomPoint's bool, so a failed search returns Vector3.zero as the position.
    /// </summary>
    public Vector3 GetRandomPoint()
    {
        Vector3 pos;
        RandomPoint(transform.position, 1000, out pos);
        return pos;
    }

    /// <summary>
    /// Makes up to five tries, 3 seconds apart. The master client spawns all loot once; on other
    /// clients the loop ends when the "sw" property arrives.
    /// </summary>
    private IEnumerator SpawnWeapons()
    {
        for (int z = 0; z < 5; z++)
        {
            yield return new WaitForSeconds(3);
            if (!spawnedWeapons)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    // The flag is published before spawning, so later tries and other clients
                    // skip. Offline, the hashtable goes straight to the handler.
                    ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable { { "sw", true } };
                    if (PhotonNetwork.offlineMode)
                        OnPhotonCustomRoomPropertiesChanged(ht);
                    else
                        PhotonNetwork.room.SetCustomProperties(ht);
                    Item m = default(Item);
                    // Sixty random weapons at NavMesh points. The reroll excludes items with no
                    // prefab and ChainSaw items.
                    for (int i = 0; i < 60; i++)
                    {
                        bool next = true;
                        while (next)
                        {
                            m = IngameScript.weaponItems.Items[Random.Range(0, IngameScript.weaponItems.Items.Length)];
                            next = (m.prefab == null || m.type == WeaponType.ChainSaw);
                        }
                        // The rarity becomes instantiation data: Uncommon 1, Rare 2, Epic 3,
                        // anything else 0.
                        object[] data = { (m.rarity == "Uncommon") ? 1 : ((m.rarity == "Rare") ? 2 : (m.rarity == "Epic") ? 3 : 0) };
                        PhotonNetwork.Instantiate(m.name, GetRandomPoint(), Quaternion.identity, 0, data);
                    }
                    List<int> Indexes = new List<int>();
                    Vector3 spawnpoint = Vector3.zero;
                    // Uses at most 70 distinct marker positions, capped at the marker count so the
                    // do-while below can always find an unused index. With 50 markers, 21 get
                    // Wood2 and 29 get weapons.
                    int amount = 70;
                    if (WeaponSpawnPoints.Length < amount)
                        amount = WeaponSpawnPoints.Length;
                    for (int i = 0; i < amount; i++)
                    {
                        int random;
                        do
                        {
                            random = Random.Range(0, WeaponSpawnPoints.Length);
                        } while (Indexes.Contains(random));
                        spawnpoint = WeaponSpawnPoints[random];
                        Indexes.Add(random);

                        if (i < 21)
                        {
                            PhotonNetwork.Instantiate("Wood2", spawnpoint, Quaternion.identity, 0);
                        }
                        else
                        {
                            bool next = true;
                            while (next)
                            {
                                m = IngameScript.weaponItems.Items[Random.Range(0, IngameScript.weaponItems.Items.Length)];
                                next = (m.prefab == null || m.type == WeaponType.ChainSaw);
                            }
                            object[] data = { (m.rarity == "Uncommon") ? 1 : ((m.rarity == "Rare") ? 2 : (m.rarity == "Epic") ? 3 : 0) };
                            PhotonNetwork.Instantiate(m.name, spawnpoint, Quaternion.identity, 0, data);
                        }

                    }
                    break;
                }
            }
            else
                break;
        }
    }

    /// <summary>
    /// Only mode 5 reacts: it leaves, disconnects, loads scene index 0 and sets the menu's
    /// Disconnected flag.
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {
        if (PlayerPrefs.GetInt("Mode", 1) == 5)
        {
            PhotonNetwork.LeaveRoom(true);
            PhotonNetwork.Disconnect();
            PhotonNetwork.LoadLevel(0);

            MenuScript.Disconnected = true;

            print("Papucsálatka");
        }
    }

    /// <summary>
    /// A player who leaves before jumping is removed from the counter and given a death time.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {

        if (!Jumped.Contains(player.ID))
        {
            FindObjectOfType<PlayerCounterGui>().Del();
            DeathTimes.Add(player.ID, PhotonNetwork.ServerTimestamp);
        }
        // Shows the nickname after the first "|". A name with no "|" gives IndexOf -1, so
        // Substring(0) shows the whole name.
        EventDisp.instance.ShowEvent(player.NickName.Substring(player.NickName.IndexOf("|")+1) + " Disconnected");
    }

    /// <summary>
    /// Shows the winner at once if the kill cam is already on; otherwise stores it for KillCamOn.
    /// </summary>
    [PunRPC]
    public void ShowWinner(string name, PhotonMessageInfo info)
    {
        if (Camera.isKillCam)
        {
            Instantiate(WinGong);
            GuiManager.instance.ShowWinner(name);
        }
        else
        {
            winner = name;
        }
        
    }

    /// <summary>
    /// Started only when the match began with more than one player. Once a second, while fewer than
    /// 2 remain in the room and the counter shows under 2 with no win yet, it adds to CheckNum.
    /// CheckNum is never reset, so the fifth such tick, consecutive or not, spawns a player if none
    /// exists, marks the win and runs the local player's death handling.
    /// </summary>
    private IEnumerator Check()
    {
        while(true)
        {
            yield return new WaitForSeconds(1);
            if (PhotonNetwork.playerList.Length < 2)
            {
                if (!playerCounterGui.win)
                {
                    if (playerCounterGui.count < 2)
                    {
                        CheckNum++;
                        if (CheckNum >= 5)
                        {
                            if (!myPlayer)
                                JumpBtnPress();
                            playerCounterGui.win = true;
                            CharacterMotor.myPlayerT.GetComponent<ResetOnDeath>().OnDead();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies shared match settings, whether they come from the network callback or a direct call.
    /// </summary>
    public void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        if (propertiesThatChanged.ContainsKey("startTime"))
        {
            startTimeisExist = true;
            StartTime = (int) propertiesThatChanged["startTime"];
        }

        if (propertiesThatChanged.ContainsKey("random"))
        {
            RandomNum = (int) propertiesThatChanged["random"];
            // Seeding Unity's Random with the shared number gives every client the same storm
            // centre. Range with ints excludes the upper bound, so x and z fall in 150 to 349. It
            // also reseeds every later Random call.
            Random.InitState(RandomNum);
            MapCenter.position = new Vector3(250+Random.Range(-100,100),1.22f,250+Random.Range(-100,100));
            StormCylinder.position = MapCenter.position;
            StormOrigin = StormCylinder.position;
            StormOrigin.y = 0;
        }

        if (propertiesThatChanged.ContainsKey("sw"))
        {
            spawnedWeapons = true;
        }

        if (propertiesThatChanged.ContainsKey("GameTime"))
        {
            GameTime = (int)propertiesThatChanged["GameTime"] * 60;
            fullTime = GameTime;
        }
        
    }
    private bool startTimeisExist;

    public int StartTime;
    public int RandomNum;

    /// <summary>
    /// Records the current player IDs, then starts the property exchange, or picks a local start
    /// time and seed when there is no room.
    /// </summary>
    private void Start()
    {
        Debug.LogError("dsf" + lm2.value);
        photonView = GetComponent<PhotonView>();
        PlayerIDs = new int[PhotonNetwork.playerList.Length];

        for (int i = 0; i < PlayerIDs.Length; i++)
        {
            PlayerIDs[i] = PhotonNetwork.playerList[i].ID;
        }

        if (PhotonNetwork.room != null)
        {
            StartCoroutine(SetProperies());
        }
        else
        {
            StartTime = PhotonNetwork.ServerTimestamp;
            RandomNum = Random.Range(1, 10000);
        }


        if (!PhotonNetwork.offlineMode)
        {
            playerCounterGui = FindObjectOfType<PlayerCounterGui>();
            if (PhotonNetwork.playerList.Length > 1)
            {
                isValidWin = true;
                StartCoroutine(Check());
            }
            // Adds one counter entry per player present at Start.
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                playerCounterGui.Add();
            }
        }

    }

    /// <summary>
    /// Makes up to five tries, 3 seconds apart. If startTime is missing and this is the master, it
    /// publishes the start time and a seed. If it is already present, the whole property set is
    /// applied locally so late joiners match. Other clients keep waiting.
    /// </summary>
    private IEnumerator SetProperies()
    {
        startTime = PhotonNetwork.ServerTimestamp;
        for (int z = 0; z < 5; z++)
        {
            if (!PhotonNetwork.room.CustomProperties.ContainsKey("startTime"))
            {
                if (PhotonNetwork.isMasterClient)
                {
                    ExitGames.Client.Photon.Hashtable ht = new ExitGames.Client.Photon.Hashtable { { "startTime", startTime }, { "random", Random.Range(1, 10000) } };
                    if (PhotonNetwork.offlineMode)
                        OnPhotonCustomRoomPropertiesChanged(ht);
                    else
                        PhotonNetwork.room.SetCustomProperties(ht);
                    break;
                }
            }
            else
            {
                OnPhotonCustomRoomPropertiesChanged(PhotonNetwork.room.CustomProperties);
                break;
            }
            yield return new WaitForSeconds(3);
        }
    }
    private PlayerCounterGui playerCounterGui;
    public bool isValidWin;
    public LayerMask lm2;

    int CheckNum;

    private float addy;
    private int min;
    private int sec;

    private float sz;

    /// <summary>
    /// Shows or hides the storm overlay; repeated calls with the same state do nothing.
    /// </summary>
    public static void StormImageState(bool state)
    {
        if (!state)
        {
            if (stormState)
            {
                stormState = false;
                StromImage.SetActive(false);
            }
        }
        else
        {
            if (!stormState)
            {
                stormState = true;
                StromImage.SetActive(true);
            }
        }
    }

    /// <summary>
    /// True when the horizontal distance exceeds the scaled radius. For example, CylinderSize 400
    /// and RadiusFix 0.99 give 198.
    /// </summary>
    public static bool isOnStorm(Vector3 v2)
    {
        v2.y = 0;
        if (Vector3.Distance(v2, StormOrigin) > CylinderSize / 2 * instance.RadiusFix)
        {
            return true;
        }
        return false;
    }

    Vector3 stormPos;
    private void Update()
    {
        if (myPlayer)
        {
            // Volume is 0.55 at height 30 or below and fades to 0 at height 130. For example,
            // height 80 gives 0.5 × 0.55 = 0.275.
            ambient.volume = Mathf.Clamp(1f - ((myPlayer.position.y - 30f) / 100f), 0f, 1f) * 0.55f;
        }

        // Skipped until a start time exists, and in modes whose cylinder was destroyed.
        if (StartTime != 0 && StormCylinder)
        {
            // ServerTimestamp is in milliseconds, so the elapsed time is divided by 1000. A
            // remaining 125.7 seconds displays as 2:05.
            GameTime = fullTime - ((PhotonNetwork.ServerTimestamp - StartTime) / 1000f);
            if (GameTime < 0)
                GameTime = 0;


            min = Mathf.FloorToInt(GameTime / 60);
            sec = Mathf.FloorToInt(GameTime % 60);
            TimeText.isProcess = true;
            TimeText.text = min + ":" + sec.ToString("00");
            TimeText.isProcess = false;

            // Maps the remaining fraction to a storm size that alternates between holding and
            // shrinking, continuous at every boundary. Above 0.75 the cylinder rises from 248.78
            // below ground (at sz 1) to 1.22 and scales 0.88 down to 0.66. It holds 0.66, eases
            // from 0.66 to 0.41, holds 0.41, follows sz linearly from 0.41 to 0.25, holds 0.25,
            // eases from 0.2496 to 0.08, holds 0.08, then shrinks from 0.0799 to 0.
            sz = GameTime / fullTime;
            addy = 1.22f;
            if (sz > 0.75f)
            {
                addy -= 250f * ((sz - 0.75f) * 4f);
                sz *= 0.88f;
            }
            else if (sz > 0.66f)
            {
                sz = 0.66f;
            }
            else if (sz > 0.5f)
            {
                // The factor runs from 0.82 at sz 0.5 to 1 at sz 0.66, giving 0.41 at the low end.
                sz *= 1f - 0.18f * (1f - ((sz - 0.5f) / (0.66f - 0.5f)));
            }
            else if (sz > 0.41f)
            {
                sz = 0.41f;
            }
            else if (sz <= 0.25f)
            {
                if (sz > 0.16f)
                {
                    sz = 0.25f;
                }
                else if (sz > 0.08f)
                {
                    // The factor runs from 1 at sz 0.08 to 1.56 at sz 0.16, so the size goes from
                    // 0.08 up to 0.2496.
                    sz *= 1.56f - 0.56f * (1f - ((sz - 0.08f) / (0.16f - 0.08f)));
                }
                else if (sz > 0.027f)
                {
                    sz = 0.08f;
                }
                else
                {
                    // 0.027 × 2.96 gives 0.0799, meeting the 0.08 hold above.
                    sz *= 2.96f;
                }
            }

            // Only x and z follow the storm size; y keeps the scale captured in Awake.
            CylinderSize = CylinderFullSize * sz;
            CylinderScale.x = CylinderSize;
            CylinderScale.z = CylinderSize;

            stormPos = StormCylinder.position;
            stormPos.y = addy;
            StormCylinder.position = stormPos;
            StormCylinder.localScale = CylinderScale;
        }
    }
}
