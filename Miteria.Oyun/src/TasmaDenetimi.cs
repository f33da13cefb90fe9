/*
 * Walks UI Toolkit element trees and measures each visible text element against the rectangles
 * returned by MetinAlani.Hesapla. Each finding becomes a tab-separated row: horizontal, vertical,
 * word, cut, screen or overlap. Tara drives the scan: for each layer, Dolas recurses depth-first
 * while carrying accumulated opacity, and calls Denetle for every text with visible characters.
 * Denetle both adds finding rows and pushes the text's drawn rectangle into the shared yazilar
 * list. Tara then compares every pair in that list. Rows are formatted by Satir, with element
 * traces from Ad.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// <summary>
    /// Yazı taşma denetimi. Ekrandaki yazıları tarayıp çerçevesinden taşan, kesilen ya da başka bir
    /// yazının üzerine binen yazıları bulur ve tsv'ye döker. -tasma bayrağıyla açılır; dosya
    /// varsayılan olarak /tmp/zg-tasma/tasma.tsv'dir.
    /// </summary>
    static public class TasmaDenetimi
    {
        public static bool Acik => Komut.Var("-tasma");
        /// <summary>
        /// This is evaluated on each access, and Tara reads it twice: once for the directory and
        /// once for the append.
        /// </summary>
        static string Dosya => Komut.Deger("-tasma", "/tmp/zg-tasma/tasma.tsv");

        /// <summary>
        /// This is a tolerance in the same units as the compared rectangles. It keeps small
        /// rounding differences from being reported as horizontal, word or screen overflow.
        /// </summary>
        const float Pay = 1.5f;

        /// <summary>Verilen katmanların altındaki tüm yazıları tarar; bulgu sayısını döndürür.</summary>
        public static int Tara(VisualElement kok, string ekran, params VisualElement[] katmanlar)
        {
            // bulgular collects rows from all layers and taranan counts texts from all layers.
            // yazilar is cleared per layer, so overlap is only checked between texts of the same
            // layer.
            var bulgular = new List<string>();
            var yazilar = new List<Yazi>();
            var taranan = 0;
            foreach (var k in katmanlar)
            {
                yazilar.Clear();
                Dolas(k, kok, ekran, bulgular, yazilar, 1f, ref taranan);
                // Örtüşme: aynı katmandaki yazılar üst üste binmiş mi.
                for (var a = 0; a < yazilar.Count; a++)
                    for (var b = a + 1; b < yazilar.Count; b++)
                    {
                        var x = yazilar[a]; var y = yazilar[b];
                        // ox and oy are the width and height of the intersection and go negative
                        // when the rectangles are apart. For example, x spanning 0–100 and y
                        // spanning 97–150 give ox 3, which passes the threshold. The reported
                        // amount is the smaller of the two extents.
                        var ox = Mathf.Min(x.R.xMax, y.R.xMax) - Mathf.Max(x.R.xMin, y.R.xMin);
                        var oy = Mathf.Min(x.R.yMax, y.R.yMax) - Mathf.Max(x.R.yMin, y.R.yMin);
                        if (ox < 3f || oy < 4f) continue; // harf boşluğu/aradaki yuvarlamayı bulgu sayma
                        // Biri diğerinin atasıysa örtüşme tasarım gereğidir.
                        if (Atasi(x.E, y.E) || Atasi(y.E, x.E)) continue;
                        // Açılır menü ile altında kalan yazı çakışma sayılmaz.
                        if (Acilir(x.E) != Acilir(y.E)) continue;
                        bulgular.Add(Satir(ekran, "cakisma", x.Ad + " × " + y.Ad,
                            Mathf.Min(ox, oy), Kisalt(x.E.text) + " ⟷ " + Kisalt(y.E.text)));
                    }
            }
            // The '#' summary line is written on every call, even with zero findings. Each scan
            // therefore leaves a trace of language, screen and counts in the appended file.
            var sb = new StringBuilder();
            foreach (var r in bulgular) sb.Append(r).Append('\n');
            sb.Append('#').Append('\t').Append(Dil.Kod).Append('\t').Append(ekran).Append('\t')
              .Append(taranan).Append(" yazı").Append('\t').Append(bulgular.Count).Append(" bulgu").Append('\n');
            // Any exception while creating the directory or appending only logs a warning. The
            // finding count is still returned.
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Dosya));
                File.AppendAllText(Dosya, sb.ToString());
            }
            catch (Exception e) { Debug.LogWarning($"[Miteria] taşma dökümü yazılamadı: {e.Message}"); }
            return bulgular.Count;
        }

        /// <summary>Açılır menünün kendisi mi (zmenu, oyuncu-menusu) ya da böyle bir menünün içinde mi.</summary>
        static bool Acilir(VisualElement e)
        {
            // The walk starts at the element itself, so the menu root and its descendants both
            // count as in a menu.
            for (var p = e; p != null; p = p.hierarchy.parent)
                if (p.ClassListContains("zmenu") || p.name == "oyuncu-menusu") return true;
            return false;
        }

        /// <summary>ata (doğrudan ya da dolaylı) e'nin hiyerarşi atasıysa.</summary>
        static bool Atasi(VisualElement ata, VisualElement e)
        {
            // The walk starts at the parent, so an element is never its own ancestor.
            for (var p = e.hierarchy.parent; p != null; p = p.hierarchy.parent)
                if (p == ata) return true;
            return false;
        }

        /// <summary>
        /// R is the drawn rectangle after line spacing is trimmed. Ad is the trace string that Ad
        /// builds.
        /// </summary>
        struct Yazi { public TextElement E; public Rect R; public string Ad; }

        /// <summary>
        /// Opacity multiplies down the tree. For example, a parent at 0.5 over a child at 0.05
        /// gives 0.025, and that child's whole subtree is skipped. Hidden, undisplayed and input
        /// elements also prune their subtrees, while a text element is checked and its children are
        /// still visited.
        /// </summary>
        static void Dolas(VisualElement e, VisualElement kok, string ekran, List<string> satirlar, List<Yazi> yazilar, float opaklik, ref int taranan)
        {
            var rs = e.resolvedStyle;
            if (rs.display == DisplayStyle.None || rs.visibility == Visibility.Hidden) return;
            opaklik *= rs.opacity;
            if (opaklik < 0.04f) return;
            if (e is TextInputBaseField<string> || e.ClassListContains("sigdirma-yok")) return; // kullanıcı yazısı / sığdırılmayan öğe
            // Whitespace-only text is neither counted nor checked.
            if (e is TextElement t && !string.IsNullOrEmpty(t.text) && t.text.Trim().Length > 0)
            {
                taranan++;
                Denetle(t, kok, ekran, satirlar, yazilar);
            }
            var n = e.hierarchy.childCount;
            for (var i = 0; i < n; i++) Dolas(e.hierarchy[i], kok, ekran, satirlar, yazilar, opaklik, ref taranan);
        }

        static void Denetle(TextElement e, VisualElement kok, string ekran, List<string> satirlar, List<Yazi> yazilar)
        {
            // alan is used as the text's own area and yazi as the frame it must fit in. sarar
            // suppresses the vertical checks against the frame, the screen check, and, unless the
            // text is visible in its scroll viewport, the overlap entry. Elements with a NaN
            // width, or with neither a positive width nor a positive height, are skipped.
            MetinAlani.Hesapla(e, kok, out var alan, out var yazi, out var sarar);
            if (float.IsNaN(alan.width) || (alan.width <= 0 && alan.height <= 0)) return;
            var metin = e.text;
            var ad = Ad(e);
            var guvenliAlan = GuvenliAlan.Alan(kok);
            // Sütunun dışına taşınmış öğe.
            var sutundaDegil = yazi.xMin < -50000f;
            Rect cizim;

            // This is the non-wrapping case. The unbounded text size is scaled, its height is
            // capped at the area height (at least 1), and the text is placed by alignment and
            // centred vertically. For example, with alan spanning 0–100, a measured width of 130
            // and right alignment, cizim spans −30 to 100. If the frame is 0–100, tasX and fazla
            // are both 30, which gives the row "yatay 30.0".
            if (!MetinAlani.Sarar(e))
            {
                var tam = e.MeasureTextSize(metin, 0, VisualElement.MeasureMode.Undefined, 0, VisualElement.MeasureMode.Undefined) * MetinAlani.Olcek(e);
                var m = tam.x; var h = Mathf.Min(tam.y, Mathf.Max(alan.height, 1f));
                var hizaSag = e.resolvedStyle.unityTextAlign is TextAnchor.UpperRight or TextAnchor.MiddleRight or TextAnchor.LowerRight;
                var hizaOrta = e.resolvedStyle.unityTextAlign is TextAnchor.UpperCenter or TextAnchor.MiddleCenter or TextAnchor.LowerCenter;
                var yazX = hizaSag ? alan.xMax - m : hizaOrta ? alan.center.x - m / 2 : alan.xMin;
                cizim = new Rect(yazX, alan.center.y - h / 2, m, h);
                var kesik = e.ClassListContains("z-kesik");
                var tasX = Mathf.Max(yazi.xMin - cizim.xMin, cizim.xMax - yazi.xMax);
                var fazla = m - alan.width;
                // A z-kesik element gets a "kesik" row on every scan whatever the amount. Its
                // drawn rectangle is then clipped to alan, so overlap uses only the visible part.
                if (kesik)
                    satirlar.Add(Satir(ekran, "kesik", ad, Mathf.Max(tasX, fazla), metin));
                else if (tasX > Pay || fazla > Pay)
                    satirlar.Add(Satir(ekran, "yatay", ad, Mathf.Max(tasX, fazla), metin));
                if (kesik)
                    cizim = Rect.MinMaxRect(Mathf.Max(cizim.xMin, alan.xMin), cizim.yMin, Mathf.Min(cizim.xMax, alan.xMax), cizim.yMax);
            }
            else
            {
                // This is the wrapping case. The height comes from the wrapped layout at the area
                // width. The word check comes first, so a frame overflow is only reported when the
                // longest word fits. For example, a 120-wide word in a 100-wide writable span
                // gives "sozcuk 20.0".
                var tasma = MetinAlani.SariliYukseklik(e, metin, Mathf.Max(1f, alan.width));
                cizim = new Rect(alan.xMin, alan.yMin, alan.width, tasma);
                // Çerçeve en uzun sözcüğü de içermek zorunda.
                var sozcuk = MetinAlani.EnUzunSozcuk(e, metin);
                var yazilabilirAlan = Mathf.Min(alan.xMax, yazi.xMax) - Mathf.Max(alan.xMin, yazi.xMin);
                if (sozcuk > yazilabilirAlan + Pay)
                    satirlar.Add(Satir(ekran, "sozcuk", ad, sozcuk - yazilabilirAlan, metin));
                else if (alan.xMin < yazi.xMin - Pay || alan.xMax > yazi.xMax + Pay)
                    satirlar.Add(Satir(ekran, "yatay", ad, Mathf.Max(yazi.xMin - alan.xMin, alan.xMax - yazi.xMax), metin));
                if (!sarar)
                {
                    // tas is the height shared by alan and the frame. A wrapped height more than 2
                    // above it is reported as vertical overflow.
                    var tas = Mathf.Min(alan.yMax, yazi.yMax) - Mathf.Max(alan.yMin, yazi.yMin);
                    if (tasma > tas + 2f) satirlar.Add(Satir(ekran, "dikey", ad, tasma - tas, metin));
                }
            }

            if (!sarar && !sutundaDegil)
            {
                var dikeyTasma = Mathf.Max(yazi.yMin - cizim.yMin, cizim.yMax - yazi.yMax);
                // Only non-wrapping elements get this second vertical check, with a threshold of
                // 3; wrapping ones were checked above. The screen check compares worldBound with
                // the safe area from GuvenliAlan.
                if (!MetinAlani.Sarar(e) && dikeyTasma > 3f)
                    satirlar.Add(Satir(ekran, "dikey", ad, dikeyTasma, metin));
                var yatayTasma = Mathf.Max(guvenliAlan.xMin - e.worldBound.xMin, e.worldBound.xMax - guvenliAlan.xMax);
                var ekranTasmasi = Mathf.Max(yatayTasma, Mathf.Max(guvenliAlan.yMin - e.worldBound.yMin, e.worldBound.yMax - guvenliAlan.yMax));
                if (ekranTasmasi > Pay && (e is Button || e.resolvedStyle.backgroundColor.a > 0.05f)) // yalnız buton ya da zeminli öğe ekrandan taşarsa
                    satirlar.Add(Satir(ekran, "ekran", ad, ekranTasmasi, metin));
            }

            // Örtüşme için yazının çizilen kısmı: satır boşluğu düşülür.
            var olcekliPunto = e.resolvedStyle.fontSize * MetinAlani.Olcek(e);
            // Wrapping text loses 0.2 of the scaled font size at the top and bottom. Non-wrapping
            // text keeps a centred band 0.7 of the font size tall. For example, a height of 30
            // with a scaled font of 20 trims 8 from each side, leaving 14.
            var kirpilanBosluk = MetinAlani.Sarar(e) ? olcekliPunto * 0.2f : Mathf.Max(0f, (cizim.height - olcekliPunto * 0.7f) / 2);
            cizim = Rect.MinMaxRect(cizim.xMin, cizim.yMin + kirpilanBosluk, cizim.xMax, cizim.yMax - kirpilanBosluk);
            if (cizim.width > 0f && cizim.height > 0f && (!(sarar || sutundaDegil) || GorunurMu(e, cizim)))
                yazilar.Add(new Yazi { E = e, R = cizim, Ad = ad });
        }

        /// <summary>Yazı bir kaydırma görünümünün içindeyse, görüş penceresiyle kesişiyorsa görünür sayılır.</summary>
        static bool GorunurMu(VisualElement e, Rect r)
        {
            // Only the nearest viewport ancestor is checked; text outside any scroll view counts
            // as visible.
            for (var p = e.hierarchy.parent; p != null; p = p.hierarchy.parent)
                if (p.ClassListContains("unity-scroll-view__content-viewport"))
                    return p.worldBound.Overlaps(r);
            return true;
        }

        static string Kisalt(string s)
        {
            // Tabs and newlines become spaces so each finding stays one row in the tsv. Text over
            // 90 characters is cut to 90 plus an ellipsis.
            s = s.Replace('\n', ' ').Replace('\t', ' ');
            return s.Length <= 90 ? s : s.Substring(0, 90) + "…";
        }

        /// <summary>
        /// The invariant culture with the "0.0" format always writes one decimal with a dot,
        /// whatever the system locale.
        /// </summary>
        static string Satir(string ekran, string tur, string ad, float px, string metin)
            => Dil.Kod + '\t' + ekran + '\t' + tur + '\t' + ad + '\t' + px.ToString("0.0", CultureInfo.InvariantCulture) + '\t' + Kisalt(metin);

        /// <summary>Bulgunun hangi öğede olduğunu anlatan iz: en yakın 3 adlı üst öğe + öğe türü ve adı
        /// + en çok 3 sınıf.</summary>
        static string Ad(VisualElement e)
        {
            var yollar = new List<string>();
            // Names are inserted at the front, so the outermost name comes first. Unnamed
            // ancestors and those starting with "unity" are skipped, and the limit is 3 names, not
            // 3 levels. A result looks like "panel>satir>Label#baslik.a.b".
            for (var p = e.hierarchy.parent; p != null && yollar.Count < 3; p = p.hierarchy.parent)
                if (!string.IsNullOrEmpty(p.name) && !p.name.StartsWith("unity")) { yollar.Insert(0, p.name); }
            var sb = new StringBuilder();
            foreach (var y in yollar) sb.Append(y).Append('>');
            sb.Append(e.GetType().Name);
            if (!string.IsNullOrEmpty(e.name)) sb.Append('#').Append(e.name);
            var s = 0;
            foreach (var c in e.GetClasses()) if (!c.StartsWith("unity"))
            {
                sb.Append('.').Append(c);
                if (++s >= 3) break;
            }
            return sb.ToString();
        }
    }
}
