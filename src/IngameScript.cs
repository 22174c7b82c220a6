/*
 * On waking, loads the WeaponItems asset into a static field, which is null if the asset is absent
 * or of another type.
 */
using UnityEngine;

public class IngameScript : MonoBehaviour
{
    public static WeaponItems weaponItems;

    private void Awake()
    {
        weaponItems = Resources.Load("WeaponItems") as WeaponItems;
    }
}
