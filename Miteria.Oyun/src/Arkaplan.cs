/*
 * Builds the backdrop of one map sector under a new root object and returns that root. Kur derives
 * sizes, star counts and a seeded random source from the map definition. It then calls the
 * builders in a fixed order: star layers, bright stars, nebula, planets, rock fields, border, and
 * for northern regions ember storms and broken rings. After that it adds the optional camp, the
 * station with its banner and ring, one gate per door, and the scene lighting. Meshes and
 * materials created along the way are registered on the root's Sahiplik so they are destroyed with
 * it. The nebula texture is the one resource kept in static state and reused across sectors.
 */
using System.Collections.Generic;
using UnityEngine;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    public static class Arkaplan
    {
        /// <summary>
        /// Nebula texture shared by every sector built here. It is never registered with Sahiplen,
        /// so destroying a sector root leaves it alive, and the next sector with the same seed
        /// reuses it.
        /// </summary>
        static RenderTexture _bulutsuDoku;

        /// <summary>
        /// Holds the meshes and materials made for one root and destroys them with it.
        /// </summary>
        private sealed class Sahiplik : MonoBehaviour
        {
            /// <summary>
            /// Assets created for this root; each is destroyed in OnDestroy. Destroyed entries
            /// compare equal to null, so they are skipped.
            /// </summary>
            public readonly List<UnityEngine.Object> Varliklar = new List<UnityEngine.Object>();
            void OnDestroy() { foreach (var v in Varliklar) if (v != null) UnityEngine.Object.Destroy(v); }
        }

        /// <summary>
        /// Registers an asset on the nearest Sahiplik found on kok or one of its ancestors and
        /// returns the same object so calls can be chained inline. If no Sahiplik is found, the
        /// asset is returned but not registered.
        /// </summary>
        internal static T Sahiplen<T>(Transform kok, T o) where T : UnityEngine.Object
        {
            // Lookups from nested parents such as a station or gate root climb up to the sector
            // root that Kur gave a Sahiplik.
            var s = kok.GetComponentInParent<Sahiplik>();
            if (s != null) s.Varliklar.Add(o);
            return o;
        }

        public static Transform Kur(Transform ebeveyn, HaritaTanimi h)
        {
            var kok = new GameObject($"Sektor_{h.Kod}").transform;
            kok.SetParent(ebeveyn, false);
            // The Sahiplik must be added before any builder runs, or Sahiplen finds nothing to
            // register assets on.
            kok.gameObject.AddComponent<Sahiplik>();
            // The map spans x from 0 to gen and z from 0 down to -yuk, so m is its center. Sinir
            // and the rock, planet and ring placements use this same rectangle.
            float gen = h.Genislik * Donusum.Olcek, yuk = h.Yukseklik * Donusum.Olcek;
            var m = new Vector3(gen / 2f, 0, -yuk / 2f);
            var p = Palet.Al(h);
            bool dar = h.Bolge == Bolge.Kuzey || h.Bolge == Bolge.Kuzeydoğu;
            // Area factor. For example gen 210 and yuk 130 give 27300/27300 = 1. Small maps bottom
            // out at 0.6 and very large ones cap at 3.2.
            float kat = Mathf.Clamp(gen * yuk / 27300f, 0.6f, 3.2f);
            // Density lowers the star count. Yogunluk 1 gives 1.9-0.9 = 1.0 and Yogunluk 0 gives
            // 1.9, clamped to 1.5. Northern regions are thinned further to 70%. With kat 1,
            // Yogunluk 1 and a non-northern map, the layers below get 1500, 2300 and 3400 stars.
            float sy = kat * Mathf.Clamp(1.9f - h.Yogunluk * 0.9f, 0.55f, 1.5f) * (dar ? 0.7f : 1f);
            // Seeding from the map number makes a sector's layout repeat on every build. All later
            // builders draw from this one sequence in call order, so inserting, removing or
            // reordering a call that uses rnd shifts every layout after it.
            var rnd = new System.Random(h.No * 1009 + 7);
            // Three parallax layers from near to far: deeper layers get more and larger but dimmer
            // stars.
            Katman(kok, rnd, m, gen, yuk, 14f, (int)(1500 * sy), 0.07f, 0.95f, p.Yildiz);
            Katman(kok, rnd, m, gen, yuk, 45f, (int)(2300 * sy), 0.12f, 0.7f, p.Yildiz);
            Katman(kok, rnd, m, gen, yuk, 120f, (int)(3400 * sy), 0.22f, 0.5f, p.Yildiz);
            ParlakYildizlar(kok, rnd, m, gen, yuk, p);
            // The nebula and the border take no rnd, so they do not advance the shared sequence.
            Bulutsu(kok, m, gen, yuk, p, h.No);
            Gezegenler(kok, rnd, gen, yuk, p, h.No);
            SusTaslari(kok, rnd, gen, yuk, p);
            Sinir(kok, gen, yuk, p.Sinir);

            if (dar)
            {
                var kuzeydogu = h.Bolge == Bolge.Kuzeydoğu;
                // The northeast uses a fixed orange and 1500 embers per area unit. The north
                // blends its border color 60% toward orange and uses 800.
                KorFirtinasi(kok, rnd, m, gen, yuk,
                    kuzeydogu ? new Color(1f, 0.5f, 0.12f) : Color.Lerp(p.Sinir, new Color(1f, 0.45f, 0.15f), 0.6f), (int)((kuzeydogu ? 1500 : 800) * kat));
                // The northeast gets 7 broken rings and the north gets 4.
                KirikHalkalar(kok, rnd, gen, yuk, p.Sinir, kuzeydogu ? 7 : 4);
            }
            if (h.OtagVar)
                OtagGorunumu.Kur(kok, Donusum.Dunyaya(h.OtagX, h.OtagY));
            if (h.IstasyonVar)
            {
                var s = Donusum.Dunyaya(h.IstasyonX, h.IstasyonY);
                Istasyon(kok, s, Renkler.Taraf(h.Taraf));
                TarafSancagi(kok, s, h.Taraf);
                // Ring of radius 12 around the station in the faction color at 35% intensity.
                Halka(kok, s, 12f, Renkler.Taraf(h.Taraf) * 0.35f);
            }
            foreach (var q in h.Kapilar)
            {
                var s = HaritaTanimi.Bul(q.HedefHarita);
                // Gate color comes from the target map, in this priority: northeast, north, PvP, a
                // nonzero faction, then a default violet. If the target is not found, s is null
                // and every test fails, so the violet is used.
                var renk = s?.Bolge == Bolge.Kuzeydoğu ? new Color(1f, 0.69f, 0.18f)
                    : s?.Bolge == Bolge.Kuzey ? Motif.Kor
                    : s?.PvP == true ? new Color(1f, 0.4f, 0.35f)
                    : s != null && s.Taraf != 0 ? Renkler.Taraf(s.Taraf) : new Color(0.75f, 0.6f, 1f);
                // Far gates override every color above with the color of faction 4, lightened 15%
                // toward white.
                if (q.UzakGecit) renk = Color.Lerp(Renkler.Taraf(4), Color.white, 0.15f);
                var d = Donusum.Dunyaya(q.X, q.Y);
                Kapi(kok, d, renk);
                Halka(kok, d, 6f, renk * 0.25f);
            }
            // Ambient light is global scene state, so the last sector built decides it.
            RenderSettings.ambientLight = p.Ortam;
            // The star light is looked up by object name. If it is absent, its color is simply
            // left unchanged.
            var sun = GameObject.Find("YildizIsigi");
            if (sun != null) sun.GetComponent<Light>().color = p.Isik;
            return kok;
        }

        /// <summary>
        /// Builds one layer of adet flat star quads at y = -derinlik and merges them into a single
        /// mesh drawn with one material.
        /// </summary>
        static void Katman(Transform kok, System.Random rnd, Vector3 merkez, float gen, float yuk, float derinlik, int adet, float boy, float parlaklik, Color ton)
        {
            // Deeper layers spread further beyond the map edges. Depth 14 adds a margin of 56.8 on
            // each side; depth 120 adds 184.
            float pay = 40f + derinlik * 1.2f;
            float gw = gen + pay * 2f, hw = yuk + pay * 2f;
            var v = new List<Vector3>(); var c = new List<Color>(); var u = new List<Vector2>(); var t = new List<int>();
            for (int i = 0; i < adet; i++)
            {
                float x = merkez.x + (float)(rnd.NextDouble() - 0.5) * gw;
                float z = merkez.z + (float)(rnd.NextDouble() - 0.5) * hw;
                // Half-size of the quad. For boy 0.07 it normally ranges from 0.084 to 0.252.
                // About 4% of stars use a 1.8 spread and can grow up to 2.3 times the base
                // half-size.
                float l = boy * 2.4f * (0.5f + (float)rnd.NextDouble() * (rnd.NextDouble() < 0.04 ? 1.8f : 1f));
                // Each star is tinted somewhere between white and the palette tone. Its brightness
                // is parlaklik*1.5 scaled by a random 35–100%.
                var renk = Color.Lerp(Color.white, ton, (float)rnd.NextDouble()) * (parlaklik * 1.5f * (0.35f + (float)rnd.NextDouble() * 0.65f));
                int k = v.Count;
                v.Add(new Vector3(x - l, -derinlik, z - l)); v.Add(new Vector3(x - l, -derinlik, z + l));
                v.Add(new Vector3(x + l, -derinlik, z + l)); v.Add(new Vector3(x + l, -derinlik, z - l));
                c.Add(renk); c.Add(renk); c.Add(renk); c.Add(renk);
                u.Add(new Vector2(0, 0)); u.Add(new Vector2(0, 1)); u.Add(new Vector2(1, 1)); u.Add(new Vector2(1, 0));
                // The winding k, k+1, k+2 runs clockwise when seen from above, so the quads face
                // upward toward a camera looking down.
                t.Add(k); t.Add(k + 1); t.Add(k + 2); t.Add(k); t.Add(k + 2); t.Add(k + 3);
            }
            // A 32-bit index buffer lifts the 65,535-vertex limit of 16-bit indices. Each star
            // adds four vertices, so a layer with more than 16,383 stars needs it.
            var mesh = new Mesh { name = "Yildizlar" + derinlik, indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
            mesh.SetVertices(v); mesh.SetColors(c); mesh.SetUVs(0, u); mesh.SetTriangles(t, 0); mesh.RecalculateBounds();
            var go = new GameObject("Yildizlar_" + derinlik); go.transform.SetParent(kok, false);
            Sahiplen(kok, mesh);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = Kaynak.Isik; mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off; mr.receiveShadows = false;
        }

        /// <summary>
        /// Adds 46 larger stars at random depths between 70 and 250. Each is drawn from several
        /// overlapping quads in one mesh.
        /// </summary>
        static void ParlakYildizlar(Transform kok, System.Random rnd, Vector3 merkez, float gen, float yuk, Palet p)
        {
            var v = new List<Vector3>(); var u = new List<Vector2>(); var c = new List<Color>(); var t = new List<int>();
            for (int n = 0; n < 46; n++)
            {
                float derinlik = 70f + (float)rnd.NextDouble() * 180f;
                float pay = 40f + derinlik * 1.2f;
                var poz = new Vector3(merkez.x + (float)(rnd.NextDouble() - 0.5) * (gen + pay * 2f),
                    -derinlik, merkez.z + (float)(rnd.NextDouble() - 0.5) * (yuk + pay * 2f));
                // Size is scaled by depth/120, so a star at depth 240 is twice as large as one at
                // depth 120.
                float l = (0.9f + (float)rnd.NextDouble() * 2.2f) * (derinlik / 120f);
                var renk = Color.Lerp(Color.white, p.Yildiz, (float)rnd.NextDouble()) * (0.5f + (float)rnd.NextDouble() * 0.9f);
                // Appends one upward-facing rectangle with half-sizes yx and yz into the shared
                // lists.
                void Dortlu(Vector3 o, float yx, float yz, Color renk)
                {
                    int k = v.Count;
                    v.Add(o + new Vector3(-yx, 0, -yz)); v.Add(o + new Vector3(-yx, 0, yz));
                    v.Add(o + new Vector3(yx, 0, yz)); v.Add(o + new Vector3(yx, 0, -yz));
                    u.Add(new Vector2(0, 0)); u.Add(new Vector2(0, 1)); u.Add(new Vector2(1, 1)); u.Add(new Vector2(1, 0));
                    for (int i = 0; i < 4; i++) c.Add(renk);
                    t.Add(k); t.Add(k + 1); t.Add(k + 2); t.Add(k); t.Add(k + 2); t.Add(k + 3);
                }
                // Soft outer glow at 55% of the star's color.
                Dortlu(poz, l, l, renk * 0.55f);
                // Small, hot core: 28% of the size at 1.6 times the brightness.
                Dortlu(poz, l * 0.28f, l * 0.28f, renk * 1.6f);
                // 60% of stars also get thin cross spikes: a horizontal one 3.2 times the size and
                // a vertical one 2.6 times the size.
                if (rnd.NextDouble() < 0.6)
                {
                    Dortlu(poz, l * 3.2f, l * 0.07f, renk * 0.5f);
                    Dortlu(poz, l * 0.07f, l * 2.6f, renk * 0.4f);
                }
            }
            // With at most 46 × 4 quads of four vertices (736 vertices), the default 16-bit index
            // format is enough here.
            var mesh = new Mesh { name = "ParlakYildizlar" };
            mesh.SetVertices(v); mesh.SetUVs(0, u); mesh.SetColors(c); mesh.SetTriangles(t, 0);
            mesh.RecalculateBounds();
            var go = new GameObject("ParlakYildizlar"); go.transform.SetParent(kok, false);
            Sahiplen(kok, mesh);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = Kaynak.Isik; mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        static int _bulutsuTohum = -1;
        /// <summary>
        /// Regenerates the shared nebula texture only when it is missing, no longer created on the
        /// GPU, or built from another seed. It then places two flat quads that sample it.
        /// </summary>
        static void Bulutsu(Transform kok, Vector3 merkez, float gen, float yuk, Palet p, int tohum)
        {
            if (_bulutsuDoku == null || !_bulutsuDoku.IsCreated() || _bulutsuTohum != tohum)
            {
                // The old texture is released and destroyed before being replaced. Materials of an
                // earlier sector that still reference it lose their texture.
                if (_bulutsuDoku != null) { _bulutsuDoku.Release(); UnityEngine.Object.Destroy(_bulutsuDoku); }
                // Quality setting 0 uses 1024 pixels per side; any other value uses 2048.
                int s = Ayarlar.Kalite == 0 ? 1024 : 2048;
                _bulutsuDoku = new RenderTexture(s, s, 0, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear)
                { useMipMap = true, autoGenerateMips = true };
                _bulutsuDoku.wrapMode = TextureWrapMode.Repeat; _bulutsuDoku.filterMode = FilterMode.Trilinear;
                _bulutsuDoku.anisoLevel = 4;
                _bulutsuDoku.name = "Bulutsu" + tohum;
                _bulutsuDoku.Create();
                var u = Kaynak.BulutsuUret;
                if (u != null)
                {
                    u.SetColor("_Renk1", p.Bulutsu1 * 1.25f);
                    u.SetColor("_Renk2", p.Bulutsu2 * 1.25f);
                    u.SetColor("_Renk3", p.Atmosfer);
                    u.SetFloat("_Tohum", tohum * 7.31f);
                    u.SetFloat("_Yogun", p.BulutsuYogun);
                    // Blit with a null source runs the generator material over every pixel of the
                    // target, which fills the texture procedurally.
                    Graphics.Blit(null, _bulutsuDoku, u);
                }
                // The seed is recorded even when no generator material exists, so a texture left
                // unfilled is not rebuilt for the same seed.
                _bulutsuTohum = tohum;
            }
            // Each sector gets its own material copy, registered for destruction, so per-sector
            // settings do not change the shared base material.
            var bulut = new Material(Kaynak.Bulutsu);
            Sahiplen(kok, bulut);
            bulut.SetTexture("_BaseMap", _bulutsuDoku);
            bulut.SetFloat("_Parlaklik", 1.05f);
            bulut.SetFloat("_DetayOlcek", 26f);
            // The main layer sits at depth 330 and extends 500 units past each map edge.
            Dortgen(kok, "Bulutsu", merkez + new Vector3(0, -330, 0), gen + 1000, yuk + 1000, bulut);

            var tul = new Material(Kaynak.BulutsuTul);
            Sahiplen(kok, tul);
            tul.SetTexture("_BaseMap", _bulutsuDoku);
            // Veil layer: 1.6× tiling and an offset make it sample a different part of the same
            // texture than the main layer.
            tul.SetTextureScale("_BaseMap", new Vector2(1.6f, 1.6f));
            tul.SetTextureOffset("_BaseMap", new Vector2(0.37f, 0.61f));
            tul.SetColor("_TulRengi", Color.Lerp(p.Bulutsu2, p.Atmosfer, 0.55f) * 0.26f);
            tul.SetFloat("_Parlaklik", 1f);
            tul.SetFloat("_DetayOlcek", 40f);
            // The veil is closer, at depth 150, with a 320-unit margin, and is tinted 55% from
            // nebula color toward atmosphere.
            Dortgen(kok, "BulutsuTul", merkez + new Vector3(0, -150, 0), gen + 640, yuk + 640, tul);
        }

        /// <summary>
        /// Places a flat quad of size en by boy centered at the world position konum.
        /// </summary>
        static void Dortgen(Transform kok, string ad, Vector3 konum, float en, float boy, Material mat)
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
            // Destroy is deferred to the end of the frame, so the collider is still present for
            // the rest of this call.
            UnityEngine.Object.Destroy(go.GetComponent<Collider>());
            go.name = ad;
            go.transform.SetParent(kok, false);
            // This sets a world position, not a local one, so callers pass world coordinates.
            go.transform.position = konum;
            // Turning 90° about X makes the quad's normal point up. Its local width then runs
            // along X and its height along Z.
            go.transform.rotation = Quaternion.Euler(90, 0, 0);
            go.transform.localScale = new Vector3(en, boy, 1);
            var mr = go.GetComponent<MeshRenderer>();
            mr.sharedMaterial = mat;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            mr.receiveShadows = false;
        }

        /// <summary>
        /// Scatters rock clusters across the map and merges every rock into one mesh. The method
        /// returns early if any of the three rock models or the ship material is missing.
        /// </summary>
        static void SusTaslari(Transform kok, System.Random rnd, float gen, float yuk, Palet p)
        {
            var tasMod = new[] { ModelKutuphanesi.Al("Tas0"), ModelKutuphanesi.Al("Tas1"), ModelKutuphanesi.Al("Tas2") };
            // The return inside the loop ends the whole method, not just the loop.
            foreach (var t in tasMod) if (t == null || Kaynak.Gemi == null) return;

            var parcalar = new List<CombineInstance>();
            // 4 to 6 clusters, each centered within 10–90% of the map on both axes.
            int kume = 4 + rnd.Next(3);
            for (int h = 0; h < kume; h++)
            {
                float mx = gen * (0.1f + (float)rnd.NextDouble() * 0.8f);
                float mz = -yuk * (0.1f + (float)rnd.NextDouble() * 0.8f);
                float dagYaricap = 14f + (float)rnd.NextDouble() * 22f;
                // Each cluster holds 18 to 35 rocks.
                int adet = 18 + rnd.Next(18);
                for (int i = 0; i < adet; i++)
                {
                    float aci = (float)(rnd.NextDouble() * Mathf.PI * 2);
                    // The square root spreads the points evenly over the disc's area instead of
                    // bunching them at the center. The 1.6 factor on x stretches each cluster into
                    // an ellipse.
                    float r = dagYaricap * Mathf.Sqrt((float)rnd.NextDouble());
                    float derinlik = 9f + (float)rnd.NextDouble() * 40f;
                    // Cubing the random value favors small rocks. The base size runs from 0.35 to
                    // 2.95.
                    float taban = 0.35f + Mathf.Pow((float)rnd.NextDouble(), 3) * 2.6f;
                    // Deeper rocks are scaled up: depth 9 gives ×1.225 and depth 49 gives ×2.225.
                    float boy = taban * (1f + derinlik / 40f);
                    var yer = new Vector3(mx + Mathf.Cos(aci) * r * 1.6f, -derinlik, mz + Mathf.Sin(aci) * r);
                    var dondu = Quaternion.Euler((float)rnd.NextDouble() * 360, (float)rnd.NextDouble() * 360, (float)rnd.NextDouble() * 360);
                    parcalar.Add(new CombineInstance
                    {
                        mesh = tasMod[rnd.Next(3)].Mesh,
                        transform = Matrix4x4.TRS(yer, dondu, Vector3.one * boy)
                    });
                }
            }
            var mesh = new Mesh { name = "SusTaslari", indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
            // Merges everything into a single submesh, with each rock's matrix applied, so the
            // field draws as one object.
            mesh.CombineMeshes(parcalar.ToArray(), true, true);
            var go = new GameObject("SusTaslari"); go.transform.SetParent(kok, false);
            Sahiplen(kok, mesh);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = Kaynak.Gemi;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            // These overrides neutralize the ship shader's faction tint and tiling. Edge and tone
            // colors come from the sector palette instead.
            var mpb = new MaterialPropertyBlock();
            mpb.SetColor("_TarafRengi", Color.black);
            mpb.SetFloat("_KaplamaOlcek", 0f);
            mpb.SetFloat("_Metal", 0.1f);
            mpb.SetFloat("_Parlaklik", 0.25f);
            mpb.SetColor("_KenarRengi", p.Sinir * 0.22f);
            mpb.SetColor("_Ton", Color.Lerp(new Color(0.55f, 0.52f, 0.5f), p.Ortam * 4f, 0.35f));
            mr.SetPropertyBlock(mpb);
        }

        /// <summary>
        /// Adds one large planet and one small moon. The C# argument order (position x, z, radius,
        /// band) fixes how each one draws from rnd.
        /// </summary>
        static void Gezegenler(Transform kok, System.Random rnd, float gen, float yuk, Palet p, int tohum)
        {
            // Belirgin, ana bir gezegen ve uzakta küçük bir uydu.
            Gezegen(kok, new Vector3(gen * (0.25f + (float)rnd.NextDouble() * 0.5f), -280f,
                -yuk * (0.2f + (float)rnd.NextDouble() * 0.6f)), 85f + (float)rnd.NextDouble() * 40f,
                p.Gezegen1, p.Gezegen2, p.Atmosfer, tohum, 5f + (float)rnd.NextDouble() * 5f);
            // The moon can land anywhere over the map at depth 180 with radius 14–24. Its seed is
            // offset by 11 so its pattern differs from the main planet.
            Gezegen(kok, new Vector3(gen * (float)rnd.NextDouble(), -180f, -yuk * (float)rnd.NextDouble()),
                14f + (float)rnd.NextDouble() * 10f, Color.Lerp(p.Gezegen1, Color.gray, 0.6f),
                Color.Lerp(p.Gezegen2, Color.white, 0.4f), p.Atmosfer * 0.5f, tohum + 11, 2f);
        }

        /// <summary>
        /// Builds a planet sphere with its own material, a glow quad around it, and for some
        /// planets a tilted ring as a child.
        /// </summary>
        static void Gezegen(Transform kok, Vector3 konum, float yaricap, Color r1, Color r2, Color atm, int tohum, float bant)
        {
            var go = new GameObject("Gezegen");
            // The sphere mesh is made per planet and registered with the root so it is freed with
            // the sector.
            go.AddComponent<MeshFilter>().sharedMesh = Sahiplen(kok, Modeller.Kure(128));
            go.AddComponent<MeshRenderer>();
            go.transform.SetParent(kok, false);
            go.transform.position = konum;
            // The scale is the diameter, so the planet's radius in world units equals yaricap.
            go.transform.localScale = Vector3.one * yaricap * 2f;
            // The yaw is taken from the seed, so each planet's bands face a repeatable direction.
            go.transform.rotation = Quaternion.Euler(20, tohum * 37f, 15);
            var mat = new Material(Kaynak.Gezegen);
            Sahiplen(kok, mat);
            mat.SetColor("_Renk1", r1); mat.SetColor("_Renk2", r2); mat.SetColor("_Atmosfer", atm);
            mat.SetFloat("_Tohum", tohum); mat.SetFloat("_Bant", bant);
            mat.SetVector("_IsikYonu", new Vector4(0.85f, 0.35f, 0.4f, 0));
            var mr = go.GetComponent<MeshRenderer>();
            mr.sharedMaterial = mat; mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            // Atmosferik hale — gezegeni çevreleyen yumuşak parıltı.
            var hale = GameObject.CreatePrimitive(PrimitiveType.Quad);
            UnityEngine.Object.Destroy(hale.GetComponent<Collider>());
            hale.name = "Hale"; hale.transform.SetParent(kok, false);
            hale.transform.position = konum;
            // The glow quad is 22% wider than the planet.
            hale.transform.localScale = Vector3.one * yaricap * 2f * 1.22f;
            hale.AddComponent<KameraDonuk>();
            var haleMr = hale.GetComponent<MeshRenderer>();
            haleMr.sharedMaterial = Kaynak.Isik;
            haleMr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            var hmpb = new MaterialPropertyBlock();
            hmpb.SetColor("_BaseColor", atm * 0.55f);
            hmpb.SetFloat("_Halka", 0.2f);
            haleMr.SetPropertyBlock(hmpb);

            // Only planets with a radius above 40 qualify for a ring, so the moon (at most 24)
            // never gets one. Seeds with remainder 2 mod 3 are skipped.
            if (yaricap > 40f && Kaynak.GezegenHalka != null && tohum % 3 != 2)
            {
                var halka = new GameObject("GezegenHalkasi"); halka.transform.SetParent(go.transform, false);
                // The tilt comes from the seed. For example, seed 7 gives an X tilt of 8+2·4 = 16°
                // and a Z tilt of -14+1·9 = -5°.
                halka.transform.localRotation = Quaternion.Euler(8 + tohum % 5 * 4f, 0, -14 + tohum % 3 * 9f);
                // As a child of the planet, the ring inherits its scale of twice the radius, so
                // the ring radii 0.7 and 1.1 are multiplied by that factor.
                halka.AddComponent<MeshFilter>().sharedMesh = Sahiplen(kok, Modeller.HalkaDuzlem(0.7f, 1.1f, 128));
                var hmr = halka.AddComponent<MeshRenderer>(); hmr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                var hm = new Material(Kaynak.GezegenHalka);
                Sahiplen(kok, hm);
                hm.SetColor("_Renk1", Color.Lerp(r1, Color.gray, 0.5f) * 0.8f);
                hm.SetColor("_Renk2", Color.Lerp(r2, Color.white, 0.3f));
                hm.SetFloat("_Tohum", tohum); hm.SetFloat("_Parlaklik", 0.6f);
                hmr.sharedMaterial = hm;
            }
        }

        /// <summary>Sektörün sınır çizgisi — kesik kesik ince bir şerit.</summary>
        static void Sinir(Transform kok, float gen, float yuk, Color renk)
        {
            // All four edges append into the same lists, giving one mesh at half the given color's
            // intensity.
            var v = new List<Vector3>(); var c = new List<Color>(); var t = new List<int>();
            var r = renk * 0.5f;
            void Kenar(Vector3 a, Vector3 b)
            {
                // fark becomes a unit direction. The perpendicular offset of 0.09 makes each dash
                // 0.18 wide.
                var fark = b - a; float l = fark.magnitude; fark /= l;
                var normal = new Vector3(-fark.z, 0, fark.x) * 0.09f;
                const float Adim = 4f;
                // Dashes are 1.6 long and start every 4 units. The last one is clipped to the
                // edge. For example, an edge of length 9 gives dashes 0–1.6, 4–5.6 and 8–9.
                for (float d = 0; d < l; d += Adim)
                {
                    var p1 = a + fark * d; var p2 = a + fark * Mathf.Min(l, d + 1.6f);
                    int k = v.Count;
                    v.Add(p1 - normal); v.Add(p1 + normal); v.Add(p2 + normal); v.Add(p2 - normal);
                    for (int i = 0; i < 4; i++) c.Add(r);
                    t.Add(k); t.Add(k + 1); t.Add(k + 2); t.Add(k); t.Add(k + 2); t.Add(k + 3);
                }
            }
            // The edges run clockwise around the map rectangle. Each turn of the direction rotates
            // the offset with it, so every dash keeps the same upward-facing winding.
            Kenar(new Vector3(0, 0, 0), new Vector3(gen, 0, 0));
            Kenar(new Vector3(gen, 0, 0), new Vector3(gen, 0, -yuk));
            Kenar(new Vector3(gen, 0, -yuk), new Vector3(0, 0, -yuk));
            Kenar(new Vector3(0, 0, -yuk), new Vector3(0, 0, 0));
            var mesh = new Mesh { name = "HaritaSiniri", indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
            mesh.SetVertices(v); mesh.SetColors(c); mesh.SetTriangles(t, 0); mesh.RecalculateBounds();
            var go = new GameObject("HaritaSiniri"); go.transform.SetParent(kok, false);
            Sahiplen(kok, mesh);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = Kaynak.Parilti; mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        /// <summary>Kor fırtınası — yüzeyin altında yavaşça dönen iki katman kor parçacığı.</summary>
        static void KorFirtinasi(Transform kok, System.Random rnd, Vector3 merkez, float gen, float yuk, Color renk, int adet)
        {
            // Builds two independent meshes. Layer 0 is near and fine; layer 1 is deeper and
            // coarser.
            for (int katman = 0; katman < 2; katman++)
            {
                var v = new List<Vector3>(); var c = new List<Color>(); var u = new List<Vector2>(); var t = new List<int>();
                float derinlik = katman == 0 ? 9f : 28f;
                for (int i = 0; i < adet; i++)
                {
                    // Coordinates are centered on the local origin, 30 units past each map edge.
                    // The object is later moved to the map center, so that is where it pivots.
                    float x = (float)(rnd.NextDouble() - 0.5) * (gen + 60f);
                    float z = (float)(rnd.NextDouble() - 0.5) * (yuk + 60f);
                    float yr = (katman == 0 ? 0.10f : 0.22f) * (0.5f + (float)rnd.NextDouble() * 1.6f);
                    // Embers are elongated along x: length is 1.5 to 5 times their width.
                    float yo = yr * (1.5f + (float)rnd.NextDouble() * 3.5f);
                    var c0 = Color.Lerp(renk, new Color(1f, 0.85f, 0.4f), (float)rnd.NextDouble() * 0.6f)
                             * (0.5f + (float)rnd.NextDouble() * 1.3f);
                    int k = v.Count;
                    // Each ember is jittered in height from 50% to 150% of its layer depth.
                    float y = -derinlik * (0.5f + (float)rnd.NextDouble());
                    v.Add(new Vector3(x - yo, y, z - yr)); v.Add(new Vector3(x - yo, y, z + yr));
                    v.Add(new Vector3(x + yo, y, z + yr)); v.Add(new Vector3(x + yo, y, z - yr));
                    for (int j = 0; j < 4; j++) c.Add(c0);
                    u.Add(new Vector2(0, 0)); u.Add(new Vector2(0, 1)); u.Add(new Vector2(1, 1)); u.Add(new Vector2(1, 0));
                    t.Add(k); t.Add(k + 1); t.Add(k + 2); t.Add(k); t.Add(k + 2); t.Add(k + 3);
                }
                var mesh = new Mesh { name = "Kor" + katman, indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
                mesh.SetVertices(v); mesh.SetColors(c); mesh.SetUVs(0, u); mesh.SetTriangles(t, 0); mesh.RecalculateBounds();
                var go = new GameObject("KorFirtinasi_" + katman); go.transform.SetParent(kok, false);
                Sahiplen(kok, mesh);
                go.transform.position = merkez;
                go.AddComponent<MeshFilter>().sharedMesh = mesh;
                var mr = go.AddComponent<MeshRenderer>();
                mr.sharedMaterial = Kaynak.Isik;
                mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                mr.receiveShadows = false;
                // The two layers get opposite-signed speeds on Dondur, with the near layer faster.
                go.AddComponent<Dondur>().Hiz = new Vector3(0, katman == 0 ? 0.35f : -0.20f, 0);
            }
        }

        /// <summary>Kırık halkalar — parlayan damarlı, dönen yay parçaları.</summary>
        static void KirikHalkalar(Transform kok, System.Random rnd, float gen, float yuk, Color renk, int adet)
        {
            // Without either the station material or the highlight material, no rings are built.
            if (Kaynak.Istasyon == null || Kaynak.Vurgu == null) return;
            var k = Color.Lerp(renk, new Color(1f, 0.32f, 0.10f), 0.6f);
            var mpb = new MaterialPropertyBlock();
            // One property block is shared by all veins of all rings, giving them the same glowing
            // color.
            mpb.SetColor("_BaseColor", k * 0.35f);
            mpb.SetColor("_EmissionColor", k * 1.6f);
            for (int i = 0; i < adet; i++)
            {
                var halka = new GameObject("KirikHalka"); halka.transform.SetParent(kok, false);
                // Ring centers fall within 12–88% of the map and 16–54 units deep.
                halka.transform.position = new Vector3(
                    gen * (0.12f + 0.76f * (float)rnd.NextDouble()),
                    -(16f + (float)rnd.NextDouble() * 38f),
                    -yuk * (0.12f + 0.76f * (float)rnd.NextDouble()));
                halka.transform.rotation = Quaternion.Euler(
                    (float)rnd.NextDouble() * 50f - 25f, (float)rnd.NextDouble() * 360f, (float)rnd.NextDouble() * 50f - 25f);
                float yaricap = 9f + (float)rnd.NextDouble() * 12f;
                float kalinlik = 0.5f + (float)rnd.NextDouble() * 0.5f;
                // Each ring is split into 2 to 4 arcs that share its radius and thickness.
                int parca = 2 + rnd.Next(3);
                float baslangic = (float)rnd.NextDouble() * 360f;
                for (int p = 0; p < parca; p++)
                {
                    // Each arc covers 35–90 degrees.
                    float aci = 35f + (float)rnd.NextDouble() * 55f;
                    var yay = new GameObject("Yay"); yay.transform.SetParent(halka.transform, false);
                    // A small random offset of up to ±0.8 on x and z and ±1.28 on y, plus a slight
                    // tilt, makes the pieces look broken apart.
                    yay.transform.localPosition = new Vector3((float)rnd.NextDouble() - 0.5f, (float)rnd.NextDouble() * 1.6f - 0.8f,
                        (float)rnd.NextDouble() - 0.5f) * 1.6f;
                    yay.transform.localRotation = Quaternion.Euler((float)rnd.NextDouble() * 10 - 5, 0, (float)rnd.NextDouble() * 10 - 5);
                    yay.AddComponent<MeshFilter>().sharedMesh = Sahiplen(kok, Modeller.Yay(yaricap, kalinlik, baslangic, aci, 14, 6));
                    yay.AddComponent<MeshRenderer>().sharedMaterial = Kaynak.Istasyon;

                    var damar = new GameObject("Damar"); damar.transform.SetParent(yay.transform, false);
                    damar.transform.localPosition = new Vector3(0, kalinlik * 0.92f, 0);
                    // The vein sits on top of the arc and covers its middle 76%. For a 50° arc it
                    // starts 6° in and spans 38°, stopping 6° short of the end.
                    damar.AddComponent<MeshFilter>().sharedMesh = Sahiplen(kok, Modeller.Yay(yaricap, kalinlik * 0.16f, baslangic + aci * 0.12f, aci * 0.76f, 12, 5));
                    var mr = damar.AddComponent<MeshRenderer>();
                    mr.sharedMaterial = Kaynak.Vurgu; mr.SetPropertyBlock(mpb);
                    // The next arc starts after this one plus a gap of 18–58 degrees. The angle is
                    // not wrapped, so it can run past 360.
                    baslangic += aci + 18f + (float)rnd.NextDouble() * 40f;
                }
                // Each ring gets its own random speed between -1 and 1 on Dondur.
                halka.AddComponent<Dondur>().Hiz = new Vector3(0, (float)rnd.NextDouble() * 2 - 1, 0);
            }
        }

        /// <summary>
        /// Draws the faction's banner as line arcs around a station. Faction 4 gets 3 arms, faction
        /// 3 gets 12, and all others get a single circle. Faction 2 gets a second, wider layer.
        /// </summary>
        static void TarafSancagi(Transform kok, Vector3 konum, byte taraf)
        {
            var renk = Renkler.Taraf(taraf);
            int kollar = taraf == 4 ? 3 : taraf == 3 ? 12 : 1;
            int haleSayisi = taraf == 2 ? 2 : 1;
            for (int katman = 0; katman < haleSayisi; katman++)
            {
                // The layers have radii 11.2 and 12.3.
                float r = 11.2f + katman * 1.1f;
                for (int k = 0; k < kollar; k++)
                {
                    var go = new GameObject("Sancak"); go.transform.SetParent(kok, false);
                    // Lifted 0.02, just above the 0.01 of the safe-zone ring drawn by Halka.
                    go.transform.position = konum + Vector3.up * 0.02f;
                    var l = go.AddComponent<LineRenderer>();
                    // Only the single-arm case is a closed loop. Separate arms stay open.
                    l.sharedMaterial = Kaynak.Cizgi; l.useWorldSpace = false; l.loop = kollar == 1;
                    float merkez = k * Mathf.PI * 2f / kollar;
                    // The arc span is a fraction of each arm's sector. With 3 arms it is 86% of
                    // 120°, about 103°. With 12 arms it is 50% of 30°, giving 15° arcs with 15°
                    // gaps.
                    float acik = Mathf.PI * 2f / kollar * (kollar == 3 ? 0.86f : kollar == 1 ? 1f : 0.5f);
                    // With 3 arms there are 64/3+2 = 23 points per arc; with 12 arms, 7 points.
                    int n = kollar == 1 ? 64 : Mathf.Max(4, 64 / kollar + 2);
                    l.positionCount = n;
                    for (int i = 0; i < n; i++)
                    {
                        // Open arcs divide by n-1 so the last point lands on the arc's end. The
                        // closed circle divides by n and lets the loop close the final step.
                        float a = merkez + acik * i / (kollar == 1 ? n : n - 1);
                        l.SetPosition(i, new Vector3(Mathf.Cos(a) * r, 0, Mathf.Sin(a) * r));
                    }
                    l.widthMultiplier = 0.22f;
                    l.startColor = l.endColor = renk * 0.85f;
                    // The two layers get opposite speeds on Dondur.
                    go.AddComponent<Dondur>().Hiz = new Vector3(0, katman == 0 ? 3f : -3f, 0);
                }
            }
        }

        /// <summary>
        /// Draws a thin closed circle of radius r, with 96 segments, in local space around merkez.
        /// </summary>
        static void Halka(Transform kok, Vector3 merkez, float r, Color renk)
        {
            var go = new GameObject("GuvenliBolge"); go.transform.SetParent(kok, false);
            go.transform.position = merkez + Vector3.up * 0.01f;
            var l = go.AddComponent<LineRenderer>(); l.sharedMaterial = Kaynak.Cizgi;
            l.useWorldSpace = false; l.loop = true; l.positionCount = 96;
            for (int i = 0; i < 96; i++)
            {
                float a = i * Mathf.PI * 2f / 96;
                l.SetPosition(i, new Vector3(Mathf.Cos(a) * r, 0, Mathf.Sin(a) * r));
            }
            l.widthMultiplier = 0.1f; l.startColor = l.endColor = renk;
        }

        // --- Parçalı model üretimi: gövde/kapı gerçek mesh, yardımcılar ilkel biçim ---

        static Transform Parca(Transform ebeveyn, Mesh m, Vector3 yer, Material mat, MaterialPropertyBlock mpb)
        {
            var go = new GameObject(m.name);
            go.transform.SetParent(ebeveyn, false);
            go.transform.localPosition = yer;
            go.AddComponent<MeshFilter>().sharedMesh = Sahiplen(ebeveyn, m);
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = mat;
            // The property block is optional. Without one, the material's own colors are used.
            if (mpb != null) mr.SetPropertyBlock(mpb);
            return go.transform;
        }

        /// <summary>
        /// Property block for ship-shader structures. It carries the faction tint and glow
        /// strength, and an edge color blended 40% toward the faction color.
        /// </summary>
        static MaterialPropertyBlock YapiMpb(Color taraf, float parlama)
        {
            var mpb = new MaterialPropertyBlock();
            mpb.SetColor("_TarafRengi", taraf);
            mpb.SetFloat("_ParlamaGucu", parlama);
            mpb.SetFloat("_KaplamaOlcek", 1.6f);
            mpb.SetFloat("_Metal", 0.55f);
            mpb.SetFloat("_Parlaklik", 0.55f);
            mpb.SetColor("_KenarRengi", Color.Lerp(new Color(0.3f, 0.45f, 0.7f), taraf, 0.4f) * 0.8f);
            return mpb;
        }

        /// <summary>
        /// Creates a child drawing a library model with the ship material. The mesh belongs to the
        /// model library, so it is not registered for destruction.
        /// </summary>
        static Transform ModelParcasi(Transform ebeveyn, string ad, ModelBilgisi b, MaterialPropertyBlock mpb)
        {
            var go = new GameObject(ad);
            go.transform.SetParent(ebeveyn, false);
            go.AddComponent<MeshFilter>().sharedMesh = b.Mesh;
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = Kaynak.Gemi;
            mr.SetPropertyBlock(mpb);
            return go.transform;
        }

        static void Istasyon(Transform kok, Vector3 konum, Color taraf)
        {
            // If either model or the ship material is missing, the station falls back to the
            // primitive-built version.
            var govde = ModelKutuphanesi.Al("Istasyon");
            var halka = ModelKutuphanesi.Al("IstasyonHalka");
            if (govde == null || halka == null || Kaynak.Gemi == null)
            {
                EskiIstasyon(kok, konum, taraf); return;
            }
            var kok2 = new GameObject("Istasyon").transform;
            kok2.SetParent(kok, false);
            // The station is sunk 1.4 below the given point.
            kok2.position = konum + Vector3.down * 1.4f;
            var mpb = YapiMpb(taraf, 2.8f);
            ModelParcasi(kok2, "Govde", govde, mpb).gameObject.AddComponent<Dondur>().Hiz = new Vector3(0, 1.5f, 0);
            // The body and the ring get opposite speeds on Dondur, with the ring faster.
            ModelParcasi(kok2, "Halka", halka, mpb).gameObject.AddComponent<Dondur>().Hiz = new Vector3(0, -5, 0);
            var isik = new GameObject("IstasyonIsigi").AddComponent<Light>();
            isik.transform.SetParent(kok2, false); isik.transform.localPosition = new Vector3(0, 7, 0);
            isik.type = LightType.Point; isik.color = Color.Lerp(taraf, Color.white, 0.3f);
            isik.range = 26; isik.intensity = 2.4f;
        }

        /// <summary>Eski ilkel parçalı hali — model yüklenemezse yedek.</summary>
        static void EskiIstasyon(Transform kok, Vector3 konum, Color taraf)
        {
            // Here the whole assembly is one group with a single speed on Dondur, instead of
            // separate spinning parts.
            var kok2 = new GameObject("Istasyon"); kok2.transform.SetParent(kok, false);
            kok2.transform.position = konum + Vector3.down * 1.5f;
            kok2.AddComponent<Dondur>().Hiz = new Vector3(0, 4, 0);
            var mpb = new MaterialPropertyBlock();
            mpb.SetColor("_BaseColor", taraf * 0.5f); mpb.SetColor("_EmissionColor", taraf * 2.5f);

            Parca(kok2.transform, Modeller.Silindir(2.2f, 2.6f, 3.2f, 12), Vector3.zero, Kaynak.Istasyon, null);
            Parca(kok2.transform, Modeller.Silindir(0.9f, 0.9f, 7f, 8), Vector3.zero, Kaynak.Istasyon, null);
            Parca(kok2.transform, Modeller.Simit(7.5f, 0.55f, 48, 8), Vector3.zero, Kaynak.Istasyon, null);
            // The glowing rings use the highlight material with the shared property block. Plain
            // hull parts pass null and keep their material colors.
            Parca(kok2.transform, Modeller.Simit(7.5f, 0.12f, 48, 6), new Vector3(0, 0.55f, 0), Kaynak.Vurgu, mpb);
            Parca(kok2.transform, Modeller.Simit(4.2f, 0.3f, 36, 6), new Vector3(0, -0.8f, 0), Kaynak.Istasyon, null);
            Parca(kok2.transform, Modeller.Simit(2.7f, 0.12f, 24, 6), new Vector3(0, 1.65f, 0), Kaynak.Vurgu, mpb);
            for (int i = 0; i < 6; i++)
            {
                // Kanat, merkezdeki silindirin gövdesine saplanmasın diye dışarı taşınıyor.
                var kanat = Parca(kok2.transform, Modeller.Kutu(new Vector3(0.35f, 0.3f, 5.2f)), Vector3.zero, Kaynak.Istasyon, null);
                kanat.localRotation = Quaternion.Euler(0, i * 60f, 0);
                // Rotating the offset by the spoke's own rotation pushes each of the six spokes
                // 4.9 units outward along its direction, at 60° steps.
                kanat.localPosition = kanat.localRotation * new Vector3(0, 0, 4.9f);
                var dugum = Parca(kok2.transform, Modeller.Kutu(new Vector3(0.6f, 0.12f, 0.6f)), Vector3.zero, Kaynak.Vurgu, mpb);
                // The nodes sit halfway between spokes, offset by 30°, on the outer ring's radius
                // of 7.5, slightly raised.
                dugum.localPosition = Quaternion.Euler(0, i * 60f + 30f, 0) * new Vector3(0, 0.62f, 7.5f);
            }
            var isik = new GameObject("IstasyonIsigi").AddComponent<Light>();
            isik.transform.SetParent(kok2.transform, false); isik.transform.localPosition = new Vector3(0, 5, 0);
            isik.type = LightType.Point; isik.color = taraf; isik.range = 22; isik.intensity = 3f;
        }

        /// <summary>
        /// Builds a gate at a world position. It uses the library frame model when available and a
        /// primitive ring with four blocks otherwise. A glowing center quad and a point light are
        /// added in both cases.
        /// </summary>
        static void Kapi(Transform kok, Vector3 konum, Color renk)
        {
            var go = new GameObject("Kapi"); go.transform.SetParent(kok, false);
            go.transform.position = konum;

            var kapi = ModelKutuphanesi.Al("Kapi");
            if (kapi != null && Kaynak.Gemi != null)
            {
                // Gerçek kapı modeli — bir halka; döndür
                var halka = ModelParcasi(go.transform, "Cerceve", kapi, YapiMpb(renk, 3.2f));
                halka.localPosition = Vector3.down * 0.15f;
                halka.localScale = Vector3.one * 0.95f;
                // The frame spins on Dondur, and the lowering and 95% scale fit it around the
                // center quad.
                halka.gameObject.AddComponent<Dondur>().Hiz = new Vector3(0, -8f, 0);
            }
            else
            {
                // Model yüklenemezse yedek — gerçek mesh'li halka + dört çubuk
                var mpb = new MaterialPropertyBlock();
                mpb.SetColor("_BaseColor", renk * 0.4f); mpb.SetColor("_EmissionColor", renk * 3);
                var halka = Parca(go.transform, Modeller.Simit(3.4f, 0.32f, 48, 8), Vector3.zero, Kaynak.Istasyon, null);
                halka.gameObject.AddComponent<Dondur>().Hiz = new Vector3(0, -10, 0);
                Parca(go.transform, Modeller.Simit(3.4f, 0.1f, 48, 6), new Vector3(0, 0.3f, 0), Kaynak.Vurgu, mpb);
                for (int i = 0; i < 4; i++)
                {
                    // The blocks are children of the spinning ring, so they turn with it. The thin
                    // glowing ring at 0.3 up is a sibling and does not.
                    var c = Parca(halka, Modeller.Kutu(new Vector3(0.5f, 0.5f, 1.1f)), Vector3.zero, Kaynak.Istasyon, null);
                    c.localRotation = Quaternion.Euler(0, i * 90f, 0);
                    c.localPosition = c.localRotation * new Vector3(0, 0, 3.5f);
                }
            }

            // Girdap — kapının ortasındaki parlak yüzey
            var girdap = GameObject.CreatePrimitive(PrimitiveType.Quad);
            UnityEngine.Object.Destroy(girdap.GetComponent<Collider>());
            girdap.name = "Girdap"; girdap.transform.SetParent(go.transform, false);
            // Rotating 90° about X lays the quad flat and facing up, 6.6 units across, filling the
            // gate's opening.
            girdap.transform.localRotation = Quaternion.Euler(90, 0, 0);
            girdap.transform.localScale = Vector3.one * 6.6f;
            var gMr = girdap.GetComponent<MeshRenderer>();
            gMr.sharedMaterial = Kaynak.Kapi;
            var gmpb = new MaterialPropertyBlock(); gmpb.SetColor("_BaseColor", renk * 0.9f);
            gMr.SetPropertyBlock(gmpb);
            gMr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            // The point light sits 3 above the gate in the gate color, with a range of 14.
            var isik = new GameObject("KapiIsigi").AddComponent<Light>();
            isik.transform.SetParent(go.transform, false); isik.transform.localPosition = new Vector3(0, 3, 0);
            isik.type = LightType.Point; isik.color = renk; isik.range = 14; isik.intensity = 2.2f;
        }
    }
}
