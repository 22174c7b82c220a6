/*
 * Lobby list entry that shows a room name and, when its Button is clicked, asks the lobby canvas
 * to join that room.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomListing : MonoBehaviour
{

    [SerializeField]
    private Text _roomNameText;

    public string RoomName { get; private set; }

    public bool Updated { get; set; }


    private Text RoomNameText
    {
        get { return _roomNameText; }
    }

    private void Start()
    {
        GameObject thisgo = MainCanvasManager.Instance.LobbyCanvas.gameObject;
        if (thisgo == null)
            return;

        LobbyCanvas lobbyCanvas = thisgo.GetComponent<LobbyCanvas>();

        Button button = this.GetComponent<Button>();

        // The label is read at click time, so the click joins whatever name SetRoomNameText last
        // set.
        button.onClick.AddListener(() => {
            lobbyCanvas.OnClickJoinRoom(RoomNameText.text);
        });
    }

    private void OnDestroy()
    {
        Button button = this.GetComponent<Button>();
        // Clears every onClick listener on this Button, not only the one added in Start.
        button.onClick.RemoveAllListeners();
    }


    public void SetRoomNameText(string text)
    {
        this.RoomName = text;
        RoomNameText.text = RoomName;
    }

}
