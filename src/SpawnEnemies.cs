using UnityEngine;

public class SpawnEnemies : MonoBehaviour
{
    public int Count = 3;

    /// <summary>
    /// Offline only: spawns Count AI fighters at random points, the player their target.
    /// </summary>
    public void Awake2(Transform player)
    {
        if (!PhotonNetwork.offlineMode)
            return;
        IngameManager.AiTarget = player;
        for (int i = 0; i < Count; i++)
        {
            PhotonNetwork.Instantiate("Enemy", IngameManager.instance.GetRandomPoint(), Quaternion.identity, 0);
        }
    }
}
