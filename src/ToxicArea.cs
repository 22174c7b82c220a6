/*
 * On the master client only, deals 10 damage to the owner of any object with a PhotonView that
 * enters this trigger.
 */
using UnityEngine;

public class ToxicArea : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (!PhotonNetwork.isMasterClient)
            return;

        PhotonView photonView = other.GetComponent<PhotonView>();
        if (photonView != null)
        {
            PlayerManagement.Instance.ModifyHealth(photonView.owner, -10);
        }
    }
}
