/*
 * Plays game audio through child AudioSources that Awake creates: a pool of twenty for effects,
 * two for music and one for a loop. Clips load by name from Resources under "Sesler/" and are
 * cached. Cal fades by distance, limits how often and how many times a name plays, and picks pool
 * slots in rotation. Per-name counts rise on play and fall in a timed coroutine or when a slot is
 * overwritten. Muzik starts a crossfade, which Update advances while it also reapplies the volumes
 * from Ayarlar every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Miteria.Oyun
{
    /// <summary>Ses çalar — efekt havuzu, döngü (motor) ve iki kanallı müzik çapraz geçişi.
    /// Aynı klip 35 ms'den sık çalınmaz ve aynı anda en çok dört kez çalar.</summary>
    public sealed class Ses : MonoBehaviour
    {
        /// <summary>
        /// Minimum gap between starts of the same name, measured in unscaled time.
        /// </summary>
        private const float ANLIK_SES_ARALIGI = 0.035f;
        private const int EN_COK_ESZAMANLI = 4;
        /// <summary>
        /// Music volume is MuzikSes times this factor: the default 0.55 gives 0.33.
        /// </summary>
        private const float MUZIK_FAKTORU = 0.6f;
        private const float MUZIK_GECIS_SURESI = 2.5f;

        /// <summary>
        /// Holds whichever instance ran Awake last.
        /// </summary>
        public static Ses O { get; private set; }

        private readonly Dictionary<string, AudioClip> _klipler = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Last start time per name, in Time.unscaledTime.
        /// </summary>
        private readonly Dictionary<string, float> _sonCalma = new Dictionary<string, float>();
        /// <summary>
        /// Number of plays of each name still counted as sounding, never below zero.
        /// </summary>
        private readonly Dictionary<string, int> _calan = new Dictionary<string, int>();

        private AudioSource[] _havuz;
        private int _sira;
        private AudioSource _muzikA;
        private AudioSource _muzikB;
        private AudioSource _dongu;
        private string _muzik;
        private AudioSource _yeniMuzik;
        private AudioSource _eskiMuzik;
        /// <summary>
        /// Crossfade progress from 0 to 1, where 1 means finished.
        /// </summary>
        private float _gecis = 1f;

        void Awake()
        {
            O = this;
            // Twenty sources allow at most twenty effects at once; the next play reuses a source
            // in rotation order.
            _havuz = new AudioSource[20];
            for (int i = 0; i < _havuz.Length; i++)
                _havuz[i] = Kaynak("Efekt" + i, false);
            _muzikA = Kaynak("MuzikA", true);
            _muzikB = Kaynak("MuzikB", true);
            _dongu = Kaynak("Dongu", true);
            AudioListener.volume = Ayarlar.AnaSes;
        }

        private AudioSource Kaynak(string ad, bool dongu)
        {
            var go = new GameObject(ad);
            go.transform.SetParent(transform, false);
            var s = go.AddComponent<AudioSource>();
            // A spatialBlend of 0 makes every source 2D, so Cal applies distance fading itself.
            s.playOnAwake = false; s.loop = dongu; s.spatialBlend = 0f;
            return s;
        }

        private AudioClip Klip(string ad)
        {
            if (!_klipler.TryGetValue(ad, out var k))
                _klipler[ad] = k = Resources.Load<AudioClip>("Sesler/" + ad);
            return k;
        }

        /// <summary>Tek seferlik efekt — perde ve ses değerleriyle; konum verilirse
        /// uzaklıkla kısılır.</summary>
        public void Cal(string ad, float ses = 1f, float perde = 1f, Vector3? konum = null)
        {
            var klip = Klip(ad);
            if (klip == null) return;

            if (konum.HasValue)
            {
                // Uzaklıkla doğrusal kısılır; 60 birimde susar.
                var sahne = OyunYoneticisi.O;
                // Distance is measured from Benim when present, otherwise from the camera, and
                // otherwise from the origin.
                var ben = (sahne != null && sahne.Benim != null)
                    ? sahne.Benim.transform.position
                    : (sahne != null ? sahne.Kamera.transform.position : Vector3.zero);
                float uzak = Vector3.Distance(ben, konum.Value);
                // Linear fade: at 30 units the volume is halved, and from about 58.8 units it
                // falls under 0.02 and the play is skipped.
                ses *= Mathf.Clamp01(1f - uzak / 60f);
                if (ses < 0.02f) return;
            }

            float su = Time.unscaledTime;
            // Rejected calls leave the last start time unchanged, so only accepted plays reset the
            // 35 ms window.
            if (_sonCalma.TryGetValue(ad, out float son) && su - son < ANLIK_SES_ARALIGI) return;
            _calan.TryGetValue(ad, out int aktif);
            if (aktif >= EN_COK_ESZAMANLI) return;
            _sonCalma[ad] = su;

            _sira = (_sira + 1) % _havuz.Length;
            var src = _havuz[_sira];
            // The decrement uses the clip's asset name as its key.
            if (src.isPlaying && src.clip != null) Azalt(src.clip.name);   // ezilecek eski sesin sayacı düşsün
            src.clip = klip;
            src.volume = ses * Ayarlar.EfektSes;
            // The pitch is varied randomly by up to ±4%.
            src.pitch = perde * Random.Range(0.96f, 1.04f);
            src.Play();
            _calan[ad] = aktif + 1;
            // The wait is the clip length divided by the pitch, so a 1 s clip at pitch 1.25 is
            // counted for 0.8 s; the 0.1 floor bounds the wait.
            StartCoroutine(Bitince(src, ad, klip.length / Mathf.Max(0.1f, src.pitch)));
        }

        private System.Collections.IEnumerator Bitince(AudioSource a, string ad, float sure)
        {
            // Real time, so the count falls even while timeScale is zero.
            yield return new WaitForSecondsRealtime(sure);
            Azalt(ad);
        }

        private void Azalt(string ad)
        {
            // Unknown names are ignored, and the clamp keeps counts from going negative when
            // decrements outnumber plays.
            if (_calan.TryGetValue(ad, out int n)) _calan[ad] = Mathf.Max(0, n - 1);
        }

        /// <summary>Müzik — yeni parçaya çapraz geçiş yapar; aynı parça zaten çalıyorsa
        /// bir şey yapmaz.</summary>
        public void Muzik(string ad)
        {
            // A repeated name, null included, changes nothing.
            if (ad == _muzik) return;
            _muzik = ad;
            var yeni = Klip(ad);
            // The new track goes to A unless A is audibly playing, and then it goes to B; the
            // other source fades out. If the clip is null, the target stays silent but the old
            // track still fades.
            var hedef = (_muzikA.isPlaying && _muzikA.volume > 0.01f) ? _muzikB : _muzikA;
            var eski = hedef == _muzikA ? _muzikB : _muzikA;
            hedef.clip = yeni; hedef.volume = 0; if (yeni != null) hedef.Play();
            _gecis = 0f; _yeniMuzik = hedef; _eskiMuzik = eski;
        }

        /// <summary>Sürekli döngü (motor uğultusu).</summary>
        public void Dongu(string ad, bool acik, float ses = 0.5f)
        {
            // Turning the loop off stops it and ignores the name.
            if (!acik) { if (_dongu.isPlaying) _dongu.Stop(); return; }
            var k = Klip(ad);
            // The same clip is left as is, while the volume is reapplied on every call.
            if (_dongu.clip != k) _dongu.clip = k;
            _dongu.volume = ses * Ayarlar.EfektSes;
            if (!_dongu.isPlaying) _dongu.Play();
        }

        void Update()
        {
            // Reapplied every frame, so changes to the Ayarlar volumes take effect immediately.
            AudioListener.volume = Ayarlar.AnaSes;
            float m = Ayarlar.MuzikSes * MUZIK_FAKTORU;
            if (_yeniMuzik != null)
            {
                // Progress advances by unscaled time over 2.5 s: after 1.25 s both tracks play at
                // half the music volume.
                _gecis = Mathf.Min(1f, _gecis + Time.unscaledDeltaTime / MUZIK_GECIS_SURESI);
                _yeniMuzik.volume = m * _gecis;
                // _yeniMuzik stays set after the fade, so later frames keep its volume in step
                // with MuzikSes.
                if (_eskiMuzik != null) { _eskiMuzik.volume = m * (1 - _gecis); if (_gecis >= 1 && _eskiMuzik.isPlaying) _eskiMuzik.Stop(); }
            }
        }
    }
}
