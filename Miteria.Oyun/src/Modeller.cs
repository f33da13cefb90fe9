using System.Collections.Generic;
using UnityEngine;

namespace Miteria.Oyun
{
    /// <summary>
    /// Kodla üretilen basit ağlar: küre, kutu, silindir, simit, düz halka ve simit yayı.
    /// Hepsi merkezde durur; halkalar XZ düzleminde, Y ekseni çevresinde yatar.
    /// </summary>
    public static class Modeller
    {
        /// <summary>Çapı 1 olan küre; <paramref name="bolum"/> çevredeki dilim sayısı.</summary>
        public static Mesh Kure(int bolum)
        {
            // The diameter is 1 because callers scale it by twice the radius (Arkaplan.Gezegen).
            int dilim = Mathf.Max(3, bolum), kat = Mathf.Max(2, bolum / 2);
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            for (int i = 0; i <= dilim; i++)
            {
                float fi = i * Mathf.PI * 2f / dilim;
                for (int j = 0; j <= kat; j++)
                {
                    // j runs from the north pole (+Y) to the south pole.
                    float te = j * Mathf.PI / kat;
                    var d = new Vector3(Mathf.Sin(te) * Mathf.Cos(fi), Mathf.Cos(te), Mathf.Sin(te) * Mathf.Sin(fi));
                    v.Add(d * 0.5f); n.Add(d); u.Add(new Vector2((float)i / dilim, 1f - (float)j / kat));
                }
            }
            Izgara(t, 0, dilim, kat, true);
            return Yap("Kure", v, n, u, t);
        }

        /// <summary>Kenar uzunlukları <paramref name="boyut"/> olan kutu.</summary>
        public static Mesh Kutu(Vector3 boyut)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            Vector3 y = boyut * 0.5f;
            // Each face gets its own four corners so the edges stay sharp.
            Yuz(v, n, u, t, Vector3.right, Vector3.up, Vector3.forward, y);
            Yuz(v, n, u, t, -Vector3.right, Vector3.up, -Vector3.forward, y);
            Yuz(v, n, u, t, Vector3.up, Vector3.forward, Vector3.right, y);
            Yuz(v, n, u, t, Vector3.down, -Vector3.forward, Vector3.right, y);
            Yuz(v, n, u, t, Vector3.forward, Vector3.up, -Vector3.right, y);
            Yuz(v, n, u, t, -Vector3.forward, Vector3.up, Vector3.right, y);
            return Yap("Kutu", v, n, u, t);
        }

        /// <summary>
        /// Y ekseni boyunca, merkezde duran kesik koni; alt ucu -boy/2'de, üst ucu +boy/2'de.
        /// Yarıçapı 0 olan uca kapak konmaz, orası sivri uçtur.
        /// </summary>
        public static Mesh Silindir(float altYaricap, float ustYaricap, float boy, int kenar)
        {
            // The first radius is the bottom one: the mine spikes (GemiGorunumu.MayinModeli) pass
            // (0.085, 0) and are turned so +Y points away from the mine, which puts the point
            // outside.
            int k = Mathf.Max(3, kenar);
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            float h = boy * 0.5f;
            for (int i = 0; i <= k; i++)
            {
                float a = i * Mathf.PI * 2f / k;
                float c = Mathf.Cos(a), s = Mathf.Sin(a);
                // The side normal leans up or down by the taper so lighting follows the cone.
                var nor = new Vector3(c * boy, altYaricap - ustYaricap, s * boy).normalized;
                v.Add(new Vector3(c * altYaricap, -h, s * altYaricap)); n.Add(nor); u.Add(new Vector2((float)i / k, 0f));
                v.Add(new Vector3(c * ustYaricap, h, s * ustYaricap)); n.Add(nor); u.Add(new Vector2((float)i / k, 1f));
            }
            Izgara(t, 0, k, 1, false);
            if (ustYaricap > 0f) Kapak(v, n, u, t, h, ustYaricap, k, true);
            if (altYaricap > 0f) Kapak(v, n, u, t, -h, altYaricap, k, false);
            return Yap("Silindir", v, n, u, t);
        }

        /// <summary>Y ekseni çevresinde yatan simit: <paramref name="kalinlik"/> borunun yarıçapı.</summary>
        public static Mesh Simit(float yaricap, float kalinlik, int bolum, int kesit)
            => Boru("Simit", yaricap, kalinlik, 0f, 360f, bolum, kesit, false);

        /// <summary>XZ düzleminde düz halka; iki yüzü de görünür.</summary>
        public static Mesh HalkaDuzlem(float icYaricap, float disYaricap, int bolum)
        {
            int k = Mathf.Max(3, bolum);
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            // Two layers, the top one facing +Y and the bottom one -Y, so the ring shows from both
            // sides when tilted.
            for (int yuz = 0; yuz < 2; yuz++)
            {
                int bas = v.Count;
                Vector3 nor = yuz == 0 ? Vector3.up : Vector3.down;
                for (int i = 0; i <= k; i++)
                {
                    float a = i * Mathf.PI * 2f / k;
                    var d = new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a));
                    // uv.x runs across the ring from inside (0) to outside (1); uv.y around it.
                    v.Add(d * icYaricap); n.Add(nor); u.Add(new Vector2(0f, (float)i / k));
                    v.Add(d * disYaricap); n.Add(nor); u.Add(new Vector2(1f, (float)i / k));
                }
                Izgara(t, bas, k, 1, yuz == 0);
            }
            return Yap("HalkaDuzlem", v, n, u, t);
        }

        /// <summary>
        /// Simidin bir yayı: <paramref name="baslangic"/> ve <paramref name="aci"/> derece,
        /// +X'ten +Z'ye doğru ölçülür. Uçları kapalıdır.
        /// </summary>
        public static Mesh Yay(float yaricap, float kalinlik, float baslangic, float aci, int bolum, int kesit)
            => Boru("Yay", yaricap, kalinlik, baslangic, aci, bolum, kesit, true);

        // A tube of radius r swept along a circle of radius R in the XZ plane, from angle bas over
        // aci degrees.
        static Mesh Boru(string ad, float R, float r, float bas, float aci, int bolum, int kesit, bool uclar)
        {
            int k = Mathf.Max(3, bolum), m = Mathf.Max(3, kesit);
            var v = new List<Vector3>(); var n = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            for (int i = 0; i <= k; i++)
            {
                float a = (bas + aci * i / k) * Mathf.Deg2Rad;
                var d = new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a));
                for (int j = 0; j <= m; j++)
                {
                    float b = j * Mathf.PI * 2f / m;
                    var nor = d * Mathf.Cos(b) + Vector3.up * Mathf.Sin(b);
                    v.Add(d * R + nor * r); n.Add(nor); u.Add(new Vector2((float)i / k, (float)j / m));
                }
            }
            Izgara(t, 0, k, m, false);
            if (uclar && r > 0f)
            {
                for (int uc = 0; uc < 2; uc++)
                {
                    float a = (bas + (uc == 0 ? 0f : aci)) * Mathf.Deg2Rad;
                    var d = new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a));
                    // The tangent of the sweep: the start cap faces backwards, the end cap forwards.
                    var teget = new Vector3(-d.z, 0f, d.x) * (uc == 0 ? -1f : 1f);
                    int merkez = v.Count;
                    v.Add(d * R); n.Add(teget); u.Add(new Vector2(0.5f, 0.5f));
                    for (int j = 0; j <= m; j++)
                    {
                        float b = j * Mathf.PI * 2f / m;
                        v.Add(d * R + (d * Mathf.Cos(b) + Vector3.up * Mathf.Sin(b)) * r); n.Add(teget);
                        u.Add(new Vector2(0.5f + Mathf.Cos(b) * 0.5f, 0.5f + Mathf.Sin(b) * 0.5f));
                    }
                    for (int j = 0; j < m; j++)
                    {
                        if (uc == 0) { t.Add(merkez); t.Add(merkez + 2 + j); t.Add(merkez + 1 + j); }
                        else { t.Add(merkez); t.Add(merkez + 1 + j); t.Add(merkez + 2 + j); }
                    }
                }
            }
            return Yap(ad, v, n, u, t);
        }

        // Joins a grid of (a+1) × (b+1) vertices, laid out a-major from index bas, into quads.
        // Unity draws clockwise triangles as front faces; ters flips the winding for grids whose
        // parameters run the other way round.
        static void Izgara(List<int> t, int bas, int a, int b, bool ters)
        {
            for (int i = 0; i < a; i++)
                for (int j = 0; j < b; j++)
                {
                    int p00 = bas + i * (b + 1) + j, p10 = p00 + b + 1, p01 = p00 + 1, p11 = p10 + 1;
                    if (ters) { t.Add(p00); t.Add(p11); t.Add(p01); t.Add(p00); t.Add(p10); t.Add(p11); }
                    else { t.Add(p00); t.Add(p01); t.Add(p11); t.Add(p00); t.Add(p11); t.Add(p10); }
                }
        }

        // One box face: normal nor, with its two in-plane axes a and b, scaled by the half size y.
        static void Yuz(List<Vector3> v, List<Vector3> n, List<Vector2> u, List<int> t, Vector3 nor, Vector3 a, Vector3 b, Vector3 y)
        {
            int k = v.Count;
            Vector3 O(Vector3 w) => new Vector3(w.x * y.x, w.y * y.y, w.z * y.z);
            v.Add(O(nor - a - b)); v.Add(O(nor + a - b)); v.Add(O(nor + a + b)); v.Add(O(nor - a + b));
            for (int i = 0; i < 4; i++) n.Add(nor);
            u.Add(new Vector2(0, 0)); u.Add(new Vector2(0, 1)); u.Add(new Vector2(1, 1)); u.Add(new Vector2(1, 0));
            // Clockwise seen from outside when a × b points along the normal.
            bool ileri = Vector3.Dot(Vector3.Cross(a, b), nor) > 0f;
            if (ileri) { t.Add(k); t.Add(k + 1); t.Add(k + 2); t.Add(k); t.Add(k + 2); t.Add(k + 3); }
            else { t.Add(k); t.Add(k + 2); t.Add(k + 1); t.Add(k); t.Add(k + 3); t.Add(k + 2); }
        }

        // A flat disc closing one end of the cylinder at height y.
        static void Kapak(List<Vector3> v, List<Vector3> n, List<Vector2> u, List<int> t, float y, float r, int k, bool ust)
        {
            Vector3 nor = ust ? Vector3.up : Vector3.down;
            int merkez = v.Count;
            v.Add(new Vector3(0f, y, 0f)); n.Add(nor); u.Add(new Vector2(0.5f, 0.5f));
            for (int i = 0; i <= k; i++)
            {
                float a = i * Mathf.PI * 2f / k;
                v.Add(new Vector3(Mathf.Cos(a) * r, y, Mathf.Sin(a) * r)); n.Add(nor);
                u.Add(new Vector2(0.5f + Mathf.Cos(a) * 0.5f, 0.5f + Mathf.Sin(a) * 0.5f));
            }
            for (int i = 0; i < k; i++)
            {
                if (ust) { t.Add(merkez); t.Add(merkez + 2 + i); t.Add(merkez + 1 + i); }
                else { t.Add(merkez); t.Add(merkez + 1 + i); t.Add(merkez + 2 + i); }
            }
        }

        static Mesh Yap(string ad, List<Vector3> v, List<Vector3> n, List<Vector2> u, List<int> t)
        {
            var mesh = new Mesh { name = ad };
            // A 128-slice sphere has 8385 vertices; 32-bit indices are only needed past 65535.
            if (v.Count > 65535) mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            mesh.SetVertices(v); mesh.SetNormals(n); mesh.SetUVs(0, u); mesh.SetTriangles(t, 0);
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}
