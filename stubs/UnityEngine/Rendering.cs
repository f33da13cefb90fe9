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
        public Vector4 lightmapScaleOffset { get; set; }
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
        public bool isReadable => true;

        public Mesh() { name = ""; }

        public int vertexCount => _v.Count;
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

        public Vector3[] vertices { get => _v.ToArray(); set { SetVertices(value); } }
        public Vector3[] normals { get => _n.ToArray(); set => _n = new List<Vector3>(value ?? Array.Empty<Vector3>()); }
        public Vector2[] uv { get => UvList(0).ToArray(); set => SetUVs(0, value); }
        public Vector2[] uv2 { get => UvList(1).ToArray(); set => SetUVs(1, value); }
        public Color[] colors { get => _c.ToArray(); set => _c = new List<Color>(value ?? Array.Empty<Color>()); }
        public Color32[] colors32 { get => _c.Select(c => (Color32)c).ToArray(); set => _c = (value ?? Array.Empty<Color32>()).Select(c => (Color)c).ToList(); }
        public int[] triangles
        {
            get => _sub.SelectMany(s => s).ToArray();
            set { subMeshCount = 1; SetTriangles(value, 0); }
        }

        List<Vector2> UvList(int ch) => ch == 0 ? _uv0 : _uvs.TryGetValue(ch, out var l) ? l : new List<Vector2>();

        public void SetVertices(List<Vector3> v) => SetVertices((IEnumerable<Vector3>)v);
        public void SetVertices(Vector3[] v) => SetVertices((IEnumerable<Vector3>)v);
        void SetVertices(IEnumerable<Vector3> v)
        {
            _v = new List<Vector3>(v ?? Array.Empty<Vector3>());
            if (indexFormat == IndexFormat.UInt16 && _v.Count > 65535)
                Debug.LogError("Mesh '" + name + "': " + _v.Count + " vertices need IndexFormat.UInt32.");
            RecalculateBounds();
        }
        public void SetNormals(List<Vector3> n) => _n = new List<Vector3>(n ?? new List<Vector3>());
        public void SetNormals(Vector3[] n) => _n = new List<Vector3>(n ?? Array.Empty<Vector3>());
        public void SetColors(List<Color> c) => _c = new List<Color>(c ?? new List<Color>());
        public void SetColors(Color[] c) => _c = new List<Color>(c ?? Array.Empty<Color>());
        public void SetColors(List<Color32> c) => _c = (c ?? new List<Color32>()).Select(x => (Color)x).ToList();
        public void SetUVs(int channel, List<Vector2> uvs) => SetUVs(channel, (IEnumerable<Vector2>)uvs);
        public void SetUVs(int channel, Vector2[] uvs) => SetUVs(channel, (IEnumerable<Vector2>)uvs);
        void SetUVs(int channel, IEnumerable<Vector2> uvs)
        {
            var l = new List<Vector2>(uvs ?? Array.Empty<Vector2>());
            if (channel == 0) _uv0 = l; else _uvs[channel] = l;
        }
        public void GetVertices(List<Vector3> into) { into.Clear(); into.AddRange(_v); }

        public void SetTriangles(List<int> tris, int submesh) => SetTriangles((IEnumerable<int>)tris, submesh);
        public void SetTriangles(int[] tris, int submesh) => SetTriangles((IEnumerable<int>)tris, submesh);
        public void SetTriangles(List<int> tris, int submesh, bool calculateBounds) => SetTriangles((IEnumerable<int>)tris, submesh);
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetTriangles((IEnumerable<int>)indices, submesh);
        void SetTriangles(IEnumerable<int> tris, int submesh)
        {
            if (submesh < 0 || submesh >= _sub.Count) { Debug.LogError("Failed setting triangles. Submesh index is out of bounds."); return; }
            var l = new List<int>(tris ?? Array.Empty<int>());
            if (l.Count % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return; }
            foreach (int i in l)
                if (i < 0 || i >= _v.Count) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
            _sub[submesh] = l;
        }
        public int[] GetTriangles(int submesh) => _sub[submesh].ToArray();
        public int[] GetIndices(int submesh) => _sub[submesh].ToArray();

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            _v.Clear(); _n.Clear(); _uv0.Clear(); _uvs.Clear(); _c.Clear();
            _sub = new List<List<int>> { new List<int>() };
            _bounds = default;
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
        public void RecalculateTangents() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }

        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) => CombineMeshes(combine, mergeSubMeshes, true);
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

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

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
        public Mesh mesh
        {
            get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; }
            set => sharedMesh = value;
        }
    }

    // ---------------- materials, textures ----------------

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        Shader() { }
        // Every shader name is "found": there is no shader compiler, only the name is kept.
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (_shaders)
            {
                if (!_shaders.TryGetValue(name, out var s) || !s) _shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
        public static int PropertyToID(string name)
        {
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out int id)) { id = _ids.Count + 1; _ids[name] = id; _names[id] = name; }
                return id;
            }
        }
        internal static string NameOf(int id) { lock (_ids) return _names.TryGetValue(id, out var n) ? n : "#" + id; }
        public bool isSupported => true;
        public static void SetGlobalColor(string n, Color c) { }
        public static void SetGlobalFloat(string n, float f) { }
        public static void SetGlobalVector(string n, Vector4 v) { }
    }

    // Property storage shared by Material and MaterialPropertyBlock.
    internal sealed class PropertyBag
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal T Get<T>(string n, T def) => Values.TryGetValue(n, out var o) && o is T t ? t : def;
        internal void CopyFrom(PropertyBag o) { Values.Clear(); foreach (var kv in o.Values) Values[kv.Key] = kv.Value; }
    }

    public class Material : Object
    {
        internal readonly PropertyBag _props = new PropertyBag();
        readonly HashSet<string> _keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public bool enableInstancing { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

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

        public Color color { get => GetColor("_Color"); set { SetColor("_Color", value); SetColor("_BaseColor", value); } }
        public Texture mainTexture { get => GetTexture("_MainTex"); set { SetTexture("_MainTex", value); SetTexture("_BaseMap", value); } }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }

        public void SetColor(string n, Color v) => _props.Values[n] = v;
        public void SetColor(int id, Color v) => SetColor(Shader.NameOf(id), v);
        public void SetFloat(string n, float v) => _props.Values[n] = v;
        public void SetFloat(int id, float v) => SetFloat(Shader.NameOf(id), v);
        public void SetInt(string n, int v) => _props.Values[n] = (float)v;
        public void SetInteger(string n, int v) => _props.Values[n] = (float)v;
        public void SetVector(string n, Vector4 v) => _props.Values[n] = v;
        public void SetVector(int id, Vector4 v) => SetVector(Shader.NameOf(id), v);
        public void SetTexture(string n, Texture t) => _props.Values[n] = t;
        public void SetTexture(int id, Texture t) => SetTexture(Shader.NameOf(id), t);
        public void SetTextureOffset(string n, Vector2 v) => _props.Values[n + "_ST.offset"] = v;
        public void SetTextureScale(string n, Vector2 v) => _props.Values[n + "_ST.scale"] = v;
        public Color GetColor(string n) => _props.Get(n, Color.clear);
        public float GetFloat(string n) => _props.Get(n, 0f);
        public int GetInt(string n) => (int)_props.Get(n, 0f);
        public Vector4 GetVector(string n) => _props.Get(n, Vector4.zero);
        public Texture GetTexture(string n) => _props.Get<Texture>(n, null);
        public Vector2 GetTextureOffset(string n) => _props.Get(n + "_ST.offset", Vector2.zero);
        public Vector2 GetTextureScale(string n) => _props.Get(n + "_ST.scale", Vector2.one);
        public bool HasProperty(string n) => _props.Values.ContainsKey(n);
        public bool HasColor(string n) => _props.Values.TryGetValue(n, out var o) && o is Color;
        public bool HasFloat(string n) => _props.Values.TryGetValue(n, out var o) && o is float;
        public void EnableKeyword(string k) => _keywords.Add(k);
        public void DisableKeyword(string k) => _keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => _keywords.Contains(k);
        public string[] shaderKeywords { get => _keywords.ToArray(); set { _keywords.Clear(); foreach (var k in value ?? Array.Empty<string>()) _keywords.Add(k); } }
        public void CopyPropertiesFromMaterial(Material m) { if (m != null) _props.CopyFrom(m._props); }
    }

    [Flags] public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyBag _props = new PropertyBag();
        public bool isEmpty => _props.Values.Count == 0;
        public void Clear() => _props.Values.Clear();
        public void SetColor(string n, Color v) => _props.Values[n] = v;
        public void SetColor(int id, Color v) => SetColor(Shader.NameOf(id), v);
        public void SetFloat(string n, float v) => _props.Values[n] = v;
        public void SetFloat(int id, float v) => SetFloat(Shader.NameOf(id), v);
        public void SetInt(string n, int v) => _props.Values[n] = (float)v;
        public void SetVector(string n, Vector4 v) => _props.Values[n] = v;
        public void SetVector(int id, Vector4 v) => SetVector(Shader.NameOf(id), v);
        public void SetTexture(string n, Texture t) => _props.Values[n] = t;
        public Color GetColor(string n) => _props.Get(n, Color.clear);
        public float GetFloat(string n) => _props.Get(n, 0f);
        public Vector4 GetVector(string n) => _props.Get(n, Vector4.zero);
        public Texture GetTexture(string n) => _props.Get<Texture>(n, null);
        public bool HasProperty(string n) => _props.Values.ContainsKey(n);
    }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63, RG16 = 62 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGB64 = 10, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, ARGBInt = 17, RGInt = 18, RInt = 19, BGRA32 = 20 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    public class Texture : Object
    {
        protected int _width, _height;
        public virtual int width { get => _width; set => _width = value; }
        public virtual int height { get => _height; set => _height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public Vector2 texelSize => new Vector2(_width > 0 ? 1f / _width : 0f, _height > 0 ? 1f / _height : 0f);
    }

    public sealed class Texture2D : Texture
    {
        Color32[] _px;
        bool _readable = true;
        public TextureFormat format { get; }
        public int mipmapCount { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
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
        public bool isReadable => _readable;
        void CheckReadable() { if (!_readable) throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts."); }

        // Pixel (0,0) is the bottom-left corner, as in Unity.
        public void SetPixel(int x, int y, Color c) { CheckReadable(); if (x >= 0 && y >= 0 && x < _width && y < _height) _px[y * _width + x] = c; }
        public Color GetPixel(int x, int y)
        {
            CheckReadable();
            x = Math.Clamp(x, 0, _width - 1); y = Math.Clamp(y, 0, _height - 1);
            return _px[y * _width + x];
        }
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * _width), (int)(v * _height));
        public void SetPixels(Color[] colors) { CheckReadable(); for (int i = 0; i < _px.Length && i < colors.Length; i++) _px[i] = colors[i]; }
        public void SetPixels32(Color32[] colors) { CheckReadable(); Array.Copy(colors, _px, Math.Min(colors.Length, _px.Length)); }
        public Color[] GetPixels() { CheckReadable(); return _px.Select(c => (Color)c).ToArray(); }
        public Color32[] GetPixels32() { CheckReadable(); return (Color32[])_px.Clone(); }
        public void Apply() => Apply(true, false);
        public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) _readable = false; }
        public bool Reinitialize(int w, int h) { _width = Math.Max(1, w); _height = Math.Max(1, h); _px = new Color32[_width * _height]; return true; }
        public byte[] EncodeToPNG()
        {
            CheckReadable();
            return Png.Encode(_width, _height, (x, y) => _px[(_height - 1 - y) * _width + x]);
        }
        internal Color32[] RawPixels => _px;

        static Texture2D Solid(Color32 c) { var t = new Texture2D(4, 4, TextureFormat.RGBA32, false); for (int i = 0; i < t._px.Length; i++) t._px[i] = c; return t; }
        static Texture2D _white, _black;
        public static Texture2D whiteTexture => _white ? _white : (_white = Solid(new Color32(255, 255, 255, 255)));
        public static Texture2D blackTexture => _black ? _black : (_black = Solid(new Color32(0, 0, 0, 255)));
    }

    public sealed class RenderTexture : Texture
    {
        bool _created;
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool autoGenerateMips { get; set; } = true;
        public bool useMipMap { get; set; }
        public bool enableRandomWrite { get; set; }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth, format, RenderTextureReadWrite.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        { _width = width; _height = height; this.depth = depth; this.format = format; }
        public bool Create() { _created = true; return true; }
        public bool IsCreated() => _created && !_destroyed;
        public void Release() => _created = false;
        public static RenderTexture active { get; set; }
        public static RenderTexture GetTemporary(int w, int h, int depth = 0) => new RenderTexture(w, h, depth);
        public static void ReleaseTemporary(RenderTexture rt) => rt?.Release();
        internal override void OnDestroyed() => _created = false;
    }

    public static class Graphics
    {
        // Nothing is drawn; a blit only makes sure the target exists.
        public static void Blit(Texture source, RenderTexture dest) { if (dest != null && !dest.IsCreated()) dest.Create(); }
        public static void Blit(Texture source, RenderTexture dest, Material mat) => Blit(source, dest);
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) => Blit(source, dest);
    }

    // ---------------- renderers ----------------

    public class Renderer : Component
    {
        Material[] _materials = Array.Empty<Material>();
        readonly Dictionary<int, PropertyBag> _blocks = new Dictionary<int, PropertyBag>();
        public bool enabled { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public uint renderingLayerMask { get; set; } = 1;
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
        public bool forceRenderingOff { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; }
        public bool allowOcclusionWhenDynamic { get; set; } = true;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = (Material[])(value ?? Array.Empty<Material>()).Clone(); }
        // Like Unity, reading 'material' gives this renderer its own copy.
        bool _instanced;
        public Material material
        {
            get
            {
                if (!_instanced && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; _instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; _instanced = true; }
        }
        public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }

        public void SetPropertyBlock(MaterialPropertyBlock p) => SetPropertyBlock(p, -1);
        public void SetPropertyBlock(MaterialPropertyBlock p, int materialIndex)
        {
            if (p == null) { _blocks.Remove(materialIndex); return; }
            var bag = new PropertyBag(); bag.CopyFrom(p._props);
            _blocks[materialIndex] = bag;
        }
        public void GetPropertyBlock(MaterialPropertyBlock dest) => GetPropertyBlock(dest, -1);
        public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex)
        {
            dest._props.Values.Clear();
            if (_blocks.TryGetValue(materialIndex, out var b)) dest._props.CopyFrom(b);
        }
        public bool HasPropertyBlock() => _blocks.Count > 0;

        public virtual Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                var t = transform;
                if (mf == null || mf.sharedMesh == null) return new Bounds(t.position, Vector3.zero);
                var lb = mf.sharedMesh.bounds;
                var b = new Bounds(t.TransformPoint(lb.center), Vector3.zero);
                Vector3 mn = lb.min, mx = lb.max;
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? mx.x : mn.x, (i & 2) != 0 ? mx.y : mn.y, (i & 4) != 0 ? mx.z : mn.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public enum LineAlignment { View = 0, TransformZ = 1 }
    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3 }

    public class LineRenderer : Renderer
    {
        Vector3[] _pos = Array.Empty<Vector3>();
        public LineAlignment alignment { get; set; } = LineAlignment.View;
        public LineTextureMode textureMode { get; set; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0f, 1f, 1f);
        public Gradient colorGradient { get; set; } = new Gradient();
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
        public Vector3 GetPosition(int index) => _pos[index];
        public void SetPositions(Vector3[] positions) { if (positions == null) return; Array.Copy(positions, _pos, Math.Min(positions.Length, _pos.Length)); }
        public int GetPositions(Vector3[] into) { int n = Math.Min(into.Length, _pos.Length); Array.Copy(_pos, into, n); return n; }
    }

    public class TrailRenderer : Renderer
    {
        readonly List<Vector3> _points = new List<Vector3>();
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0f, 1f, 1f);
        public Gradient colorGradient { get; set; } = new Gradient();
        public float minVertexDistance { get; set; } = 0.1f;
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public bool autodestruct { get; set; }
        public LineAlignment alignment { get; set; }
        public int positionCount => _points.Count;
        public void Clear() => _points.Clear();
        public void AddPosition(Vector3 p) => _points.Add(p);
        public Vector3 GetPosition(int i) => _points[i];
    }

    // ---------------- lights and cameras ----------------

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; } = 21.8f;
        public float bounceIntensity { get; set; } = 1f;
        public LightShadows shadows { get; set; } = LightShadows.None;
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public int cullingMask { get; set; } = -1;
        public uint renderingLayerMask { get; set; } = 1;
        public LightRenderMode renderMode { get; set; }
        public bool useColorTemperature { get; set; }
        public float colorTemperature { get; set; } = 6570f;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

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
        public float depth { get; set; }
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public bool useOcclusionCulling { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        float? _aspect;
        public float aspect { get => _aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => _aspect = value; }
        public void ResetAspect() => _aspect = null;

        public int pixelWidth => (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width);
        public int pixelHeight => (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height);
        public Rect pixelRect => new Rect(0f, 0f, pixelWidth, pixelHeight);

        internal override void OnAdded() => _all.Add(this);
        internal override void OnDestroyed() => _all.Remove(this);

        // The camera tagged MainCamera if any, else the first enabled one drawing to the screen,
        // else the first enabled one.
        public static Camera main
        {
            get
            {
                var live = _all.Where(c => c && c.enabled && c.gameObject.activeInHierarchy).ToList();
                return live.FirstOrDefault(c => c.CompareTag("MainCamera"))
                    ?? live.FirstOrDefault(c => c.targetTexture == null)
                    ?? live.FirstOrDefault();
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras => _all.Where(c => c && c.enabled && c.gameObject.activeInHierarchy).ToArray();
        public static int allCamerasCount => allCameras.Length;

        public void Render() { }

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
        public Ray ViewportPointToRay(Vector3 p) => ScreenPointToRay(new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z));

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
        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var r = ScreenPointToRay(screen);
            var t = transform;
            // z is the distance along the camera's forward axis.
            float along = Vector3.Dot(r.direction, t.forward);
            float startZ = Vector3.Dot(r.origin - t.position, t.forward);
            return along <= 0f ? r.origin : r.origin + r.direction * ((screen.z - startZ) / along);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Math.Max(1, pixelWidth), p.y / Math.Max(1, pixelHeight), p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f);
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static float ambientIntensity { get; set; } = 1f;
        public static Color ambientSkyColor { get; set; } = new Color(0.212f, 0.227f, 0.259f);
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Material skybox { get; set; }
        public static Light sun { get; set; }
        public static float reflectionIntensity { get; set; } = 1f;
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
    public enum MotionVectorGenerationMode { Camera = 0, Object = 1, ForceNoMotion = 2 }

    // ---------------- audio ----------------

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 1;
        public int frequency { get; internal set; } = 44100;
        public AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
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
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }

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
        public float time
        {
            get
            {
                if (!_playing || clip == null) return 0f;
                float t = (float)(Time._unscaledTime - _startedAt) * MathF.Abs(pitch);
                return clip.length > 0f ? (loop ? t % clip.length : MathF.Min(t, clip.length)) : t;
            }
            set => _startedAt = Time._unscaledTime - value / MathF.Max(0.01f, MathF.Abs(pitch));
        }
        public void Play() { if (clip == null) return; _playing = true; _paused = false; _startedAt = Time._unscaledTime; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); _startedAt += delay; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { _playing = false; _paused = false; }
        public void Pause() { if (_playing) _paused = true; }
        public void UnPause() => _paused = false;
        public static void PlayClipAtPoint(AudioClip c, Vector3 p) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 p, float v) { }
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    // ---------------- physics ----------------

    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z))); } }
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2f);
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public Vector3 center { get; set; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    // There is no physics world: rays are tested against enabled SphereColliders only.
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray) => Raycast(ray, out _, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Ray ray, float maxDistance) => Raycast(ray, out _, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(ray, out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
            => Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
            => Raycast(new Ray(origin, direction), out _, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);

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

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray, out var h, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal) ? new[] { h } : Array.Empty<RaycastHit>();
    }

    public struct LayerMask
    {
        int _mask;
        public int value { get => _mask; set => _mask = value; }
        public static implicit operator int(LayerMask m) => m._mask;
        public static implicit operator LayerMask(int i) => new LayerMask { _mask = i };
        static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string n) => Array.IndexOf(_names, n);
        public static string LayerToName(int l) => l >= 0 && l < _names.Length ? _names[l] : "";
        public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off = 0, BlendProbes = 1, BlendProbesAndSkybox = 2, Simple = 3 }
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21, WebGPU = 25 }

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
        public static RenderPipelineAsset defaultRenderPipeline { get; set; } = ScriptableObject.CreateInstance<UnityEngine.Rendering.Universal.UniversalRenderPipelineAsset>();
        public static RenderPipelineAsset currentRenderPipeline => defaultRenderPipeline;
    }

    public class VolumeProfile : ScriptableObject
    {
        public bool isDirty { get; set; }
    }

    public class Volume : MonoBehaviour
    {
        public bool isGlobal { get; set; } = true;
        public float weight { get; set; } = 1f;
        public float priority { get; set; }
        public float blendDistance { get; set; }
        public VolumeProfile sharedProfile { get; set; }
        public VolumeProfile profile
        {
            get { if (sharedProfile == null) sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>(); return sharedProfile; }
            set => sharedProfile = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum AntialiasingMode { None = 0, FastApproximateAntialiasing = 1, SubpixelMorphologicalAntiAliasing = 2, TemporalAntiAliasing = 3 }
    public enum AntialiasingQuality { Low = 0, Medium = 1, High = 2 }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing { get; set; }
        public AntialiasingMode antialiasing { get; set; } = AntialiasingMode.None;
        public AntialiasingQuality antialiasingQuality { get; set; } = AntialiasingQuality.High;
        public bool renderShadows { get; set; } = true;
        public bool requiresDepthTexture { get; set; }
        public bool requiresColorTexture { get; set; }
        public bool stopNaN { get; set; }
        public bool dithering { get; set; }
    }

    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public int msaaSampleCount { get; set; } = 1;
        public float renderScale { get; set; } = 1f;
        public bool supportsHDR { get; set; } = true;
        public float shadowDistance { get; set; } = 50f;
    }

    public class UniversalRenderPipeline : RenderPipeline
    {
        public class SingleCameraRequest
        {
            public RenderTexture destination;
            public int mipLevel;
            public CubemapFace face = CubemapFace.Unknown;
            public int slice;
        }
    }
}

namespace UnityEngine
{
    public enum CubemapFace { Unknown = -1, PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }
}
