// Stand-in for the Unity engine (not rebuilt): assets, rendering, camera, audio, terrain and the NavMesh, kept plain.
using System;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object { }
    public class Mesh : Object { }
    public class Sprite : Object { }
    public class Font : Object { }
    public class Collider : Component { }
    public class Animator : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        Material copy;
        public Material sharedMaterial;

        /// <summary>The first read makes this renderer's own copy of the shared material.</summary>
        public Material material
        {
            // The copy keeps the shared material's name as it is, while Unity adds " (Instance)"
            // to the name of the renderer's own material.
            get => copy ??= new Material(sharedMaterial ?? new Material());
            set { sharedMaterial = value; copy = null; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class Material : Object
    {
        public Color color;
        public Vector2 mainTextureOffset;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; mainTextureOffset = source.mainTextureOffset; }
        /// <summary>
        /// The property name is ignored and the main texture offset is always set, while Unity sets
        /// the offset of the named texture property.
        /// </summary>
        public void SetTextureOffset(string name, Vector2 value) => mainTextureOffset = value;
    }

    public enum TextureFormat { RGBA32 }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        internal Color[] pixels;
        public TextureFormat format;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[width * height];
        }

        /// <summary>Clamps to the edges.</summary>
        public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        /// <summary>
        /// This is empty here because GetPixel reads the pixels straight back, while Unity needs
        /// Apply to upload SetPixel changes to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst) => ((Texture2D)src).pixels.CopyTo(((Texture2D)dst).pixels, 0);
    }

    public class LightmapData
    {
        public Texture2D lightmapColor;
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>The enabled Camera on an object tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
    }

    public static class QualitySettings
    {
        static int level = 3;
        public static float lodBias = 1;
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => level = index;
    }

    /// <summary>Flat, at its transform's position.</summary>
    public class Terrain : Behaviour
    {
        public TerrainData terrainData;
        public int lightmapIndex;
        public static Terrain activeTerrain => FindObjectOfType<Terrain>();
        public Vector3 GetPosition() => transform.position;
        public float SampleHeight(Vector3 worldPosition) => 0;
    }

    public class TerrainData : Object
    {
        TreeInstance[] trees = new TreeInstance[0];
        public Vector3 size;

        /// <summary>Reads a copy; setting replaces them.</summary>
        public TreeInstance[] treeInstances
        {
            get => (TreeInstance[])trees.Clone();
            set => trees = (TreeInstance[])value.Clone();
        }

        public int treeInstanceCount => trees.Length;
    }

    public struct TreeInstance
    {
        public Vector3 position;
        public int prototypeIndex;
        public Color color;
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public class NavMeshPath
    {
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }

    /// <summary>The walkable surface is the top of the active terrain; with no terrain nothing is walkable.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// The areaMask is ignored here and in CalculatePath, which also fills no path corners.
        /// Unity's NavMesh filters by area and builds the corner list.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            var terrain = Terrain.activeTerrain;
            hit = new NavMeshHit { position = terrain ? Nearest(terrain, sourcePosition) : sourcePosition };
            return terrain && Vector3.Distance(hit.position, sourcePosition) <= maxDistance;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            var terrain = Terrain.activeTerrain;
            bool found = terrain && On(terrain, sourcePosition) && On(terrain, targetPosition);
            path.status = found ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
            return found;
        }

        static Vector3 Nearest(Terrain terrain, Vector3 v)
        {
            var p = terrain.GetPosition();
            var s = terrain.terrainData.size;
            return new Vector3(Mathf.Clamp(v.x, p.x, p.x + s.x), p.y, Mathf.Clamp(v.z, p.z, p.z + s.z));
        }

        static bool On(Terrain terrain, Vector3 v) => Vector3.Distance(Nearest(terrain, v), v) < 0.01f;
    }
}
