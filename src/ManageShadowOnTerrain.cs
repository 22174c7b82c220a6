using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManageShadowOnTerrain : MonoBehaviour
{
    private static ManageShadowOnTerrain instance;
    private Terrain terrain;
    private List<Vector3[]> PolyChecks = new List<Vector3[]>();
    private List<int> HideTree = new List<int>();
    [SerializeField] private TreeInstance[] treeInstances;
    [SerializeField] private TreeScript[] repairTrees;
    [SerializeField] private Color fillcolor;
    public bool Edit;

    [SerializeField] private Mesh[] TreeMeshes;
    [SerializeField] private Material[] TreeMaterials;

    /// <summary>
    /// Uses the prototype index of tree id to pick the mesh and material, then darkens the tree's
    /// tint to 90%. Reading mr.material makes a per-renderer copy, so the shared material keeps its
    /// color.
    /// </summary>
    public static void CreateImpostor(GameObject obj, int id)
    {
        MeshFilter mf = obj.AddComponent<MeshFilter>();
        MeshRenderer mr = obj.AddComponent<MeshRenderer>();
        TerrainData data = instance.terrain.terrainData;
        var ti = data.treeInstances[id];

        mf.sharedMesh = instance.TreeMeshes[ti.prototypeIndex];
        Material mat = instance.TreeMaterials[ti.prototypeIndex];
        mr.material = mat;
        Color c = ti.color;
        c.r *= .9f;
        c.g *= .9f;
        c.b *= .9f;
        mr.material.color = c;
    }

    /// <summary>
    /// Static working copy of the lightmap, reset in Awake and created on first use, so later
    /// batches keep painting over earlier ones.
    /// </summary>
    private static Texture2D texture;

    private void Awake()
    {
        texture = null;
        instance = this;
        terrain = GetComponent<Terrain>();
        Repair();

        // Disabling a behaviour does not stop its coroutines, so the queued work below still runs.
        enabled = false;
    }

    private Coroutine waitc = null;
    private Coroutine waitc2 = null;

    /// <summary>
    /// Even-odd ray test in the XZ plane: each edge that straddles z and crosses to the right of x
    /// flips the result. For the unit square and the point (0.5, 0.5), only the edge at x = 1 flips
    /// it, so the point is inside. The strict &gt; test means a straddling edge never has equal z
    /// ends, so the division is never by zero.
    /// </summary>
    static bool Pnpoly(ref Vector3[] poly, float x, float z)
    {
        int nvert = poly.Length;
        int i, j;
        bool c = false;
        for (i = 0, j = nvert - 1; i < nvert; j = i++)
        {
            if (((poly[i].z > z) != (poly[j].z > z)) &&
                (x < (poly[j].x - poly[i].x) * (z - poly[i].z) / (poly[j].z - poly[i].z) + poly[i].x))
                c = !c;
        }
        return c;
    }

    public void CopyTreeInstances()
    {
        terrain = GetComponent<Terrain>();
        treeInstances = terrain.terrainData.treeInstances;
    }

    public static void DeleteTree(int id)
    {
        if (instance.terrain != null)
        {
            // Ids gathered within 0.05 seconds are applied in one terrain write.
            instance.HideTree.Add(id);
            if (instance.waitc == null)
            {
                instance.waitc = instance.StartCoroutine(instance.Wait());
            }
        }
    }

    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(.05f);
        var data = ManageShadowOnTerrain.instance.terrain.terrainData;
        var trees = data.treeInstances;
        for (int i = 0; i < this.HideTree.Count; i++)
        {
            // Tree positions are normalized to the terrain size, so this drops the tree 200
            // terrain heights below the surface instead of removing it. That keeps the index of
            // every other id unchanged.
            trees[this.HideTree[i]].position += Vector3.down*200;
        }
        data.treeInstances = trees;
        ManageShadowOnTerrain.instance.terrain.terrainData = data;
        this.HideTree.Clear();
        waitc = null;
    }

    IEnumerator Wait2()
    {
        yield return new WaitForSeconds(.5f);
        var maps = LightmapSettings.lightmaps;
        if (!texture)
        {
            // Graphics.CopyTexture needs a destination of matching size and format, created once
            // here and reused.
            var map = maps[instance.terrain.lightmapIndex].lightmapColor;
            texture = new Texture2D(map.width, map.height, map.format, true);
            Graphics.CopyTexture(map, texture);
        }

        // Texels per world unit. Example: a 1024-texel lightmap over a 512-unit terrain gives 2,
        // so a point 10 units from the terrain origin maps to texel 20.
        float scalex = texture.width/terrain.terrainData.size.x;
        float scaley = texture.height/terrain.terrainData.size.z;
        var pos = terrain.GetPosition();

        for (int j = 0; j < this.PolyChecks.Count; j++)
        {
            Vector3[] checks = this.PolyChecks[j];
            float minX = checks[0].x;
            float maxX = minX;
            float minY = checks[0].z;
            float maxY = minY;

            for (int i = 1; i < checks.Length; i++)
            {
                float x = checks[i].x;
                if (minX > x)
                    minX = x;
                if (maxX < x)
                    maxX = x;
                float y = checks[i].z;
                if (minY > y)
                    minY = y;
                if (maxY < y)
                    maxY = y;
            }

            // The fill color is the lightmap texel at the bounding box's minimum corner.
            Color c = texture.GetPixel(Mathf.RoundToInt((minX - pos.x)*scalex), Mathf.RoundToInt((minY - pos.z)*scaley));

            maxX = Mathf.RoundToInt((maxX - pos.x)*scalex);
            maxY = Mathf.RoundToInt((maxY - pos.z)*scaley);
            // Scans the bounding box in texels with exclusive upper bounds and tests each texel's
            // world position against the polygon.
            for (int j1 = Mathf.RoundToInt((minY - pos.z)*scaley); j1 < maxY; j1++)
            {
                for (int i1 = Mathf.RoundToInt((minX - pos.x)*scalex); i1 < maxX; i1++)
                {
                    if (Pnpoly(ref checks, i1/scalex + pos.x, j1/scaley + pos.z))
                    {
                        texture.SetPixel(i1, j1, c);
                    }
                }
            }
        }

        PolyChecks.Clear();
        texture.Apply();
        // Assigning the array back to LightmapSettings.lightmaps puts the edited texture in use.
        maps[terrain.lightmapIndex].lightmapColor = texture;

        LightmapSettings.lightmaps = maps;
        waitc2 = null;
    }

    public static void RemoveShadow(Vector3[] poly)
    {
        // Fewer than three points cannot enclose an area, so such polygons are ignored.
        if (!instance || poly.Length < 3) return;
        instance.PolyChecks.Add(poly);
        if (instance.waitc2 == null)
        {
            instance.waitc2 = instance.StartCoroutine(instance.Wait2());
        }
    }

    public void FillTrees()
    {
        repairTrees = GameObject.FindObjectsOfType<TreeScript>();
    }

    public void Repair()
    {
        if (!terrain)
        {
            terrain = GetComponent<Terrain>();
        }
        TerrainData tdata = terrain.terrainData;
        TreeInstance[] tis = tdata.treeInstances;
        Vector3 size = terrain.terrainData.size;
        // For each tree, the first TreeScript with a matching id supplies the position; trees
        // without one keep theirs. Example: a terrain at the origin with size (1000, 600, 1000)
        // and a tree at (250, 30, 500) gives (0.25, 0.05, 0.5).
        for (int i = 0; i < tdata.treeInstanceCount; i++)
        {
            for (int j = 0; j < repairTrees.Length; j++)
            {

                if (repairTrees[j].id == i)
                {
                    var p = repairTrees[j].transform.position;
                    p -= terrain.GetPosition();
                    p.x /= size.x;
                    p.y /= size.y;
                    p.z /= size.z;
                    tis[i].position = p;
                    break;
                }
            }
        }
        tdata.treeInstances = tis;
        terrain.terrainData = tdata;
    }
}
