using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Miteria.Oyun
{
    /// <summary>
    /// Kısa ömürlü görsel efektler: lazer, füze, roket, patlama, dalga, kıvılcım, ışık ve leke.
    /// Her efekt kendi nesnelerini kurar, zamanla oynatır ve bitince yok eder.
    /// </summary>
    public sealed class Efektler : MonoBehaviour
    {
        public static Efektler O { get; private set; }

        /// <summary>Lazer atışının hızı (birim/sn).</summary>
        private const float LazerHizi = 90f;

        // Shared meshes, built once; a mesh Unity has destroyed tests null and is rebuilt.
        private static Mesh _kure, _parca, _govde;
        private static Mesh Kure => _kure != null ? _kure : (_kure = Modeller.Kure(12));
        private static Mesh Parca => _parca != null ? _parca : (_parca = Modeller.Kutu(new Vector3(0.22f, 0.08f, 0.3f)));
        private static Mesh Govde => _govde != null ? _govde : (_govde = Modeller.Silindir(0.07f, 0.035f, 0.55f, 8));

        private void Awake() { O = this; }
        private void OnDestroy() { if (O == this) O = null; }

        // ---------------------------------------------------------------- efektler

        /// <summary>Yerde genişleyip sönen halka (şok dalgası).</summary>
        public void Dalga(Vector3 konum, float boy, Color renk, float sure, float kalinlik)
        {
            const int n = 48;
            var go = Nesne("Dalga", konum);
            var l = Cizgi(go, n, false);
            l.loop = true;
            StartCoroutine(Oynat(go, 0f, sure, t =>
            {
                // Ease-out: the ring races out first and slows near its full radius.
                float r = boy * (1f - (1f - t) * (1f - t));
                for (int i = 0; i < n; i++)
                {
                    float a = i * Mathf.PI * 2f / n;
                    l.SetPosition(i, new Vector3(Mathf.Cos(a) * r, 0f, Mathf.Sin(a) * r));
                }
                l.widthMultiplier = kalinlik * (1f - 0.5f * t);
                l.startColor = l.endColor = Solgun(renk, 1f - t);
            }));
        }

        /// <summary>Kaynaktan hedefe kavis çizerek giden küçük füze; <paramref name="sira"/> kavisin yönünü değiştirir.</summary>
        public void FuzeAt(Transform kaynak, Transform hedef, Color renk, float sure, float sira)
        {
            if (kaynak == null || hedef == null) return;
            Vector3 bas = kaynak.position;
            // Each salvo index bends to its own side, so missiles fired together fan out.
            float yan = Mathf.Sin(sira * 2.4f + 0.6f) * 0.45f;
            var go = Nesne("Fuze", bas);
            Isima(go, Kure, renk * 2.5f).transform.localScale = Vector3.one * 0.16f;
            var iz = Iz(go, renk * 1.6f, 0.1f, 0.3f);
            StartCoroutine(Ucur(go, iz, bas, hedef, sure, yan, 0f, () => LekeAt(go.transform.position, renk * 2f, 0.3f, 1.1f, 0.15f)));
        }

        /// <summary>Ganimetin (kutu, maden) oyuncuya doğru çekilen ışık taneleri.</summary>
        public void GanimetCekimi(Vector3 kaynak, Vector3 hedef, Color renk)
        {
            int adet = Adet(7);
            for (int i = 0; i < adet; i++)
            {
                Vector3 bas = kaynak + Yatay(UnityEngine.Random.insideUnitSphere) * 0.8f;
                var go = Nesne("Ganimet", bas);
                Isima(go, Kure, renk * 2.2f).transform.localScale = Vector3.one * 0.14f;
                var iz = Iz(go, renk * 1.5f, 0.07f, 0.18f);
                Vector3 kavis = (bas + hedef) * 0.5f + Yatay(UnityEngine.Random.insideUnitSphere) * 2.5f;
                float sure = 0.45f + 0.25f * Rastgele();
                StartCoroutine(Oynat(go, i * 0.04f, sure + iz.time, t =>
                {
                    // Ease-in: the motes speed up as they near the ship, then their trails fade out.
                    float u = Mathf.Clamp01(t * (sure + iz.time) / sure);
                    go.transform.position = Bezier(bas, kavis, hedef, u * u);
                    if (u >= 1f) iz.emitting = false;
                }));
            }
        }

        /// <summary>Gemi patlaması: ateş topu, etrafa saçılan enkaz, dalga; büyükse ikinci bir patlama.</summary>
        public void GemiPatlamasi(Vector3 konum, float olcek, Color renk, bool buyuk)
        {
            Patlama(konum, olcek * (buyuk ? 1.3f : 1f), renk);
            Dalga(konum, 3.2f * olcek, renk * 2f, 0.6f, 0.1f);
            int adet = Adet(buyuk ? 10 : 6);
            for (int i = 0; i < adet; i++)
            {
                var go = Nesne("Enkaz", konum);
                var mr = go.AddComponent<MeshRenderer>();
                go.AddComponent<MeshFilter>().sharedMesh = Parca;
                mr.sharedMaterial = Kaynak.KaraGovde;
                mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                var iz = Iz(go, renk * 1.4f, 0.08f, 0.35f);
                Vector3 hiz = Yatay(UnityEngine.Random.insideUnitSphere).normalized * (3f + 5f * Rastgele()) * olcek;
                Vector3 donus = UnityEngine.Random.insideUnitSphere * 720f;
                float boy = olcek * (0.6f + 0.8f * Rastgele());
                float sure = 1.1f + 0.7f * Rastgele();
                StartCoroutine(Oynat(go, 0f, sure, t =>
                {
                    // Pieces coast out, slowing down, tumble and shrink away.
                    go.transform.position = konum + hiz * (sure * (t - 0.5f * t * t));
                    go.transform.rotation = Quaternion.Euler(donus * (t * sure));
                    go.transform.localScale = Vector3.one * boy * (1f - t);
                    if (t > 0.7f) iz.emitting = false;
                }));
            }
            if (buyuk)
                StartCoroutine(Sonra(0.15f, () => Patlama(konum + Yatay(UnityEngine.Random.insideUnitSphere) * olcek, olcek * 0.8f, renk)));
        }

        /// <summary>Noktasal ışığın parlayıp sönmesi.</summary>
        public void IsikPatlat(Vector3 konum, Color renk, float guc, float menzil, float sure)
        {
            // Lifted above the play plane so it lights the ships from above.
            var go = Nesne("IsikPatlamasi", konum + Vector3.up * 1.5f);
            var isik = go.AddComponent<Light>();
            isik.type = LightType.Point;
            isik.color = renk;
            isik.range = menzil;
            isik.shadows = LightShadows.None;
            StartCoroutine(Oynat(go, 0f, sure, t => isik.intensity = guc * (1f - t) * (1f - t)));
        }

        /// <summary>Kalkanın vurulan yüzünde (saldırana bakan yay) parlayan iz.</summary>
        public void KalkanVurusu(Vector3 konum, float boy, Vector3 yon, Color renk, float guc)
        {
            const int n = 13;
            Vector3 d = Yatay(yon).sqrMagnitude > 1e-4f ? Yatay(yon).normalized : Vector3.forward;
            float merkez = Mathf.Atan2(d.z, d.x), yari = 55f * Mathf.Deg2Rad;
            var go = Nesne("KalkanVurusu", konum);
            var l = Cizgi(go, n, false);
            StartCoroutine(Oynat(go, 0f, 0.35f, t =>
            {
                // The arc swells a little outward as it fades.
                float r = boy * (0.75f + 0.25f * t);
                for (int i = 0; i < n; i++)
                {
                    float a = merkez + Mathf.Lerp(-yari, yari, i / (n - 1f));
                    l.SetPosition(i, new Vector3(Mathf.Cos(a) * r, 0f, Mathf.Sin(a) * r));
                }
                l.widthMultiplier = 0.1f * guc * (1f - 0.6f * t);
                l.startColor = l.endColor = Solgun(renk * 2f, 1f - t);
            }));
            LekeAt(konum + d * boy * 0.75f, renk * 1.6f, 0.5f * boy * guc, 1.2f * boy * guc, 0.25f);
        }

        /// <summary>
        /// Kıvılcımlar: yön verilirse o yöne açılan bir koni, sıfırsa her yöne. Hepsi tek bir ağda,
        /// hızları sönümlenerek uçan kısa çizgilerdir.
        /// </summary>
        public void Kivilcimlar(Vector3 konum, Vector3 yon, Color renk, int adet, float hiz, float sure = 0.5f)
        {
            adet = Adet(adet);
            if (adet <= 0) return;
            var go = Nesne("Kivilcimlar", konum);
            var mesh = new Mesh { name = "Kivilcimlar" };
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = Kaynak.Isik;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            var hizlar = new Vector3[adet]; var omur = new float[adet];
            var v = new List<Vector3>(); var c = new List<Color>(); var u = new List<Vector2>(); var tr = new List<int>();
            bool yonlu = yon.sqrMagnitude > 1e-4f;
            for (int i = 0; i < adet; i++)
            {
                Vector3 r = UnityEngine.Random.insideUnitSphere;
                Vector3 d = yonlu ? (yon.normalized + r * 0.7f).normalized : Yatay(r + r.normalized).normalized;
                hizlar[i] = d * hiz * (0.4f + 0.6f * Rastgele());
                omur[i] = sure * (0.6f + 0.4f * Rastgele());
                int k = v.Count;
                for (int j = 0; j < 4; j++) { v.Add(Vector3.zero); c.Add(new Color(0f, 0f, 0f, 0f)); }
                u.Add(new Vector2(0, 0)); u.Add(new Vector2(0, 1)); u.Add(new Vector2(1, 1)); u.Add(new Vector2(1, 0));
                tr.Add(k); tr.Add(k + 1); tr.Add(k + 2); tr.Add(k); tr.Add(k + 2); tr.Add(k + 3);
            }
            mesh.SetVertices(v); mesh.SetUVs(0, u); mesh.SetTriangles(tr, 0);

            StartCoroutine(Oynat(go, 0f, sure, t =>
            {
                float z = t * sure;
                for (int i = 0; i < adet; i++)
                {
                    float ti = Mathf.Clamp01(z / omur[i]);
                    // Drag: the distance covered is v·(z − z²/2L), so each spark stops at the end of its life.
                    float yol = omur[i] * (ti - 0.5f * ti * ti);
                    Vector3 p = hizlar[i] * yol, h = hizlar[i] * (1f - ti);
                    // A streak along the velocity, as long as 0.05 s of travel, lying in the play plane.
                    Vector3 geri = h * 0.05f, yan = Vector3.Cross(h, Vector3.up).normalized * 0.035f;
                    int k = i * 4;
                    v[k] = p - geri - yan; v[k + 1] = p - geri + yan; v[k + 2] = p + yan; v[k + 3] = p - yan;
                    Color renkI = Solgun(Color.Lerp(Color.white, renk, ti) * 2f, 1f - ti);
                    c[k] = c[k + 1] = c[k + 2] = c[k + 3] = renkI;
                }
                mesh.SetVertices(v); mesh.SetColors(c); mesh.RecalculateBounds();
            }, () => Destroy(mesh)));
        }

        /// <summary>Kritik (arkadan) vuruşta parlayan dört kollu yıldız.</summary>
        public void KritikVurgu(Vector3 konum, Vector3 yon, float boy)
        {
            var go = Nesne("KritikVurgu", konum);
            var l1 = Cizgi(go, 2, false); var l2 = Cizgi(go, 2, false);
            Vector3 d = Yatay(yon).sqrMagnitude > 1e-4f ? Yatay(yon).normalized : Vector3.forward;
            Vector3 y = Vector3.Cross(d, Vector3.up);
            var altin = new Color(1f, 0.85f, 0.45f);
            StartCoroutine(Oynat(go, 0f, 0.35f, t =>
            {
                // The cross flares out quickly, then thins and fades.
                float r = boy * 1.2f * (1f - (1f - t) * (1f - t) * (1f - t));
                l1.SetPosition(0, -d * r); l1.SetPosition(1, d * r);
                l2.SetPosition(0, -y * r * 0.6f); l2.SetPosition(1, y * r * 0.6f);
                l1.widthMultiplier = l2.widthMultiplier = 0.12f * (1f - t);
                l1.startColor = l1.endColor = l2.startColor = l2.endColor = Solgun(altin * 3f, 1f - t);
            }));
            LekeAt(konum, Color.white * 2.5f, 0.4f * boy, 1.4f * boy, 0.2f);
        }

        /// <summary>
        /// Lazer atışı: <paramref name="gecikme"/> sonra çıkar, hedefe doğru uçar (hedef hareket
        /// ederse izler) ve ulaştığında <paramref name="isabet"/> vuruş noktasıyla çağrılır.
        /// </summary>
        public void LazerAt(Vector3 bas, Vector3 son, Color renk, float kalinlik, Transform hedef, Action<Vector3> isabet, float gecikme)
        {
            StartCoroutine(Lazer(bas, son, renk, kalinlik, hedef, isabet, gecikme));
        }

        /// <summary>
        /// Kameraya dönük yumuşak ışık lekesi: <paramref name="ilkBoy"/> çapından
        /// <paramref name="sonBoy"/> çapına büyürken <paramref name="sure"/> saniyede söner.
        /// </summary>
        public void LekeAt(Vector3 konum, Color renk, float ilkBoy, float sonBoy, float sure = 0.2f)
        {
            var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
            Destroy(go.GetComponent<Collider>());
            go.name = "Leke";
            go.transform.SetParent(transform, false);
            go.transform.position = konum;
            go.AddComponent<KameraDonuk>();
            var mr = go.GetComponent<MeshRenderer>();
            mr.sharedMaterial = Kaynak.Isik;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            var mpb = new MaterialPropertyBlock();
            StartCoroutine(Oynat(go, 0f, sure, t =>
            {
                float e = 1f - (1f - t) * (1f - t);
                go.transform.localScale = Vector3.one * Mathf.Lerp(ilkBoy, sonBoy, e);
                mpb.SetColor("_BaseColor", Solgun(renk, 1f - t));
                mr.SetPropertyBlock(mpb);
            }));
        }

        /// <summary>Patlama: şişip sönen ateş topu, ışık lekesi, kıvılcımlar ve ışık.</summary>
        public void Patlama(Vector3 konum, float olcek, Color renk)
        {
            var go = Nesne("Patlama", konum);
            var mr = Isima(go, Kure, renk);
            var mpb = new MaterialPropertyBlock();
            StartCoroutine(Oynat(go, 0f, 0.55f, t =>
            {
                // White-hot at first, through the given colour, to dark as it fades.
                float e = 1f - (1f - t) * (1f - t);
                go.transform.localScale = Vector3.one * olcek * Mathf.Lerp(0.5f, 2.6f, e);
                Color r = t < 0.3f ? Color.Lerp(Color.white * 3f, renk * 2.5f, t / 0.3f) : renk * 2.5f;
                mpb.SetColor("_BaseColor", Solgun(r, 1f - t));
                mr.SetPropertyBlock(mpb);
            }));
            LekeAt(konum, renk * 2.5f, olcek, 4.5f * olcek, 0.45f);
            Kivilcimlar(konum, Vector3.zero, renk, Mathf.RoundToInt(22 * Mathf.Clamp(olcek, 0.5f, 2f)), 8f * olcek, 0.7f);
            IsikPatlat(konum, renk, 5f * olcek, 12f * olcek, 0.4f);
        }

        /// <summary>
        /// Roket: çıkışta <paramref name="yanlama"/> kadar yana açılarak kalkar, hedefe
        /// <paramref name="sure"/> saniyede varır; <paramref name="kusak"/> gövdenin kalınlığı.
        /// </summary>
        public void RoketAt(Vector3 cikis, Transform hedef, Color renk, float sure, float yanlama, float kusak)
        {
            if (hedef == null) return;
            var go = Nesne("Roket", cikis);
            var govde = new GameObject("Govde");
            govde.transform.SetParent(go.transform, false);
            // The cylinder stands along Y; turned 90° about X its narrow top points forward (+Z).
            govde.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            govde.transform.localScale = new Vector3(kusak, 1f, kusak);
            govde.AddComponent<MeshFilter>().sharedMesh = Govde;
            var gm = govde.AddComponent<MeshRenderer>();
            gm.sharedMaterial = Kaynak.Istasyon;
            gm.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            var alev = new GameObject("Alev");
            alev.transform.SetParent(go.transform, false);
            alev.transform.localPosition = new Vector3(0f, 0f, -0.32f);
            Isima(alev, Kure, renk * 2.5f).transform.localScale = Vector3.one * 0.14f * kusak;
            var iz = Iz(go, renk * 1.5f, 0.12f * kusak, 0.4f);
            StartCoroutine(Ucur(go, iz, cikis, hedef, sure, 0f, yanlama, () =>
            {
                govde.SetActive(false); alev.SetActive(false);
                LekeAt(go.transform.position, renk * 2f, 0.4f, 1.4f, 0.15f);
            }));
        }

        // ---------------------------------------------------------------- akışlar

        IEnumerator Lazer(Vector3 bas, Vector3 son, Color renk, float kalinlik, Transform hedef, Action<Vector3> isabet, float gecikme)
        {
            if (gecikme > 0f) yield return new WaitForSeconds(gecikme);
            var go = Nesne("Lazer", bas);
            var l = Cizgi(go, 2, true);
            l.widthMultiplier = kalinlik;
            // The aim point keeps its offset from the target, so a bolt follows a moving ship.
            bool izle = hedef != null;
            Vector3 fark = izle ? son - hedef.position : Vector3.zero;
            float ucus = Mathf.Clamp(Vector3.Distance(bas, son) / LazerHizi, 0.05f, 0.35f), sonme = 0.08f;
            bool vurdu = false;
            for (float z = 0f; go != null; z += Time.deltaTime)
            {
                if (izle && hedef != null) son = hedef.position + fark;
                // The head reaches the target at z = ucus; the tail follows 40% of the flight behind.
                float bt = Mathf.Clamp01(z / ucus), kt = Mathf.Clamp01((z - ucus * 0.4f) / ucus);
                l.SetPosition(0, Vector3.Lerp(bas, son, kt));
                l.SetPosition(1, Vector3.Lerp(bas, son, bt));
                float sonen = z > ucus ? 1f - (z - ucus) / sonme : 1f;
                l.startColor = Solgun(renk, 0.6f * sonen);
                l.endColor = Solgun(Color.Lerp(renk, Color.white, 0.4f) * 2f, sonen);
                if (!vurdu && z >= ucus)
                {
                    vurdu = true;
                    isabet?.Invoke(son);
                }
                if (z >= ucus + sonme) break;
                yield return null;
            }
            if (go != null) Destroy(go);
        }

        // Flies go from bas to the target along a curve: yan bends it sideways at mid-flight,
        // cikisYan pushes it out sideways right after launch. The trail is left to fade before
        // the object goes.
        IEnumerator Ucur(GameObject go, TrailRenderer iz, Vector3 bas, Transform hedef, float sure, float yan, float cikisYan, Action vardi)
        {
            Vector3 son = hedef.position;
            Vector3 ileri = Yatay(son - bas).sqrMagnitude > 1e-4f ? Yatay(son - bas).normalized : Vector3.forward;
            Vector3 sag = Vector3.Cross(Vector3.up, ileri);
            float uzak = Vector3.Distance(bas, son);
            Vector3 k1 = bas + sag * (cikisYan * 1.2f) + ileri * (uzak * 0.2f);
            sure = Mathf.Max(0.05f, sure);
            for (float z = 0f; z < sure; z += Time.deltaTime)
            {
                if (go == null) yield break;
                if (hedef != null) son = hedef.position;
                Vector3 k2 = Vector3.Lerp(bas, son, 0.6f) + sag * (yan * uzak);
                float t = z / sure;
                Vector3 p = Bezier3(bas, k1, k2, son, t);
                Vector3 d = p - go.transform.position;
                if (d.sqrMagnitude > 1e-6f) go.transform.rotation = Quaternion.LookRotation(d, Vector3.up);
                go.transform.position = p;
                yield return null;
            }
            if (go == null) yield break;
            go.transform.position = son;
            vardi?.Invoke();
            iz.emitting = false;
            yield return new WaitForSeconds(iz.time);
            if (go != null) Destroy(go);
        }

        // Calls adim(t) every frame with t running 0 → 1 over sure seconds, starting after
        // gecikme (the object stays hidden until then), then destroys the object.
        IEnumerator Oynat(GameObject go, float gecikme, float sure, Action<float> adim, Action bitti = null)
        {
            if (gecikme > 0f)
            {
                go.SetActive(false);
                yield return new WaitForSeconds(gecikme);
                if (go == null) yield break;
                go.SetActive(true);
            }
            sure = Mathf.Max(0.01f, sure);
            for (float z = 0f; z < sure; z += Time.deltaTime)
            {
                if (go == null) { bitti?.Invoke(); yield break; }
                adim(z / sure);
                yield return null;
            }
            if (go != null) Destroy(go);
            bitti?.Invoke();
        }

        IEnumerator Sonra(float gecikme, Action eylem)
        {
            yield return new WaitForSeconds(gecikme);
            eylem();
        }

        // ---------------------------------------------------------------- yardımcılar

        GameObject Nesne(string ad, Vector3 konum)
        {
            var go = new GameObject(ad);
            go.transform.SetParent(transform, false);
            go.transform.position = konum;
            return go;
        }

        // A line in the object's own space (or in world space), drawn with the shared line material.
        static LineRenderer Cizgi(GameObject go, int nokta, bool dunya)
        {
            var l = go.AddComponent<LineRenderer>();
            l.sharedMaterial = Kaynak.Cizgi;
            l.useWorldSpace = dunya;
            l.positionCount = nokta;
            l.numCapVertices = 2;
            l.widthMultiplier = 0.1f;
            return l;
        }

        // A glowing mesh child (Parilti material, coloured through a property block).
        static MeshRenderer Isima(GameObject ust, Mesh mesh, Color renk)
        {
            var go = new GameObject("Isima");
            go.transform.SetParent(ust.transform, false);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            var mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = Kaynak.Parilti;
            mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            var mpb = new MaterialPropertyBlock();
            mpb.SetColor("_BaseColor", renk);
            mr.SetPropertyBlock(mpb);
            return mr;
        }

        static TrailRenderer Iz(GameObject go, Color renk, float kalinlik, float sure)
        {
            var iz = go.AddComponent<TrailRenderer>();
            iz.sharedMaterial = Kaynak.Cizgi;
            iz.time = sure;
            iz.widthMultiplier = kalinlik;
            iz.widthCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            iz.minVertexDistance = 0.05f;
            iz.startColor = renk;
            iz.endColor = new Color(renk.r, renk.g, renk.b, 0f);
            iz.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            return iz;
        }

        // Fades a colour towards nothing: both the (HDR) brightness and the alpha go down, which
        // suits the additive and the blended materials alike.
        static Color Solgun(Color c, float k)
        {
            k = Mathf.Clamp01(k);
            return new Color(c.r * k, c.g * k, c.b * k, c.a * k);
        }

        static float Rastgele() => UnityEngine.Random.Range(0f, 1f);

        static Vector3 Yatay(Vector3 v) => new Vector3(v.x, v.y * 0.15f, v.z);

        static Vector3 Bezier(Vector3 a, Vector3 b, Vector3 c, float t)
        {
            float s = 1f - t;
            return a * (s * s) + b * (2f * s * t) + c * (t * t);
        }

        static Vector3 Bezier3(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
        {
            float s = 1f - t;
            return a * (s * s * s) + b * (3f * s * s * t) + c * (3f * s * t * t) + d * (t * t * t);
        }

        // Fewer particles at lower effect quality (0 low, 1 medium, 2 high).
        static int Adet(int n)
        {
            float k = Ayarlar.EfektKalitesi <= 0 ? 0.4f : Ayarlar.EfektKalitesi == 1 ? 0.7f : 1f;
            return n <= 0 ? 0 : Mathf.Max(1, Mathf.RoundToInt(n * k));
        }
    }
}
