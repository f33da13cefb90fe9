namespace Miteria.Oyun
{
    using UnityEngine;

    /// <summary>
    /// Hedef işareti: hedef geminin çevresinde dönen dört köşeli halka. Düşman ya da saldırı hedefinde
    /// kırmızıdır; saldırı sırasında daha hızlı döner ve hafifçe nabız atar. Dost hedefte mavidir.
    /// </summary>
    public sealed class HedefHalkasi : MonoBehaviour
    {
        private LineRenderer[] _parcalar;

        public static HedefHalkasi Olustur(Transform ebeveyn)
        {
            var kok = new GameObject("HedefHalkasi"); kok.transform.SetParent(ebeveyn, false);
            var h = kok.AddComponent<HedefHalkasi>();
            h._parcalar = new LineRenderer[4];
            for (int i = 0; i < 4; i++)
            {
                var p = new GameObject("Kose" + i).AddComponent<LineRenderer>();
                p.transform.SetParent(kok.transform, false);
                // All rings share one material; colour is set per renderer through vertex colours.
                p.sharedMaterial = Kaynak.Cizgi;
                p.useWorldSpace = false;
                p.widthMultiplier = 0.09f;
                p.positionCount = 10;
                // Her köşe 66°'lik bir yay; köşeler arasında boşluk kalır.
                for (int k = 0; k < 10; k++)
                {
                    // Each arc starts 12° into its quadrant and spans 66° in 9 segments, leaving a
                    // 24° gap between corners. The points have radius 1, so the scale sets the
                    // ring size.
                    float a = (i * 90f + 12f + k * 66f / 9f) * Mathf.Deg2Rad;
                    p.SetPosition(k, new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a)));
                }
                h._parcalar[i] = p;
            }
            // The ring starts hidden and is shown only by Goster with a non-null target.
            kok.SetActive(false);
            return h;
        }

        public void Goster(GemiGorunumu hedef, bool saldiri, byte benimTaraf)
        {
            // A null target hides the ring. The activeSelf checks avoid toggling every frame.
            if (hedef == null) { if (gameObject.activeSelf) gameObject.SetActive(false); return; }
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            transform.position = hedef.transform.position + Vector3.up * 0.05f;
            // Gövde boyunun 2.4 katı; saldırıda hafif nabız.
            float olcek = saldiri ? 1f + Mathf.Sin(Time.time * 9f) * 0.06f : 1f;
            // Radius is 2.4 times Boy, so Boy 2 gives 4.8. During an attack the size pulses by
            // ±6%.
            transform.localScale = Vector3.one * 2.4f * hedef.Boy * olcek;
            // Dönüş: saldırıda daha hızlı.
            transform.rotation = Quaternion.Euler(0f, Time.time * (saldiri ? 90f : 30f), 0f);
            // NPCs are always drawn hostile, whatever their side.
            Color c = hedef.Npc || hedef.Taraf != benimTaraf
                ? new Color(1f, 0.25f, 0.25f) * (saldiri ? 2.2f : 1.3f)
                : new Color(0.3f, 0.9f, 1f) * 1.3f;
            foreach (var p in _parcalar) p.startColor = p.endColor = c;
        }
    }

    /// <summary>
    /// Sağ tıklama işareti: tıklanan noktada doğup küçülerek sönen ince halka.
    /// </summary>
    public sealed class HedefIsareti : MonoBehaviour
    {
        /// <summary>
        /// Starting above 0.3 means the first Goster call always restarts the animation.
        /// </summary>
        private float _zaman = 99f;
        private Color _renk = new Color(0.3f, 0.9f, 1f, 1f) * 1.6f;
        private LineRenderer _halka;

        public static HedefIsareti Olustur(Transform ebeveyn)
        {
            var kok = new GameObject("HedefIsareti"); kok.transform.SetParent(ebeveyn, false);
            var h = kok.AddComponent<HedefIsareti>();
            h._halka = kok.AddComponent<LineRenderer>();
            h._halka.sharedMaterial = Kaynak.Cizgi;
            h._halka.useWorldSpace = false;
            h._halka.loop = true;
            h._halka.widthMultiplier = 0.08f;
            h._halka.positionCount = 40;
            for (int i = 0; i < 40; i++)
            {
                float a = i * Mathf.PI * 2f / 40f;
                h._halka.SetPosition(i, new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a)));
            }
            h._halka.enabled = false;   // ilk tıklamaya kadar görünmez
            return h;
        }

        public void Goster(Vector3 konum, bool yeni)
        {
            transform.position = konum + Vector3.up * 0.02f;
            // A repeat call that is not new, within 0.3 s, only moves the ring and does not
            // restart the fade.
            if (yeni || _zaman > 0.3f) _zaman = 0f;   // yeni tıklamada ya da halka yeterince eskiyse yeniden doğar
            _halka.enabled = true;
        }

        private void Update()
        {
            if (!_halka.enabled) return;
            _zaman += Time.deltaTime;
            // The ring lives for 0.7 s and then disables itself, which also stops this Update
            // work.
            if (_zaman >= 0.7f) { _halka.enabled = false; return; }
            // Halka büyükten küçüğe daralır ve söner.
            float t = _zaman / 0.7f;
            // The ring shrinks from 1.6 to 0.35. At 0.35 s it is about 0.98, and the colour, alpha
            // included, is halved.
            transform.localScale = Vector3.one * Mathf.Lerp(1.6f, 0.35f, t);
            var c = _renk * (1f - t);
            _halka.startColor = _halka.endColor = c;
        }
    }
}
