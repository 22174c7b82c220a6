/*
 * Exposes the lobby and current-room canvases through a static Instance, seeds the starting weapon
 * inventory on the first run and hides the banner ad.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainCanvasManager : MonoBehaviour
{
    public static MainCanvasManager Instance;

    [SerializeField]
    private LobbyCanvas _lobbyCanvas;

    [SerializeField]
    private CurrentRoomCanvas _currentRoomCanvas;

    public LobbyCanvas LobbyCanvas
    {
        get { return _lobbyCanvas; }
    }
    public CurrentRoomCanvas CurrentRoomCanvas
    {
        get { return _currentRoomCanvas; }
    }

    public void Back()
    {
        SceneManager.LoadScene("Menu");
    }

    private void Awake()
    {
        // Whichever manager wakes last owns Instance.
        Instance = this;

        // A missing inventory0 key marks a first run: entry i of FirstStartWeapons is saved as
        // inventoryi, so a three-entry array writes inventory0 through inventory2.
        if (!PlayerPrefs.HasKey("inventory0"))
        {
            for (int i = 0; i < MenuScript.FirstStartWeapons.Length; i++)
            {
                PlayerPrefs.SetInt("inventory" + i, MenuScript.FirstStartWeapons[i]);
            }
        }
    }

    private void Start()
    {
        AdScript.DestroyBanner();
    }

}
