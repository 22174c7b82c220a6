/*
 * Swaps a renderer's mesh among level-of-detail meshes by squared distance to the main camera,
 * checking every 0.1 seconds in a coroutine. Start uses the skinned path (Check) when a
 * SkinnedMeshRenderer is present, and otherwise the MeshFilter path (Check2), which also shows or
 * clears the meshes of child filters. SetFirst and SetDist each append one entry: the current mesh
 * to Lods, and the current squared camera distance to distances. Calling them together keeps the
 * two arrays aligned. SetInside and GetInside stash and restore child meshes, and GetFirstLod and
 * GetLastLod force an end of the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LodScript : MonoBehaviour
{
    private MeshFilter meshFilter;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    private int startIndex = 0;
    private Vector3 campos;
    private float dist;
    /// <summary>
    /// Child filters whose meshes are shown only at lod 0; InsideMeshes holds the mesh for the
    /// filter at the same index.
    /// </summary>
    [SerializeField] private MeshFilter[] InsideMeshFilters;
    [SerializeField] private Mesh[] InsideMeshes;
    [SerializeField] private Mesh[] Lods = new Mesh[] { };
    /// <summary>
    /// Thresholds are compared with sqrMagnitude, so they are squared distances: 4000 is about 63
    /// units and 400000 about 632. Entry i must exist for every lod index the loops reach.
    /// </summary>
    [SerializeField] private float[] distances = new[] { 4000f, 400000f };

    /// <summary>
    /// Scales the thresholds only in the skinned path.
    /// </summary>
    public float Multiplier = 1;

    public void SetLods(Mesh[] _Lods)
    {
        Lods = _Lods;
    }

    private void Start()
    {
        // At quality levels 0 and 1, objects under an Enemy or Player root skip Lods[0], so the
        // loop starts at index 1.
        if (transform.root.tag == "Enemy" || transform.root.tag == "Player")
        {
            if (QualitySettings.GetQualityLevel() == 0 || QualitySettings.GetQualityLevel() == 1){//low
                startIndex = 1;
            }
        }
        
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        if(skinnedMeshRenderer){
            StartCoroutine(Check());
        }else{
            meshFilter = GetComponent<MeshFilter>();
            StartCoroutine(Check2());
        }
    }

    private IEnumerator Check()
    {
        while (true)
        {
            campos = Camera.main.transform.position;
            dist = (transform.position - campos).sqrMagnitude;
            // The first index whose threshold exceeds the distance wins, so thresholds need to
            // rise with the index. If the distance passes every threshold, the current mesh is
            // kept. Example: with lodBias 1 and Multiplier 1, a distance of 100 units gives 10000,
            // which fails 4000 and passes 400000, so Lods[1] is chosen.
            for (int i = startIndex; i < Lods.Length; i++)
            {
                if (dist < distances[i]*QualitySettings.lodBias*Multiplier)
                {
                    // Assigning only on change avoids resetting the mesh every 0.1 seconds.
                    if (skinnedMeshRenderer.sharedMesh != Lods[i])
                    {
                        skinnedMeshRenderer.sharedMesh = Lods[i];
                    }
                    break;
                }
            }
            yield return new WaitForSeconds(.1f);
        }
    }

    private IEnumerator Check2()
    {      
        while (true)
        {
            campos = Camera.main.transform.position;
            dist = (transform.position - campos).sqrMagnitude;
            for (int i = 0; i < Lods.Length; i++)
            {
                if (dist < distances[i])
                {
                    // Child meshes are touched only when the main mesh changes, so they follow the
                    // lod switch instead of being rewritten each tick.
                    if (meshFilter.sharedMesh != Lods[i])
                    {
                        meshFilter.sharedMesh = Lods[i];
                        if (i == 0)
                            for (int ii = 0; ii < InsideMeshFilters.Length; ii++)
                            {
                                InsideMeshFilters[ii].sharedMesh = InsideMeshes[ii];
                            }
                        else
                        {
                            foreach (var meshfilter in InsideMeshFilters)
                            {
                                meshfilter.sharedMesh = null;
                            }
                        }
                    }
                    break;
                }
            }
            yield return new WaitForSeconds(.1f);
        }
    }
    public void SetDist(Vector3 campos)
    {
        // The new threshold is the squared distance from the given position, in the same units the
        // loops compare against.
        dist = (transform.position - campos).sqrMagnitude;
        float[] f = new float[distances.Length + 1];
        for (int i = 0; i < distances.Length; i++)
        {
            f[i] = distances[i];
        }
        f[distances.Length] = dist;
        distances = f;
    }

    public void SetFirst()
    {
        Mesh[] mesh = new Mesh[Lods.Length + 1];
        for (int i = 0; i < Lods.Length; i++)
        {
            mesh[i] = Lods[i];
        }
        var mr = GetComponent<SkinnedMeshRenderer>();
        if (mr)
        {
            mesh[Lods.Length] = mr.sharedMesh;
        }
        else
        {
            var mf = GetComponent<MeshFilter>();
            mesh[Lods.Length] = mf.sharedMesh;
        }
        Lods = mesh;
    }

    public void SetInside()
    {
        // Runs only when nothing is stashed, so a second call cannot overwrite the saved meshes
        // with the nulls it just set.
        if (InsideMeshFilters.Length < 1)
        {
            List<MeshFilter> filters = new List<MeshFilter>();
            List<Mesh> meshes = new List<Mesh>();
            for (int i = 0; i < transform.childCount; i++)
            {
                var inside = transform.GetChild(i).GetComponent<MeshFilter>();
                // Children that carry a WeaponSpawnPoint keep their mesh and are not managed.
                if (inside && !transform.GetChild(i).GetComponent<WeaponSpawnPoint>())
                {
                    meshes.Add(inside.sharedMesh);
                    inside.sharedMesh = null;
                    filters.Add(inside);
                }
            }

            InsideMeshFilters = filters.ToArray();
            InsideMeshes = meshes.ToArray();
        }
    }

    public void GetInside()
    {
        for (int i = 0; i < InsideMeshFilters.Length; i++)
        {
            InsideMeshFilters[i].sharedMesh = InsideMeshes[i];
        }

        // Emptying the arrays lets a later SetInside collect again and leaves Check2 no child
        // filters to toggle.
        InsideMeshFilters = new MeshFilter[] { };
        InsideMeshes = new Mesh[] { };
    }

    public void GetLastLod()
    {
        // The component is looked up again because these methods may run before Start has cached
        // it.
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer)
        {
            skinnedMeshRenderer.sharedMesh = Lods[Lods.Length-1];
        }
        else
        {
            meshFilter = GetComponent<MeshFilter>();
            meshFilter.sharedMesh = Lods[Lods.Length-1];
        }
    }
    public void GetFirstLod()
    {
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer)
        {
            skinnedMeshRenderer.sharedMesh = Lods[0];
        }
        else
        {
            meshFilter = GetComponent<MeshFilter>();
            meshFilter.sharedMesh = Lods[0];
        }
    }
}
