/*
 * During play, hands this object's polygon to ManageShadowOnTerrain when destroyed, so its
 * lightmap shadow is painted over.
 */
using UnityEngine;

public class ManageShadow : MonoBehaviour
{
    public Vector3[] data;
    void OnDestroy()
    {
        if (Application.isPlaying)
            ManageShadowOnTerrain.RemoveShadow(data);
    }

    // Use this for initialization
    void Start()
    {

    } 
}
