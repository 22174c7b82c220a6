/*
 * Tracks health per networked player in a list, reached through a static Instance, and pushes each
 * change out through PlayerNetwork.NewHealth.
 */
using System.Collections.Generic;

using UnityEngine;

public class PlayerManagement : MonoBehaviour
{
    public static PlayerManagement Instance;

    private PhotonView PhotonView;

    private List<PlayerStats> PlayerStats = new List<PlayerStats>();

    private void Awake()
    {
        Instance = this;

        this.PhotonView = GetComponent<PhotonView>();
    }

    public void AddPlayerStats(PhotonPlayer photonPlayer)
    {
        int index = PlayerStats.FindIndex((x) => x.PhotonPlayer == photonPlayer);

        // Adding a known player again does nothing, so their health is kept; new players start at
        // 30.
        if (index == -1)
        {
            PlayerStats.Add(new PlayerStats(photonPlayer, 30));
        }
    }

    public void ModifyHealth(PhotonPlayer photonPlayer, int value)
    {
        int index = PlayerStats.FindIndex((x) => x.PhotonPlayer == photonPlayer);

        if (index != -1)
        {
            // PlayerStats is a class, so changing stats updates the list entry.
            PlayerStats stats = PlayerStats[index];

            // Health is not clamped: from 30, three -10 hits give 0 and a fourth gives -10.
            stats.Health += value;
            PlayerNetwork.Instance.NewHealth(photonPlayer, stats.Health);
        }
    }
}

public class PlayerStats
{
    public readonly PhotonPlayer PhotonPlayer;
    public int Health;

    public PlayerStats(PhotonPlayer photonPlayer, int health)
    {
        this.PhotonPlayer = photonPlayer;
        Health = health;
    }
}
