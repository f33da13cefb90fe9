// Part of the stand-in for the Unity engine: rendering, audio and physics components as plain
// data holders that keep what is set on them (no renderer is written). Meshes keep and combine
// their data for real; Camera projects for real; Physics.Raycast tests rays against spheres.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    // ---------------- meshes ----------------

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        List<Vector3> _v = new List<Vector3>(), _n = new List<Vector3>();
        List<Vector2> _uv0 = new List<Vector2>();
        readonly Dictionary<int, List<Vector2>> _uvs = new Dictionary<int, List<Vector2>>();
        List<Color> _c = new List<Color>();
        List<List<int>> _sub = new List<List<int>> { new List<int>() };
        Bounds _bounds;
        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

        public Mesh() { name = ""; }

        public Bounds bounds { get => _bounds; set => _bounds = value; }
        public int subMeshCount
        {
            get => _sub.Count;
            set
            {
                value = Math.Max(1, value);
                while (_sub.Count < value) _sub.Add(new List<int>());
                while (_sub.Count > value) _sub.RemoveAt(_sub.Count - 1);
            }
        }

        public void SetVertices(List<Vector3> v) => SetVertices((IEnumerable<Vector3>)v);
        void SetVertices(IEnumerable<Vector3> v)
        {
            _v = new List<Vector3>(v ?? Array.Empty<Vector3>());
            if (indexFormat == IndexFormat.UInt16 && _v.Count > 65535)
                Debug.LogError("Mesh '" + name + "': " + _v.Count + " vertices need IndexFormat.UInt32.");
            RecalculateBounds();
        }
        public void SetNormals(List<Vector3> n) => _n = new List<Vector3>(n ?? new List<Vector3>());
        public void SetColors(List<Color> c) => _c = new List<Color>(c ?? new List<Color>());
        public void SetUVs(int channel, List<Vector2> uvs) => SetUVs(channel, (IEnumerable<Vector2>)uvs);
        void SetUVs(int channel, IEnumerable<Vector2> uvs)
        {
            var l = new List<Vector2>(uvs ?? Array.Empty<Vector2>());
            if (channel == 0) _uv0 = l; else _uvs[channel] = l;
        }

        public void SetTriangles(List<int> tris, int submesh) => SetTriangles((IEnumerable<int>)tris, submesh);
        void SetTriangles(IEnumerable<int> tris, int submesh)
        {
            if (submesh < 0 || submesh >= _sub.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            var l = new List<int>(tris ?? Array.Empty<int>());
            if (l.Count % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
            foreach (int i in l)
                if (i < 0 || i >= _v.Count) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
            _sub[submesh] = l;
        }

        public void RecalculateBounds()
        {
            if (_v.Count == 0) { _bounds = default; return; }
            Vector3 mn = _v[0], mx = _v[0];
            foreach (var p in _v) { mn = Vector3.Min(mn, p); mx = Vector3.Max(mx, p); }
            var b = new Bounds(); b.SetMinMax(mn, mx);
            _bounds = b;
        }

        // Area-weighted face normals summed per vertex (faces are clockwise seen from the front).
        public void RecalculateNormals()
        {
            var n = new Vector3[_v.Count];
            foreach (var s in _sub)
                for (int i = 0; i + 2 < s.Count; i += 3)
                {
                    Vector3 a = _v[s[i]], b = _v[s[i + 1]], c = _v[s[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
                }
            _n = n.Select(x => x.normalized).ToList();
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var col = new List<Color>();
            var subs = new List<List<int>>();
            bool anyN = combine.Any(ci => ci.mesh != null && ci.mesh._n.Count > 0);
            bool anyUv = combine.Any(ci => ci.mesh != null && ci.mesh._uv0.Count > 0);
            bool anyC = combine.Any(ci => ci.mesh != null && ci.mesh._c.Count > 0);
            if (mergeSubMeshes) subs.Add(new List<int>());
            foreach (var ci in combine)
            {
                var m = ci.mesh;
                if (m == null) continue;
                int baseIndex = v.Count;
                Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (var p in m._v) v.Add(mat.MultiplyPoint3x4(p));
                if (anyN) for (int i = 0; i < m._v.Count; i++) n.Add(i < m._n.Count ? mat.MultiplyVector(m._n[i]).normalized : Vector3.zero);
                if (anyUv) for (int i = 0; i < m._v.Count; i++) uv.Add(i < m._uv0.Count ? m._uv0[i] : Vector2.zero);
                if (anyC) for (int i = 0; i < m._v.Count; i++) col.Add(i < m._c.Count ? m._c[i] : Color.white);
                var source = mergeSubMeshes ? m._sub : new List<List<int>> { m._sub[Math.Clamp(ci.subMeshIndex, 0, m._sub.Count - 1)] };
                foreach (var s in source)
                {
                    var target = mergeSubMeshes ? subs[0] : new List<int>();
                    target.AddRange(s.Select(i => i + baseIndex));
                    if (!mergeSubMeshes) subs.Add(target);
                }
            }
            if (subs.Count == 0) subs.Add(new List<int>());
            if (v.Count > 65535 && indexFormat == IndexFormat.UInt16)
                Debug.LogError("Mesh '" + name + "': combined mesh has " + v.Count + " vertices; set indexFormat to UInt32.");
            _v = v; _n = n; _uv0 = uv; _uvs.Clear(); _c = col; _sub = subs;
            RecalculateBounds();
        }
    }

    // Simple meshes for GameObject.CreatePrimitive (Unity's sizes: unit quad/cube, sphere of radius 0.5).
    internal static class PrimitiveMeshes
    {
        static readonly Dictionary<PrimitiveType, Mesh> _made = new Dictionary<PrimitiveType, Mesh>();
        internal static Mesh Get(PrimitiveType t)
        {
            if (_made.TryGetValue(t, out var m) && m) return m;
            m = t switch
            {
                PrimitiveType.Quad => Quad(1f, false),
                PrimitiveType.Plane => Quad(10f, true),
                PrimitiveType.Cube => Cube(),
                PrimitiveType.Sphere => Sphere(0.5f, 24, 16),
                _ => Cylinder(0.5f, 2f, 24),
            };
            m.name = t.ToString();
            _made[t] = m;
            return m;
        }
        static Mesh Build(List<Vector3> v, List<Vector2> uv, List<int> tri)
        {
            var m = new Mesh();
            m.SetVertices(v); m.SetUVs(0, uv); m.SetTriangles(tri, 0); m.RecalculateNormals();
            return m;
        }
        static Mesh Quad(float size, bool horizontal)
        {
            float h = size / 2f;
            var v = horizontal
                ? new List<Vector3> { new Vector3(-h, 0, -h), new Vector3(h, 0, -h), new Vector3(-h, 0, h), new Vector3(h, 0, h) }
                : new List<Vector3> { new Vector3(-h, -h, 0), new Vector3(h, -h, 0), new Vector3(-h, h, 0), new Vector3(h, h, 0) };
            var uv = new List<Vector2> { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
            var tri = horizontal ? new List<int> { 0, 2, 3, 0, 3, 1 } : new List<int> { 0, 3, 1, 3, 0, 2 };
            return Build(v, uv, tri);
        }
        static Mesh Cube()
        {
            var v = new List<Vector3>(); var uv = new List<Vector2>(); var tri = new List<int>();
            Vector3[] dirs = { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left };
            foreach (var d in dirs)
            {
                Quaternion q = Quaternion.LookRotation(-d, MathF.Abs(d.y) > 0.5f ? Vector3.forward : Vector3.up);
                int b = v.Count;
                foreach (var c in new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f) })
                {
                    v.Add(d * 0.5f + q * new Vector3(c.x, c.y, 0f));
                    uv.Add(new Vector2(c.x + 0.5f, c.y + 0.5f));
                }
                tri.AddRange(new[] { b, b + 3, b + 1, b + 3, b, b + 2 });
            }
            return Build(v, uv, tri);
        }
        static Mesh Sphere(float r, int seg, int rings)
        {
            var v = new List<Vector3>(); var uv = new List<Vector2>(); var tri = new List<int>();
            for (int i = 0; i <= rings; i++)
            {
                float th = MathF.PI * i / rings;
                for (int j = 0; j <= seg; j++)
                {
                    float ph = 2f * MathF.PI * j / seg;
                    v.Add(new Vector3(MathF.Sin(th) * MathF.Cos(ph), MathF.Cos(th), MathF.Sin(th) * MathF.Sin(ph)) * r);
                    uv.Add(new Vector2((float)j / seg, 1f - (float)i / rings));
                }
            }
            for (int i = 0; i < rings; i++)
                for (int j = 0; j < seg; j++)
                {
                    int a = i * (seg + 1) + j, b = a + seg + 1;
                    tri.AddRange(new[] { a, a + 1, b, b, a + 1, b + 1 });
                }
            return Build(v, uv, tri);
        }
        static Mesh Cylinder(float r, float height, int seg)
        {
            var v = new List<Vector3>(); var uv = new List<Vector2>(); var tri = new List<int>();
            float h = height / 2f;
            for (int j = 0; j <= seg; j++)
            {
                float ph = 2f * MathF.PI * j / seg;
                var p = new Vector3(MathF.Cos(ph) * r, 0f, MathF.Sin(ph) * r);
                v.Add(p + Vector3.up * -h); uv.Add(new Vector2((float)j / seg, 0f));
                v.Add(p + Vector3.up * h); uv.Add(new Vector2((float)j / seg, 1f));
            }
            for (int j = 0; j < seg; j++)
            {
                int a = j * 2;
                tri.AddRange(new[] { a, a + 1, a + 2, a + 2, a + 1, a + 3 });
            }
            return Build(v, uv, tri);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    // ---------------- materials, textures ----------------

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        Shader() { }
        // Every shader name is "found": there is no shader compiler, only the name is kept.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (_shaders)
            {
                // Any non-empty name that is not cached yet gets a new Shader that keeps only that
                // name. Unity's Shader.Find returns null when no shader of that name exists.
                if (!_shaders.TryGetValue(name, out var s) || !s) _shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    // Property storage shared by Material and MaterialPropertyBlock.
    internal sealed class PropertyBag
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal void CopyFrom(PropertyBag o) { Values.Clear(); foreach (var kv in o.Values) Values[kv.Key] = kv.Value; }
    }

    public class Material : Object
    {
        internal readonly PropertyBag _props = new PropertyBag();
        readonly HashSet<string> _keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        internal Material() { name = "Material"; }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            shader = source.shader; name = source.name; renderQueue = source.renderQueue;
            _props.CopyFrom(source._props);
            foreach (var k in source._keywords) _keywords.Add(k);
        }
        static Material _default;
        internal static Material DefaultMaterial => _default ? _default : (_default = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = "Default-Material" });

        public void SetColor(string n, Color v) => _props.Values[n] = v;
        public void SetFloat(string n, float v) => _props.Values[n] = v;
        public void SetVector(string n, Vector4 v) => _props.Values[n] = v;
        public void SetTexture(string n, Texture t) => _props.Values[n] = t;
        public void SetTextureOffset(string n, Vector2 v) => _props.Values[n + "_ST.offset"] = v;
        public void SetTextureScale(string n, Vector2 v) => _props.Values[n + "_ST.scale"] = v;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyBag _props = new PropertyBag();
        public void SetColor(string n, Color v) => _props.Values[n] = v;
        public void SetFloat(string n, float v) => _props.Values[n] = v;
    }

    public enum FilterMode { Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum TextureFormat { RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0, ARGBHalf = 2 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1 }

    public class Texture : Object
    {
        protected int _width, _height;
        public virtual int width { get => _width; set => _width = value; }
        public virtual int height { get => _height; set => _height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        Color32[] _px;
        bool _readable = true;
        public TextureFormat format { get; }
        public int mipmapCount { get; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            _width = Math.Max(1, width); _height = Math.Max(1, height);
            format = textureFormat; mipmapCount = mipChain ? 1 + (int)MathF.Floor(MathF.Log2(Math.Max(_width, _height))) : 1;
            _px = new Color32[_width * _height];
            for (int i = 0; i < _px.Length; i++) _px[i] = new Color32(205, 205, 205, 205);   // Unity's fresh-texture grey
        }
        public override int width { get => _width; set => throw new UnityException("Texture2D width is read-only."); }
        public override int height { get => _height; set => throw new UnityException("Texture2D height is read-only."); }
        void CheckReadable() { if (!_readable) throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts."); }

        // Pixel (0,0) is the bottom-left corner, as in Unity.
        public void SetPixel(int x, int y, Color c) { CheckReadable(); if (x >= 0 && y >= 0 && x < _width && y < _height) _px[y * _width + x] = c; }
        /// <summary>
        /// Copies as many colours as fit, starting at index 0, with no length check. Unity reports
        /// an error when the array length does not match the texture's pixel count.
        /// </summary>
        public void SetPixels32(Color32[] colors) { CheckReadable(); Array.Copy(colors, _px, Math.Min(colors.Length, _px.Length)); }
        /// <summary>
        /// No pixels are uploaded and no mipmaps are built, so updateMipmaps is ignored. Only
        /// makeNoLongerReadable has an effect: it makes later pixel writes throw. In Unity, Apply
        /// uploads the pixel data to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) _readable = false; }
    }

    public sealed class RenderTexture : Texture
    {
        bool _created;
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool autoGenerateMips { get; set; } = true;
        public bool useMipMap { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        { _width = width; _height = height; this.depth = depth; this.format = format; }
        public bool Create() { _created = true; return true; }
        public bool IsCreated() => _created && !_destroyed;
        public void Release() => _created = false;
        internal override void OnDestroyed() => _created = false;
    }

    public static class Graphics
    {
        // Nothing is drawn; a blit only makes sure the target exists.
        public static void Blit(Texture source, RenderTexture dest) { if (dest != null && !dest.IsCreated()) dest.Create(); }
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest);
    }

    // ---------------- renderers ----------------

    public class Renderer : Component
    {
        Material[] _materials = Array.Empty<Material>();
        readonly Dictionary<int, PropertyBag> _blocks = new Dictionary<int, PropertyBag>();
        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = (Material[])(value ?? Array.Empty<Material>()).Clone(); }

        public void SetPropertyBlock(MaterialPropertyBlock p) => SetPropertyBlock(p, -1);
        public void SetPropertyBlock(MaterialPropertyBlock p, int materialIndex)
        {
            if (p == null) { _blocks.Remove(materialIndex); return; }
            var bag = new PropertyBag(); bag.CopyFrom(p._props);
            _blocks[materialIndex] = bag;
        }
    }

    public class MeshRenderer : Renderer { }

    public enum LineAlignment { View = 0, TransformZ = 1 }

    public class LineRenderer : Renderer
    {
        Vector3[] _pos = Array.Empty<Vector3>();
        public LineAlignment alignment { get; set; } = LineAlignment.View;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float widthMultiplier { get; set; } = 1f;
        public bool loop { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public int positionCount { get => _pos.Length; set => Array.Resize(ref _pos, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 p)
        {
            if (index < 0 || index >= _pos.Length) { Debug.LogError("LineRenderer.SetPosition index " + index + " out of bounds (" + _pos.Length + ")."); return; }
            _pos[index] = p;
        }
    }

    public class TrailRenderer : Renderer
    {
        readonly List<Vector3> _points = new List<Vector3>();
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0f, 1f, 1f);
        public Gradient colorGradient { get; set; } = new Gradient();
        public float minVertexDistance { get; set; } = 0.1f;
        public int numCapVertices { get; set; }
        public void Clear() => _points.Clear();
    }

    // ---------------- lights and cameras ----------------

    public enum LightType { Directional = 1, Point = 2 }
    public enum LightShadows { None = 0 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public int cullingMask { get; set; } = -1;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    public class Camera : Behaviour
    {
        static readonly List<Camera> _all = new List<Camera>();
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        float? _aspect;
        public float aspect { get => _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => _aspect = value; }

        public int pixelWidth => (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
        public int pixelHeight => (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);

        internal override void OnAdded() => _all.Add(this);
        internal override void OnDestroyed() => _all.Remove(this);

        // The camera tagged MainCamera if any, else the first enabled one drawing to the screen,
        // else the first enabled one.
        public static Camera main
        {
            get
            {
                var live = _all.Where(c => c && c.enabled && c.gameObject.activeInHierarchy).ToList();
                // If no live camera is tagged MainCamera, this falls back to untagged cameras.
                // Unity's Camera.main returns null when no enabled camera has that tag.
                return live.FirstOrDefault(c => c.CompareTag("MainCamera"))
                    ?? live.FirstOrDefault(c => c.targetTexture == null)
                    ?? live.FirstOrDefault();
            }
        }

        // Screen point (pixels, origin bottom-left) to a ray from the near plane.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float w = Math.Max(1, pixelWidth), h = Math.Max(1, pixelHeight);
            float nx = pos.x / w * 2f - 1f, ny = pos.y / h * 2f - 1f;
            var t = transform;
            if (orthographic)
            {
                Vector3 o = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
                return new Ray(t.position + t.rotation * o, t.forward);
            }
            float tan = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = new Vector3(nx * tan * aspect, ny * tan, 1f);
            return new Ray(t.position + t.rotation * (dir * nearClipPlane), t.rotation * dir);
        }

        // World point to screen pixels; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var v = WorldToViewportPoint(world);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            var t = transform;
            Vector3 c = Quaternion.Inverse(t.rotation) * (world - t.position);
            if (orthographic)
                return new Vector3(c.x / (orthographicSize * aspect) * 0.5f + 0.5f, c.y / orthographicSize * 0.5f + 0.5f, c.z);
            float tan = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = MathF.Abs(c.z) < 1e-6f ? 1e-6f : c.z;
            return new Vector3(c.x / (z * tan * aspect) * 0.5f + 0.5f, c.y / (z * tan) * 0.5f + 0.5f, c.z);
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f);
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
    }

    // ---------------- audio ----------------

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 1;
        public int frequency { get; internal set; } = 44100;
        public AudioClip() { }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
    }

    // Nothing is heard: playing only records state. A clip of known length stops on its own
    // after length/pitch seconds of unscaled time unless it loops.
    public sealed class AudioSource : AudioBehaviour
    {
        bool _playing, _paused;
        double _startedAt;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }

        float Duration => clip == null || clip.length <= 0f ? float.PositiveInfinity : clip.length / MathF.Max(0.01f, MathF.Abs(pitch));
        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused || clip == null) return false;
                if (loop) return true;
                return Time._unscaledTime - _startedAt < Duration;
            }
        }
        public void Play() { if (clip == null) return; _playing = true; _paused = false; _startedAt = Time._unscaledTime; }
        public void Stop() { _playing = false; _paused = false; }
    }

    // ---------------- physics ----------------

    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z))); } }
    }

    public class BoxCollider : Collider
    {
    }

    public class CapsuleCollider : Collider
    {
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
    }

    // There is no physics world: rays are tested against enabled SphereColliders only.
    public static class Physics
    {
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            hit = default;
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            float best = maxDistance;
            bool found = false;
            Vector3 d = ray.direction;
            if (d.sqrMagnitude < 1e-12f) return false;
            foreach (var sc in Object.FindObjectsByType<SphereCollider>(FindObjectsInactive.Exclude))
            {
                if (!sc.enabled || (sc.isTrigger && !triggers) || ((1 << sc.gameObject.layer) & layerMask) == 0) continue;
                Vector3 c = sc.transform.TransformPoint(sc.center);
                float r = sc.WorldRadius;
                Vector3 oc = ray.origin - c;
                float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r;
                if (cc <= 0f) continue;                 // a ray starting inside a collider does not hit it
                float disc = b * b - cc;
                if (disc < 0f) continue;
                float t = -b - MathF.Sqrt(disc);
                if (t < 0f || t > best) continue;
                best = t; found = true;
                Vector3 p = ray.origin + d * t;
                hit = new RaycastHit { collider = sc, point = p, normal = (p - c).normalized, distance = t };
            }
            return found;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum AmbientMode { Skybox = 0, Flat = 3 }
    public enum GraphicsDeviceType { Null = 4 }

    public abstract class RenderPipelineAsset : ScriptableObject { }

    public abstract class RenderPipeline
    {
        // Nothing is rendered: a request is accepted and dropped (its target is only created).
        public static bool SupportsRenderRequest<RequestData>(Camera camera, RequestData data) => camera != null;
        public static void SubmitRenderRequest<RequestData>(Camera camera, RequestData data)
        {
            if (data is UnityEngine.Rendering.Universal.UniversalRenderPipeline.SingleCameraRequest r && r.destination != null && !r.destination.IsCreated())
                r.destination.Create();
        }
    }

    public static class GraphicsSettings
    {
        /// <summary>
        /// This is always a fresh URP asset. In Unity the value comes from the project's graphics
        /// settings and is null for the built-in pipeline.
        /// </summary>
        public static RenderPipelineAsset defaultRenderPipeline { get; set; } = ScriptableObject.CreateInstance<UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset>();
    }

    public class VolumeProfile : ScriptableObject
    {
    }

    public class Volume : MonoBehaviour
    {
        public bool isGlobal { get; set; } = true;
        public VolumeProfile sharedProfile { get; set; }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum AntialiasingMode { None = 0, SubpixelMorphologicalAntiAliasing = 2 }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing { get; set; }
        public AntialiasingMode antialiasing { get; set; } = AntialiasingMode.None;
    }

    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public int msaaSampleCount { get; set; } = 1;
        public float renderScale { get; set; } = 1f;
    }

    public class UniversalRenderPipeline : RenderPipeline
    {
        public class SingleCameraRequest
        {
            public RenderTexture destination;
        }
    }
}

namespace UnityEngine
{
}
