using UnityEngine;

/// <summary>
/// Stands for the terrain tree with this index.
/// </summary>
public class TreeScript : MonoBehaviour
{
    public int id;
}
