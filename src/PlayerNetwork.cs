using UnityEngine;

/// <summary>
/// Made in the Lobby and kept across scenes.
/// </summary>
public class PlayerNetwork : MonoBehaviour
{
    public static PlayerNetwork Instance;
    public int Health;
    private PhotonView PhotonView;

    private void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        PhotonView = GetComponent<PhotonView>();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Once the Game scene has loaded, the master client keeps stats for each player of the room.
    /// </summary>
    private void Update()
    {
        if (PhotonNetwork.isMasterClient && PlayerManagement.Instance)
        {
            foreach (PhotonPlayer player in PhotonNetwork.playerList)
            {
                PlayerManagement.Instance.AddPlayerStats(player);
            }
        }
    }

    public void NewHealth(PhotonPlayer photonPlayer, int health)
    {
        PhotonView.RPC("RPC_NewHealth", photonPlayer, health);
    }

    [PunRPC]
    private void RPC_NewHealth(int health)
    {
        Health = health;
    }
}
