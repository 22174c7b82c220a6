using UnityEngine;
using UnityEngine.SceneManagement;

public class LobbyCanvas : MonoBehaviour
{
    public void OnClickJoinRoom(string roomName)
    {
        PhotonNetwork.JoinRoom(roomName);
    }

    /// <summary>
    /// A joined room is played as the online battle royale.
    /// </summary>
    private void OnJoinedRoom()
    {
        PlayerPrefs.SetInt("Mode", 5);
        SceneManager.LoadScene("Game");
    }
}
