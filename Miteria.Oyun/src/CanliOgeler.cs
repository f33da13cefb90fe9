/*
 * Custom-drawn UI Toolkit elements for moment-to-moment feedback: a reward flow whose particles
 * travel along quadratic Bézier curves to a target element, a level-up banner, builders for empty
 * and loading states, a spinner and skeleton rows. OdulAkisi and SeviyeAfisi request no repaints
 * by themselves. The owner must call their Guncelle methods every frame; these retire finished
 * particles or hide the banner, then ask for a repaint so Ciz redraws from elapsed time.
 * DonenGosterge and IskeletSatiri schedule their own repaints instead. All animation reads
 * Time.unscaledTime, so it keeps running when time scale is zero, and Canlandirma.Azalt switches
 * motion off or to a static pose.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    // ==============================================================================================
    //  Ödül akışı: kazanılan ödül, parçalar halinde eğri bir yol boyunca ödül sayacına akar.
    //  Dokunmayı engellemez (pickingMode Ignore).
    // ==============================================================================================
    public sealed class OdulAkisi : VisualElement
    {
        //  Efekt kalitesine göre aynı anda ekranda kalabilecek en çok parça
        static readonly int[] EnCokTane = { 12, 28, 60 };
        /// <summary>
        /// Both arrays are indexed by the quality clamped to 0..2 in Baslat. At quality 1, a flow
        /// adds at most 5 particles, and it adds none once 28 are alive.
        /// </summary>
        static readonly int[] AkisBasi = { 3, 5, 8 };    //  bir akışta uçan parça
        /// <summary>
        /// Live particles in launch order. Baslat appends them, Guncelle removes expired ones and
        /// Ciz reads them. Positions are never stored; each paint recomputes them from the timing
        /// fields.
        /// </summary>
        readonly System.Collections.Generic.List<Tane> _taneler = new System.Collections.Generic.List<Tane>();

        struct Tane
        {
            public Vector2 A, B, K;      //  başlangıç, hedef, eğri denetim noktası
            /// <summary>
            /// Bas is the launch time in unscaled seconds, Sure the flight time in seconds, and Boy
            /// the core radius in pixels before shrinking.
            /// </summary>
            public float Bas, Sure, Boy;
            public Color Renk;
            public VisualElement Hedef;
            public bool Son;             //  akışın sonuncusu: varış darbesi bunun için
        }

        public OdulAkisi()
        {
            // Ignore lets taps pass through to elements underneath, and the painter callback is
            // hooked once here.
            pickingMode = PickingMode.Ignore;
            AddToClassList("tam");
            AddToClassList("sigdirma-yok");
            generateVisualContent += Ciz;
        }

        //  Panel koordinatında (panelNoktasi) doğan bir akış, hedef öğeye (ödül sayacı) eğrelenir.
        public void Baslat(Vector2 panelNoktasi, VisualElement hedef, Color renk)
        {
            // When no flow can be drawn (no target, either element off a panel, or reduced
            // motion), the call falls back to the target's pulse alone.
            if (hedef == null || hedef.panel == null || panel == null || Canlandirma.Azalt)
            {
                Canlandirma.Nabiz(hedef);
                return;
            }
            int k = Mathf.Clamp(Ayarlar.EfektKalitesi, 0, 2);
            // The per-flow count is capped by the room left under the quality limit. At quality 2
            // with 55 live particles, Min(8, 60 - 55) = 5.
            int n = Mathf.Min(AkisBasi[k], EnCokTane[k] - _taneler.Count);
            if (n <= 0) { Canlandirma.Nabiz(hedef); return; }

            // Both ends are converted from panel space into this element's local space, because
            // Ciz draws in local coordinates.
            Vector2 a = this.WorldToLocal(panelNoktasi);
            Vector2 b = this.WorldToLocal(hedef.worldBound.center);
            Vector2 f = b - a;
            float uzun = f.magnitude;
            // Under 30 px there is no room for a visible arc. This check also keeps the division
            // by uzun on the next line away from zero.
            if (uzun < 30f) { Canlandirma.Nabiz(hedef); return; }
            // Unit vector perpendicular to the travel direction, used to bow each curve sideways.
            Vector2 dik = new Vector2(-f.y, f.x) / uzun;

            for (int i = 0; i < n; i++)
            {
                // Sideways bow of up to 34% of the distance either way. For a 500 px flow, the
                // control point shifts by up to 170 px.
                float ofset = Random.Range(-0.34f, 0.34f) * uzun;
                // The start jitters within 14 px of the spawn point. The control point sits 25–45%
                // along the line, pushed sideways and 40 px up (y grows downward in UI Toolkit).
                // Starts are staggered 45 ms apart. Duration is distance/1500, clamped to 0.45–0.8
                // s, plus up to 0.08 s, so 900 px gives 0.6–0.68 s. Only the last particle of the
                // flow gets Son.
                _taneler.Add(new Tane
                {
                    A = a + Random.insideUnitCircle * 14f,
                    B = b,
                    K = a + f * Random.Range(0.25f, 0.45f) + dik * ofset + new Vector2(0f, -40f),
                    Bas = Time.unscaledTime + i * 0.045f,
                    Sure = Mathf.Clamp(uzun / 1500f, 0.45f, 0.8f) + Random.Range(0f, 0.08f),
                    Boy = Random.Range(4.5f, 7.5f),
                    Renk = renk,
                    Hedef = hedef,
                    Son = i == n - 1
                });
            }
        }

        /// <summary>
        /// Only this method requests repaints for the flow, so without a per-frame call particles
        /// neither move nor expire.
        /// </summary>
        public void Guncelle()
        {
            if (_taneler.Count == 0) return;
            float zaman = Time.unscaledTime;
            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for (int i = _taneler.Count - 1; i >= 0; i--)
            {
                Tane t = _taneler[i];
                // Expiry uses the same elapsed/duration ratio as Ciz, so a removed particle was
                // already skipped there at x >= 1.
                if (zaman - t.Bas >= t.Sure)
                {
                    //  Hepsi aynı anda vurmaz; en sonuncu bitince ödül sayacı nefes alır.
                    if (t.Son) Canlandirma.Nabiz(t.Hedef);
                    _taneler.RemoveAt(i);
                }
            }
            // A repaint is still requested after the last removal, so the final frame clears the
            // drawing.
            MarkDirtyRepaint();
        }

        void Ciz(MeshGenerationContext mgc)
        {
            if (_taneler.Count == 0) return;
            Painter2D p = mgc.painter2D;
            float zaman = Time.unscaledTime;
            for (int i = 0; i < _taneler.Count; i++)
            {
                Tane t = _taneler[i];
                float x = (zaman - t.Bas) / t.Sure;
                // x is the flight progress. Particles still waiting out their stagger (x <= 0) and
                // finished ones are not drawn.
                if (x <= 0f || x >= 1f) continue;

                //  Önce hafif ivmelen, sonra hedefe emil (ease in-out + zorlama)
                float s = x * x * (3f - 2f * x);
                // Blends smoothstep and x² half and half. At x = 0.5, smoothstep gives 0.5 and x²
                // gives 0.25, so s = 0.375: slow early, fast into the target.
                s = Mathf.Lerp(s, x * x, 0.5f);

                // These three lerps evaluate the quadratic Bézier A–K–B at s by de Casteljau's
                // method.
                Vector2 ab = Vector2.Lerp(t.A, t.K, s);
                Vector2 kb = Vector2.Lerp(t.K, t.B, s);
                Vector2 kon = Vector2.Lerp(ab, kb, s);
                // The radius shrinks linearly to 65% at arrival, and opacity ramps in over the
                // first 12% of the flight.
                float boy = t.Boy * (1f - 0.35f * x);
                float saydam = x < 0.12f ? x / 0.12f : 1f;

                //  Parlama (dolgun, yarı saydam) + öz — "emilen enerji" hissi
                p.fillColor = new Color(t.Renk.r, t.Renk.g, t.Renk.b, 0.22f * saydam);
                p.BeginPath(); p.Arc(kon, boy * 2.3f, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise); p.Fill();
                // The core colour is the flow colour moved 45% toward white, at the full fade
                // alpha.
                p.fillColor = new Color(Mathf.Lerp(t.Renk.r, 1f, 0.45f), Mathf.Lerp(t.Renk.g, 1f, 0.45f),
                                        Mathf.Lerp(t.Renk.b, 1f, 0.45f), saydam);
                p.BeginPath(); p.Arc(kon, boy, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise); p.Fill();
            }
        }
    }

    // ==============================================================================================
    //  Seviye atlama afişi: daire dalgası + dönen ışınlar + büyüyüp geri yerleşen sayı.
    //  Dokunmayı engellemez (pickingMode Ignore).
    // ==============================================================================================
    public sealed class SeviyeAfisi : VisualElement
    {
        readonly Label _sayi;
        readonly Label _alt;
        /// <summary>
        /// Starting far in the past keeps Acik false and makes Ciz's progress clamp to 1 before the
        /// first Goster.
        /// </summary>
        float _bas = -99f;
        Color _renk = Gorsel.Altin;

        public SeviyeAfisi()
        {
            pickingMode = PickingMode.Ignore;
            name = "z-seviye-afisi";
            AddToClassList("z-seviye-afisi");
            AddToClassList("sigdirma-yok");

            _sayi = Arayuz.Yazi("", "z-seviye-sayi");
            _sayi.AddToClassList("ceviri-yok");
            Arayuz.Baslik(_sayi);
            Add(_sayi);
            _alt = Arayuz.Yazi("SEVİYE ATLADIN", "z-seviye-alt");
            Arayuz.Baslik(_alt);
            Add(_alt);

            // Hidden until Goster or Sabitle; Guncelle returns early while display is None.
            style.display = DisplayStyle.None;
            generateVisualContent += Ciz;
        }

        const float Sure = 2.6f;
        /// <summary>
        /// True for 2.6 s after the start time set by Goster or Sabitle, whatever the display
        /// state.
        /// </summary>
        public bool Acik => Time.unscaledTime - _bas < Sure;

        //  Giriş animasyonunu atla, afişi görünür hale getir
        public void Sabitle()
        {
            // Backdates the start by 1.04 s (40% of Sure), so the fade-in and scale-up are already
            // complete and 1.56 s remain. Text and colour stay as the last Goster left them.
            _bas = Time.unscaledTime - 1.04f;
            if (style.display == DisplayStyle.None) style.display = DisplayStyle.Flex;
        }

        public void Goster(int seviye, Color renk)
        {
            _renk = renk;
            _bas = Time.unscaledTime;
            _sayi.text = seviye.ToString();
            style.display = DisplayStyle.Flex;
        }

        public void Guncelle()
        {
            if (style.display == DisplayStyle.None) return;
            float x = (Time.unscaledTime - _bas) / Sure;
            // Past Sure, the banner hides itself and stays inert until it is shown again.
            if (x >= 1f) { style.display = DisplayStyle.None; return; }

            bool az = Canlandirma.Azalt;
            float giris = Mathf.Clamp01(x / 0.14f);
            // Opacity is the lower of a fade-in over the first 14% and a fade-out over the last
            // 28%. At x = 0.9, soluk = 0.1/0.28 ≈ 0.36.
            float soluk = Mathf.Clamp01((1f - x) / 0.28f);
            style.opacity = Mathf.Min(giris, soluk);
            // Scale eases out from 0.72 toward 1, plus a sine bump of up to 0.05 that briefly
            // lifts it above 1 (about 1.02 at giris = 0.8). It settles at exactly 1 once giris
            // reaches 1, and stays 1 with reduced motion.
            float sicrama = az ? 1f : 0.72f + 0.28f * (1f - (1f - giris) * (1f - giris))
                          + 0.05f * Mathf.Sin(giris * Mathf.PI);
            style.scale = new StyleScale(new Scale(new Vector3(sicrama, sicrama, 1f)));
            MarkDirtyRepaint();
        }

        void Ciz(MeshGenerationContext mgc)
        {
            Rect b = contentRect;
            if (b.width < 10f) return;
            Painter2D p = mgc.painter2D;
            // Drawing is centred horizontally at 42% of the height. The rays reach 44% of the
            // smaller side, and the dark disc 62% of that.
            Vector2 mk = new Vector2(b.width * 0.5f, b.height * 0.42f);
            float x = Mathf.Clamp01((Time.unscaledTime - _bas) / Sure);
            float don = Canlandirma.Azalt ? 0f : x * 55f;       //  ışın dönüşü
            float boy = Mathf.Min(b.width, b.height) * 0.44f;
            float iz = boy * 0.62f;

            //  Zıt yönlerde dönen iki yıldız çizgisi
            for (int i = 0; i < 2; i++)
            {
                p.strokeColor = new Color(_renk.r, _renk.g, _renk.b, i == 0 ? 0.95f : 0.5f);
                p.lineWidth = i == 0 ? 3f : 1.5f;
                float oran = i == 0 ? boy : boy * 1.16f;
                p.BeginPath();
                // Seventeen points at 22.5° steps close a 16-point star, alternating full and 78%
                // radius. The second star is 16% larger, thinner and fainter, and turns the other
                // way at 0.6× speed.
                for (int j = 0; j <= 16; j++)
                {
                    float a = (don * (i == 0 ? 1f : -0.6f) + j * 22.5f) * Mathf.Deg2Rad;
                    float uzun = j % 2 == 0 ? oran : oran * 0.78f;
                    Vector2 n = mk + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * uzun;
                    if (j == 0) p.MoveTo(n); else p.LineTo(n);
                }
                p.ClosePath();
                p.Stroke();
            }
            //  Sayının altında koyu daire ve renkli kenarlığı
            p.fillColor = new Color(0.02f, 0.04f, 0.09f, 0.82f);
            p.BeginPath(); p.Arc(mk, iz, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise); p.Fill();
            p.strokeColor = new Color(_renk.r, _renk.g, _renk.b, 0.85f);
            p.lineWidth = 2f;
            p.BeginPath(); p.Arc(mk, iz, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise); p.Stroke();
            // An expanding ring over the first 45% of the run. Its radius eases out from the disc
            // edge to 1.5× the ray length, while alpha falls from 0.7 to 0 and width from 5 to 1
            // px.
            float d = Mathf.Clamp01(x / 0.45f);
            if (d < 1f && !Canlandirma.Azalt)
            {
                p.strokeColor = new Color(_renk.r, _renk.g, _renk.b, (1f - d) * 0.7f);
                p.lineWidth = 4f * (1f - d) + 1f;
                p.BeginPath();
                p.Arc(mk, iz + (boy * 1.5f - iz) * (1f - (1f - d) * (1f - d)), Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise);
                p.Stroke();
            }
        }
    }

    // ==============================================================================================
    //  Boş-durum, dönen gösterge (spinner), iskelet — yükleme hiçbir zaman "donmuş" görünmemeli
    // ==============================================================================================
    public static class Durumlar
    {
        //  Boş yüzey kategorinin rengiyle dolmasın — merkezdeki simge/hale tek aksan,
        //  başlık ve açıklama okunur tonda. Butonlar kendi renginde.
        public static VisualElement Bos(SimgeTuru simge, Color renk, string baslik, string aciklama,
                                        string dugme = null, System.Action eylem = null,
                                        string dugme2 = null, System.Action eylem2 = null)
        {
            // Builds a scene of halo and icon, then the title and an optional description. An
            // empty description is skipped, but any non-null button label, even an empty one, adds
            // the button row. The second button uses the muted Gorsel.Soluk colour.
            VisualElement kok = Arayuz.Kutu("z-bos");
            VisualElement sahne = Arayuz.Kutu("z-bos-sahne");
            sahne.Add(Gorsel.Hale(renk, 150f, 0.35f));
            sahne.Add(new Simge(simge, renk, 64f));
            kok.Add(sahne);
            Label b = Arayuz.Yazi(baslik, "z-bos-baslik"); Arayuz.Baslik(b); kok.Add(b);
            if (!string.IsNullOrEmpty(aciklama)) kok.Add(Arayuz.Yazi(aciklama, "z-bos-aciklama"));
            if (dugme != null || dugme2 != null)
            {
                VisualElement s = Arayuz.Kutu("z-bos-dugmeler");
                if (dugme != null) { Button d = Gorsel.Dugme(dugme, eylem, renk, true, 50f, 19f); d.AddToClassList("z-bos-dugme"); s.Add(d); }
                if (dugme2 != null) { Button d = Gorsel.Dugme(dugme2, eylem2, Gorsel.Soluk, false, 50f, 19f); d.AddToClassList("z-bos-dugme"); s.Add(d); }
                kok.Add(s);
            }
            return kok;
        }

        /// <summary>
        /// Each skeleton row receives its index, so bar widths and shimmer phases differ between
        /// rows. A satir of zero or less adds no rows.
        /// </summary>
        public static VisualElement Yukleniyor(string metin = "Yükleniyor…", int satir = 5)
        {
            VisualElement kok = Arayuz.Kutu("z-yukleniyor");
            VisualElement ustSatir = Arayuz.Kutu("satir", "z-yukleniyor-ust");
            ustSatir.Add(new DonenGosterge(34f, Gorsel.Camgobegi));
            ustSatir.Add(Arayuz.Yazi(metin, "z-yukleniyor-yazi"));
            kok.Add(ustSatir);
            for (int i = 0; i < satir; i++) kok.Add(new IskeletSatiri(i));
            return kok;
        }
    }

    //  Dönen ilerleme göstergesi: soluk arka iz üstünde dönen yay
    public sealed class DonenGosterge : VisualElement
    {
        readonly Color _renk;
        public DonenGosterge(float boy, Color renk)
        {
            _renk = renk; pickingMode = PickingMode.Ignore; AddToClassList("sigdirma-yok");
            // The fixed square size and zero shrink keep the arc round inside flex rows.
            style.width = boy; style.height = boy; style.flexShrink = 0;
            generateVisualContent += Ciz;
            //  33 ms: görünür değilsek yeniden çizim istenmez
            schedule.Execute(() => { if (panel != null && resolvedStyle.display != DisplayStyle.None) MarkDirtyRepaint(); }).Every(33);
        }
        void Ciz(MeshGenerationContext mgc)
        {
            Rect s = contentRect;
            if (s.width < 4f) return;
            Painter2D p = mgc.painter2D;
            Vector2 mk = s.center;
            // The radius is inset 3 px so the 3 px stroke stays inside the box.
            float r = Mathf.Min(s.width, s.height) * 0.5f - 3f;
            p.lineWidth = 3f; p.lineCap = LineCap.Round;
            p.strokeColor = new Color(_renk.r, _renk.g, _renk.b, 0.18f);
            p.BeginPath(); p.Arc(mk, r, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise); p.Stroke();
            // The 100° arc turns at 300°/s, one revolution every 1.2 s. With reduced motion it
            // rests at -90°, which is the top.
            float don = Canlandirma.Azalt ? -90f : (Time.unscaledTime * 300f) % 360f;
            p.strokeColor = _renk;
            p.BeginPath(); p.Arc(mk, r, Angle.Degrees(don), Angle.Degrees(don + 100f), ArcDirection.Clockwise); p.Stroke();
        }
    }

    //  İskelet satırı: gri yer tutucu, üstünden parıltı geçer
    public sealed class IskeletSatiri : VisualElement
    {
        readonly int _sira;
        public IskeletSatiri(int sira)
        {
            _sira = sira;
            pickingMode = PickingMode.Ignore; AddToClassList("z-iskelet"); AddToClassList("sigdirma-yok");
            generateVisualContent += Ciz;
            //  40 ms'de bir yeniden çiz; görünmüyorsa ya da hareket azaltıldıysa çizme
            schedule.Execute(() =>
            {
                // Unlike the spinner's timer, this one also stops under reduced motion, since the
                // skeleton is then drawn without a shimmer.
                if (panel == null || resolvedStyle.display == DisplayStyle.None || Canlandirma.Azalt) return;
                MarkDirtyRepaint();
            }).Every(40);
        }
        void Ciz(MeshGenerationContext mgc)
        {
            Rect r = contentRect;
            if (r.width < 20f) return;
            Painter2D p = mgc.painter2D;
            float mk = r.height * 0.5f, w = r.width;
            // The first bar's width varies by row: _sira*37 % 4 gives 0, 1, 2, 3 for rows 0..3, so
            // 34%, 41%, 48% and 55% of the width.
            float soluk = 0.34f + 0.07f * (_sira * 37 % 4);
            Color zemin = new Color(1f, 1f, 1f, 0.07f);
            p.fillColor = zemin;
            //  Simge
            p.BeginPath(); p.Arc(new Vector2(18f, mk), 11f, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise); p.Fill();
            //  İki metin çubuğu
            Cubuk(p, 42f, mk - 7f, w * soluk, 14f, zemin);
            // The second bar is right-aligned, 12% wide and 6 px from the right edge.
            Cubuk(p, w - w * 0.12f - 6f, mk - 7f, w * 0.12f, 14f, zemin);
            //  Yatay parıltı geçişi (yalnız hareket azaltılmadıysa)
            if (Canlandirma.Azalt) return;
            // The shimmer repeats every 1/0.7 ≈ 1.43 s, offset by 0.08 per row so the rows ripple.
            float oran = (Time.unscaledTime * 0.7f + _sira * 0.08f) % 1f;
            // The 22%-wide highlight travels from -30% to 130% of the width. It is clipped to the
            // first bar and drawn only while it overlaps that bar.
            float pl = -w * 0.3f + oran * w * 1.6f, pg = w * 0.22f;
            float x0 = Mathf.Max(42f, pl), x1 = Mathf.Min(42f + w * soluk, pl + pg);
            if (x1 > x0) Cubuk(p, x0, mk - 7f, x1 - x0, 14f, new Color(1f, 1f, 1f, 0.09f));
        }
        static void Cubuk(Painter2D p, float x, float y, float w, float h, Color c)
        {
            // uc is the cap radius. The path runs along the top edge, around the right
            // half-circle, back along the bottom and around the left half-circle.
            float uc = h * 0.5f;
            if (w < h) return;     //  daha dar kalırsa kapsül bozuk çizilir
            p.fillColor = c;
            p.BeginPath();
            p.MoveTo(new Vector2(x + uc, y));
            p.LineTo(new Vector2(x + w - uc, y));
            p.Arc(new Vector2(x + w - uc, y + uc), uc, Angle.Degrees(-90f), Angle.Degrees(90f), ArcDirection.Clockwise);
            p.LineTo(new Vector2(x + uc, y + h));
            p.Arc(new Vector2(x + uc, y + uc), uc, Angle.Degrees(90f), Angle.Degrees(270f), ArcDirection.Clockwise);
            p.ClosePath(); p.Fill();
        }
    }
}
