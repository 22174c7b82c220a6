/*
 * Builds small levels inside Level callbacks, then runs frames with Play or Engine.Frame and
 * checks what the level's components did: LOD mesh swapping by camera distance, deleting,
 * repairing and copying terrain trees, impostor creation, erasing baked shadows on the lightmap,
 * and scrolling a material offset. Helpers create the pieces the way a level holds them. Each test
 * stores references in locals assigned inside the callback so it can inspect them once the level
 * is up. The shared meshes Near and Far are the two LOD levels every Lod helper object is given.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Components that run on an object in a level, built as the level holds it.</summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Compared with Assert.Same, so the tests check which mesh object is assigned, not mesh
    /// contents.
    /// </summary>
    static readonly Mesh Near = new Mesh(), Far = new Mesh();

    static Camera MainCamera()
    {
        // Tagged MainCamera so it is the camera Camera.main returns; the tests move this camera to
        // change the distance the LOD and other scripts see.
        var camera = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        return camera;
    }

    /// <summary>
    /// Skinned objects get a SkinnedMeshRenderer and the others a MeshFilter, and the tests read
    /// sharedMesh from whichever of the two the object holds.
    /// </summary>
    static LodScript Lod(string name, Transform parent, bool skinned)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        if (skinned) go.AddComponent<SkinnedMeshRenderer>();
        else go.AddComponent<MeshFilter>();
        var lod = go.AddComponent<LodScript>();
        // Index 0 is the near level and index 1 the far one.
        lod.SetLods(new[] { Near, Far });
        return lod;
    }

    [Fact]
    public void LodMeshFollowsTheCameraDistance()
    {
        Camera camera = null;
        LodScript lod = null;
        // Camera and object both start at the origin, so at distance zero the first mesh is
        // expected.
        Level(() =>
        {
            camera = MainCamera();
            lod = Lod("House", null, false);
        });
        var filter = lod.GetComponent<MeshFilter>();
        Assert.Same(Near, filter.sharedMesh);
        camera.transform.position = new Vector3(100, 0, 0);
        // Moving the camera 100 units out and letting 0.2 seconds pass gives the script time to
        // see the new distance, after which the far mesh is expected.
        Play("wait:0.2");
        Assert.Same(Far, filter.sharedMesh);
    }

    [Fact]
    public void SkinnedLodScalesByBiasAndSkipsTheFirstOnLowQualityForPlayers()
    {
        // Quality level 1 stands for the low-quality case here, and lodBias 2 stretches the switch
        // distances, so the player and the prop switch at different ranges.
        QualitySettings.SetQualityLevel(1);
        QualitySettings.lodBias = 2;
        Camera camera = null;
        LodScript player = null, prop = null;
        Level(() =>
        {
            camera = MainCamera();
            var root = new GameObject("Player") { tag = "Player" };
            player = Lod("Body", root.transform, true);
            prop = Lod("Crate", null, true);
        });
        // At 85 units the prop still shows Near under the bias, while the player, whose root is
        // tagged Player, has skipped the first level and shows Far; at 95 the prop reaches Far
        // too, so its biased switch point lies between 85 and 95.
        camera.transform.position = new Vector3(85, 0, 0);
        Play("wait:0.2");
        Assert.Same(Far, player.GetComponent<SkinnedMeshRenderer>().sharedMesh);
        Assert.Same(Near, prop.GetComponent<SkinnedMeshRenderer>().sharedMesh);
        camera.transform.position = new Vector3(95, 0, 0);
        Play("wait:0.2");
        Assert.Same(Far, prop.GetComponent<SkinnedMeshRenderer>().sharedMesh);
    }

    [Fact]
    public void LodEditorHelpersAppendTheCurrentMeshAndCollectChildMeshes()
    {
        var current = new Mesh();
        var door = new Mesh();
        Camera camera = null;
        LodScript lod = null;
        Level(() =>
        {
            camera = MainCamera();
            lod = Lod("House", null, false);
            lod.GetComponent<MeshFilter>().sharedMesh = current;
            var child = new GameObject("Door");
            child.transform.parent = lod.transform;
            child.AddComponent<MeshFilter>().sharedMesh = door;
            var spawn = new GameObject("Spawn");
            spawn.transform.parent = lod.transform;
            spawn.AddComponent<MeshFilter>().sharedMesh = door;
            spawn.AddComponent<WeaponSpawnPoint>();
        });
        var filter = lod.GetComponent<MeshFilter>();
        // Before SetFirst the list holds only Near and Far, so the last level is Far.
        lod.GetLastLod();
        Assert.Same(Far, filter.sharedMesh);
        filter.sharedMesh = current;
        // SetFirst appends the mesh now in the filter, so afterwards GetLastLod yields current
        // while GetFirstLod still yields Near; SetDist is given a point 1000 units out.
        lod.SetFirst();
        lod.SetDist(new Vector3(1000, 0, 0));
        lod.GetFirstLod();
        Assert.Same(Near, filter.sharedMesh);
        lod.GetLastLod();
        Assert.Same(current, filter.sharedMesh);
        // SetInside is expected to clear the mesh on the plain child but keep it on the child
        // carrying WeaponSpawnPoint; GetInside later puts the cleared mesh back.
        lod.SetInside();
        Assert.Null(lod.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh);
        Assert.Same(door, lod.transform.GetChild(1).GetComponent<MeshFilter>().sharedMesh);
        // At 800 units the filter is expected to keep showing the appended current mesh.
        camera.transform.position = new Vector3(800, 0, 0);
        Play("wait:0.2");
        Assert.Same(current, filter.sharedMesh);
        lod.GetInside();
        Assert.Same(door, lod.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh);
    }

    /// <summary>
    /// The terrain spans x -50 to 50, y 0 to 50 and z 0 to 100; the third tree carries color (1,
    /// 0.5, 0) for the impostor test.
    /// </summary>
    static Terrain TreeTerrain()
    {
        var terrain = new GameObject("Terrain").AddComponent<Terrain>();
        terrain.transform.position = new Vector3(-50, 0, 0);
        terrain.terrainData = new TerrainData
        {
            size = new Vector3(100, 50, 100),
            treeInstances = new[] { new TreeInstance(), new TreeInstance(), new TreeInstance { color = new Color(1, 0.5f, 0) } }
        };
        return terrain;
    }

    [Fact]
    public void DeletedTreesSinkTogetherInOneBatch()
    {
        Terrain terrain = null;
        // The lambda returns the terrain from the added component so the local is set in the same
        // expression.
        Level(() => terrain = TreeTerrain().gameObject.AddComponent<ManageShadowOnTerrain>().GetComponent<Terrain>());
        ManageShadowOnTerrain.DeleteTree(0);
        ManageShadowOnTerrain.DeleteTree(2);
        // Before a frame runs, tree 0 is still at height 0; after Engine.Frame both deleted trees
        // sit at -200 together while tree 1 is untouched.
        Assert.Equal(0, terrain.terrainData.treeInstances[0].position.y);
        Engine.Frame();
        var trees = terrain.terrainData.treeInstances;
        Assert.Equal(new[] { -200f, 0, -200 }, new[] { trees[0].position.y, trees[1].position.y, trees[2].position.y });
    }

    [Fact]
    public void TreesRepairedFromTreeScriptsCopiedAndImpostorsDarkened()
    {
        var mesh = new Mesh();
        var material = new Material { color = Color.white };
        Terrain terrain = null;
        ManageShadowOnTerrain manager = null;
        Level(() =>
        {
            terrain = TreeTerrain();
            manager = terrain.gameObject.AddComponent<ManageShadowOnTerrain>();
            Scenes.Set(manager, "TreeMeshes", new[] { mesh });
            Scenes.Set(manager, "TreeMaterials", new[] { material });
            var tree = new GameObject("Tree").AddComponent<TreeScript>();
            tree.id = 1;
            tree.transform.position = new Vector3(0, 10, 25);
        });
        // Repair is expected to place the TreeScript with id 1 into instance 1: world (0, 10, 25)
        // minus the terrain position (-50, 0, 0), divided by the size (100, 50, 100), gives (0.5,
        // 0.2, 0.25).
        manager.FillTrees();
        manager.Repair();
        Assert.Equal(new Vector3(0.5f, 0.2f, 0.25f), terrain.terrainData.treeInstances[1].position);
        manager.CopyTreeInstances();
        // treeInstances is a private instance field, read by reflection to confirm the copy equals
        // the terrain data.
        var copied = (TreeInstance[])typeof(ManageShadowOnTerrain).GetField("treeInstances", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(manager);
        Assert.Equal(terrain.terrainData.treeInstances, copied);
        var impostor = new GameObject("Impostor");
        // The impostor for tree 2 gets the configured mesh and a color of the tree's (1, 0.5, 0)
        // scaled by 0.9; the shared material staying white shows the impostor got its own
        // material.
        ManageShadowOnTerrain.CreateImpostor(impostor, 2);
        Assert.Same(mesh, impostor.GetComponent<MeshFilter>().sharedMesh);
        Assert.Equal(new Color(0.9f, 0.45f, 0), impostor.GetComponent<MeshRenderer>().material.color);
        Assert.Equal(Color.white, material.color);
    }

    static readonly Color Lit = new Color(1, 1, 1), Dark = new Color(0.2f, 0.2f, 0.2f);

    /// <summary>
    /// Fills a 10 by 10 map with Dark except pixel (2, 2) and installs it as the only lightmap;
    /// with the 10-unit terrain of ShadowLevel, world x and z line up with the pixel coordinates in
    /// the asserts.
    /// </summary>
    static Texture2D Lightmap()
    {
        var map = new Texture2D(10, 10, TextureFormat.RGBA32, false);
        for (int x = 0; x < 10; x++)
            for (int y = 0; y < 10; y++)
                map.SetPixel(x, y, Dark);
        map.SetPixel(2, 2, Lit);
        LightmapSettings.lightmaps = new[] { new LightmapData { lightmapColor = map } };
        return map;
    }

    /// <summary>
    /// The footprint points go to a ManageShadow on House, and the tests destroy House to set off
    /// the erase.
    /// </summary>
    static void ShadowLevel(params Vector3[] footprint) => Level(() =>
    {
        var terrain = new GameObject("Terrain").AddComponent<Terrain>();
        terrain.terrainData = new TerrainData { size = new Vector3(10, 10, 10) };
        terrain.gameObject.AddComponent<ManageShadowOnTerrain>();
        new GameObject("House").AddComponent<ManageShadow>().data = footprint;
    });

    [Fact]
    public void DestroyedObjectsBakedShadowIsErasedUnderItsFootprint()
    {
        Lightmap();
        ShadowLevel(new Vector3(6, 0, 2), new Vector3(6, 0, 6), new Vector3(2, 0, 6), new Vector3(2, 0, 2));
        Object.Destroy(Named("House"));
        // After 0.6 seconds, pixels (3, 3) and (5, 5) inside the 2 to 6 square are Lit, while (7,
        // 7) outside stays Dark.
        Play("wait:0.6");
        var map = LightmapSettings.lightmaps[0].lightmapColor;
        Assert.Equal(Lit, map.GetPixel(3, 3));
        Assert.Equal(Lit, map.GetPixel(5, 5));
        Assert.Equal(Dark, map.GetPixel(7, 7));
    }

    [Fact]
    public void FootprintUnderThreePointsIsIgnored()
    {
        var map = Lightmap();
        ShadowLevel(new Vector3(2, 0, 2), new Vector3(6, 0, 6));
        Object.Destroy(Named("House"));
        Play("wait:0.6");
        // Two points enclose no area, and the very same texture object must remain assigned.
        Assert.Same(map, LightmapSettings.lightmaps[0].lightmapColor);
    }

    [Fact]
    public void TextureScrollsAndWraps()
    {
        var shared = new Material();
        MaterialOffsetAnim anim = null;
        Level(() =>
        {
            anim = new GameObject("Water").AddComponent<MaterialOffsetAnim>();
            anim.gameObject.AddComponent<MeshRenderer>().sharedMaterial = shared;
            // After one second the renderer's instance material is expected at offset 0.3 while
            // the shared material stays at 0, so only the instance is animated.
            anim.AddOffsetX = 3;
            anim.repeat = 1;
        });
        Play("wait:1");
        Assert.Equal(0.3f, anim.GetComponent<Renderer>().material.mainTextureOffset.x, 0.001);
        Assert.Equal(0, shared.mainTextureOffset.x);
    }
}
