/*
 * Builds and animates the headquarters tent marker. Kur creates the object under kok with an
 * outline circle, a progress arc and a point light. When the Istasyon and Vurgu materials are both
 * loaded, it also adds a slowly spinning frame of pillars and lit rims. Each frame, Update reads
 * the galaxy state from the game manager, works out the side, the fill ratio and the colour, and
 * redraws both rings through Yay.
 */
using UnityEngine;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    // Karargâh otağı: gezegen üzerinde ışıklı halkalar. Renk: otağı tutan tarafın rengi, kimse
    // yoksa altın; çekişmeliyken kırmızıya doğru titreşir. İlerleme halkası otağın doluluk oranını gösterir.
    public sealed class OtagGorunumu : MonoBehaviour
    {
        private LineRenderer _cember;  // tam halka (dolum oranı 1)
        private LineRenderer _yay;     // oranı kadar dolan halka
        private Light _isik;
        /// <summary>
        /// Ring radius in world units, set once by Kur.
        /// </summary>
        private float _r;

        public static void Kur(Transform kok, Vector3 konum)
        {
            GameObject go = new GameObject("Otag");
            go.transform.SetParent(kok, false);
            go.transform.position = konum + Vector3.up * 0.02f;
            OtagGorunumu g = go.AddComponent<OtagGorunumu>();
            // Galaxy tent radius scaled by Donusum.Olcek, both read only here, so later changes to
            // either are not picked up.
            g._r = Icerik.Simdi.Galaksi.OtagYaricapi * Donusum.Olcek;
            g._cember = Cizgi(go.transform, "Cember", 0.16f);
            g._yay = Cizgi(go.transform, "Ilerleme", 0.5f);
            // Altın direkler ve aralarında dönen ışıklı kasnaklar.
            if (Kaynak.Istasyon != null && Kaynak.Vurgu != null)
            {
                MaterialPropertyBlock halka = new MaterialPropertyBlock();
                halka.SetColor("_BaseColor", new Color(1f, 0.69f, 0.18f) * 0.4f);
                halka.SetColor("_EmissionColor", new Color(1f, 0.69f, 0.18f) * 2.2f);
                GameObject direkler = new GameObject("Direkler");
                direkler.transform.SetParent(go.transform, false);
                direkler.transform.localPosition = Vector3.down * 1.2f;
                // Eight pillars 45° apart on a 2.6-unit circle, each tilted 38° about its own X
                // axis.
                for (int i = 0; i < 8; i++)
                {
                    GameObject d = new GameObject("Direk");
                    d.transform.SetParent(direkler.transform, false);
                    Quaternion ac = Quaternion.Euler(0f, i * 45f, 0f);
                    d.transform.localPosition = ac * new Vector3(0f, 0.6f, 2.6f);
                    d.transform.localRotation = ac * Quaternion.Euler(38f, 0f, 0f);
                    d.AddComponent<MeshFilter>().sharedMesh = Arkaplan.Sahiplen(kok, Modeller.Kutu(new Vector3(0.26f, 0.26f, 4.4f)));
                    d.AddComponent<MeshRenderer>().sharedMaterial = Kaynak.Istasyon;
                }
                // Two rims: a wide one at height -0.9 and a narrow one at 2.1, relative to the
                // pillar group.
                foreach ((float cap, float yuk) in new[] { (3.9f, -0.9f), (1.1f, 2.1f) })
                {
                    GameObject h = new GameObject("Kasnak");
                    h.transform.SetParent(direkler.transform, false);
                    h.transform.localPosition = new Vector3(0f, yuk, 0f);
                    h.AddComponent<MeshFilter>().sharedMesh = Arkaplan.Sahiplen(kok, Modeller.Simit(cap, 0.3f, 32, 6));
                    h.AddComponent<MeshRenderer>().sharedMaterial = Kaynak.Istasyon;
                    // Kasnağın üstünde ışıklı ince halka
                    GameObject k = new GameObject("KasnakIsigi");
                    k.transform.SetParent(h.transform, false);
                    k.transform.localPosition = new Vector3(0f, 0.3f, 0f);
                    k.AddComponent<MeshFilter>().sharedMesh = Arkaplan.Sahiplen(kok, Modeller.Simit(cap, 0.07f, 32, 5));
                    MeshRenderer mr = k.AddComponent<MeshRenderer>();
                    mr.sharedMaterial = Kaynak.Vurgu;
                    // The shared material gets a per-renderer property block, so the amber tint
                    // does not alter Kaynak.Vurgu itself.
                    mr.SetPropertyBlock(halka);
                }
                // Only the pillar group spins, at 6°/s around Y; the rings and the light stay
                // still.
                direkler.AddComponent<Dondur>().Hiz = new Vector3(0f, 6f, 0f);
            }
            g._isik = new GameObject("OtagIsigi").AddComponent<Light>();
            g._isik.transform.SetParent(go.transform, false);
            g._isik.transform.localPosition = new Vector3(0f, 6f, 0f);
            g._isik.type = LightType.Point;
            g._isik.range = 30f;
            // Overwritten by Update from the first frame on.
            g._isik.intensity = 2.6f;
        }

        private static LineRenderer Cizgi(Transform ust, string ad, float kalinlik)
        {
            GameObject go = new GameObject(ad);
            go.transform.SetParent(ust, false);
            LineRenderer lr = go.AddComponent<LineRenderer>();
            lr.sharedMaterial = Kaynak.Cizgi;
            lr.useWorldSpace = false;
            lr.widthMultiplier = kalinlik;
            // Empty until the first Update calls Yay.
            lr.positionCount = 0;
            return lr;
        }

        private void Yay(LineRenderer lr, float oran, float r)
        {
            // The point count grows with the ratio, with at least two points; oran 0.5 gives
            // ceil(48)+1 = 49 points.
            int n = Mathf.Max(2, Mathf.CeilToInt(96f * Mathf.Clamp01(oran)) + 1);
            lr.loop = oran >= 0.999f;
            // A full ring uses 96 points and divides the angle by n, so the last point stops one
            // step before the start and loop closes the gap.
            if (lr.loop) { n = 96; }
            lr.positionCount = n;
            for (int i = 0; i < n; i++)
            {
                // Starts at local +Z (angle π/2) and runs toward +X, clockwise seen from above;
                // with oran 0.5 the last point lands at -Z.
                float lon = Mathf.PI / 2f - 2f * Mathf.PI * oran * i / (lr.loop ? n : n - 1);
                lr.SetPosition(i, new Vector3(Mathf.Cos(lon) * r, 0f, Mathf.Sin(lon) * r));
            }
        }

        private void Update()
        {
            OyunYoneticisi y = OyunYoneticisi.O;
            GalaksiDurumuMesaji s = y != null ? y.Galaksi : null;
            long simdi = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // The kut state holds while OtagAcilisUnixMs is still ahead of the device's UTC clock
            // and KutTaraf names a side; the marker then shows that side with a full ring.
            bool kut = s != null && s.OtagAcilisUnixMs > simdi && s.KutTaraf != 0;
            byte taraf = s == null ? (byte)0 : kut ? s.KutTaraf : s.OtagTaraf;
            // OtagIlerleme is a percentage, so 40 gives 0.4.
            float oran = s == null ? 0f : kut ? 1f : s.OtagIlerleme / 100f;
            Color renk = taraf != 0 ? Renkler.Taraf(taraf) : new Color(1f, 0.69f, 0.18f);
            // When contested and not in the kut state, the blend factor 0.5+0.5·sin(8t) swings
            // from 0 to 1 and back about every 0.79 s.
            if (s != null && s.OtagCekismeli && !kut)
            {
                renk = Color.Lerp(renk, new Color(1f, 0.2f, 0.15f),
                                  0.5f + 0.5f * Mathf.Sin(Time.time * 8f));
            }
            // The outline is rebuilt every frame at full radius and drawn dimmer in the kut state.
            Yay(_cember, 1f, _r);
            _cember.startColor = _cember.endColor = renk * (kut ? 0.45f : 0.6f);
            // Below 0.5 % the arc is hidden rather than drawn as a two-point stub.
            if (oran > 0.005f)
            {
                _yay.enabled = true;
                Yay(_yay, oran, _r * 0.97f);
                _yay.startColor = _yay.endColor = renk;
            }
            else
            {
                _yay.enabled = false;
            }
            _isik.color = renk;
            // Steady at 2.2 in the kut state; otherwise it pulses between 1.4 and 3.0.
            _isik.intensity = 2.2f + (kut ? 0f : Mathf.Sin(Time.time * 2.4f) * 0.8f);
        }
    }
}
