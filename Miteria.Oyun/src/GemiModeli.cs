/*
 * Builds the player ship, the NPC models and an engine-flame disk as meshes made in code from
 * simple solids, and caches them. A Yapici instance gathers the geometry. Kesit makes seven-point
 * cross sections, Govde stitches rings of these into a closed hull, and Koni and Elmas add cones
 * and octahedra. Parca emits every triangle with its own vertices and a flat normal. Each part
 * goes into submesh 0 or 1, so a renderer can give the two parts different materials. Meshes are
 * built on first access to Mesh, Npc or Alev and reused while the Unity object still exists.
 */
using System.Collections.Generic;
using UnityEngine;
using Miteria.Ortak;
using Vector3 = UnityEngine.Vector3;

namespace Miteria.Oyun;

/// <summary>Gemi ve düşman modelleri — kodla, parça parça üretilir; iki alt ağlıdır.</summary>
public static class GemiModeli
{
    /// <summary>
    /// Unity's bool conversion treats a destroyed mesh as false, so a destroyed cached mesh is
    /// rebuilt on the next access.
    /// </summary>
    private static Mesh _mesh, _disk;
    public static Mesh Mesh
        => _mesh ? _mesh : _mesh = Uret();
    /// <summary>
    /// Ring order runs from the top point to the +x side, down across the bottom and back up the -x
    /// side, symmetric about x = 0; gen is the half width. For example, Kesit(0.30,.42,.30,.20,.05)
    /// puts the top at y=0.35, the bottom at y=-0.15 and the sides at x=±0.42, y=0.01.
    /// </summary>
    static UnityEngine.Vector3[] Kesit(float z, float gen, float ust, float alt, float y0)
        => new UnityEngine.Vector3[] // her kesit aynı sayıda nokta (halka dikişi için)
        {
            new(0f,         y0 + ust,         z),
            new(gen*0.75f,  y0 + ust*0.45f,   z),
            new(gen,        y0 - alt*0.2f,    z),
            new(gen*0.55f,  y0 - alt,         z),
            new(-gen*0.55f, y0 - alt,         z),
            new(-gen,       y0 - alt*0.2f,    z),
            new(-gen*0.75f, y0 + ust*0.45f,   z),
        };
    static Mesh Uret()
    {
        // Hull rings run from the nose at z=1.65 back to z=-1.2.
        var y = new Yapici();
        // Gövde (meme -Z) + zarf (üst ağ)
        y.Govde(new[] { Kesit(1.65f, .05f,.03f,.03f,.02f), Kesit(1.10f,.22f,.14f,.12f,.03f),
            Kesit(0.30f,.42f,.30f,.20f,.05f), Kesit(-0.6f,.50f,.34f,.22f,.05f), Kesit(-1.2f,.40f,.24f,.18f,.04f) }, 0);
        // Canopy rings are raised by y0 values of 0.20–0.32 and go into submesh 1.
        y.Govde(new[] { Kesit(0.95f,.04f,.02f,.02f,.20f), Kesit(0.55f,.16f,.12f,.02f,.26f),
            Kesit(0.05f,.18f,.12f,.02f,.30f), Kesit(-0.25f,.08f,.04f,.02f,.32f) }, 1);
        // s is -1 and then +1, mirroring each part across x = 0.
        for (int s = -1; s <= 1; s += 2) // iki kanat — yassı & simetrik
        {
            float kk = 0.035f; // kanat yarı kalınlığı
            // The first four points are the top face and the last four the bottom face, kk apart.
            // The index list closes them into a box with two caps and four side quads; Parca fixes
            // the winding.
            var kanat = new[]
            {
                new UnityEngine.Vector3(s*0.40f, 0.02f+kk,0.35f), new UnityEngine.Vector3(s*0.45f, 0.02f+kk,-1.05f),
                new UnityEngine.Vector3(s*1.55f,-0.10f+kk,-1.30f), new UnityEngine.Vector3(s*1.45f,-0.08f+kk,-0.80f),
                new UnityEngine.Vector3(s*0.40f, 0.02f-kk,0.35f), new UnityEngine.Vector3(s*0.45f, 0.02f-kk,-1.05f),
                new UnityEngine.Vector3(s*1.55f,-0.10f-kk,-1.30f), new UnityEngine.Vector3(s*1.45f,-0.08f-kk,-0.80f),
            };
            y.Parca(kanat, new[] { 0,1,2, 0,2,3, 4,6,5, 4,7,6, 0,4,5, 0,5,1, 1,5,6, 1,6,2, 2,6,7, 2,7,3, 3,7,4, 3,4,0 }, 0);
            var kanatUcu = new[]
            {
                new UnityEngine.Vector3(s*1.45f,-0.04f,-0.8f), new UnityEngine.Vector3(s*1.56f,-0.06f,-1.32f),
                new UnityEngine.Vector3(s*1.62f,-0.30f,-1.36f), new UnityEngine.Vector3(s*1.52f,-0.26f,-0.95f),
                new UnityEngine.Vector3(s*1.50f,-0.04f,-0.8f), new UnityEngine.Vector3(s*1.60f,-0.06f,-1.32f),
                new UnityEngine.Vector3(s*1.66f,-0.30f,-1.36f), new UnityEngine.Vector3(s*1.56f,-0.26f,-0.95f),
            };
            y.Parca(kanatUcu, new[] { 0,1,2, 0,2,3, 4,6,5, 4,7,6, 0,4,5, 0,5,1, 1,5,6, 1,6,2, 2,6,7, 2,7,3, 3,7,4, 3,4,0 }, 1);
            // Motor gövdesi: her yanda altıgen kesitli, arkaya doğru uzanan üç halka.
            var yuvalar = new UnityEngine.Vector3[3][];
            // The three hexagonal rings run backward from z=-0.35, and each ring's radius comes
            // from yari at the same index.
            float[] halkaZ = { -0.35f, -1.05f, -1.45f };
            float[] yari = { 0.10f, 0.19f, 0.16f };
            for (int q = 0; q < 3; q++)
            {
                yuvalar[q] = new UnityEngine.Vector3[6];
                for (int k = 0; k < 6; k++)
                {
                    // The π/6 offset puts hexagon corners at 30°, 90°, …, so there is a corner at
                    // the top and bottom and a flat side facing left and right.
                    float a = k*Mathf.PI/3 + Mathf.PI/6;
                    // Rings are centred at x=±0.34, y=0.05, the same x and y as MotorAgizlari,
                    // whose z of -1.48 lies just behind the last ring at -1.45.
                    yuvalar[q][k] = new UnityEngine.Vector3(s*0.34f + Mathf.Cos(a)*yari[q], 0.05f + Mathf.Sin(a)*yari[q], halkaZ[q]);
                }
            }
            y.Govde(yuvalar, 0);
        }
        var m = new Mesh { name = "BaslangicGemisi" };
        m.SetVertices(y.Noktalar); m.SetNormals(y.Normaller);
        // subMeshCount must be 2 before SetTriangles can take submesh index 1.
        m.subMeshCount = 2; m.SetTriangles(y.Ucgenler[0], 0); m.SetTriangles(y.Ucgenler[1], 1);
        m.RecalculateBounds();
        return m;
    }
    /// <summary>
    /// Cache of NPC meshes, keyed by type code.
    /// </summary>
    static readonly Dictionary<int, Mesh> _npc = new();

    /// <summary>Tür koduna göre NPC modeli; üretilen ağ önbelleğe alınır, aynı tür için tekrar üretilmez.</summary>
    public static Mesh Npc(ushort tur)
    {
        // A cache hit counts only if the mesh has not been destroyed; otherwise a new one is built
        // and replaces the entry.
        if (_npc.TryGetValue(tur, out var hazir) && hazir) return hazir;
        var y = new Yapici();
        // Only codes 101–105 get their own shapes; every other code, including 0, gets KaraRahim.
        switch (tur)
        {
            case 101: Kivilcim(y); break;
            case 102: Surungen(y); break;
            case 103: Diken(y); break;
            case 104: Yutucu(y); break;
            case 105: Karabuyu(y); break;
            default:  KaraRahim(y); break;
        }
        var m = new Mesh { name = "Npc" + tur };
        hazir = m;
        m.SetVertices(y.Noktalar); m.SetNormals(y.Normaller);
        m.subMeshCount = 2; m.SetTriangles(y.Ucgenler[0], 0); m.SetTriangles(y.Ucgenler[1], 1);
        m.RecalculateBounds();
        _npc[tur] = m;
        return m;
    }
    /// <summary>Tabanı k köşeli, uca daralan koni.</summary>
    static void Koni(Yapici y, UnityEngine.Vector3 taban, UnityEngine.Vector3 uc, float r, int k, int altAg)
    {
        // Builds two unit vectors a and b perpendicular to the axis. The reference is up unless
        // the axis is nearly vertical (|y| ≥ 0.9); then right is used, so the cross product never
        // collapses to zero.
        var eks = (uc - taban).normalized;
        var a = Vector3.Cross(eks, Mathf.Abs(eks.y) < .9f ? Vector3.up : Vector3.right).normalized;
        var b = Vector3.Cross(eks, a);
        // Index 0 is the tip and 1..k are the base ring.
        var nokta = new UnityEngine.Vector3[k + 1]; nokta[0] = uc;
        for (int i = 0; i < k; i++)
        {
            float t = i*Mathf.PI*2/k;
            nokta[i + 1] = taban + (a*Mathf.Cos(t) + b*Mathf.Sin(t))*r;
        }
        var ucgenler = new List<int>();
        // k side triangles join the tip to each base edge; (i+1)%k wraps the last edge back to
        // point 1.
        for (int i = 0; i < k; i++) { ucgenler.Add(0); ucgenler.Add(1 + i); ucgenler.Add(1 + (i + 1)%k); }
        // The base is capped with a fan from point 1, which gives k-2 triangles: one for k=3 and
        // two for k=4.
        for (int i = 1; i + 1 < k; i++) { ucgenler.Add(1); ucgenler.Add(1 + i); ucgenler.Add(2 + i); }
        y.Parca(nokta, ucgenler.ToArray(), altAg);
    }
    /// <summary>Sekiz yüzlü elmas.</summary>
    static void Elmas(Yapici y, UnityEngine.Vector3 m, UnityEngine.Vector3 boy, int altAg)
    {
        // Six points lie at ±boy along each axis around m: indices 0/1 are x, 2/3 are y and 4/5
        // are z.
        var n = new[] { m + new UnityEngine.Vector3(boy.x,0,0), m - new UnityEngine.Vector3(boy.x,0,0),
            m + new UnityEngine.Vector3(0,boy.y,0), m - new UnityEngine.Vector3(0,boy.y,0),
            m + new UnityEngine.Vector3(0,0,boy.z), m - new UnityEngine.Vector3(0,0,boy.z) };
        // Four faces meet at the +z point (4) and four at the -z point (5).
        y.Parca(n, new[] { 0,2,4, 2,1,4, 1,3,4, 3,0,4, 2,0,5, 1,2,5, 3,1,5, 0,3,5 }, altAg);
    }
    /// <summary>101 Kıvılcım: ince gövde, arkaya ve öne uzanan üçer diken, ortada çekirdek.</summary>
    static void Kivilcim(Yapici y)
    {
        y.Govde(new[]{ Kesit(1.20f,.04f,.03f,.03f,0), Kesit(0.30f,.32f,.26f,.26f,0), Kesit(-0.50f,.26f,.20f,.20f,0), Kesit(-0.90f,.05f,.04f,.04f,0) }, 0);
        for (int i = 0; i < 3; i++)
        {
            // Three directions 120° apart, starting straight up. Multiplying y by .35 flattens
            // them: 90° gives (0,.35,0) and 210° gives (-0.866,-0.175,0).
            float a = i*120f*Mathf.Deg2Rad + Mathf.PI/2;
            var d = new UnityEngine.Vector3(Mathf.Cos(a), Mathf.Sin(a)*.35f, 0);
            // Back spikes go from near z=-.1 to about z=-1.1, pushed out by 1.2·d; the front
            // spikes on the next line are shorter and thinner.
            Koni(y, new Vector3(0,0,-.1f) + d*.2f, new Vector3(0,0,-1.1f) + d*1.2f, .12f, 3, 0);
            Koni(y, new Vector3(0,0,-.1f) + d*.2f, new Vector3(0,0, .7f) + d*.5f, .08f, 3, 0);
        }
        Elmas(y, new(0,.10f,.10f), new(.18f,.18f,.35f), 1); // merkez çekirdek
    }
    /// <summary>102 Sürüngen: arka arkaya üç gövde parçası, yanlarında bacaklar; önde iki çatal göz.</summary>
    static void Surungen(Yapici y)
    {
        float[] zm = { .9f, .1f, -.75f }; float[] genislik = { .45f, .55f, .4f };
        for (int i = 0; i < 3; i++)
        {
            // Each segment has rings 0.42 in front of its centre, at it, and 0.42 behind it. For
            // i=1 these are z=.52, .1 and -.32, with half widths .275, .55 and .3025.
            y.Govde(new[]{ Kesit(zm[i] + .42f, genislik[i]*.5f, genislik[i]*.35f, genislik[i]*.3f, 0),
                           Kesit(zm[i],        genislik[i],    genislik[i]*.7f,  genislik[i]*.5f, 0),
                           Kesit(zm[i] - .42f, genislik[i]*.55f,genislik[i]*.40f,genislik[i]*.3f, 0) }, 0);
            for (int s = -1; s <= 1; s += 2)
                Koni(y, new UnityEngine.Vector3(s*genislik[i]*.8f, 0, zm[i]), new UnityEngine.Vector3(s*(genislik[i]+.55f), -.25f, zm[i]-.35f), .07f, 3, 0);
        }
        for (int s = -1; s <= 1; s += 2) // çatallı göz
        {
            Koni(y, new(s*.22f, 0, 1.25f), new(s*.12f, 0, 1.95f), .10f, 4, 0);
            Elmas(y, new(s*.20f,.22f,1.10f), new(.09f,.06f,.09f), 1);
        }
        Elmas(y, new(0,.30f,-.75f), new(.12f,.12f,.25f), 1); // kuyruk eklemi
    }
    /// <summary>103 Diken: yassı çekirdek, çevresinde altı kol ve her kolun üstünde küçük bir diken; tepede
    /// dikey bir diken.</summary>
    static void Diken(Yapici y)
    {
        Elmas(y, UnityEngine.Vector3.zero, new(.60f,.45f,.80f), 0);
        for (int i = 0; i < 6; i++)
        {
            float a = i*Mathf.PI/3;
            // Arms lie in the XZ plane 60° apart; i=0 gives d=(0,0,1), so the longer arm points
            // along +z.
            var d = new UnityEngine.Vector3(Mathf.Sin(a), 0, Mathf.Cos(a));
            float c3 = i == 0 ? 2.0f : 1.4f; // öndeki kol daha uzun
            Koni(y, d*.4f, d*c3 + Vector3.up*.05f, .16f, 4, 0);
            // Each small spike starts on its arm at distance .5 and rises to .35 above it.
            Koni(y, d*.5f + Vector3.up*.1f, d*.75f + Vector3.up*.35f, .07f, 3, 0);
        }
        Koni(y, Vector3.up*.3f, Vector3.up*1.0f, .15f, 4, 0); // üst diken
        Elmas(y, new(0,.20f,.20f), new(.30f,.25f,.40f), 1);
    }
    /// <summary>104 Yutucu: iri gövde, arkada dört dokunaç, önde gaga ve sırtta bir çıkıntı.</summary>
    static void Yutucu(Yapici y)
    {
        y.Govde(new[]{ Kesit(1.10f,.35f,.30f,.30f,0), Kesit(.70f,.85f,.65f,.55f,0), Kesit(0,1.0f,.75f,.6f,0),
                       Kesit(-.7f,.70f,.50f,.45f,0), Kesit(-1.2f,.20f,.15f,.15f,0) }, 0);
        for (int i = 0; i < 4; i++)
        {
            // The value named z is used as an x offset: -.55, -.18, .19 and .56.
            float z = -.55f + i*.37f;
            // Tips spread to 1.6·x, and tip z is -2.4+|x|·.6, so the outer tentacles are shorter.
            // For x=-.55 the tip is at (-0.88,-0.30,-2.07).
            Koni(y, new(z,-.10f,-.6f), new(z*1.6f,-.30f,-2.4f + Mathf.Abs(z)*.6f), .14f, 4, 0);
        }
        Elmas(y, new(0,.05f,1.12f), new(.32f,.26f,.12f), 1); // gaga
        Elmas(y, new(0,.62f,.10f), new(.18f,.12f,.45f), 1);  // sırt
    }
    /// <summary>105 Karabuyu: dar gövde, iki geniş kanat, kanat uçlarında diken; üstte büyük gaga.</summary>
    static void Karabuyu(Yapici y)
    {
        y.Govde(new[]{ Kesit(1.40f,.15f,.10f,.08f,0), Kesit(.60f,.50f,.35f,.20f,0), Kesit(-.60f,.55f,.40f,.20f,0), Kesit(-1.5f,.15f,.10f,.05f,0) }, 0);
        for (int s = -1; s <= 1; s += 2)
        {
            // e is the half thickness of the wing slab, used the same way as kk for the ship's
            // wings.
            float e = .060f;
            var c = new[]{ new UnityEngine.Vector3(s*.40f, e, .9f), new UnityEngine.Vector3(s*.45f, e, -1.1f),
                           new UnityEngine.Vector3(s*2.40f, -.20f+e, -1.4f), new UnityEngine.Vector3(s*2.0f, -.1f+e, .1f),
                           new UnityEngine.Vector3(s*.40f, -e, .9f), new UnityEngine.Vector3(s*.45f, -e, -1.1f),
                           new UnityEngine.Vector3(s*2.40f, -.20f-e, -1.4f), new UnityEngine.Vector3(s*2.0f, -.1f-e, .1f) };
            y.Parca(c, new[]{ 0,1,2, 0,2,3, 4,6,5, 4,7,6, 0,4,5, 0,5,1, 1,5,6, 1,6,2, 2,6,7, 2,7,3, 3,7,4, 3,4,0 }, 0);
            // This spike sits near the wing's outer edge and points back and outward.
            Koni(y, new(s*2.10f,-.15f,-.6f), new(s*2.9f,-.25f,-1.6f), .12f, 3, 0);
            Elmas(y, new(s*1.5f,.02f,-.4f), new(.25f,.05f,.4f), 1);
        }
        Koni(y, new(0,.30f,.3f), new(0,.90f,-.6f), .18f, 4, 0);          // büyük gaga
        Elmas(y, new(0,.25f,.85f), new(.22f,.14f,.22f), 1);
    }
    /// <summary>Kara Rahim (diğer türler): iri çekirdek, çevresinde on kol, kol uçlarında küçük elmaslar.</summary>
    static void KaraRahim(Yapici y)
    {
        Elmas(y, Vector3.zero, new(.90f,.70f,.90f), 0);
        for (int i = 0; i < 10; i++)
        {
            // Ten arms 36° apart in the XZ plane, each with an upward spike and a small octahedron
            // at its end.
            float a = i*Mathf.PI/5;
            var d = new UnityEngine.Vector3(Mathf.Sin(a), 0, Mathf.Cos(a));
            Koni(y, d*.70f, d*1.9f + Vector3.up*.15f, .20f, 4, 0);
            Koni(y, d*1.00f + Vector3.up*.20f, d*1.25f + Vector3.up*.75f, .09f, 3, 0);
            Elmas(y, d*1.35f + Vector3.up*.05f, new(.09f,.09f,.09f), 1);
        }
        Elmas(y, new(0,.45f,0), new(.45f,.35f,.45f), 1);
    }
    /// <summary>Motor ağızlarının konumları.</summary>
    public static readonly UnityEngine.Vector3[] MotorAgizlari =
    {
        new(-.34f, .05f, -1.48f), new(.34f, .05f, -1.48f)
    };
    /// <summary>Alev: ortası opak, kenarları yarı saydam, on dilimli disk.</summary>
    public static Mesh Alev
    {
        get
        {
            // Built once; later reads return the cached disk unless it has been destroyed.
            if (_disk) return _disk;
            // The centre point is followed by ten rim points of radius .5. The -.5 on z puts the
            // disk centre at z=-0.5, so the disk spans z from -1 to 0 and trails behind the point
            // where it is placed.
            var n = new List<UnityEngine.Vector3> { UnityEngine.Vector3.zero };
            for (int i = 0; i < 10; i++)
            { float a = i * Mathf.PI * 2 / 10; n.Add(new(Mathf.Cos(a) * .5f, 0, Mathf.Sin(a) * .5f - .5f)); }
            var t = new List<int>();
            // The fan is wound centre, next, current; RecalculateNormals on the next lines derives
            // the normals from this winding.
            for (int i = 0; i < 10; i++) { t.Add(0); t.Add(1 + (i + 1) % 10); t.Add(1 + i); }
            _disk = new Mesh { name = "Alev" };
            _disk.SetVertices(n);
            var r = new List<Color>();
            // The centre vertex has alpha 1 and the rim vertices 0.35, so a shader that uses
            // vertex color sees the alpha fade from the middle outward.
            for (int i = 0; i < n.Count; i++) r.Add(i == 0 ? Color.white : new Color(1f, 1f, 1f, .35f));
            _disk.SetColors(r);
            _disk.SetTriangles(t, 0); _disk.RecalculateNormals(); _disk.RecalculateBounds();
            return _disk;
        }
    }

    /// <summary>Ağ yapıcı: her üçgen kendi noktalarıyla eklenir (sert kenar), normal parçanın merkezinden dışa bakar.</summary>
    sealed class Yapici
    {
        /// <summary>
        /// Noktalar and Normaller are parallel lists with one entry per vertex.
        /// </summary>
        public readonly List<UnityEngine.Vector3> Noktalar = new();
        public readonly List<UnityEngine.Vector3> Normaller = new();
        /// <summary>
        /// One index list per submesh; altAg must be 0 or 1.
        /// </summary>
        public readonly List<int>[] Ucgenler = { new(), new() };

        public void Parca(UnityEngine.Vector3[] v, int[] t, int altAg)
        {
            var merkez = UnityEngine.Vector3.zero;
            foreach (var p in v) merkez += p;
            // The part's centre is the average of its points and is used only to decide which way
            // each face points.
            merkez /= v.Length;
            for (int i = 0; i < t.Length; i += 3)
            {
                var a = v[t[i]]; var b = v[t[i + 1]]; var c = v[t[i + 2]];
                var n = UnityEngine.Vector3.Cross(b - a, c - a).normalized;
                // If the normal points back toward the centre, swapping b and c reverses the
                // winding to match the flipped normal, so the input index order may be wound
                // either way.
                if (UnityEngine.Vector3.Dot(n, (a + b + c) / 3f - merkez) < 0f) { (b, c) = (c, b); n = -n; }
                // Each triangle gets three new vertices starting at index k. No vertex is shared,
                // so shading stays flat and the vertex count grows by three per triangle.
                int k = Noktalar.Count;
                Noktalar.Add(a); Noktalar.Add(b); Noktalar.Add(c);
                Normaller.Add(n); Normaller.Add(n); Normaller.Add(n);
                Ucgenler[altAg].Add(k); Ucgenler[altAg].Add(k + 1); Ucgenler[altAg].Add(k + 2);
            }
        }

        /// <summary>Halkaları sırayla diker, iki ucu kapatır.</summary>
        public void Govde(UnityEngine.Vector3[][] halkalar, int altAg)
        {
            var noktalar = new List<UnityEngine.Vector3>();
            // After flattening, ring h occupies indices h·n through h·n+n-1.
            foreach (var halka in halkalar) noktalar.AddRange(halka);
            // n comes from the first ring, so every ring must have the same number of points.
            int n = halkalar[0].Length;
            var t = new List<int>();
            for (int h = 0; h + 1 < halkalar.Length; h++)
                for (int i = 0; i < n; i++)
                {
                    // Each quad joins point i and the next point on ring h to the same points on
                    // ring h+1. For n=7, h=1, i=6, it gives a=13, b=7, c=20, d=14, which wraps to
                    // the ring's start.
                    int a = h*n + i, b = h*n + (i + 1)%n, c = (h + 1)*n + i, d = (h + 1)*n + (i + 1)%n;
                    t.Add(a); t.Add(b); t.Add(c); t.Add(b); t.Add(d); t.Add(c);
                }
            // The first ring and the last ring (from index son) are each capped by a fan from
            // their point 0, with n-2 triangles each: five for Kesit's seven points.
            for (int i = 1; i + 1 < n; i++) { t.Add(0); t.Add(i); t.Add(i + 1); }
            int son = (halkalar.Length - 1)*n;
            for (int i = 1; i + 1 < n; i++) { t.Add(son); t.Add(son + i); t.Add(son + i + 1); }
            Parca(noktalar.ToArray(), t.ToArray(), altAg);
        }
    }
}
