using UnityEngine;

/// <summary>
/// Marks where loot may spawn.
/// </summary>
public class WeaponSpawnPoint : MonoBehaviour
{
}
