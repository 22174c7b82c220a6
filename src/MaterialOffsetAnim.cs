/*
 * Scrolls the main texture of the renderer's own material copy along X at AddOffsetX per second,
 * wrapping at repeat.
 */
using UnityEngine;

public class MaterialOffsetAnim : MonoBehaviour
{
    Material material;
    public float AddOffsetX = 0.1f;
    Vector2 v = new Vector2(0, 0);
    public float repeat = 100;

    void Start()
    {
        material = GetComponent<Renderer>().material;
    }

    void Update()
    {
        v.x=(AddOffsetX * Time.deltaTime + v.x)%repeat;
        material.SetTextureOffset("_MainTex", v);
    }
}
