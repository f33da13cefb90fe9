/*
 * Keeps UI Toolkit text from overflowing the region it is allowed to occupy. GuvenliAlan turns the
 * screen safe area into insets in panel units. MetinAlani works out, for a text element, its
 * content box and the region that its ancestors, scroll viewports and those insets leave visible.
 * MetinSigdirici walks the given layers at the end of every frame. For each text element it
 * shrinks the font size in half-point steps toward a floor and restores it when the text fits
 * again. Non-wrapping text that can shrink no further is cut with an ellipsis. Per-element records
 * keep the base size and the last measured geometry, so an unchanged element costs only a
 * comparison; Kur must be called before any scanning happens, and the insets stay zero until
 * Guncelle has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// Screen.safeArea kenar boşluklarını UI Toolkit koordinatına çevirir; "-guvenli sol,alt,sag,ust" ile denenebilir.
    public static class GuvenliAlan
    {
        /// <summary>
        /// Insets in panel units, never negative, which Alan subtracts from the root's world
        /// bounds; they stay zero until Guncelle has computed them.
        /// </summary>
        public static float Sol, Ust, Sag, Alt;
        /// <summary>
        /// The safe area, scale and screen size from the last recompute, compared by Guncelle so it
        /// can skip work when nothing changed.
        /// </summary>
        private static Rect _son;
        private static float _sonOlcek;
        private static int _sonGen, _sonYuk;
        /// <summary>
        /// Test insets from the command line, or null when the argument is absent or malformed;
        /// read once, when the class is first used.
        /// </summary>
        private static readonly float[] _deneme = DenemeOku();

        private static float[] DenemeOku()
        {
            // Needs exactly four comma-separated numbers in left, top, right, bottom order, parsed
            // with the invariant culture so a decimal point works under any locale; any other
            // count or a failed parse disables the override.
            string[] p = Komut.Deger("-guvenli", "").Split(',');
            if (p.Length != 4) return null;
            float[] d = new float[4];
            for (int i = 0; i < 4; i++)
                if (!float.TryParse(p[i], NumberStyles.Float, CultureInfo.InvariantCulture, out d[i])) return null;
            return d;
        }

        /// <summary>
        /// Returns true only when the insets were recomputed; it returns false when the root has no
        /// panel, or when safe area, screen size and scale all match the last call.
        /// </summary>
        public static bool Guncelle(VisualElement kok)
        {
            if (kok == null || kok.panel == null) return false;
            Rect n = Screen.safeArea;
            // Panel units per screen pixel, from the root's world height against the screen
            // height, and 1 when either is zero. Example: a 2400 px screen with a 1200 unit root
            // gives 0.5, so a 48 px bottom inset becomes Alt = 24.
            float olcek = Screen.height > 0 && kok.worldBound.height > 0f
                ? kok.worldBound.height / Screen.height : 1f;
            if (n == _son && Mathf.Approximately(olcek, _sonOlcek)
                && Screen.width == _sonGen && Screen.height == _sonYuk) return false;
            _son = n; _sonOlcek = olcek; _sonGen = Screen.width; _sonYuk = Screen.height;
            // Screen space has its origin at the bottom left, so the bottom inset is yMin and the
            // top inset is the gap above yMax.
            float sol = n.xMin, sag = Screen.width - n.xMax;
            float alt = n.yMin, ust = Screen.height - n.yMax;
            // The override is in screen pixels and replaces all four measured insets; "10,20,0,30"
            // gives left 10, top 20, right 0, bottom 30 before scaling.
            if (_deneme != null) { sol = _deneme[0]; ust = _deneme[1]; sag = _deneme[2]; alt = _deneme[3]; }
            // Negative insets are clamped to zero before they are scaled.
            Sol = Mathf.Max(0f, sol) * olcek; Sag = Mathf.Max(0f, sag) * olcek;
            Ust = Mathf.Max(0f, ust) * olcek; Alt = Mathf.Max(0f, alt) * olcek;
            return true;
        }

        /// <summary>
        /// Expects a non-null root and uses whatever insets the last Guncelle call left.
        /// </summary>
        public static Rect Alan(VisualElement kok)
        {
            Rect r = kok.worldBound;
            return Rect.MinMaxRect(r.xMin + Sol, r.yMin + Ust, r.xMax - Sag, r.yMax - Alt);
        }
    }

    /// Metin Öğesi İçin Ortak Geometri Ve Taşma Denetimi.
    public static class MetinAlani
    {
        /// <summary>
        /// Class name that excludes an element and its whole subtree from fitting; both Atla and
        /// MetinSigdirici.Dolas check it.
        /// </summary>
        public const string Haric = "sigdirma-yok";

        /// kutu: öğenin içerik alanı; sinir: üst öğelerin ve güvenli alanın kestiği bölge.
        public static void Hesapla(VisualElement e, VisualElement kok,
                           out Rect kutu, out Rect sinir, out bool dikeySerbest)
        {
            // Taken in world space, the same space as the safe-area rectangle, so the two can be
            // intersected.
            kutu = e.LocalToWorld(e.contentRect);
            sinir = GuvenliAlan.Alan(kok);
            // A free axis is one along which an enclosing scroll view scrolls; text can be brought
            // into view that way, so nothing limits it on that axis.
            dikeySerbest = false;
            bool yataySerbest = false;
            VisualElement cur = e;
            // Walks at most 40 ancestors. The walk stops at the root or a missing parent, and it
            // also stops once the current element is absolutely positioned, so boxes above such an
            // element are not applied.
            for (int i = 0; i < 40; i++)
            {
                VisualElement ebeveyn = cur.hierarchy.parent;
                if (ebeveyn == null || ebeveyn == kok ||
                    cur.resolvedStyle.position == Position.Absolute) break;
                Rect a = ebeveyn.LocalToWorld(ebeveyn.contentRect);
                if (ebeveyn.ClassListContains("unity-scroll-view__content-viewport"))
                {
                    var sv = ebeveyn.GetFirstAncestorOfType<ScrollView>();
                    // A missing ScrollView counts as vertical.
                    int m = sv != null ? (int)sv.mode : 0; // 0 dikey, 1 yatay, 2 ikisi
                    // A vertical viewport still limits width and a horizontal one limits height; a
                    // two-way viewport limits both just before freeing both. An axis already freed
                    // by an inner scroll view is not narrowed again.
                    if (m != 1 && !yataySerbest)
                        sinir = Rect.MinMaxRect(Mathf.Max(sinir.xMin, a.xMin), sinir.yMin, Mathf.Min(sinir.xMax, a.xMax), sinir.yMax);
                    if (m != 0 && !dikeySerbest)
                        sinir = Rect.MinMaxRect(sinir.xMin, Mathf.Max(sinir.yMin, a.yMin), sinir.xMax, Mathf.Min(sinir.yMax, a.yMax));
                    if (m != 1) dikeySerbest = true;
                    if (m != 0) yataySerbest = true;
                    cur = ebeveyn;
                    continue;
                }
                // content-container'ın kutusu içeriğin kendisidir; sınır olarak sayılmaz.
                if (!ebeveyn.ClassListContains("unity-scroll-view__content-container") &&
                    a.width > 0f && a.height > 0f)
                {
                    // On a free axis the ancestor's box is ignored, since content there may be
                    // larger than the box.
                    float xMin = yataySerbest ? sinir.xMin : Mathf.Max(sinir.xMin, a.xMin);
                    float xMax = yataySerbest ? sinir.xMax : Mathf.Min(sinir.xMax, a.xMax);
                    float yMin = dikeySerbest ? sinir.yMin : Mathf.Max(sinir.yMin, a.yMin);
                    float yMax = dikeySerbest ? sinir.yMax : Mathf.Min(sinir.yMax, a.yMax);
                    sinir = Rect.MinMaxRect(xMin, yMin, xMax, yMax);
                }
                cur = ebeveyn;
            }
            // Free axes become effectively unbounded, replacing any earlier limit on them.
            if (dikeySerbest) sinir = Rect.MinMaxRect(sinir.xMin, -100000f, sinir.xMax, 100000f);
            if (yataySerbest) sinir = Rect.MinMaxRect(-100000f, sinir.yMin, 100000f, sinir.yMax);
        }

        public static bool Sarar(TextElement e)
        {
            // Only white-space normal counts as wrapping; anything else is measured as a single
            // line.
            return e.resolvedStyle.whiteSpace == WhiteSpace.Normal;
        }

        public static float Olcek(VisualElement e)
        {
            // World width over layout width, i.e. how far transforms or panel scaling enlarge the
            // element; it is 1 when either width is too small to divide by. Example: 200 layout
            // units drawn 300 wide gives 1.5.
            float g = e.layout.width, w = e.worldBound.width;
            return g > 0.5f && w > 0.01f ? w / g : 1f;
        }

        public static float DogalGenislik(TextElement e, string metin)
        {
            // Single-line measurement in layout units, converted to world units so it compares
            // with the rectangles from Hesapla.
            return e.MeasureTextSize(metin, 0, VisualElement.MeasureMode.Undefined,
                                     0, VisualElement.MeasureMode.Undefined).x * Olcek(e);
        }

        public static float SariliYukseklik(TextElement e, string metin, float genislik)
        {
            // The world width is converted to layout units with one extra unit and a minimum of 1;
            // the measured height is converted back to world units.
            float k = Olcek(e);
            return e.MeasureTextSize(metin, Mathf.Max(1f, genislik / k + 1f), VisualElement.MeasureMode.Exactly,
                                     0, VisualElement.MeasureMode.Undefined).y * k;
        }

        /// Sarılan metinde yataydan taşabilecek tek şey en uzun sözcüktür; boşluksuz CJK metinde 0 döner.
        public static float EnUzunSozcuk(TextElement e, string metin)
        {
            // Any character from U+2E80 up makes the whole text count as unbreakable, so 0 is
            // returned and the word test never shrinks it.
            foreach (char c in metin) if (c >= 0x2E80) return 0f; // CJK boşluksuz; tüm metin tek sözcük
            float enGenis = 0f; string enUzun = null;
            // Splits at spaces, line breaks, tabs, hyphens and slashes. A piece two or more
            // characters shorter than the widest so far is not measured: once a 10-character word
            // is widest, words of 8 or fewer are skipped. Empty text gives 0.
            foreach (string p in metin.Split(new[] { ' ', '\n', '\t', '-', '/' }))
            {
                if (p.Length == 0) continue;
                if (enUzun == null || p.Length > enUzun.Length - 2)
                {
                    float g = DogalGenislik(e, p);
                    if (g > enGenis) { enGenis = g; enUzun = p; }
                }
            }
            return enGenis;
        }

        /// Girdi alanlarının ve "sigdirma-yok" sınıflı öğelerin içindekiler sığdırılmaz.
        public static bool Atla(VisualElement e)
        {
            // Starts at the element itself and climbs to the top, so one excluded container covers
            // every element below it.
            for (VisualElement a = e; a != null; a = a.hierarchy.parent)
            {
                if (a is TextInputBaseField<string>) return true;
                if (a.ClassListContains(Haric)) return true;
            }
            return false;
        }
    }

    /// Taşan metin öğelerinin puntosunu küçültür; küçülemeyeni üç noktayla keser.
    [DefaultExecutionOrder(10001)]
    public sealed class MetinSigdirici : MonoBehaviour
    {
        /// <summary>
        /// One record per text element visited; entries leave only through the periodic cleanup in
        /// Tara.
        /// </summary>
        private readonly Dictionary<TextElement, Kayit> _kayitlar = new Dictionary<TextElement, Kayit>();
        /// <summary>
        /// Scratch list reused by cleanup, because the dictionary cannot have entries removed while
        /// it is being enumerated.
        /// </summary>
        private readonly List<TextElement> _silinecek = new List<TextElement>();
        /// <summary>
        /// Metin, Gen, Yuk, SinirGen and SinirYuk hold what the last completed evaluation saw. Asil
        /// is the base size, and Uygulanan is the size this class wrote, or 0 when none is written.
        /// </summary>
        private sealed class Kayit
        {
            public string Metin;
            public float Gen, Yuk, SinirGen, SinirYuk, Asil, Uygulanan;
            // Asıl punto satır içi stilden mi geldi, yoksa çözümlenmiş stilden mi.
            public bool AsilSatirIci;
            public bool Kesildi;
            /// <summary>
            /// Value of _kare at the last visit, read by cleanup.
            /// </summary>
            public int SonKare;
            /// <summary>
            /// Frame of the last return to the base size; starting at -100 keeps the first frames
            /// from counting as just after one.
            /// </summary>
            public int BuyutmeKaresi = -100;
            public int BuyutmeYasakUzunluk = -1; // bu uzunluktaki metin için geri büyütme yapılmaz
        }
        /// <summary>
        /// Class toggled on cut elements.
        /// </summary>
        public const string Kesik = "z-kesik";
        private VisualElement _kok;
        private VisualElement[] _katmanlar;
        /// <summary>
        /// Counts only scans with an attached root; it drives the cleanup period and the four-frame
        /// regrowth window.
        /// </summary>
        private int _kare;

        /// <summary>
        /// Tara does nothing until this is called; the root supplies the safe area and is where
        /// Hesapla stops climbing.
        /// </summary>
        public void Kur(VisualElement kok, params VisualElement[] katmanlar)
        { _kok = kok; _katmanlar = katmanlar; }

        private void OnEnable()
        {
            // With "-sigdirmayok" the scan loop never starts.
            if (Komut.Var("-sigdirmayok")) return;
            StartCoroutine(Dongu());
        }

        private System.Collections.IEnumerator Dongu()
        {
            // One wait object is reused, and one scan runs at the end of every frame.
            WaitForEndOfFrame bekle = new WaitForEndOfFrame();
            while (true) { yield return bekle; Tara(); }
        }

        private void Tara()
        {
            if (_kok == null || _kok.panel == null) return;
            _kare++;
            foreach (VisualElement kat in _katmanlar) Dolas(kat);
            // Every 300 frames, records for detached elements, or for elements not seen for 900
            // frames, are dropped. Their tooltip entries are dropped with them, and what this class
            // applied is undone (the size, unless changed from outside since, and the cut), so a new
            // record takes the element's own size as its base again.
            if (_kare % 300 == 0)
            {
                _silinecek.Clear();
                foreach (var kv in _kayitlar)
                    if (kv.Key.panel == null || _kare - kv.Value.SonKare > 900) _silinecek.Add(kv.Key);
                foreach (var e in _silinecek)
                {
                    Kayit k = _kayitlar[e];
                    // The size is restored only if the inline value is still the one written here;
                    // a value set from outside is kept.
                    if (k.Uygulanan > 0f && Mathf.Abs(SatirIci(e, out _) - k.Uygulanan) < 0.01f) Uygula(e, k, k.Asil);
                    if (k.Kesildi) Kes(e, k, false, null);
                    _kayitlar.Remove(e); Ipucu.Kesikler.Remove(e);
                }
            }
        }

        private void Dolas(VisualElement e)
        {
            // Hidden subtrees are skipped whole, so their records age out in cleanup.
            if (e.resolvedStyle.display == DisplayStyle.None) return;
            if (e is TextInputBaseField<string> || e.ClassListContains(MetinAlani.Haric)) return; // girdi içi gezilmez
            var te = e as TextElement;
            // Elements with empty text are not processed, but their children still are.
            if (te != null && !string.IsNullOrEmpty(te.text)) Isle(te);
            int n = e.hierarchy.childCount;
            // Goes through hierarchy rather than the content container, so the internal children
            // of controls are visited too.
            for (int i = 0; i < n; i++) Dolas(e.hierarchy[i]);
        }

        private static float SatirIci(TextElement e, out bool var)
        {
            // Only a positive length counts as an inline size; a keyword or no inline size returns
            // 0 with var false.
            StyleLength f = e.style.fontSize;
            var = f.keyword == StyleKeyword.Undefined && f.value.value > 0f;
            return var ? f.value.value : 0f;
        }

        private void Isle(TextElement e)
        {
            float orijinal = e.resolvedStyle.fontSize;
            // Skipped until the element has a resolved size and a laid-out content box.
            if (orijinal <= 0f || float.IsNaN(e.contentRect.width)) return;

            Kayit k;
            if (!_kayitlar.TryGetValue(e, out k)) { k = new Kayit(); _kayitlar[e] = k; }
            k.SonKare = _kare;
            // Satır içi punto bizim uyguladığımızdan farklıysa dışarıdan değiştirilmiştir.
            bool sinyal; float satirIci = SatirIci(e, out sinyal);
            // The base size is re-captured on first sight, when the inline size differs from the
            // one this class applied, when the inline size was removed while a size was still
            // applied, or when the resolved size changed while none was applied.
            if (k.Asil <= 0f || (sinyal && Mathf.Abs(satirIci - k.Uygulanan) > 0.01f)
                || (!sinyal && k.Uygulanan > 0f)
                || (!sinyal && k.Uygulanan <= 0f && Mathf.Abs(orijinal - k.Asil) > 0.01f))
            {
                k.Asil = sinyal ? satirIci : orijinal;
                k.AsilSatirIci = sinyal;
                k.Uygulanan = 0f; k.Metin = null; // orijinali değişmiş; taze değerlendir
            }

            Rect geo, sinir; bool dikeyS;
            MetinAlani.Hesapla(e, _kok, out geo, out sinir, out dikeyS);
            // Visible width is the overlap of the box and the limit; it can be negative when the
            // box lies outside.
            float gen = Mathf.Min(geo.xMax, sinir.xMax) - Mathf.Max(geo.xMin, sinir.xMin);
            // A vertically free element gets a height it can never reach.
            float yuk = dikeyS ? 100000f
                      : Mathf.Min(geo.yMax, sinir.yMax) - Mathf.Max(geo.yMin, sinir.yMin);
            float simdikiPunto = k.Uygulanan > 0f ? k.Uygulanan : k.Asil;
            // False while a size just written has not yet reached the resolved style, which would
            // still report the old size.
            bool guncel = Mathf.Abs(orijinal - simdikiPunto) < 0.01f;
            string metin = e.text;
            if (metin == k.Metin && Mathf.Abs(gen - k.SinirGen) <= 0.5f
                && Mathf.Abs(yuk - k.SinirYuk) <= 0.5f
                && Mathf.Abs(geo.width - k.Gen) <= 0.5f && Mathf.Abs(geo.height - k.Yuk) <= 0.5f
                && guncel && k.Metin != null) return; // ölçü değişmediyse çalışma yok

            // Uygulanan punto henüz çözümlenmiş stile yansımadıysa sonraki karede yeniden denenir.
            if (!guncel) return;
            // With one unit or less of visible width there is nothing to fit. The state is stored
            // so that the early return above catches this case next time.
            if (gen <= 1f) { k.Metin = metin; k.Gen = geo.width; k.Yuk = geo.height; k.SinirGen = gen; k.SinirYuk = yuk; return; }

            bool yeniMetin = metin != k.Metin;
            // Shrinking stops at 62% of the base but never below 11: base 24 gives 14.88, base 16
            // gives 11.
            float taban = Mathf.Max(11f, k.Asil * 0.62f);
            float oran = 1f; bool sarar = MetinAlani.Sarar(e);
            // True only while a size below the base is written.
            bool kucultuldu = k.Uygulanan > 0f && k.Uygulanan < k.Asil - 0.01f;
            if (!sarar)
            {
                float dogal = MetinAlani.DogalGenislik(e, metin);
                // Example: natural width 150 in 120 available gives a ratio of 0.8.
                if (dogal > gen + 1f) oran = gen / dogal;
                else if (kucultuldu && k.BuyutmeYasakUzunluk != metin.Length)
                {
                    // Öğe metnin kendi genişliğindeyse sütun olarak sınırın genişliği alınır.
                    float sutun = Mathf.Abs(geo.width - dogal) < 2f ? sinir.width : gen;
                    if (dogal * k.Asil / simdikiPunto <= sutun - 1f) // burada küçülmüş olmasaydı tam sığardı
                    {
                        Uygula(e, k, k.Asil);
                        // Gen = -1 never matches a measured width, so the next frame re-evaluates
                        // at the restored size; BuyutmeKaresi opens the four-frame window checked
                        // below.
                        k.BuyutmeKaresi = _kare; k.Metin = metin; k.Gen = -1f;
                        return;
                    }
                }
            }
            else
            {
                // Küçülmüşken metin değiştiyse önce asıl puntoya dönülür, sonra yeniden ölçülür.
                if (yeniMetin && kucultuldu) { Uygula(e, k, k.Asil); k.Metin = metin; k.Gen = -1f; return; }

                // In wrapped text only the longest word can force a width overflow.
                float uzun = MetinAlani.EnUzunSozcuk(e, metin);
                if (uzun > gen + 1f) oran = gen / uzun;
                if (!dikeyS)
                {
                    float sarilmis = MetinAlani.SariliYukseklik(e, metin, Mathf.Min(geo.width, gen));
                    // Needs more than 1.5 units of excess and a height over 4. The square root
                    // treats wrapped height as growing with the square of the size, and 0.88 caps
                    // a step at 12%: 60 against 120 gives 0.707, raised to 0.88.
                    if (sarilmis > yuk + 1.5f && yuk > 4f)
                        oran = Mathf.Min(oran, Mathf.Max(0.88f, Mathf.Sqrt(yuk / sarilmis)));
                }
            }
            // Büyütmeden hemen sonra yine taşıyorsa bu uzunlukta bir daha büyütülmez.
            if (oran < 1f && _kare - k.BuyutmeKaresi <= 4)
                k.BuyutmeYasakUzunluk = metin.Length;
            // A length change clears the ban, so different text may regrow again.
            if (yeniMetin && k.Metin != null && metin.Length != k.Metin.Length)
                k.BuyutmeYasakUzunluk = -1;

            float punto = simdikiPunto;
            if (oran < 1f)
                punto = Mathf.Max(taban, Mathf.Floor(punto * oran * 0.985f * 2f) / 2f);
            // A cut is needed only when the text still overflows but the floor prevents any
            // further shrinking.
            bool kesik = oran < 1f && punto >= simdikiPunto - 0.01f;

            // Ends after writing a smaller size; later frames wait for it to resolve and measure
            // again, so shrinking proceeds step by step.
            if (punto < simdikiPunto - 0.01f) { Uygula(e, k, punto); k.Metin = metin; k.Gen = -1f; return; }

            // Only non-wrapping text is cut, and only when the cut state flips.
            if (kesik != k.Kesildi && !sarar) Kes(e, k, kesik, metin);
            k.Metin = metin; k.Gen = geo.width; k.Yuk = geo.height;
            k.SinirGen = gen; k.SinirYuk = yuk;
        }

        /// Kesiği açar ya da kaldırır: sınıf, ipucu kaydı ve taşma stilleri birlikte.
        private static void Kes(TextElement e, Kayit k, bool kesik, string metin)
        {
            k.Kesildi = kesik;
            e.EnableInClassList(Kesik, kesik);
            if (kesik) Ipucu.Kesikler.Add(e); else Ipucu.Kesikler.Remove(e);
            if (kesik)
            {
                e.style.overflow = Overflow.Hidden;
                e.style.textOverflow = TextOverflow.Ellipsis;
                // The full text becomes the tooltip only when the element has none of its own.
                if (string.IsNullOrEmpty(e.tooltip)) e.tooltip = metin;
            }
            else
            {
                // Null removes the inline values so the stylesheet's own overflow settings apply
                // again.
                e.style.overflow = StyleKeyword.Null;
                e.style.textOverflow = StyleKeyword.Null;
            }
        }

        /// Asıl puntoya dönüşte, asıl değer satır içi değilse stil temizlenir.
        private static void Uygula(TextElement e, Kayit k, float punto)
        {
            // An inline base is written back and counted as applied, so later checks see it as set
            // here. Otherwise the inline size is cleared and Uygulanan becomes 0, letting the
            // stylesheet size resolve again.
            if (Mathf.Abs(punto - k.Asil) < 0.01f)
            {
                if (k.AsilSatirIci)
                { e.style.fontSize = k.Asil; k.Uygulanan = k.Asil; }
                else { e.style.fontSize = StyleKeyword.Null; k.Uygulanan = 0f; }
            }
            else { e.style.fontSize = punto; k.Uygulanan = punto; }
        }
    }
}
