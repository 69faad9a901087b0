// Stand-in for Unity's rendering: textures, sprites, materials and shaders as blank placeholders that keep their
// values, cameras calling OnRenderImage, Graphics/CommandBuffer recording their calls in readable logs, particle
// systems counting emitted particles, Gizmos recording draws. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>
        /// Unlike Unity, where Create allocates the texture on the GPU and can fail, this stub
        /// allocates nothing and always reports success; Release likewise does nothing.
        /// </summary>
        public bool Create() => true;
        public void Release() { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        /// <summary>Host-facing: a blank sprite with a name.</summary>
        public static Sprite Placeholder(string name) => new Sprite { name = name };
    }

    public sealed class Shader : Object
    {
        Shader() { }

        /// <summary>A stable id per name (FNV-1a hash).</summary>
        public static int PropertyToID(string name)
        {
            // Unity hands out ids from its own property table, so the values differ from Unity's,
            // and here two distinct names can share an id.
            var h = 2166136261u;
            foreach (var ch in name) h = (h ^ ch) * 16777619u;
            return (int)h;
        }

        /// <summary>A placeholder shader with that name.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();

        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Floats = new Dictionary<int, float>(source.m_Floats);
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_Floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => m_Floats.TryGetValue(nameID, out var v) ? v : 0;
    }

    public class Renderer : Component
    {
        [NonSerialized] bool m_Instanced;
        public Material sharedMaterial { get; set; }

        /// <summary>As in Unity, the first read replaces the shared material by a copy owned by this renderer.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    m_Instanced = true;
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; m_Instanced = true; }
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    /// <summary>Gizmos record their draws in Log ("WireSphere center radius color").</summary>
    public static class Gizmos
    {
        public static readonly List<string> Log = new List<string>();
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) => Graphics.Add(Log, $"WireSphere {center} {radius} {color}");
    }

    /// <summary>Graphics records its calls in Log (the last 1000), e.g. "Blit src -> dst".</summary>
    public static class Graphics
    {
        public static readonly List<string> Log = new List<string>();

        internal static void Add(List<string> log, string entry)
        {
            log.Add(entry);
            if (log.Count > 1000) log.RemoveAt(0);
        }

        internal static string Name(Texture t) => t == null ? "screen" : t.name;

        public static void Blit(Texture source, RenderTexture dest) => Add(Log, $"Blit {Name(source)} -> {Name(dest)}");

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) =>
            Add(Log, $"Blit {Name(source)} -> {Name(dest)} material {mat?.name} pass {pass}");

        public static void ExecuteCommandBuffer(Rendering.CommandBuffer buffer) =>
            Add(Log, $"ExecuteCommandBuffer {buffer.name}: " + string.Join("; ", buffer.Commands));
    }

    public class Camera : Behaviour
    {
        [NonSerialized] RenderTexture m_Source;
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                var cams = Engine.Live<Camera>().Where(c => c.isActiveAndEnabled).ToList();
                // Unity gives null when no enabled camera is tagged MainCamera; this stub falls
                // back to the first enabled camera.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        /// <summary>Orthographic: the view is 10 world units high around the camera; z is the distance along forward.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
            // Unlike Unity, this ignores the camera's projection, orthographicSize and field of
            // view.
            var k = 10f / Math.Max(h, 1);
            var t = transform;
            return t.position + t.right * ((position.x - w / 2) * k) + t.up * ((position.y - h / 2) * k) + t.forward * position.z;
        }

        internal void EngineRender()
        {
            if (m_Source == null || m_Source.width != Screen.width || m_Source.height != Screen.height)
                m_Source = new RenderTexture(Screen.width, Screen.height, 24) { name = name + " source" };
            foreach (var mb in GetComponents<MonoBehaviour>())
                if (mb.isActiveAndEnabled) Engine.Message(mb, "OnRenderImage", m_Source, targetTexture);
        }
    }

    public class Gradient { }

    public class ParticleSystem : Component
    {
        MinMaxGradient m_ColorOverLifetime;

        /// <summary>Host-facing: how many particles Emit was asked for in total.</summary>
        public int EmittedCount { get; private set; }

        /// <summary>
        /// Unity spawns the particles; this stub only adds count to the total and draws nothing.
        /// </summary>
        public void Emit(int count) => EmittedCount += count;

        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { m_System = this };

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem m_System;
            public MinMaxGradient color { get => m_System.m_ColorOverLifetime; set => m_System.m_ColorOverLifetime = value; }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient { get; set; }
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient { gradient = gradient };
        }
    }
}

namespace UnityEngine.Rendering
{
    public struct RenderTargetIdentifier
    {
        readonly string m_Name;
        RenderTargetIdentifier(string name) { m_Name = name; }
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier("#" + nameID);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(Graphics.Name(tex));
        public override string ToString() => m_Name;
    }

    /// <summary>Records its commands in Commands (e.g. "Blit a -> #123 material m pass 0").</summary>
    public class CommandBuffer : IDisposable
    {
        public string name { get; set; } = "";
        public readonly List<string> Commands = new List<string>();

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point) =>
            Commands.Add($"GetTemporaryRT #{nameID} {width}x{height} depth {depthBuffer} {filter}");

        public void SetGlobalVector(int nameID, Vector4 value) => Commands.Add($"SetGlobalVector #{nameID} {value}");
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => Commands.Add($"Blit {source} -> {dest}");

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass) =>
            Commands.Add($"Blit {source} -> {dest} material {mat?.name} pass {pass}");

        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat, int pass) =>
            Blit((RenderTargetIdentifier)source, dest, mat, pass);

        public void Release() => Commands.Clear();
        public void Dispose() => Release();
    }
}
