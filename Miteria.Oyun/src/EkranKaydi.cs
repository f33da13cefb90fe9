/*
 * Takes automated screenshots under command-line control, and Update chooses one of two modes
 * every frame. With -tur, Tur steps through UI screens for each requested language in fixed time
 * slots. It opens each screen at the start of its slot, captures it near the end, and can also run
 * an end-of-frame overflow scan whose counts add up in _toplamBulgu. Without -tur, it captures at
 * the startup-relative times given in -shotsure. Both modes can quit once they finish. Start must
 * run first, because it prepares the output folder and the capture times.
 */
using System.IO;
using UnityEngine;

namespace Miteria.Oyun
{
    /// <summary>Ekran görüntüsü ve arayüz tur denetimi — <c>-shotsure</c> saniyelerinde kare
    /// çeker, <c>-tur</c> ile ekranları dolaşır, <c>-autoquit</c> ile sonunda çıkar.</summary>
    public sealed class EkranKaydi : MonoBehaviour
    {
        /// <summary>
        /// Capture times in seconds of Time.realtimeSinceStartup, checked in the given order; _sira
        /// indexes the next one.
        /// </summary>
        private float[] _anlar;
        private int _sira;
        private string _dizin;

        void Start()
        {
            _dizin = Komut.Deger("-shotdir", null);

            // Creates the folder, parents included, before any capture writes into it.
            Directory.CreateDirectory(_dizin);

            // The default "6" gives one capture at 6 s, and "5,10" gives two captures.
            var parca = Komut.Deger("-shotsure", "6").Split(',');
            _anlar = new float[parca.Length];
            for (int i = 0; i < parca.Length; i++)
                _anlar[i] = float.Parse(parca[i],
                    System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Waiting for end of frame lets the scan see the finished layout of the frame just drawn
        /// before its count is added.
        /// </summary>
        private System.Collections.IEnumerator KareSonundaTara(string ekran)
        {
            yield return new WaitForEndOfFrame();
            _toplamBulgu += OyunYoneticisi.O.Arayuz.TasmaTara(ekran);
        }

        private string[] _tur;
        private float _turBas, _turAra;
        /// <summary>
        /// Starting at -1 makes slot 0 count as a new slot on the first call.
        /// </summary>
        private int _turSira = -1;
        private bool _turCekildi;
        // Hangi dilleri dolaşacağız — `-tasmadil tr,en` her birini kendi sırasında geçer.
        // Verilmezse etkindeki dil.
        private string[] _diller;
        private int _toplamBulgu;

        /// <summary>Ekran sırasını tek tek, her birine bir süre bir kare çekerek dolaş.
        /// <c>-tur giris,menu,ayarlar,...</c> ekranları, <c>-turbas</c> başlangıç saniyesini,
        /// <c>-turara</c> ekranlar arası süreyi verir.</summary>
        void Tur()
        {
            // The list stays null until the first call, so flags are read only once.
            if (_tur == null)
            {
                _tur = Komut.Deger("-tur", "").Split(',');
                float.TryParse(Komut.Deger("-turbas", "16"),
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out _turBas);
                float.TryParse(Komut.Deger("-turara", "3"),
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out _turAra);
                // -tasmahizli: kamera hiçbir katmanı çizmez, yalnızca arayüz kalır.
                _diller = Komut.Var("-tasmadil")
                    ? Komut.Deger("-tasmadil", "tr").Split(',') : new[] { Dil.Kod };
                if (Komut.Var("-tasmahizli") && OyunYoneticisi.O.Kamera != null)
                    OyunYoneticisi.O.Kamera.cullingMask = 0;
            }

            // Time counts from the -turbas start (16 s by default), and nothing happens before it.
            float dolasan = Time.realtimeSinceStartup - _turBas;
            if (dolasan < 0) return;

            // With _turBas 16 and _turAra 3, at 23.5 s dolasan is 7.5, so the slot index is 2.
            int i = Mathf.FloorToInt(dolasan / _turAra);
            int toplam = _tur.Length * _diller.Length;
            if (i >= toplam)
            {
                // Quits half a second after the last slot ends: 4 screens in 2 languages at 3 s
                // each quit once dolasan passes 24.5.
                if (Komut.Var("-autoquit") && dolasan > toplam * _turAra + 0.5f)
                {
                    if (TasmaDenetimi.Acik)
                        Debug.Log($"[Miteria] taşma denetimi bitti: {_toplamBulgu} bulgu");
                    Application.Quit();
                }
                return;
            }

            // Dil dışta, ekran içte döner.
            int ekran = i % _tur.Length;
            // With three screens and tr,en, slot 4 gives screen 1 in en.
            string dil = _diller[i / _tur.Length];
            // On the first frame of a slot, the code switches language without saving it, opens
            // the screen and returns, so the capture always falls in a later frame.
            if (i != _turSira)
            {
                _turSira = i; _turCekildi = false;
                if (Dil.Kod != dil) Dil.Ayarla(dil, kaydet: false);
                var ar = OyunYoneticisi.O.Arayuz;
                // Other screens open only while in game, and otherwise the slot captures whatever
                // is showing.
                if (ar != null && (OyunYoneticisi.O.Ekran == Ekran.Oyunda
                                   || _tur[ekran].StartsWith("giris") || _tur[ekran].StartsWith("ayarlar")))
                    ar.EkranAc(_tur[ekran]);
                return;
            }

            // Aralığın sonuna yakın çek: ekranın açılışı bitmiş olsun.
            float adimdaGecen = dolasan - i * _turAra;
            // With a 3 s interval, the capture happens once more than 2.4 s of the slot has
            // passed; _turCekildi limits it to one per slot.
            if (!_turCekildi && adimdaGecen > _turAra * 0.8f)
            {
                _turCekildi = true;
                // A name like "menu:2" becomes "menu-2", and with several languages "en-menu-2",
                // so captures in different languages get distinct files.
                string ad = _tur[ekran].Replace('@', '_').Replace(':', '-');
                if (_diller.Length > 1) ad = dil + "-" + ad;
                // Taşma denetimi karenin sonunda çalışır.
                if (TasmaDenetimi.Acik) StartCoroutine(KareSonundaTara(_tur[ekran]));
                // -tasmasessiz skips the image file while the scan still runs.
                if (!Komut.Var("-tasmasessiz"))
                    ScreenCapture.CaptureScreenshot(Path.Combine(_dizin, ad + ".png"));
            }
        }

        void Update()
        {
            // -tur takes over Update, so timed captures never run in that mode.
            if (Komut.Var("-tur")) { Tur(); return; }

            if (_sira < _anlar.Length && Time.realtimeSinceStartup >= _anlar[_sira])
            {
                string gorsel = Path.Combine(_dizin,
                    $"kare-{(_sira + 1):00}.png");
                ScreenCapture.CaptureScreenshot(gorsel);
                Debug.Log($"[Miteria] ekran görüntüsü: {gorsel}");
                // At most one capture per frame; times that are already past are taken on the
                // frames that follow, numbered kare-01, kare-02 and so on.
                _sira++;
            }
            else if (_sira >= _anlar.Length && Komut.Var("-autoquit")
                     && Time.realtimeSinceStartup >= _anlar[_anlar.Length - 1] + 1.5f)
            {
                // Runs only after every capture: -shotsure 6,12 with -autoquit exits at 13.5 s.
                Application.Quit();
            }
        }
    }
}
