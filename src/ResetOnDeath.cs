using UnityEngine;

/// <summary>
/// On the player prefab: the local player's death ends its round and starts the spectator view.
/// </summary>
public class ResetOnDeath : MonoBehaviour
{
    public void OnDead()
    {
        if (GetComponent<PhotonView>().isMine)
            IngameManager.instance.KillCamOn();
    }
}
