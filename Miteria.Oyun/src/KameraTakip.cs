namespace Miteria.Oyun
{
    using UnityEngine;

    /// <summary>
    /// Sabit eğimli izometrik kamera: hedef gemiyi yumuşakça izler, uzak bir sıçramada anında atlar;
    /// hedef yoksa serbest bir merkez çevresinde süzülür. Fare tekerleğiyle yakınlaşır ve sarsılabilir.
    /// </summary>
    public sealed class KameraTakip : MonoBehaviour
    {
        public Transform Hedef;
        public float Egim = 56f;       // ufuktan aşağı bakış açısı (derece)
        public float Uzaklik = 44f;    // odağın kameraya uzaklığı
        public float EnYakin = 24f;    // pilot yakınlaştırma sınırları
        public float EnUzak = 85f;     // en uzak bakış

        private float _istenenUzaklik = 44f;
        private Vector3 _odak;
        private Vector3 _serbestMerkez;
        private bool _serbest;
        private Vector3 _odakHizi;
        private float _sarsinti;

        /// <summary>Kamerayı verilen güçte (0–1) sarsar; daha güçlü sarsıntı zayıf olanı ezer.</summary>
        public void Salla(float guc) { _sarsinti = Mathf.Max(_sarsinti, Mathf.Clamp01(guc)); }

        /// <summary>Fare tekerleği: istenen uzaklığı sınırlar içinde değiştirir.</summary>
        public void Yakinlas(float yon)
        {
            // Each wheel step moves 5 units, so 44 becomes 49 and is clamped to 24–85.
            _istenenUzaklik = Mathf.Clamp(_istenenUzaklik + yon * 5f, EnYakin, EnUzak);
        }

        /// <summary>Hedefsiz kamera: verilen merkez çevresinde serbestçe süzülür.</summary>
        public void Serbest(Vector3 merkez)
        {
            _serbest = true; _serbestMerkez = merkez; _odak = merkez;
            // Both fields are set so free mode starts at 42 with no zoom easing.
            Uzaklik = _istenenUzaklik = 42f;   // gezintide sabit, geniş pencere
            Uygula();
        }

        /// <summary>Hedefe sıçra (ışınlanma sonrası takip kırılmasın).</summary>
        public void Atla()
        {
            if (Hedef == null) return;
            _odak = Hedef.position;
            _odakHizi = Vector3.zero;
            // Uzaklik is snapped as well, so a teleport does not also show a zoom glide.
            Uzaklik = _istenenUzaklik;
            Uygula();
        }

        private void LateUpdate()
        {
            if (Hedef != null)
            {
                // A live target always overrides free mode.
                _serbest = false;
                // Squared lengths avoid a square root. A jump of more than 30 units snaps, and
                // smaller moves are smoothed over about 0.1 s.
                if ((_odak - Hedef.position).sqrMagnitude > 30f * 30f)
                {
                    _odak = Hedef.position;                 // ışınlanma: kaymadan anında atlar
                    _odakHizi = Vector3.zero;
                }
                else
                    _odak = Vector3.SmoothDamp(_odak, Hedef.position, ref _odakHizi, 0.1f, Mathf.Infinity, Time.deltaTime);
            }
            else if (_serbest)
            {
                // Boş uzayda süzülüş: merkez çevresinde yavaş bir salınım.
                float t = Time.time * 0.05f;
                _odak = _serbestMerkez + new Vector3(Mathf.Sin(t) * 9f, 0f, Mathf.Sin(t * 0.7f) * 5f);
            }
            // The blend is frame-rate independent. At 60 FPS, dt is about 0.0167, so each frame
            // closes about 12% of the gap.
            Uzaklik = Mathf.Lerp(Uzaklik, _istenenUzaklik, 1f - Mathf.Exp(-8f * Time.deltaTime));
            Uygula();
        }

        private void Uygula()
        {
            Quaternion kok = Quaternion.Euler(Egim, 0f, 0f);
            transform.rotation = kok;

            // Sarsıntı yatay düzlemde bir ofsettir ve zamanla söner.
            Vector3 ofset = Vector3.zero;
            // At full strength the offset is up to ±0.7 units on each axis. It decays at 2.6 per
            // second, so a full shake fades in about 0.38 s.
            if (_sarsinti > 0.001f)
            {
                ofset = new Vector3(Mathf.PerlinNoise(Time.time * 38f, 0f) - 0.5f, 0f,
                                    Mathf.PerlinNoise(0f, Time.time * 38f) - 0.5f) * (_sarsinti * 1.4f);
                _sarsinti = Mathf.Max(0f, _sarsinti - Time.deltaTime * 2.6f);
            }
            // İzometrik: bakış yönünün tersine Uzaklik kadar geri.
            transform.position = _odak + ofset - kok * Vector3.forward * Uzaklik;
        }
    }
}
