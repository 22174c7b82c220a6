using UnityEngine;

public class MenuScript : MonoBehaviour
{
    /// <summary>
    /// Item ids in WeaponItems that fill the inventory on the first start.
    /// </summary>
    public static int[] FirstStartWeapons = { 0, 3 };
    public static bool Disconnected;
}
