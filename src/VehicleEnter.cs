using UnityEngine;

/// <summary>
/// A vehicle's trigger: the vehicle the local player stands at.
/// </summary>
public class VehicleEnter : MonoBehaviour
{
    public static VehicleEnter EnterableVehicle;

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform == IngameManager.myPlayer)
            EnterableVehicle = this;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform == IngameManager.myPlayer && EnterableVehicle == this)
            EnterableVehicle = null;
    }
}
