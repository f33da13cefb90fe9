// Türkçe dışında bir dil seçiliyken paneldeki yazıları ve ipuçlarını çalışma anında çevirir;
// her öğenin asıl yazısı ve çevirisi önbellekte tutulur.
// ceviri-yok sınıfı taşıyan dallar ve metin girdileri çevrilmez.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// <summary>
    /// Runs after other scripts' LateUpdate, so texts set earlier in the same frame are already in
    /// place when they are translated.
    /// </summary>
    [DefaultExecutionOrder(10000)]
    public sealed class DilKatmani : MonoBehaviour
    {
        private UnityEngine.UIElements.VisualElement _kok;
        // ForEach'e her karede yeni delege vermemek için bir kez kurulur.
        private System.Action<UnityEngine.UIElements.TextElement> _yaziIsle;
        private System.Action<UnityEngine.UIElements.VisualElement> _ipucuIsle;
        // İpuçları her karede değil, 0,5 sn'de bir taranır.
        private float _ipucuZamani;

        public void Kur(UnityEngine.UIElements.VisualElement kok)
        {
            _kok = kok;
            _yaziIsle = Isle;
            _ipucuIsle = IpucuIsle;
            Dil.Degisti += () =>
            {
                // Dil değiştiğinde çevrilmiş yazılar asıllarına döndürülür ve önbellek temizlenir.
                AsillarinaDondur();
                // The cache is cleared first so that every element is looked up again in the new
                // language on the next frames.
                Dil.MetinUreticisiUygula(Kok);
            };
            Dil.MetinUreticisiUygula(Kok);
        }

        /// <summary>
        /// Puts the originals back and clears the cache. A text is restored only if it still holds
        /// the translation; a text that other code has replaced since then is left alone.
        /// </summary>
        private void AsillarinaDondur()
        {
            foreach (KeyValuePair<TextElement, Kayit> girdi in _yazilar)
                if (girdi.Key.text == girdi.Value.Ceviri) girdi.Key.text = girdi.Value.Asil;
            foreach (KeyValuePair<VisualElement, Kayit> girdi in _ipuclari)
                if (girdi.Key.tooltip == girdi.Value.Ceviri) girdi.Key.tooltip = girdi.Value.Asil;
            _yazilar.Clear();
            _ipuclari.Clear();
        }

        // Kökün bağlı olduğu panelin bütün ağacı; panel yoksa kökün kendisi.
        private UnityEngine.UIElements.VisualElement Kok =>
            _kok == null || _kok.panel == null ? _kok : _kok.panel.visualTree;

        private void LateUpdate()
        {
            if (_kok == null || Dil.Turkce) return;
            // The cache is capped so it stays bounded. The originals are put back before it is
            // cleared, so no text on screen is recorded again with its translation as original.
            if (_yazilar.Count > 5000 || _ipuclari.Count > 5000) AsillarinaDondur();
            UnityEngine.UIElements.VisualElement kok = Kok;
            kok.Query<TextElement>().ForEach(_yaziIsle);
            // Unscaled time keeps tooltips updating while the game is paused with timeScale at 0.
            if (Time.unscaledTime - _ipucuZamani > 0.5f)
            {
                _ipucuZamani = Time.unscaledTime;
                kok.Query<VisualElement>().ForEach(_ipucuIsle);
            }
        }

        // ceviri-yok sınıfı taşıyan ya da bir metin girdisinin içindeki öğeler çevrilmez.
        private static bool Haric(UnityEngine.UIElements.VisualElement e)
        {
            for (UnityEngine.UIElements.VisualElement a = e; a != null; a = a.parent)
            {
                if (a.ClassListContains("ceviri-yok")) return true;
                // Text typed into input fields must never be replaced.
                if (a is TextInputBaseField<string>) return true;
            }
            return false;
        }

        // -dildokum ile açılırsa çevrilen yazılar asıl ve çeviri olarak çıkışta dosyaya dökülür.
        private readonly HashSet<string> _dokum = Komut.Var("-dildokum") ? new HashSet<string>() : null;

        private void OnApplicationQuit()
        {
            if (_dokum == null) return;
            var liste = new List<string>(_dokum);
            liste.Sort(System.StringComparer.Ordinal);
            // Without a value after -dildokum, the default path is used. Lines are sorted
            // ordinally so dumps from different runs can be compared.
            System.IO.File.WriteAllLines(Komut.Deger("-dildokum", "/tmp/zg-dildokum.txt"), liste);
        }

        // Asıl yazı ve çevirisi; öğenin yazısı çeviriyle aynıysa yeniden işlenmez.
        private struct Kayit { public string Asil, Ceviri; }
        private readonly Dictionary<UnityEngine.UIElements.TextElement, Kayit> _yazilar =
            new Dictionary<UnityEngine.UIElements.TextElement, Kayit>();
        private readonly Dictionary<UnityEngine.UIElements.VisualElement, Kayit> _ipuclari =
            new Dictionary<UnityEngine.UIElements.VisualElement, Kayit>();

        private void Isle(UnityEngine.UIElements.TextElement e)
        {
            string s = e.text;
            if (string.IsNullOrEmpty(s)) return;
            Kayit o;
            // A text that still equals its cached translation is skipped. If code sets a new text,
            // it no longer matches and is translated again.
            if (_yazilar.TryGetValue(e, out o) && o.Ceviri == s) return;
            // Excluded texts are still cached, with the translation equal to the original, so the
            // parent chain is not walked every frame.
            bool haric = Haric(e);
            string c = haric ? s : Dil.Cevir(s);
            // The dump is capped at 20000 lines. Each line is the original and the translation
            // separated by a tab.
            if (_dokum != null && !haric && _dokum.Count < 20000)
                _dokum.Add(s.Replace("\n", "\\n").Replace("\n", " ¶ ") + "\t" + c.Replace("\n", " ¶ "));
            // Writing only on change avoids touching texts that need no translation.
            if (c != s) e.text = c;
            _yazilar[e] = new Kayit { Asil = s, Ceviri = c };
        }

        private void IpucuIsle(UnityEngine.UIElements.VisualElement e)
        {
            string s = e.tooltip;
            if (string.IsNullOrEmpty(s)) return;
            Kayit o;
            if (_ipuclari.TryGetValue(e, out o) && o.Ceviri == s) return;
            string c = Dil.Cevir(s);
            if (c != s) e.tooltip = c;
            _ipuclari[e] = new Kayit { Asil = s, Ceviri = c };
        }
    }
}
