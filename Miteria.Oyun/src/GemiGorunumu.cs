/*
 * Builds and animates the visual for one networked scene object (a player ship, NPC, rock, crate
 * or mine) from a spawn message. Olustur creates the GameObject, copies the identity fields,
 * applies the message through Guncelle(NesneDogduMesaji) and then calls Kur. Kur picks a mine,
 * rock/crate or ship branch and creates the model, trigger collider, shield bubble, engine flames,
 * trails, emblem and halo as children. Each frame Guncelle(long, float) samples the server
 * movement, eases the transform toward it, turns and banks ships, and fades the hit, shield and
 * flame effects. A later message for a player whose class, paint or trail color changed destroys
 * every child and runs Kur again; escorts are rebuilt lazily from the frame update.
 */
using System.Collections.Generic;
using UnityEngine;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>Sahnedeki bir nesne (gemi / NPC / kaya / kutu / mayın): hedef konuma yumuşak gidiş,
    /// yönünde dönüş, yatış ve motor alevleri.</summary>
    public sealed class GemiGorunumu : MonoBehaviour
    {
        /// <summary>
        /// Server object id; it also seeds the rock and crate randomness and offsets every
        /// sine-based wobble, so objects of the same kind do not pulse in step.
        /// </summary>
        public int Id;
        public string Ad;
        /// <summary>
        /// In this class it only changes the GameObject name prefix chosen in Olustur.
        /// </summary>
        public bool Ben;
        public NesneTuru Tur;
        public bool Npc => Tur == NesneTuru.Npc;
        public bool Kaya => Tur == NesneTuru.Kaya;
        public bool Kutu => Tur == NesneTuru.Kutu;
        /// <summary>
        /// Gemi is true for both players and NPCs; these type checks choose Kur's build branch and
        /// the frame update's path.
        /// </summary>
        public bool Gemi => Tur == NesneTuru.Oyuncu || Tur == NesneTuru.Npc;
        public bool Mayin => Tur == NesneTuru.Mayin;
        /// <summary>
        /// Looks the class up on every read, and is false for NPCs even when their type has a glow
        /// color.
        /// </summary>
        public bool Premium => Tur == NesneTuru.Oyuncu && GemiSinifi.Bul(Sinif).Premium;
        public ushort Sinif;
        public byte Taraf;
        public byte Seviye;
        public int Govde, MaxGovde, Kalkan, MaxKalkan;
        /// <summary>
        /// Server movement segment; the frame update samples it for the target position and uses
        /// its start and end points for the heading.
        /// </summary>
        public HareketDurumu Hareket;
        public Color Renk;
        /// <summary>
        /// Size relative to a 3.1-unit reference length, so a 6.2-long hull gets 2; trail widths
        /// scale with it.
        /// </summary>
        public float Boy = 1f;
        /// <summary>
        /// Starts at -10 so that a new object reads as not recently hit; Vuruldu stamps the current
        /// time.
        /// </summary>
        public float SonHasarZamani = -10f;

        private Transform _model;
        /// <summary>
        /// _alevler and _izler are parallel arrays with one entry per engine nozzle, and Kur
        /// replaces both; mines and rocks get empty arrays, so the per-frame loops do nothing for
        /// them.
        /// </summary>
        private Transform[] _alevler;
        private TrailRenderer[] _izler;
        private MeshRenderer _kalkanKabarcik;
        /// <summary>
        /// Hull property block shared by the paint, the escorts, the mine pulse and the hit flash,
        /// so a value set for one purpose stays in the block for the next SetPropertyBlock.
        /// </summary>
        private MaterialPropertyBlock _mpb;
        /// <summary>
        /// Bright inner trails of premium player ships; Kur clears the list, the frame update
        /// toggles them with the main trails and clears them on a teleport.
        /// </summary>
        private readonly List<TrailRenderer> _cekirdekIzler = new List<TrailRenderer>();
        /// <summary>
        /// Width curves per side, built on first use and shared by every instance.
        /// </summary>
        private static AnimationCurve _izGokboru, _izDemirkapi, _izAycinar, _izBengutas;

        // İz biçimi, iz sahibinin ait olduğu tarafa göre.
        private static AnimationCurve IzEgrisi(byte taraf, out float sure, out float kalinlik)
        {
            // Returns the width curve and writes duration and width factors that IziBicimlendir
            // multiplies into the trail; side 1 and any side other than 2, 3 and 4 take the
            // default branch.
            switch (taraf)
            {
                case 2: // Demirkapı
                    sure = 0.75f; kalinlik = 1.5f;
                    return _izDemirkapi ?? (_izDemirkapi = new AnimationCurve(
                        new Keyframe(0f, 1f), new Keyframe(0.55f, 0.9f), new Keyframe(0.85f, 0.45f), new Keyframe(1f, 0f)));
                case 3: // Ayçınar
                    sure = 1f; kalinlik = 1.15f;
                    return _izAycinar ?? (_izAycinar = new AnimationCurve(
                        new Keyframe(0f, 0.35f), new Keyframe(0.22f, 1f), new Keyframe(0.6f, 0.5f), new Keyframe(1f, 0f)));
                case 4: // Bengütaş
                    sure = 1.1f; kalinlik = 1.05f;
                    // Eight keys alternating high and low give a beaded, pulsing trail width.
                    return _izBengutas ?? (_izBengutas = new AnimationCurve(
                        new Keyframe(0f, 1f), new Keyframe(0.12f, 0.35f), new Keyframe(0.26f, 0.85f),
                        new Keyframe(0.4f, 0.28f), new Keyframe(0.56f, 0.62f), new Keyframe(0.72f, 0.18f),
                        new Keyframe(0.86f, 0.36f), new Keyframe(1f, 0f)));
                default:
                    sure = 1.4f; kalinlik = 0.75f;
                    return _izGokboru ?? (_izGokboru = new AnimationCurve(
                        new Keyframe(0f, 1f), new Keyframe(0.2f, 0.55f), new Keyframe(1f, 0f)));
            }
        }

        /// <summary>
        /// Adjusts a trail whose base time and width Kur has already set, so it must run exactly
        /// once per trail; a second call would compound the factors.
        /// </summary>
        private void IziBicimlendir(TrailRenderer iz, Transform agiz, Color alevRengi, bool premium, int agizSayisi)
        {
            float sureCarpani, kalinlikCarpani;
            iz.widthCurve = IzEgrisi(Taraf, out sureCarpani, out kalinlikCarpani);
            // Example: a premium ship on the default branch with a base time of 1 s ends at 1 ×
            // 1.4 × 1.35 = 1.89 s, and a non-premium side-2 ship at 0.55 × 0.75 ≈ 0.41 s.
            iz.time *= sureCarpani * (premium ? 1.35f : 1f);
            // Example: a premium two-nozzle ship with Boy 1 starts at 0.24 / √2 ≈ 0.17, then ×
            // 0.75 × 1.25 ≈ 0.16 on the default branch.
            iz.widthMultiplier *= kalinlikCarpani * (premium ? 1.25f : 1f);
            iz.numCapVertices = 2;

            // Side 4 ships with no bought trail color and no premium get a gradient from the flame
            // color to a warm gold, with alpha falling from 0.9 to 0; it replaces the start and
            // end colors that Kur set.
            if (Taraf == 4 && IzRengi == 0 && !premium)
            {
                Gradient g = new Gradient();
                Color k2 = new Color(0.95f, 0.8f, 0.45f);
                g.SetKeys(
                    new[] { new GradientColorKey(alevRengi, 0f), new GradientColorKey(Color.Lerp(alevRengi, k2, 0.7f), 0.6f), new GradientColorKey(k2, 1f) },
                    new[] { new GradientAlphaKey(0.9f, 0f), new GradientAlphaKey(0.6f, 0.6f), new GradientAlphaKey(0f, 1f) });
                iz.colorGradient = g;
            }

            // The extra core trail exists only on premium ships and is skipped at effect quality
            // 0.
            if (!premium || Ayarlar.EfektKalitesi == 0) return;

            // The core is a child of the nozzle, so it follows the same point as the main trail
            // and is destroyed with the model on a rebuild.
            GameObject cekG = new GameObject("IzCekirdek");
            cekG.transform.SetParent(agiz, false);
            TrailRenderer cek = cekG.AddComponent<TrailRenderer>();
            cek.sharedMaterial = Kaynak.Cizgi;
            // The core is shorter and thinner than the already adjusted main trail: 1.89 s becomes
            // about 1.32 s, and its width is 38 %.
            cek.time = iz.time * 0.7f;
            cek.widthMultiplier = iz.widthMultiplier * 0.38f;
            cek.widthCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            cek.minVertexDistance = 0.2f;
            // Mixed 75 % toward white and scaled by 1.6, so the core reads hotter than the outer
            // trail; the end color keeps the hue at zero alpha.
            Color b = Color.Lerp(alevRengi, Color.white, 0.75f) * 1.6f;
            cek.startColor = b;
            cek.endColor = new Color(b.r, b.g, b.b, 0f);
            cek.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            // Starts off like the main trails; the frame update enables emission only while the
            // ship moves.
            cek.emitting = false;
            _cekirdekIzler.Add(cek);
        }

        /// <summary>Gemi ambleminin geometrisi (model-uzayı, taraf rengine boyanacak): çift ok
        /// Gökboru, çizgiler Demirkapı, yay Ayçınar, Z Bengütaş.</summary>
        private void AmblemKur(Bounds b, bool premium)
        {
            // Oyuncu tarafı olmayan nesne amblemsiz kalır.
            if (!Taraflar.OyuncuTarafi(Taraf)) return;
            // Works in model space from the mesh bounds, before the model scale is applied; bo is
            // length along Z and gen is width along X, and flat or empty bounds produce no emblem.
            float bo = b.size.z, gen = b.size.x;
            if (bo < 0.01f || gen < 0.01f) return;
            // Raised 0.02 above the top of the hull so the lines sit on the deck instead of inside
            // it.
            float ustY = b.max.y + 0.02f;
            // Example: width 2.8 and length 3.1 give r = min(0.364, 0.31) = 0.31, cz 0.434 behind
            // the centre, and a thickness of max(0.018, 0.0496) = 0.0496.
            float r = Mathf.Min(gen * 0.13f, bo * 0.1f);
            float cz = b.center.z - bo * 0.14f;
            // The side color is pushed above 1 for an emissive look, and premium ships are
            // brighter.
            Color ren = Renk * (premium ? 2.6f : 2.1f);
            float inc = Mathf.Max(0.018f, r * 0.16f);
            // Every shape goes through Cizgi; side 4 and any other side that OyuncuTarafi accepts
            // take the default Z shape.
            switch (Taraf)
            {
                case 1: // Gökboru: çift ok
                    Cizgi("Amblem0", ren, inc, new Vector3(-r, ustY, cz - r * 0.2f), new Vector3(0f, ustY, cz + r * 0.8f), new Vector3(r, ustY, cz - r * 0.2f));
                    Cizgi("Amblem1", ren * 0.8f, inc, new Vector3(-r, ustY, cz - r * 1.1f), new Vector3(0f, ustY, cz - r * 0.1f), new Vector3(r, ustY, cz - r * 1.1f));
                    break;
                case 2: // Demirkapı
                    Cizgi("Amblem0", ren, inc * 1.3f, new Vector3(-r, ustY, cz + r * 0.6f), new Vector3(r, ustY, cz + r * 0.6f));
                    Cizgi("Amblem1", ren, inc * 1.3f, new Vector3(-r, ustY, cz - r * 0.6f), new Vector3(r, ustY, cz - r * 0.6f));
                    Cizgi("Amblem2", ren * 0.85f, inc, new Vector3(0f, ustY, cz + r * 0.6f), new Vector3(0f, ustY, cz - r * 0.6f));
                    break;
                case 3: // Ayçınar
                {
                    // Eleven points sweep from -115° to 115° around a centre 0.2r behind cz, which
                    // leaves a 130° gap at the back; angle 0 lands at the front, at z = cz + 0.8r.
                    Vector3[] ark = new Vector3[11];
                    for (int a = 0; a <= 10; a++)
                    {
                        float t = Mathf.Lerp(-115f, 115f, a / 10f) * Mathf.Deg2Rad;
                        ark[a] = new Vector3(Mathf.Sin(t) * r, ustY, cz - r * 0.2f + Mathf.Cos(t) * r);
                    }
                    Cizgi("Amblem0", ren, inc * 1.1f, ark);
                    break;
                }
                default: // Bengütaş: Z
                    Cizgi("Amblem0", ren, inc, new Vector3(-r * 0.75f, ustY, cz + r * 0.9f), new Vector3(-r * 0.75f, ustY, cz - r * 0.9f));
                    Cizgi("Amblem1", ren, inc, new Vector3(0f, ustY, cz + r * 0.55f), new Vector3(0f, ustY, cz - r * 0.9f));
                    Cizgi("Amblem2", ren, inc, new Vector3(r * 0.75f, ustY, cz + r * 0.9f), new Vector3(r * 0.75f, ustY, cz - r * 0.35f));
                    Cizgi("Amblem3", ren * 0.8f, inc * 0.8f, new Vector3(-r * 1.05f, ustY, cz - r * 0.25f), new Vector3(r * 1.05f, ustY, cz + r * 0.3f));
                    break;
            }
        }

        /// <summary>Bir amblem parçası: model-uzayı noktalarından (x, y, z) çizgi.</summary>
        private void Cizgi(string ad, Color renk, float kalinlik, params Vector3[] noktalar)
        {
            // The line is a child of the model, so it inherits the model's scale and bank.
            GameObject cG = new GameObject(ad);
            cG.transform.SetParent(_model, false);
            LineRenderer cLr = cG.AddComponent<LineRenderer>();
            cLr.sharedMaterial = Kaynak.Cizgi;
            cLr.useWorldSpace = false;
            cLr.alignment = LineAlignment.TransformZ;
            // The 90° turn about X and the (x, z, -y) point layout cancel out, since the rotation
            // maps (x, z, -y) back to (x, y, z); the points land where given, and TransformZ
            // alignment lays the ribbon flat on the deck instead of turning it toward the camera.
            cG.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            cLr.positionCount = noktalar.Length;
            for (int a = 0; a < noktalar.Length; a++)
                cLr.SetPosition(a, new Vector3(noktalar[a].x, noktalar[a].z, -noktalar[a].y));
            cLr.widthMultiplier = kalinlik;
            cLr.numCapVertices = 3;
            cLr.numCornerVertices = 3;
            cLr.startColor = cLr.endColor = renk;
            cLr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            cLr.receiveShadows = false;
        }

        // ------------------------------------------------------------ Görünüm

        /// <summary>0xRRGGBB'yi renge çevirir.</summary>
        public static Color RgbRenk(uint rgb)
        {
            // Reads the three low bytes as red, green and blue over 255, with alpha 1; for
            // example, 0xFF8000 gives (1, 0.502, 0).
            return new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f);
        }

        /// <summary>Mağaza ürününün rengi; ürün yoksa ya da bilinmiyorsa null.</summary>
        private static Color? UrunRengi(ushort no)
        {
            // Product number 0 means no product and skips the shop lookup.
            MagazaUrunu u = no == 0 ? null : Magaza.Urun(no);
            return u != null ? (Color?)RgbRenk(u.Renk) : null;
        }

        /// <summary>
        /// Laser color comes from the bought product, otherwise from the side color.
        /// </summary>
        public Color LazerRenk => UrunRengi(LazerRengi) ?? Renk;

        /// <summary>
        /// Updated each frame only on the ship path; mines, rocks and crates return before it is
        /// set.
        /// </summary>
        public bool Hareketli { get; private set; }
        public NpcTuru NpcTuru => Npc ? NpcTuru.Bul(Sinif) : null;
        /// <summary>
        /// Muzzle point 45 % of the length ahead of the centre and 0.1 up; with the default 3.1
        /// length that is about 1.4 units forward.
        /// </summary>
        public Vector3 Namlu => transform.position + transform.forward * Uzunluk * 0.45f + Vector3.up * 0.1f;
        /// <summary>
        /// Uzunluk and Genislik are the world-space length and width after scaling; Kur overwrites
        /// these defaults.
        /// </summary>
        public float Uzunluk = 3.1f;
        public float Genislik = 2.8f;
        /// <summary>
        /// Makes the first frame snap to the sampled position instead of easing in from the spawn
        /// point.
        /// </summary>
        private bool _ilk = true;

        /// <summary>
        /// Identity fields are set before Guncelle, so while _model is still null Guncelle only
        /// copies data; Kur then builds the visuals from Boya, IzRengi, Sinif and Taraf.
        /// </summary>
        public static GemiGorunumu Olustur(NesneDogduMesaji m, bool ben, Transform ebeveyn)
        {
            GameObject go = new GameObject((ben ? "Ben_" : m.NesneTuru == NesneTuru.Npc ? "Npc_" : "Gemi_") + m.Ad);
            go.transform.SetParent(ebeveyn, false);
            GemiGorunumu g = go.AddComponent<GemiGorunumu>();
            g.Id = m.Id;
            g.Ben = ben;
            g.Tur = m.NesneTuru;
            g.Sinif = m.Sinif;
            g.Taraf = m.Taraf;
            g.Guncelle(m);
            g.Kur();
            return g;
        }

        /// <summary>
        /// Never null after Guncelle, which replaces a null tag with an empty string.
        /// </summary>
        public string KlanEtiketi = "";

        /// <summary>
        /// Copies a spawn or refresh message onto the view; Sinif changes only inside the rebuild
        /// branch below, and Taraf is never copied here.
        /// </summary>
        public void Guncelle(NesneDogduMesaji m)
        {
            Ad = m.Ad;
            Seviye = m.Seviye;
            Hareket = m.Hareket;
            Govde = m.Govde;
            MaxGovde = m.MaxGovde;
            Kalkan = m.Kalkan;
            MaxKalkan = m.MaxKalkan;
            Eslikci = m.Eslikci;
            Dizilim = m.Dizilim;
            KlanEtiketi = m.KlanEtiketi ?? "";
            Oncu = m.Oncu;
            LazerRengi = m.LazerRengi;
            // Compared before the new values overwrite them. In the condition below, | binds
            // tighter than &&, so a rebuild needs an existing model, a player object, and a change
            // of class, paint or trail color.
            bool boyaDegismis = Boya != m.Boya || IzRengi != m.IzRengi;
            Boya = m.Boya;
            IzRengi = m.IzRengi;
            // Sınıf / boya değişmişse görünüm yeniden kurulur (eşlikçi + renk).
            if (_model != null && Sinif != m.Sinif | boyaDegismis && Tur == NesneTuru.Oyuncu)
            {
                // Destroying every child removes the model, shield bubble, flames, trails, emblem,
                // halo and escorts. Resetting the count marker to 255 makes the next frame update
                // build the escorts again.
                Sinif = m.Sinif;
                foreach (Transform c in transform) Destroy(c.gameObject);
                _hale = null;
                // Kur adds a new trigger collider, so the old one is removed first and two do not
                // stack.
                SphereCollider sc = GetComponent<SphereCollider>();
                if (sc != null) Destroy(sc);
                _eslikciler = new Transform[0];
                _kurulanEslikci = 255;
                Kur();
            }
        }

        /// <summary>
        /// Points 0.4 ahead of each live escort; destroyed ones are skipped.
        /// </summary>
        public IEnumerable<Vector3> EslikciKonumlari()
        {
            foreach (Transform t in _eslikciler)
                if (t != null) yield return t.position + t.forward * 0.4f;
        }
        /// <summary>
        /// Escort count from the message; EslikcileriKur creates this many children.
        /// </summary>
        public byte Eslikci;
        /// <summary>Eşlikçi filosunun dizilimi.</summary>
        public byte Dizilim;
        /// <summary>Eşlikçi gemiler — bu gemiye bağlı çocuk modeller; sayı ya da dizilim
        /// değişince yeniden kurulurlar.</summary>
        private Transform[] _eslikciler = new Transform[0];
        /// <summary>
        /// 255 serves as the "not built" marker; Guncelle resets the count marker to it to force a
        /// rebuild.
        /// </summary>
        private byte _kurulanEslikci = 255;
        private byte _kurulanDizilim = 255;

        /// <summary>Eşlikçi i'nin (n'li filonun) gemiye göre yerel mevzi noktası.</summary>
        private Vector3 EslikciYeri(int i, int n, float zaman)
        {
            // Returns a local offset that the frame update converts with TransformPoint; the byte
            // is cast straight to the formation enum, and any unlisted value uses the scattered
            // default.
            float uz = Uzunluk, gen = Genislik;
            switch ((Miteria.Ortak.Dizilim)Dizilim)
            {
                case Miteria.Ortak.Dizilim.Kama: // Çekik: arkada kademeli köşeler.
                    // Wedge: even indices go right and odd ones left, each pair one step further
                    // out and back. With width 2.8 and length 3.1, escort 0 sits at (2.16, 0.3,
                    // -1.57).
                    int kade = i / 2 + 1;
                    return new Vector3((i % 2 == 0 ? 1 : -1) * (gen * 0.45f + kade * 0.9f), 0.3f, -uz * 0.15f - kade * 1.1f);
                case Miteria.Ortak.Dizilim.KalkanHalkasi: // Çember: yavaş dönen çember.
                    // Ring: slots are evenly spaced by index and rotate at 1.2 rad/s; with length
                    // 3.1 the radius is 3.1 × 0.75 + 0.6 = 2.925.
                    float aci = (i / (float)n) * Mathf.PI * 2f + zaman * 1.2f;
                    float r = Mathf.Max(uz, gen) * 0.75f + 0.6f;
                    return new Vector3(Mathf.Cos(aci) * r, 0.35f, Mathf.Sin(aci) * r);
                case Miteria.Ortak.Dizilim.Kuyruk: // Çift: tam arkada, küçük salınım.
                    // Tail: a single file behind the ship, each escort 1.2 further back, swaying
                    // ±0.3 sideways with a phase per index.
                    return new Vector3(Mathf.Sin(zaman * 2f + i) * 0.3f, 0.25f, -uz * 0.6f - (i + 1) * 1.2f);
                default: // Dağınık
                    // Scattered: a slower orbit whose radius and height wobble per index; n is
                    // never zero here because the caller loops over existing escorts.
                    float aci2 = (i / (float)n) * Mathf.PI * 2f + zaman * 0.6f;
                    float r2 = Mathf.Max(uz, gen) * 0.65f + 0.5f + Mathf.Sin(zaman * 1.7f + i) * 0.25f;
                    return new Vector3(Mathf.Cos(aci2) * r2, 0.4f + Mathf.Sin(zaman * 2.3f + i) * 0.15f, Mathf.Sin(aci2) * r2);
            }
        }
        private void EslikcileriKur()
        {
            // Cheap exit on most frames; the escorts are rebuilt only when the count or the
            // formation differs from what was last built.
            if (_kurulanEslikci == Eslikci && _kurulanDizilim == Dizilim) return;
            foreach (Transform t in _eslikciler) if (t != null) Destroy(t.gameObject);
            _kurulanEslikci = Eslikci;
            _kurulanDizilim = Dizilim;
            // Without an escort model the slots are still created as empty transforms, so
            // positioning and EslikciKonumlari keep working.
            ModelBilgisi em = ModelKutuphanesi.Al("Eslikci");
            _eslikciler = new Transform[Eslikci];
            for (int i = 0; i < Eslikci; i++)
            {
                GameObject egv = new GameObject("Eslikci" + i);
                // Parented to the ship root, not the model, so escorts are not scaled or banked
                // with the hull; the frame update drives their world pose.
                egv.transform.SetParent(transform, false);
                if (em != null)
                {
                    egv.AddComponent<MeshFilter>().sharedMesh = em.Mesh;
                    MeshRenderer mr = egv.AddComponent<MeshRenderer>();
                    mr.sharedMaterial = Kaynak.Gemi;
                    // Escorts get the hull block, so they carry the same paint values as the main
                    // model.
                    mr.SetPropertyBlock(_mpb); // ana görünümle aynı boya
                }
                egv.transform.localScale = Vector3.one * 0.9f;
                _eslikciler[i] = egv.transform;
            }
        }

        /// <summary>
        /// Must only run on a new or emptied object, because it appends children and a collider
        /// without removing old ones. Mines and rocks or crates take their own branches and return
        /// early. Ships use a signed model when one exists, otherwise the coded model, then get the
        /// collider, shield bubble, flames with trails, emblem and halo.
        /// </summary>
        private void Kur()
        {
            Renk = Renkler.Taraf(Taraf);
            GameObject modelG = new GameObject("Model");
            modelG.transform.SetParent(transform, false);
            _model = modelG.transform;
            MeshFilter mf = modelG.AddComponent<MeshFilter>();
            MeshRenderer mr = modelG.AddComponent<MeshRenderer>();
            _govdeR = mr;
            _mpb = new MaterialPropertyBlock();
            // Birth time drives the mine arming delay in the frame update.
            _dogumZamani = Time.time;
            _cekirdekIzler.Clear();

            if (Mayin) { MayinKur(mf, mr); return; }
            if (Kaya || Kutu) { BasitKur(mf, mr); return; }

            GemiSinifi sinif = Npc ? null : GemiSinifi.Bul(Sinif);
            NpcTuru nt = Npc ? NpcTuru : null;
            // Model key: NPCs use their type's model number, or the class number when the type is
            // unknown; players use their class's model number.
            ModelBilgisi imzali = ModelKutuphanesi.Al(Npc ? "Npc" + (nt != null ? nt.ModelNo : Sinif) : "Gemi" + sinif.ModelNo);
            Vector3[] agizlar;
            // g is the uniform model scale; premium comes only from the player class.
            float g = sinif != null ? sinif.Olcek : 1f;
            bool premium = sinif != null && sinif.Premium;
            if (imzali != null && Kaynak.Gemi != null)
            {
                mf.sharedMesh = imzali.Mesh;
                mr.sharedMaterial = Kaynak.Gemi;
                // For NPCs, g is recomputed so the model length matches the type's length: a type
                // length of 6 on a 2-long model gives g = 3, and a missing type defaults to 3
                // units.
                if (Npc)
                {
                    // NPC modeli türün boyuna göre ölçeklenir.
                    g = (nt != null ? nt.Boy : 3f) / Mathf.Max(0.1f, imzali.Uzunluk);
                }
                // Premium geminin kendi parıltısı; yoksa beyaz.
                Color isil = premium && sinif.Parlama != 0 ? RgbRenk(sinif.Parlama) : Color.white;
                // World length and width are the model's measured size times g, so the collider,
                // the shield and the escort spacing follow the real hull.
                Uzunluk = imzali.Uzunluk * g;
                Genislik = imzali.Genislik * g;
                agizlar = imzali.Agizlar;
                // Boyama (Magaza): ürün rengi, yoksa taraf rengi.
                if (Npc)
                {
                    // NPCs with a glow color use it with a stronger glow, others the dark palette;
                    // _KaplamaOlcek 0 turns that layer off, and _Damar is set only here.
                    bool pN = nt != null && nt.Parlama != 0;
                    _mpb.SetColor("_TarafRengi", pN ? RgbRenk(nt.Parlama) : Renkler.Karanlik);
                    _mpb.SetFloat("_ParlamaGucu", pN ? 4.4f : 3.2f);
                    _mpb.SetFloat("_KaplamaOlcek", 0f);
                    _mpb.SetFloat("_Metal", 0.25f); _mpb.SetFloat("_Parlaklik", 0.85f);
                    _mpb.SetColor("_KenarRengi", pN
                        ? Color.Lerp(new Color(0.7f, 0.12f, 0.45f), RgbRenk(nt.Parlama), 0.6f)
                        : new Color(0.7f, 0.12f, 0.45f));
                    _mpb.SetFloat("_Nabiz", 1f);
                    _mpb.SetColor("_Ton", new Color(1.1f, 0.85f, 1.2f));
                    _mpb.SetFloat("_Damar", 1f);
                }
                else
                {
                    // A known paint product's color replaces the side color; a product tone, when
                    // set, overrides the tint in both the premium and the normal branch.
                    MagazaUrunu u = Boya != 0 ? Magaza.Urun(Boya) : null;
                    Color taram = u != null ? RgbRenk(u.Renk) : Renk;
                    if (premium)
                    {
                        // Premium mixes the paint 55 % toward the class glow and raises the glow
                        // and coverage values.
                        _mpb.SetColor("_TarafRengi", Color.Lerp(taram, isil, 0.55f));
                        _mpb.SetFloat("_ParlamaGucu", 4.6f);
                        _mpb.SetFloat("_KaplamaOlcek", 3.2f);
                        _mpb.SetFloat("_Nabiz", 0.7f);
                        _mpb.SetColor("_KenarRengi", isil * 0.9f);
                        _mpb.SetColor("_Ton", u != null && u.Ton != 0 ? RgbRenk(u.Ton) * 1.3f : Color.Lerp(Color.white, isil, 0.18f) * 1.15f);
                    }
                    else
                    {
                        _mpb.SetColor("_TarafRengi", taram);
                        _mpb.SetFloat("_ParlamaGucu", 3f);
                        _mpb.SetFloat("_KaplamaOlcek", 2.4f);
                        _mpb.SetColor("_KenarRengi", Color.Lerp(new Color(0.35f, 0.55f, 0.9f), taram, 0.35f));
                        _mpb.SetColor("_Ton", u != null && u.Ton != 0 ? RgbRenk(u.Ton) * 1.3f : Color.white);
                    }
                }
                mr.SetPropertyBlock(_mpb);
            }
            else
            {
                // İmzalı model yoksa kodla üretilen model kullanılır.
                mf.sharedMesh = Npc ? GemiModeli.Npc(Sinif) : GemiModeli.Mesh;
                // The coded fallback model has two materials, and the block with base and emission
                // colors goes only to material index 1, the accent.
                mr.sharedMaterials = Npc ? new[] { Kaynak.KaraGovde, Kaynak.Vurgu } : new[] { Kaynak.Govde, Kaynak.Vurgu };
                Color k = Npc ? Renkler.Karanlik : Renk;
                _mpb.SetColor("_BaseColor", k * 0.6f);
                _mpb.SetColor("_EmissionColor", k * 2.6f);
                mr.SetPropertyBlock(_mpb, 1);
                // Fallback scale: NPC type length over the 3.1 reference; for players, 12 % more
                // per model number above 1, times the class scale. Model 3 at scale 1 gives 1.24,
                // a length of about 3.84.
                g = Npc ? (nt != null ? nt.Boy / 3.1f : 1) : (1f + (sinif.ModelNo - 1) * 0.12f) * sinif.Olcek;
                Uzunluk = 3.1f * g;
                Genislik = 2.8f * g;
                // NPCs get a single nozzle 1.1 behind the centre.
                agizlar = Npc ? new[] { new Vector3(0, 0, -1.1f) } : GemiModeli.MotorAgizlari;
            }
            // Boy is the length over 3.1, so the reference hull gives 1.
            _model.localScale = Vector3.one * g;
            Boy = Uzunluk / 3.1f;

            SphereCollider sp = gameObject.AddComponent<SphereCollider>();
            // The trigger sphere covers half the larger dimension, with a floor of 1.4: a 6-long
            // hull gets 3.
            sp.radius = Mathf.Max(1.4f, Mathf.Max(Uzunluk, Genislik) * 0.5f);
            sp.isTrigger = true;

            // Kalkan küresi
            GameObject k2 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            // The primitive comes with its own collider, which is removed so that only the trigger
            // sphere reacts.
            Destroy(k2.GetComponent<Collider>());
            k2.name = "Kalkan";
            k2.transform.SetParent(transform, false);
            // A flattened ellipsoid slightly wider and longer than the hull and half the smaller
            // dimension tall; it stays hidden until the shield glow is above 0.01.
            k2.transform.localScale = new Vector3(Genislik * 1.15f, Mathf.Min(Uzunluk, Genislik) * 0.5f, Uzunluk * 1.2f);
            _kalkanKabarcik = k2.GetComponent<MeshRenderer>();
            _kalkanKabarcik.sharedMaterial = Kaynak.Kalkan;
            _kalkanKabarcik.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            _kalkanKabarcik.enabled = false;

            // Motor alevleri + izleri
            _alevler = new Transform[agizlar.Length];
            // One flame and one trail per nozzle, all sharing a single color block.
            _izler = new TrailRenderer[agizlar.Length];
            MaterialPropertyBlock mpb = new MaterialPropertyBlock();
            // Flame color: NPCs use the dark palette; players use the bought trail color, else the
            // premium class glow, else the side color, then move 25 % toward white.
            Color alevRengi = Npc ? Renkler.Karanlik
                : Color.Lerp(UrunRengi(IzRengi) ?? (premium && sinif.Parlama != 0 ? RgbRenk(sinif.Parlama) : Renk), Color.white, 0.25f);
            mpb.SetColor("_BaseColor", alevRengi * 1.8f);
            for (int i = 0; i < agizlar.Length; i++)
            {
                GameObject ag = new GameObject("Alev" + i);
                ag.transform.SetParent(_model, false);
                ag.transform.localPosition = agizlar[i];
                ag.AddComponent<MeshFilter>().sharedMesh = GemiModeli.Alev;
                MeshRenderer ar = ag.AddComponent<MeshRenderer>();
                ar.sharedMaterial = Kaynak.Parilti;
                ar.SetPropertyBlock(mpb);
                ar.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                _alevler[i] = ag.transform;

                TrailRenderer iz = ag.AddComponent<TrailRenderer>();
                iz.sharedMaterial = Kaynak.Cizgi;
                iz.time = Npc ? 0.35f : (premium ? 1f : 0.55f);
                // Per-nozzle width shrinks with the square root of the nozzle count, divided by no
                // less than 0.5: four nozzles on a normal ship with Boy 1 give 0.16 / 2 = 0.08
                // each.
                iz.widthMultiplier = (premium ? 0.24f : 0.16f) * Boy / Mathf.Max(0.5f, Mathf.Sqrt(agizlar.Length));
                iz.widthCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
                iz.minVertexDistance = 0.2f;
                iz.startColor = alevRengi * 0.9f;
                iz.endColor = new Color(alevRengi.r, alevRengi.g, alevRengi.b, 0f);
                iz.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                // Emission starts off; the frame update turns it on only while the ship moves, so
                // parked ships leave no trail.
                iz.emitting = false;
                _izler[i] = iz;
                // İz biçimi ve çekirdek yalnız oyuncu gemilerinde.
                if (!Npc) IziBicimlendir(iz, ag.transform, alevRengi, premium, agizlar.Length);
            }

            // The emblem is placed from the mesh's own bounds, so it scales with the model.
            if (!Npc && mf.sharedMesh != null) AmblemKur(mf.sharedMesh.bounds, premium);

            // The premium halo takes the class glow when set, otherwise the side color.
            if (premium) HaleKur(sinif.Parlama != 0 ? RgbRenk(sinif.Parlama) : Renk);
        }

        /// <summary>Premium geminin altında dönen açık yay.</summary>
        private void HaleKur(Color renk)
        {
            // A root child rather than a model child, so the halo ignores bank and scale; the
            // frame update spins it about Y.
            GameObject halG = new GameObject("PremiumHale");
            halG.transform.SetParent(transform, false);
            halG.transform.localPosition = new Vector3(0f, -0.25f, 0f);
            _hale = halG.AddComponent<LineRenderer>();
            _hale.sharedMaterial = Kaynak.Cizgi;
            _hale.useWorldSpace = false;
            _hale.loop = false;
            _hale.widthMultiplier = 0.07f;
            _hale.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            // Thirty points over 1.55π radians (279°) leave an open gap, and the color fades to
            // zero alpha along the arc; the radius is 0.72 of the larger dimension, 2.232 for a
            // 3.1 hull.
            _hale.positionCount = 30;
            float r = Mathf.Max(Uzunluk, Genislik) * 0.72f;
            for (int i = 0; i < 30; i++)
            {
                float a = i / 29f * Mathf.PI * 1.55f;
                _hale.SetPosition(i, new Vector3(Mathf.Cos(a) * r, 0, Mathf.Sin(a) * r));
            }
            _hale.startColor = renk * 1.8f;
            _hale.endColor = new Color(renk.r, renk.g, renk.b, 0f);
        }

        // ------------------------------------------------------------ Görünüm (mayın/kaya/kutu)

        /// <summary>Mayının sahiplik halkası: kendi tarafının mayını taraf renginde düz
        /// halka, başkasınınki düşman renginde dalgalı halka.</summary>
        private void MayinSahiplikHalkasi()
        {
            // Ownership compares the mine's side with the local player's side; with no game
            // manager, every mine counts as foreign.
            OyunYoneticisi y = OyunYoneticisi.O;
            bool kendiMayini = y != null && Taraf == y.BenimTaraf;
            Color r = kendiMayini ? Renkler.Taraf(Taraf) : new Color(1f, 0.28f, 0.22f);
            const int n = 32;
            GameObject hG = new GameObject("SahiplikHalkasi");
            hG.transform.SetParent(transform, false);
            LineRenderer d = hG.AddComponent<LineRenderer>();
            d.sharedMaterial = Kaynak.Cizgi;
            d.useWorldSpace = false;
            d.loop = false;
            d.widthMultiplier = 0.06f;
            d.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            // Loop is off, so the last of the 33 points repeats angle 2π to close the ring by
            // hand.
            d.positionCount = n + 1;
            float yaricap = 0.62f;
            for (int k = 0; k <= n; k++)
            {
                float a = k / (float)n * Mathf.PI * 2f;
                // Foreign mines: the radius grows with |sin 2a| by up to 22 %, giving four bulges
                // between 0.62 and about 0.76.
                float rk = kendiMayini ? yaricap : yaricap * (1f + 0.22f * Mathf.Abs(Mathf.Sin(a * 2f)));
                d.SetPosition(k, new Vector3(Mathf.Cos(a) * rk, 0.03f, Mathf.Sin(a) * rk));
            }
            d.startColor = d.endColor = r * 2.2f;
        }

        private void MayinKur(MeshFilter mf, MeshRenderer mr)
        {
            // The mine color comes from the munition definition for this class number; a missing
            // definition or a color of 0 uses a red-orange default.
            MuhimmatTanimi tn = MuhimmatTanimi.Bul(Sinif);
            _mayinRenk = tn != null && tn.Renk != 0 ? RgbRenk(tn.Renk) : new Color(1f, 0.4f, 0.3f);
            mf.sharedMesh = MayinModeli();
            mr.sharedMaterial = Kaynak.Parilti;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            _mpb.SetColor("_BaseColor", _mayinRenk * 1.6f);
            mr.SetPropertyBlock(_mpb);
            // Initial scale only; the frame update overwrites it with the pulse value.
            _model.localScale = Vector3.one * 0.55f;
            Uzunluk = Genislik = 0.8f;
            Boy = 0.3f;
            // Empty flame and trail arrays make the shared loops do nothing; mines get no collider
            // here.
            _alevler = new Transform[0];
            _izler = new TrailRenderer[0];
            GameObject hG = new GameObject("TetikHalkasi");
            hG.transform.SetParent(transform, false);
            // For mines, _hale holds the trigger ring, and the mine branch of the frame update
            // drives its color; the halo spin applies only to player objects.
            _hale = hG.AddComponent<LineRenderer>();
            _hale.sharedMaterial = Kaynak.Cizgi;
            _hale.useWorldSpace = false;
            _hale.loop = true;
            _hale.widthMultiplier = 0.04f;
            _hale.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            _hale.positionCount = 36;
            // A closed ring of radius 2.6 at ground level, 36 points 10° apart.
            float yaricap = 2.6f;
            for (int i = 0; i < 36; i++)
            {
                float a = i * (Mathf.PI * 2f / 36f);
                _hale.SetPosition(i, new Vector3(Mathf.Cos(a) * yaricap, 0.02f, Mathf.Sin(a) * yaricap));
            }
            MayinSahiplikHalkasi();
        }

        /// <summary>Mayın modeli: küre, altı ana diken, dört çapraz diken ve bir simit.</summary>
        private static Mesh _mayinMesh;
        /// <summary>
        /// Built once and cached in a static field, so every mine shares the same mesh.
        /// </summary>
        private static Mesh MayinModeli()
        {
            if (_mayinMesh != null) return _mayinMesh;
            List<CombineInstance> parcalar = new List<CombineInstance>();
            parcalar.Add(new CombineInstance { mesh = Modeller.Kure(24), transform = Matrix4x4.Scale(Vector3.one * 0.62f) });
            Mesh diken = Modeller.Silindir(0.085f, 0f, 0.34f, 8);
            // Six spikes along the ± axes, each turned from up to its direction and pushed 0.42
            // out.
            foreach (Vector3 yon in new[] { Vector3.up, -Vector3.up, -Vector3.right, Vector3.right, Vector3.forward, -Vector3.forward })
                parcalar.Add(new CombineInstance { mesh = diken, transform = Matrix4x4.TRS(yon * 0.42f, Quaternion.FromToRotation(Vector3.up, yon), Vector3.one) });
            for (int i = 0; i < 4; i++)
            {
                // Four smaller spikes at 45°, 135°, 225° and 315° in the horizontal plane.
                float a = (45f + i * 90f) * Mathf.Deg2Rad;
                Vector3 yon = new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a));
                parcalar.Add(new CombineInstance { mesh = diken, transform = Matrix4x4.TRS(yon * 0.38f, Quaternion.FromToRotation(Vector3.up, yon), new Vector3(0.8f, 0.7f, 0.8f)) });
            }
            parcalar.Add(new CombineInstance { mesh = Modeller.Simit(0.36f, 0.035f, 24, 6), transform = Matrix4x4.identity });
            _mayinMesh = new Mesh { name = "Mayin" };
            // Merging submeshes and applying the matrices yields a single-submesh mesh that needs
            // one material.
            _mayinMesh.CombineMeshes(parcalar.ToArray(), true, true);
            _mayinMesh.RecalculateBounds();
            return _mayinMesh;
        }

        /// <summary>Kaya/Kutu: renkli parıltı + döner görünüm.</summary>
        private void BasitKur(MeshFilter mf, MeshRenderer mr)
        {
            // Seeded by Id, so an object gets the same size, tilt and spin every time it is built;
            // changing the order of the draws below changes every rock's look.
            ModelBilgisi imzali = ModelKutuphanesi.Al(Kaya ? "Kaya" + Sinif : "Kutu");
            System.Random rr = new System.Random(Id);
            // Rocks span 2.4 to 4.2 units; crates are 2 for class 2, otherwise 1.3.
            float olcek = Kaya ? 2.4f + (float)rr.NextDouble() * 1.8f
                : Sinif == 2 ? 2f : 1.3f;
            if (imzali != null)
            {
                mf.sharedMesh = imzali.Mesh;
                mr.sharedMaterial = Kaynak.Gemi;
                // Maps the model's larger dimension to olcek: a 2-unit model with olcek 3 gets a
                // scale of 1.5.
                _model.localScale = Vector3.one * olcek / Mathf.Max(0.1f, Mathf.Max(imzali.Uzunluk, imzali.Genislik));
            }
            if (Kaya)
            {
                _mpb.SetFloat("_KendiIsik", 1f);
                _mpb.SetFloat("_ParlamaGucu", 2.6f);
                _mpb.SetFloat("_KaplamaOlcek", 0f);
                _mpb.SetFloat("_Metal", 0.1f);
                _mpb.SetFloat("_Parlaklik", 0.35f);
                _mpb.SetColor("_KenarRengi", MadenRengi(Sinif) * 0.35f);
                // Three integer draws in 0–359 give a fixed random orientation.
                _model.localRotation = Quaternion.Euler((float)rr.Next(0, 360), (float)rr.Next(0, 360), (float)rr.Next(0, 360));
            }
            else
            {
                // Class 2 crates use the dark palette; others are gold.
                Color r = Sinif == 2 ? Renkler.Karanlik : new Color(1f, 0.78f, 0.3f);
                _mpb.SetColor("_TarafRengi", r);
                _mpb.SetFloat("_ParlamaGucu", 4f);
                _mpb.SetFloat("_Nabiz", 1.5f);
                _mpb.SetFloat("_KaplamaOlcek", 3f);
                _mpb.SetColor("_KenarRengi", r * 0.6f);
            }
            mr.SetPropertyBlock(_mpb);
            Uzunluk = Genislik = olcek;
            Boy = olcek / 3.1f;
            SphereCollider sp = gameObject.AddComponent<SphereCollider>();
            // Trigger radius is 60 % of the size, with a floor of 1.3; a 3-unit rock gets 1.8.
            sp.radius = Mathf.Max(1.3f, olcek * 0.6f);
            sp.isTrigger = true;
            _alevler = new Transform[0];
            _izler = new TrailRenderer[0];
            // Spin of 6 to 26 degrees per second, four times faster for crates in the frame
            // update; for crates this is the first draw, because the size and rotation draws are
            // rock-only.
            _donus = (float)rr.NextDouble() * 20f + 6f;
        }

        private float _donus;
        private MeshRenderer _govdeR;
        private float _vurus;
        private Color _mayinRenk;

        /// <summary>
        /// Color per rock class: 1 and 2 have their own colors, and any other value uses the
        /// default.
        /// </summary>
        public static Color MadenRengi(int m)
        {
            switch (m)
            {
                case 2: return new Color(0.45f, 1f, 0.65f);
                case 1: return new Color(0.78f, 0.6f, 1f);
                default: return new Color(0.6f, 0.85f, 1f);
            }
        }

        // ------------------------------------------------------------ Vuruş gösterimi

        public void Vuruldu(bool kalkanVar)
        {
            // A hit on the shield lights the bubble, and a hull hit starts the hull flash instead;
            // both fade in the frame update.
            SonHasarZamani = Time.time;
            if (kalkanVar) _kalkanParlama = 1f;
            else _vurus = 1f;
        }

        public void KalkanDalgasi()
        {
            // 2 is double a normal shield hit, so the bubble stays visible for about 0.57 s at a
            // fade of 3.5 per second.
            _kalkanParlama = 2f;
        }

        public void KalkanParlat(float guc)
        {
            // Max keeps a stronger glow that is already running from being cut short.
            _kalkanParlama = Mathf.Max(_kalkanParlama, guc);
        }

        public void Yavasladi(float sure)
        {
            // A later call replaces the end time even when it is shorter; until then the bubble
            // holds at least 0.35 and turns light blue.
            _yavasBitis = Time.time + sure;
            _kalkanParlama = Mathf.Max(_kalkanParlama, 0.6f);
        }

        // ------------------------------------------------------------ Her kare

        private Vector3 _hedefKonum;
        private float _yavasBitis;
        /// <summary>
        /// Premium halo on player ships, trigger ring on mines, null otherwise.
        /// </summary>
        private LineRenderer _hale;
        /// <summary>
        /// _yatis is the bank angle in degrees; _alevGucu is the flame strength, easing between
        /// 0.25 when idle and 1 in motion.
        /// </summary>
        private float _kalkanParlama, _yatis, _alevGucu;
        private float _dogumZamani;

        /// <summary>
        /// Needs Kur to have run, so that _model, _govdeR and the shield bubble exist; the server
        /// time picks the point on the movement segment.
        /// </summary>
        public void Guncelle(long sunucuMs, float dt)
        {
            double cx, cy;
            Hareket.Konum(sunucuMs, out cx, out cy);
            // Every branch below works from this world-space target.
            _hedefKonum = Donusum.Dunyaya(cx, cy);

            if (Mayin)
            {
                // Mines snap to the target each frame without easing, lifted 0.15.
                transform.position = _hedefKonum + Vector3.up * 0.15f;
                // Döşendikten 1.5 sn sonra mayın kurulur ve nabız atmaya başlar.
                bool taktik = Time.time - _dogumZamani >= 1.5f;
                // nb is 0.3 while unarmed and pulses between 0.5 and 1 once armed, with an Id
                // phase; armed, the glow multiplier 0.6 + 1.6 nb runs from 1.4 to 2.2 and the
                // scale from 0.55 to 0.6.
                float nb = taktik ? (0.75f + 0.25f * Mathf.Sin(Time.time * 7f + Id)) : 0.3f;
                _model.localScale = Vector3.one * (0.5f + 0.1f * nb);
                _mpb.SetColor("_BaseColor", _mayinRenk * (0.6f + 1.6f * nb));
                _govdeR.SetPropertyBlock(_mpb);
                if (_hale != null)
                {
                    // The trigger ring is dim at 0.2 before arming, then 0.675 to 0.8 of the mine
                    // color.
                    Color renk = _mayinRenk * (taktik ? 0.55f + 0.25f * nb : 0.2f);
                    _hale.startColor = _hale.endColor = renk;
                }
                return;
            }
            if (Kaya || Kutu)
            {
                // Crates bob ±0.15 around a 0.3 lift; rocks stay on the plane.
                transform.position = _hedefKonum + Vector3.up * (Kutu ? 0.3f + Mathf.Sin(Time.time * 2f + Id) * 0.15f : 0f);
                // A world-space tumble around a fixed tilted axis; _donus is in degrees per
                // second.
                _model.Rotate(new Vector3(0.3f, 1f, 0.2f), _donus * dt * (Kutu ? 4f : 1f), Space.World);
                return;
            }

            // Moving means the segment has not finished at this server time; it gates heading,
            // flame size, trail emission and bank.
            Hareketli = !Hareket.Bitti(sunucuMs);

            // Konuma yumuşak inme; çok uzaksa (yeniden bağlanma) ışınla
            Vector3 once = transform.position;
            // A 16f squared distance is a 4-unit jump. Beyond that the ship teleports and the
            // main and core trails are cleared, so no streak is drawn across the map.
            if (_ilk || (once - _hedefKonum).sqrMagnitude > 16f)
            {
                // Also taken on the first frame through _ilk. Otherwise the else branch eases with
                // a factor of 1 − e^(−18 dt), about 0.26 per frame at 60 fps, independent of frame
                // rate.
                transform.position = _hedefKonum;
                _ilk = false;
                foreach (TrailRenderer i in _izler) i.Clear();
                foreach (TrailRenderer i in _cekirdekIzler) i.Clear();
            }
            else transform.position = Vector3.Lerp(once, _hedefKonum, 1f - Mathf.Exp(-18f * dt));

            // Yön: hedef hareket yönü
            Vector3 duz = new Vector3((float)(Hareket.HedefX - Hareket.BaslX), 0, (float)(-(Hareket.HedefY - Hareket.BaslY)));
            // The heading uses the segment direction, not the eased motion, and server Y maps to
            // world −Z; aci stays 0 unless the ship is moving on a segment longer than 1 unit,
            // which also keeps LookRotation off a zero vector.
            float aci = 0f;
            if (Hareketli && duz.sqrMagnitude > 1f)
            {
                Quaternion hedef = Quaternion.LookRotation(duz.normalized, Vector3.up);
                aci = Vector3.SignedAngle(transform.forward, duz, Vector3.up);
                // The turn rate is at least 300°/s for players (200 for NPCs) and grows with the
                // remaining angle: 90° left gives 810°/s, about 13.5° in a 60 fps frame.
                float donusHizi = Mathf.Max(Npc ? 200f : 300f, Mathf.Abs(aci) * (Npc ? 5f : 9f));
                transform.rotation = Quaternion.RotateTowards(transform.rotation, hedef, donusHizi * dt);
            }

            // Dönerken yatma, düz giderken düzleşme
            _yatis = Mathf.Lerp(_yatis, Mathf.Clamp(-aci * 0.35f, -28f, 28f), 1f - Mathf.Exp(-6f * dt));
            // The bank above eases toward −0.35 of the remaining angle, clamped to ±28° (a 90°
            // turn asks −31.5 and gets −28) and levels out when aci is 0; this adds a ±0.05
            // vertical bob.
            float sarsinti = Mathf.Sin(Time.time * 1.3f + Id) * 0.05f;
            // NPCs also yaw ±6°. Bank, yaw and bob sit on the model child, so the root's heading
            // and position stay steady for trails, muzzle and escorts.
            _model.localRotation = Quaternion.Euler(0f, Npc ? Mathf.Sin(Time.time * 2f + Id) * 6f : 0f, _yatis);
            _model.localPosition = new Vector3(0f, sarsinti, 0f);

            // Motor alevi: hareket ederken büyür, dururken küçülür; hafif titreme.
            _alevGucu = Mathf.Lerp(_alevGucu, Hareketli ? 1f : 0.25f, 1f - Mathf.Exp(-5f * dt));
            // Flame length (0.15 + 0.55 × strength) flickers by ±8 %: about 0.7 in motion and
            // about 0.29 when idle.
            float titreme = 1f + Mathf.Sin(Time.time * 37f + Id) * 0.08f;
            for (int a = 0; a < _alevler.Length; a++)
            {
                _alevler[a].localScale = new Vector3(0.24f, 1f, (0.15f + 0.55f * _alevGucu) * titreme);
                _izler[a].emitting = Hareketli;
            }
            for (int a = 0; a < _cekirdekIzler.Count; a++)
                _cekirdekIzler[a].emitting = Hareketli;

            // Premium hale döner ve nabız atar
            if (_hale != null && Tur == NesneTuru.Oyuncu)
            {
                // The halo spins at 70°/s, and its width pulses between 0.035 and 0.085.
                _hale.transform.localRotation = Quaternion.Euler(0f, Time.time * 70f, 0f);
                _hale.widthMultiplier = 0.06f + 0.025f * Mathf.Sin(Time.time * 3f + Id);
            }

            // Gövde vuruş parlaması söner
            if (_vurus > 0f && _govdeR != null && _govdeR.sharedMaterial == Kaynak.Gemi)
            {
                // The hull flash fades from 1 to 0 in about 0.17 s; only hulls using the
                // signed-model material take _Vurus.
                _vurus = Mathf.Max(0f, _vurus - dt * 6f);
                _mpb.SetFloat("_Vurus", _vurus);
                _govdeR.SetPropertyBlock(_mpb);
            }

            // Eşlikçiler dizilimdeki yerlerine yumuşakça gider
            if (Tur == NesneTuru.Oyuncu)
            {
                // Escorts exist only for player objects, and are rebuilt here when the count or
                // formation changed.
                EslikcileriKur();
                float zaman = Time.time;
                for (int a = 0; a < _eslikciler.Length; a++)
                {
                    Transform e = _eslikciler[a];
                    Vector3 yer = transform.TransformPoint(EslikciYeri(a, _eslikciler.Length, zaman));
                    // Eases each escort toward its slot, and an escort exactly at the world origin
                    // jumps straight there; rotation follows the ship's heading.
                    e.position = Vector3.Lerp(e.position == Vector3.zero ? yer : e.position, yer, 1f - Mathf.Exp(-10f * dt));
                    e.rotation = Quaternion.Slerp(e.rotation, transform.rotation, 1f - Mathf.Exp(-8f * dt));
                }
            }

            // Yavaşlatılmış gemide kalkan hafifçe parlak kalır
            if (Time.time < _yavasBitis && _kalkanParlama < 0.35f) _kalkanParlama = 0.35f;

            // Kalkan parlaması söner
            if (_kalkanParlama > 0f)
            {
                // Fades 3.5 per second, so a 1.0 hit glow lasts about 0.29 s. The tint is light
                // blue while slowed, otherwise dark for NPCs or the side color, and _Guc carries
                // the strength.
                _kalkanParlama = Mathf.Max(0f, _kalkanParlama - dt * 3.5f);
                _kalkanKabarcik.enabled = _kalkanParlama > 0.01f;
                MaterialPropertyBlock k = new MaterialPropertyBlock();
                k.SetColor("_BaseColor", (Time.time < _yavasBitis ? new Color(0.55f, 0.9f, 1f) : (Npc ? Renkler.Karanlik : Renk)) * 0.9f);
                k.SetFloat("_Guc", _kalkanParlama);
                _kalkanKabarcik.SetPropertyBlock(k);
            }
        }

        /// <summary>
        /// Shop product numbers, with 0 meaning none: Boya paints the hull, IzRengi colors flames
        /// and trails, and LazerRengi feeds LazerRenk. For players, a change of Boya or IzRengi
        /// triggers a rebuild in Guncelle.
        /// </summary>
        public ushort Boya;
        public ushort LazerRengi;
        public ushort IzRengi;
        public bool Oncu;
    }
}
