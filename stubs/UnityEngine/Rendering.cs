// Stand-in for the engine's rendering side (UnityEngine): Renderer, Material, Shader, textures, Camera, Light,
// ParticleSystem and GeometryUtility, written from the game's calls. Nothing is drawn: cameras cull renderers by
// frustum and layer and send OnWillRenderObject; pixels are whatever the host or ReadPixels put there.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        [NonSerialized] Material[] own = new Material[0];

        public bool enabled { get; set; } = true;
        // Host side (the engine's later localBounds): the mesh's box in local space, a unit cube unless set.
        public Bounds localBounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
        public Bounds bounds { get { return Physics.Box(transform, localBounds.center, localBounds.size); } }

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); } }

        // The first access gives the renderer its own copy of the shared material, as in the engine.
        public Material material
        {
            get { if (mats.Length == 0) mats = new Material[1]; return Own(0); }
            set { sharedMaterial = value; }
        }

        Material Own(int i)
        {
            Material m = mats[i];
            if (m != null && Array.IndexOf(own, m) >= 0) return m;
            Material copy = m != null ? new Material(m) : new Material(Shader.Find("Standard"));
            copy.name = (m != null ? m.name : "Default-Material") + " (Instance)";
            own = own.Append(copy).ToArray();
            return mats[i] = copy;
        }
    }

    public class Material : Object
    {
        List<string> keys = new List<string>();
        List<object> values = new List<object>();

        Material() { }
        public Material(Shader shader) { }
        public Material(Material source)
        {
            name = source.name;
            keys = new List<string>(source.keys);
            values = new List<object>(source.values);
        }


        void Set(string n, object v)
        {
            int i = keys.IndexOf(n);
            if (i < 0) { keys.Add(n); values.Add(v); } else values[i] = v;
        }
        object Get(string n) { int i = keys.IndexOf(n); return i < 0 ? null : values[i]; }

        // Without shader sources, a property exists once it has been set.
        public void SetFloat(string n, float v) { Set(n, v); }
        public float GetFloat(string n) { return Get(n) is float f ? f : 0f; }
        public void SetColor(string n, Color v) { Set(n, v); }
        public Color GetColor(string n) { return Get(n) is Color c ? c : default(Color); }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }
        internal static void Reset() { found.Clear(); }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] px = new Color[0];

        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; px = new Color[width * height]; }

        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) px[y * width + x] = c; }
        public Color32[] GetPixels32() { return px.Select(c => (Color32)c).ToArray(); }

        // Copies a block of RenderTexture.active into this texture (nothing when no render target is active).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture rt = RenderTexture.active;
            if (rt == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, rt.ReadPixel((int)source.x + x, (int)source.y + y));
        }

        // The pixels live on the CPU side only, so there is nothing to upload.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        [NonSerialized] Color[] px;

        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

        public static RenderTexture active { get; set; }

        Color[] Px { get { return px != null && px.Length == width * height ? px : px = new Color[width * height]; } }

        // Host side: the render target's contents (Camera.HostRender or a test writes them, ReadPixels reads them).
        public Color ReadPixel(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height ? Px[y * width + x] : default(Color); }
        public void WritePixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Px[y * width + x] = c; }
    }

    public sealed class MovieTexture : Texture
    {
        internal static readonly List<MovieTexture> playing = new List<MovieTexture>();
        [NonSerialized] float t;

        // Host side: the movie's length in seconds (the engine reads it from the file).
        public float duration { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get { return playing.Contains(this); } }

        public void Play() { if (!isPlaying) playing.Add(this); }
        public void Stop() { playing.Remove(this); t = 0f; }

        internal void Tick(float dt)
        {
            t += dt;
            if (t < duration) return;
            if (loop && duration > 0f) t %= duration; else Stop();
        }
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
    }

    public sealed class Camera : Behaviour
    {
        float? aspectSet;

        public static Camera current { get; internal set; }
        // Host side: called after each camera's culling pass, to draw into targetTexture (replacement shader or null).
        public static Action<Camera, Shader> HostRender;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public float depth { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return aspectSet ?? (float)pixelWidth / pixelHeight; } set { aspectSet = value; } }

        internal static List<Camera> Live()
        {
            return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToList();
        }

        // As documented: copies the settings, the transform's pose and the layer of the other camera.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane;
            cullingMask = other.cullingMask; backgroundColor = other.backgroundColor;
            depth = other.depth; depthTextureMode = other.depthTextureMode; targetTexture = other.targetTexture;
            aspectSet = other.aspectSet;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        // Screen pixels plus a depth in world units in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), w = h * aspect;
            Vector3 local = new Vector3((p.x / pixelWidth * 2f - 1f) * w, (p.y / pixelHeight * 2f - 1f) * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public void Render() { Draw(null); }
        public void RenderWithShader(Shader shader, string replacementTag) { Draw(shader); }

        internal void Draw(Shader replacement)
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(this);
            Camera before = current;
            current = this;
            foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
                if (r.enabled && (cullingMask & (1 << r.gameObject.layer)) != 0 && GeometryUtility.TestPlanesAABB(planes, r.bounds))
                    r.gameObject.SendMessage("OnWillRenderObject", SendMessageOptions.DontRequireReceiver);
            if (HostRender != null) HostRender(this, replacement);
            current = before;
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Quaternion q = t.rotation;
            Vector3 p = t.position, f = q * Vector3.forward;
            float v = camera.fieldOfView * 0.5f * Mathf.Deg2Rad, h = Mathf.Atan(Mathf.Tan(v) * camera.aspect);
            return new[]
            {
                new Plane(q * new Vector3(Mathf.Cos(h), 0f, Mathf.Sin(h)), p),
                new Plane(q * new Vector3(-Mathf.Cos(h), 0f, Mathf.Sin(h)), p),
                new Plane(q * new Vector3(0f, Mathf.Cos(v), Mathf.Sin(v)), p),
                new Plane(q * new Vector3(0f, -Mathf.Cos(v), Mathf.Sin(v)), p),
                new Plane(f, p + f * camera.nearClipPlane),
                new Plane(-f, p + f * camera.farClipPlane)
            };
        }

        // The box is outside when even its corner furthest along a plane's normal lies behind that plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane pl in planes)
            {
                Vector3 n = pl.normal;
                if (Vector3.Dot(n, c) + pl.distance + Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z < 0f) return false;
            }
            return true;
        }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position, velocity;
            public float size, lifetime;
            public Color32 color;
        }

        [NonSerialized] List<Particle> alive = new List<Particle>();

        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public int maxParticles { get; set; } = 1000;
        public bool enableEmission { get; set; } = true;
        public int particleCount { get { return alive.Count; } }

        public void Clear() { alive.Clear(); }

        // Emit(count) uses the start values from the system's position in random directions; particles are not emitted
        // on their own over time.
        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) Emit(transform.position, Random.onUnitSphere * startSpeed, startSize, startLifetime, startColor);
        }
        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
        {
            if (alive.Count < maxParticles)
                alive.Add(new Particle { position = position, velocity = velocity, size = size, lifetime = lifetime, color = color });
        }
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, alive.Count);
            alive.CopyTo(0, particles, 0, n);
            return n;
        }

        internal void Tick(float dt)
        {
            for (int i = alive.Count - 1; i >= 0; i--)
            {
                Particle p = alive[i];
                p.lifetime -= dt;
                p.position += p.velocity * dt;
                if (p.lifetime <= 0f) alive.RemoveAt(i); else alive[i] = p;
            }
        }
    }
}
