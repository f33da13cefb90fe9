/*
 * Four UI Toolkit elements draw HUD graphics with Painter2D from their generateVisualContent
 * callbacks, building every shape from paths instead of using textures. Three of them hold a
 * little state: an ability and cooldown fraction, aim flags, or a faction byte. Their setters
 * compare the new value with the stored one and call MarkDirtyRepaint only when it changed. The
 * minimap holds no state of its own and reads the live game from OyunYoneticisi.O each time it is
 * drawn, scaling map units to pixels with separate x and y factors. Its pointer handlers run that
 * scaling in reverse to turn a click or drag into a move target.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// <summary>Seçili yeteneğin minik simgesi. Her yetenek kendi çizimi.</summary>
    public sealed class YetenekSimgesi : VisualElement
    {
        /// <summary>
        /// Assigning this public field directly does not trigger a repaint; Ayarla does.
        /// </summary>
        public Yetenek Yetenek;
        /// <summary>
        /// Cooldown fraction, already clamped to 0..1. Zero means no cooldown, and any positive
        /// value both darkens the glyph and adds the overlay wedge.
        /// </summary>
        float _bekleme;
        bool _soluk;
        /// <summary>
        /// Default glyph colour; FuzeSalvosu replaces it with orange at draw time.
        /// </summary>
        Color _renk = new Color(0.55f, 0.85f, 1f);

        public YetenekSimgesi(Yetenek y)
        {
            Yetenek = y;
            // Ignore lets pointer events pass through the icon to whatever lies beneath it.
            pickingMode = PickingMode.Ignore;
            style.position = Position.Absolute;
            // Absolute positioning with every edge at 0 stretches the element over its parent, so
            // contentRect takes the parent's size.
            style.left = 0; style.top = 0; style.right = 0; style.bottom = 0;
            generateVisualContent += Ciz;
        }

        /// <summary>Yetenek yokken (Anaekran önizlemesi) sönük çizilir.</summary>
        public bool Soluk { get => _soluk; set { if (_soluk != value) { _soluk = value; MarkDirtyRepaint(); } } }

        /// <summary>
        /// Repaints only when the ability actually changes.
        /// </summary>
        public void Ayarla(Yetenek y) { if (Yetenek != y) { Yetenek = y; MarkDirtyRepaint(); } }

        /// <summary>0..1 geri sayım — simgenin üstünde koyu bir dilim olarak çizilir.</summary>
        public void Bekleme(float oran)
        {
            oran = Mathf.Clamp01(oran);
            // Changes smaller than 0.004 are ignored to avoid a repaint every frame, but a drop to
            // exactly zero always repaints: with _bekleme 0.003 and oran 0 the skip test fails, so
            // the overlay is cleared.
            if (Mathf.Abs(oran - _bekleme) < 0.004f && (oran != 0f || _bekleme == 0f)) return;
            _bekleme = oran; MarkDirtyRepaint();
        }

        void Ciz(MeshGenerationContext mgc)
        {
            Rect r = contentRect;
            float w = r.width, h = r.height;
            // A near-zero width, such as before layout has run, draws nothing.
            if (w < 2f) return;
            Painter2D p = mgc.painter2D;
            // The glyph centre sits at 40% of the height rather than at the middle.
            Vector2 m = new Vector2(w / 2f, h * 0.4f);
            // The height is scaled by 0.78 because the icon centre sits at 40% of the height,
            // leaving room below. With a 100×100 rect the size is 78 and the stroke half-size b is
            // 23.4.
            float boyut = Mathf.Min(w, h * 0.78f);
            float b = boyut * 0.3f;
            Color renk = Yetenek == Yetenek.FuzeSalvosu ? new Color(1f, 0.72f, 0.38f) : _renk;
            // Soluk takes priority over cooldown; during cooldown each RGB channel is halved while
            // alpha stays unchanged.
            Color anaRengi = _soluk ? new Color(0.42f, 0.46f, 0.52f) : (_bekleme > 0f ? new Color(renk.r * 0.5f, renk.g * 0.5f, renk.b * 0.5f) : renk);
            p.strokeColor = anaRengi;
            p.fillColor = anaRengi;
            p.lineWidth = 3.5f;
            p.lineJoin = LineJoin.Round;
            p.lineCap = LineCap.Round;
            // Any ability not matched here gets no glyph, though the cooldown wedge below is still
            // drawn.
            switch (Yetenek)
            {
                case Yetenek.Itki:
                    // İki birbirlerine kaymış ok — hız/atılım.
                    for (int t = 0; t < 2; t++)
                    {
                        // Two chevrons shifted right by 0.6b each: with b 23.4, ox is m.x − 12.87
                        // for the first and m.x + 1.17 for the second.
                        float ox = m.x - b * 0.55f + t * b * 0.6f;
                        p.BeginPath();
                        p.MoveTo(new Vector2(ox - b * 0.3f, m.y - b * 0.7f));
                        p.LineTo(new Vector2(ox + b * 0.35f, m.y));
                        p.LineTo(new Vector2(ox - b * 0.3f, m.y + b * 0.7f));
                        p.Stroke();
                    }
                    break;
                case Yetenek.KalkanDalgasi:
                    // Closed six-point shield outline, followed by a separate vertical stroke down
                    // its middle.
                    p.BeginPath();
                    p.MoveTo(new Vector2(m.x, m.y - b));
                    p.LineTo(new Vector2(m.x + b * 0.85f, m.y - b * 0.6f));
                    p.LineTo(new Vector2(m.x + b * 0.7f, m.y + b * 0.3f));
                    p.LineTo(new Vector2(m.x, m.y + b));
                    p.LineTo(new Vector2(m.x - b * 0.7f, m.y + b * 0.3f));
                    p.LineTo(new Vector2(m.x - b * 0.85f, m.y - b * 0.6f));
                    p.ClosePath();
                    p.Stroke();
                    p.BeginPath();
                    p.MoveTo(new Vector2(m.x, m.y - b * 0.5f));
                    p.LineTo(new Vector2(m.x, m.y + b * 0.55f));
                    p.Stroke();
                    break;
                case Yetenek.OnarimSurusu:
                    // bk is the half-thickness of the plus sign's arms; the twelve points below
                    // trace its outline clockwise from the top-left corner of the upper arm.
                    float bk = b * 0.28f;
                    p.BeginPath();
                    p.MoveTo(new Vector2(m.x - bk, m.y - b));
                    p.LineTo(new Vector2(m.x + bk, m.y - b));
                    p.LineTo(new Vector2(m.x + bk, m.y - bk));
                    p.LineTo(new Vector2(m.x + b, m.y - bk));
                    p.LineTo(new Vector2(m.x + b, m.y + bk));
                    p.LineTo(new Vector2(m.x + bk, m.y + bk));
                    p.LineTo(new Vector2(m.x + bk, m.y + b));
                    p.LineTo(new Vector2(m.x - bk, m.y + b));
                    p.LineTo(new Vector2(m.x - bk, m.y + bk));
                    p.LineTo(new Vector2(m.x - b, m.y + bk));
                    p.LineTo(new Vector2(m.x - b, m.y - bk));
                    p.LineTo(new Vector2(m.x - bk, m.y - bk));
                    p.ClosePath();
                    p.Stroke();
                    break;
                case Yetenek.FuzeSalvosu:
                    // Üç paralel çapraz ok.
                    for (int i = -1; i <= 1; i++)
                    {
                        // Each shaft runs from a lower-left point o to an upper-right point q, and
                        // i shifts the whole shaft along the opposite diagonal by 0.3b per step.
                        Vector2 o = new Vector2(m.x - b * 0.75f + i * b * 0.3f, m.y + b * 0.75f - i * b * 0.3f);
                        Vector2 q = new Vector2(m.x + b * 0.55f + i * b * 0.3f, m.y - b * 0.55f - i * b * 0.3f);
                        p.BeginPath();
                        p.MoveTo(o);
                        p.LineTo(q);
                        p.Stroke();
                        p.BeginPath();
                        // Small filled triangle placed at q to form each arrowhead.
                        p.MoveTo(q + new Vector2(b * 0.22f, -b * 0.22f));
                        p.LineTo(q + new Vector2(-b * 0.12f, -b * 0.06f));
                        p.LineTo(q + new Vector2(b * 0.06f, b * 0.12f));
                        p.ClosePath();
                        p.Fill();
                    }
                    break;
                case Yetenek.Emp:
                    p.BeginPath();
                    // Ring of radius 1.05b, followed by a filled lightning-bolt polygon.
                    p.Arc(m, b * 1.05f, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise);
                    p.Stroke();
                    p.BeginPath();
                    p.MoveTo(new Vector2(m.x + b * 0.15f, m.y - b * 0.8f));
                    p.LineTo(new Vector2(m.x - b * 0.35f, m.y + b * 0.1f));
                    p.LineTo(new Vector2(m.x + b * 0.05f, m.y + b * 0.1f));
                    p.LineTo(new Vector2(m.x - b * 0.15f, m.y + b * 0.8f));
                    p.LineTo(new Vector2(m.x + b * 0.38f, m.y - b * 0.15f));
                    p.LineTo(new Vector2(m.x - b * 0.02f, m.y - b * 0.15f));
                    p.ClosePath();
                    p.Fill();
                    break;
            }
            // Bekleme: çemberi dolduran koyu bir pasta — geri sayım.
            if (_bekleme > 0f)
            {
                // Half-transparent black is laid over the glyph, and this fill colour persists
                // only for the current draw.
                p.fillColor = new Color(0f, 0f, 0f, 0.55f);
                p.BeginPath();
                p.MoveTo(m);
                // Starting at the centre and closing the path makes a wedge beginning at −90° (the
                // top) and sweeping clockwise 360° × fraction; 0.25 ends at 0°, a quarter circle.
                // Its radius is boyut/2, which is 39 for a 100×100 rect, so it covers the whole
                // glyph.
                p.Arc(m, boyut * 0.5f, Angle.Degrees(-90f), Angle.Degrees(-90f + 360f * _bekleme), ArcDirection.Clockwise);
                p.ClosePath();
                p.Fill();
            }
        }
    }

    /// <summary>Dijital nişan simgesi. Renk hedef varlığına ve açık durumuna göre değişir.</summary>
    public sealed class NisanSimgesi : VisualElement
    {
        /// <summary>
        /// Aim state: _acik selects red, _hedefVar selects the warm colour.
        /// </summary>
        bool _acik, _hedefVar;

        public NisanSimgesi()
        {
            pickingMode = PickingMode.Ignore;
            style.position = Position.Absolute;
            style.left = 0; style.top = 0; style.right = 0; style.bottom = 0;
            generateVisualContent += Ciz;
        }

        public void Ayarla(bool hedefVar, bool acik)
        {
            // Repaints only if either flag changed.
            if (hedefVar == _hedefVar && acik == _acik) return;
            _hedefVar = hedefVar; _acik = acik; MarkDirtyRepaint();
        }

        void Ciz(MeshGenerationContext mgc)
        {
            Rect r = contentRect;
            Painter2D p = mgc.painter2D;
            // Centre is moved 3 px below the middle of the rect.
            Vector2 m = new Vector2(r.width / 2f, r.height / 2f + 3f);
            // Ring radius is 28% of the shorter side.
            float buyuk = Mathf.Min(r.width, r.height) * 0.28f;
            // Acik wins over hedefVar; with neither set the reticle is grey-blue.
            Color renk = _acik ? new Color(1f, 0.35f, 0.35f) : (_hedefVar ? new Color(1f, 0.75f, 0.6f) : new Color(0.4f, 0.5f, 0.6f));
            p.strokeColor = renk;
            p.fillColor = renk;
            p.lineWidth = 3f;
            p.lineCap = LineCap.Round;
            p.BeginPath();
            p.Arc(m, buyuk, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise);
            p.Stroke();
            for (int i = 0; i < 4; i++)
            {
                // Rotating a unit axis by 0, 90, 180 and 270° about z gives the four tick
                // directions.
                Vector3 dir = Quaternion.Euler(0f, 0f, i * 90) * Vector3.up;
                p.BeginPath();
                p.MoveTo(m + (Vector2)dir * buyuk * 0.5f);
                // Ticks run from half the radius to 1.45 times it, so they cross the ring.
                p.LineTo(m + (Vector2)dir * buyuk * 1.45f);
                p.Stroke();
            }
            p.BeginPath();
            // The centre dot has a fixed 3 px radius that does not scale with the element.
            p.Arc(m, 3f, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise);
            p.Fill();
        }
    }

    /// <summary>Tarafa göre şekilli, o taraf renginde bir arma. Tarafı yoksa ışınlı bir göz çizilir.</summary>
    public sealed class Arma : VisualElement
    {
        /// <summary>
        /// Faction id. Only 1, 2 and 4 have their own shape; every other value, including 0, falls
        /// to the default eye.
        /// </summary>
        byte _taraf;

        /// <summary>Taraf değişince arma yeniden çizilir.</summary>
        public void Ayarla(byte taraf)
        {
            // A repeated value causes no redraw.
            if (_taraf == taraf) return;
            _taraf = taraf;
            MarkDirtyRepaint();
        }
        public Arma(byte taraf)
        {
            _taraf = taraf;
            pickingMode = PickingMode.Ignore;
            // Unlike the other elements this one is not forced to absolute fill; its size comes
            // from layout and any styles matching the "arma" class.
            AddToClassList("arma");
            generateVisualContent += Ciz;
        }

        void Ciz(MeshGenerationContext mgc)
        {
            Rect r = contentRect;
            float boyut = Mathf.Min(r.width, r.height);
            Painter2D p = mgc.painter2D;
            // The faction colour is used for every shape, including the default eye.
            Color renk = Renkler.Taraf(_taraf);
            Vector2 m = new Vector2(r.width / 2f, r.height / 2f);
            // b is 45% of the shorter side, so the shapes span about 90% of the box.
            float b = boyut * 0.45f;
            p.fillColor = renk;
            p.strokeColor = renk;
            p.lineWidth = 2.5f;
            p.lineJoin = LineJoin.Round;
            switch (_taraf)
            {
                case 1:
                {
                    // Kanatlı, iki uçlu bir gövde.
                    p.BeginPath();
                    p.MoveTo(m + new Vector2(-b * 0.75f, -b * 0.95f));
                    p.LineTo(m + new Vector2(-b * 0.3f, -b * 0.35f));
                    p.LineTo(m + new Vector2(b * 0.3f, -b * 0.35f));
                    p.LineTo(m + new Vector2(b * 0.75f, -b * 0.95f));
                    p.LineTo(m + new Vector2(b * 0.8f, -b * 0.05f));
                    p.LineTo(m + new Vector2(b * 0.3f, b * 0.35f));
                    p.LineTo(m + new Vector2(0, b * 0.95f));
                    p.LineTo(m + new Vector2(-b * 0.3f, b * 0.35f));
                    p.LineTo(m + new Vector2(-b * 0.8f, -b * 0.05f));
                    p.ClosePath();
                    p.Fill();
                    // Kanat oyukları koyu.
                    p.fillColor = new Color(0.02f, 0.05f, 0.1f);
                    // i takes only −1 and 1, which mirrors the cut-out left and right.
                    for (int i = -1; i <= 1; i += 2)
                    {
                        p.BeginPath();
                        p.MoveTo(m + new Vector2(i * b * 0.15f, -b * 0.05f));
                        p.LineTo(m + new Vector2(i * b * 0.5f, -b * 0.2f));
                        p.LineTo(m + new Vector2(i * b * 0.42f, b * 0.05f));
                        p.ClosePath();
                        p.Fill();
                    }
                    break;
                }
                case 2:
                {
                    // Mazgallı bir kule.
                    p.BeginPath();
                    p.MoveTo(m + new Vector2(-b, b));
                    p.LineTo(m + new Vector2(-b, -b * 0.9f));
                    p.LineTo(m + new Vector2(-b * 0.6f, -b * 0.9f));
                    p.LineTo(m + new Vector2(-b * 0.6f, -b * 0.6f));
                    p.LineTo(m + new Vector2(-b * 0.2f, -b * 0.6f));
                    p.LineTo(m + new Vector2(-b * 0.2f, -b * 0.9f));
                    p.LineTo(m + new Vector2(b * 0.2f, -b * 0.9f));
                    p.LineTo(m + new Vector2(b * 0.2f, -b * 0.6f));
                    p.LineTo(m + new Vector2(b * 0.6f, -b * 0.6f));
                    p.LineTo(m + new Vector2(b * 0.6f, -b * 0.9f));
                    p.LineTo(m + new Vector2(b, -b * 0.9f));
                    p.LineTo(m + new Vector2(b, b));
                    p.ClosePath();
                    p.Fill();
                    // Kapı kemeri daha koyu.
                    p.fillColor = new Color(0.02f, 0.05f, 0.1f);
                    p.BeginPath();
                    p.MoveTo(m + new Vector2(-b * 0.38f, b));
                    p.LineTo(m + new Vector2(-b * 0.38f, b * 0.05f));
                    // The upper half-circle arc joins the left jamb's top to the right jamb,
                    // giving a rounded doorway; its centre is 0.05b below m and its radius is
                    // 0.38b.
                    p.Arc(m + new Vector2(0, b * 0.05f), b * 0.38f, Angle.Degrees(180f), Angle.Degrees(360f), ArcDirection.Clockwise);
                    p.LineTo(m + new Vector2(b * 0.38f, b));
                    p.ClosePath();
                    p.Fill();
                    break;
                }
                case 4:
                {
                    // Kubbeli gövde.
                    p.BeginPath();
                    p.MoveTo(m + new Vector2(-b * 0.62f, b));
                    p.LineTo(m + new Vector2(-b * 0.5f, -b * 0.42f));
                    // A dome arc of radius 0.5b on top of slightly tapered walls.
                    p.Arc(m + new Vector2(0, -b * 0.42f), b * 0.5f, Angle.Degrees(180f), Angle.Degrees(360f), ArcDirection.Clockwise);
                    p.LineTo(m + new Vector2(b * 0.62f, b));
                    p.ClosePath();
                    p.Fill();
                    // Koyu işaret ve çizgiler.
                    p.strokeColor = new Color(0.02f, 0.05f, 0.1f);
                    // Line width scales with the emblem size but never drops below 2 px.
                    p.lineWidth = Mathf.Max(2f, b * 0.11f);
                    p.lineCap = LineCap.Round;
                    p.BeginPath();
                    p.MoveTo(m + new Vector2(-b * 0.24f, -b * 0.3f));
                    p.LineTo(m + new Vector2(0, -b * 0.62f));
                    p.LineTo(m + new Vector2(b * 0.24f, -b * 0.3f));
                    p.Stroke();
                    p.BeginPath();
                    p.MoveTo(m + new Vector2(0, -b * 0.62f));
                    p.LineTo(m + new Vector2(0, -b * 0.02f));
                    p.Stroke();
                    for (int i = 0; i < 3; i++)
                    {
                        // Three bars at 0.24b, 0.48b and 0.72b below centre; the middle one has
                        // half-width 0.24b instead of 0.34b.
                        float y = b * (0.24f + i * 0.24f);
                        float w = b * (0.34f - (i == 1 ? 0.1f : 0f));
                        p.BeginPath();
                        p.MoveTo(m + new Vector2(-w, y));
                        p.LineTo(m + new Vector2(w, y));
                        p.Stroke();
                    }
                    break;
                }
                default:
                {
                    // Taraf yok: 12 ince ışınlı, sade bir göz.
                    for (int i = 0; i < 12; i++)
                    {
                        // Twelve rays 30° apart, where even-indexed rays reach b and odd ones stop
                        // at 0.85b.
                        float a = i * 30f * Mathf.Deg2Rad;
                        Vector2 d = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
                        p.BeginPath();
                        p.MoveTo(m + d * b * 0.62f);
                        p.LineTo(m + d * b * (i % 2 == 0 ? 1f : 0.85f));
                        p.Stroke();
                    }
                    p.BeginPath();
                    p.Arc(m, b * 0.5f, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise);
                    p.Fill();
                    p.fillColor = new Color(0.02f, 0.05f, 0.1f);
                    p.BeginPath();
                    // An offset dark disc of radius 0.4b covers most of the coloured disc of
                    // radius 0.5b, leaving a crescent visible on its left side.
                    p.Arc(m + new Vector2(b * 0.2f, -b * 0.08f), b * 0.4f, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise);
                    p.Fill();
                    break;
                }
            }
        }
    }

    /// <summary>Sağ üstte dünya haritasının küçük bir çizimi: istasyon, varsa Otağ, kapılar ve diğer gemiler. Tıklayınca ya da sürükleyince gemi oraya yönelir.</summary>
    public sealed class KucukHarita : VisualElement
    {
        public KucukHarita()
        {
            // The name lets stylesheets and queries address this element by id.
            name = "kucuk-harita";
            generateVisualContent += Ciz;
            RegisterCallback<PointerDownEvent>(Tikla);
            RegisterCallback<PointerMoveEvent>(Surukle);
        }

        void Tikla(PointerDownEvent e) => Git(e.localPosition);
        /// <summary>
        /// Bit 1 of pressedButtons is the primary button, so hovering without pressing does not
        /// move the ship.
        /// </summary>
        void Surukle(PointerMoveEvent e) { if ((e.pressedButtons & 1) != 0) Git(e.localPosition); }

        void Git(Vector2 yerel)
        {
            var o = OyunYoneticisi.O;
            // Clicks do nothing unless a map is loaded and the game screen is active.
            if (o == null || o.Harita == null || o.Ekran != Ekran.Oyunda) return;
            Rect r = contentRect;
            // Position is normalised and clamped to 0..1, so a drag past the edge aims at the map
            // border.
            float nx = Mathf.Clamp01(yerel.x / r.width), ny = Mathf.Clamp01(yerel.y / r.height);
            // The normalised point is scaled to map units and converted to world space by
            // Donusum.Dunyaya before being sent.
            o.HedefGonder(Donusum.Dunyaya(nx * o.Harita.Genislik, ny * o.Harita.Yukseklik), true, true, false);
        }

        void Ciz(MeshGenerationContext mgc)
        {
            var o = OyunYoneticisi.O;
            Rect r = contentRect;
            // No manager, no map or no usable width means nothing is drawn, not even the
            // background.
            if (o == null || o.Harita == null || r.width < 2f) return;
            HaritaTanimi h = o.Harita;
            var p = mgc.painter2D;
            // kx and ky are pixels per map unit and are used for every position below.
            float kx = r.width / h.Genislik, ky = r.height / h.Yukseklik;

            // Translucent dark background rectangle covering the whole rect.
            p.fillColor = new Color(0.02f, 0.05f, 0.1f, 0.85f);
            p.BeginPath(); p.MoveTo(Vector2.zero); p.LineTo(new Vector2(r.width, 0));
            p.LineTo(new Vector2(r.width, r.height)); p.LineTo(new Vector2(0, r.height)); p.ClosePath(); p.Fill();
            // Izgara (7x4).
            p.strokeColor = new Color(0.4f, 0.6f, 0.9f, 0.12f); p.lineWidth = 1f;
            // Six inner vertical lines give 7 columns and three horizontal lines give 4 rows,
            // placed by pixel fraction rather than by map units.
            for (int i = 1; i < 7; i++) { p.BeginPath(); p.MoveTo(new Vector2(r.width * i / 7f, 0)); p.LineTo(new Vector2(r.width * i / 7f, r.height)); p.Stroke(); }
            for (int i = 1; i < 4; i++) { p.BeginPath(); p.MoveTo(new Vector2(0, r.height * i / 4f)); p.LineTo(new Vector2(r.width, r.height * i / 4f)); p.Stroke(); }

            // İstasyonun menzili ve yeri.
            if (h.IstasyonVar)
            {
                Vector2 q = new Vector2(h.IstasyonX * kx, h.IstasyonY * ky);
                // Multiplying by (1,1,1,0.35) keeps the faction RGB and scales only the alpha.
                p.strokeColor = Renkler.Taraf(h.Taraf) * new Color(1, 1, 1, 0.35f);
                // The safe-zone radius is scaled by kx alone, so the ring stays a circle in
                // pixels.
                p.BeginPath(); p.Arc(q, Savas.GuvenliBolgeYaricapi * kx, Angle.Degrees(0), Angle.Degrees(360), ArcDirection.Clockwise); p.Stroke();
                p.fillColor = Renkler.Taraf(h.Taraf);
                p.BeginPath(); p.Arc(q, 5f, Angle.Degrees(0), Angle.Degrees(360), ArcDirection.Clockwise); p.Fill();
            }

            // Otağ: sınır çemberi, ilerleme yayı ve merkez işareti.
            if (h.OtagVar)
            {
                GalaksiDurumuMesaji g = o.Galaksi;
                long simdi = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                // The Otağ counts as owned by KutTaraf when its opening time is still ahead and
                // KutTaraf is nonzero; otherwise OtagTaraf is used.
                bool kutlu = g != null && g.OtagAcilisUnixMs > simdi && g.KutTaraf != 0;
                byte t = g == null ? (byte)0 : kutlu ? g.KutTaraf : g.OtagTaraf;
                // Without galaxy state, t is 0 and the Otağ is drawn in gold.
                Color otagRengi = t != 0 ? Renkler.Taraf(t) : new Color(1f, 0.69f, 0.18f);  // Sahibi yok — altın
                Vector2 og = new Vector2(h.OtagX * kx, h.OtagY * ky);
                // The boundary ring never shrinks below 6 px.
                float yar = Mathf.Max(6f, Icerik.Simdi.Galaksi.OtagYaricapi * kx);
                p.strokeColor = otagRengi * new Color(1, 1, 1, 0.5f); p.lineWidth = 1.5f;
                p.BeginPath(); p.Arc(og, yar, Angle.Degrees(0), Angle.Degrees(360), ArcDirection.Clockwise); p.Stroke();
                // OtagIlerleme is read as a percent, so 50 gives a half-circle arc starting at the
                // top; while owned as above the arc is full.
                float ilerleme = g == null ? 0f : (kutlu ? 1f : g.OtagIlerleme / 100f);
                // Progress at or below 1% draws no arc.
                if (ilerleme > 0.01f)
                {
                    p.strokeColor = otagRengi; p.lineWidth = 3f;
                    p.BeginPath(); p.Arc(og, yar + 2.5f, Angle.Degrees(-90), Angle.Degrees(-90 + 360f * ilerleme), ArcDirection.Clockwise); p.Stroke();
                }
                p.fillColor = otagRengi;
                // A 4 px diamond marks the centre.
                p.BeginPath(); p.MoveTo(og + new Vector2(0, -4)); p.LineTo(og + new Vector2(4, 0)); p.LineTo(og + new Vector2(0, 4)); p.LineTo(og + new Vector2(-4, 0)); p.ClosePath(); p.Fill();
            }

            // Kapılar: hedef haritanın türüne göre renklenir (Otağ, PvP ya da olağan).
            foreach (KapiTanimi k in h.Kapilar)
            {
                HaritaTanimi hedef = HaritaTanimi.Bul(k.HedefHarita);
                // Destination region Kizilelma is checked first, so it shows gold even if that map
                // is also PvP; unknown destinations show light blue.
                Color kapi = (hedef != null && hedef.Bolge == Bolge.Kizilelma) ? new Color(1f, 0.69f, 0.18f)
                    : (hedef != null && hedef.PvP) ? new Color(1f, 0.45f, 0.4f) : new Color(0.7f, 0.85f, 1f);
                p.strokeColor = kapi; p.lineWidth = 2f;
                p.BeginPath(); p.Arc(new Vector2(k.X * kx, k.Y * ky), 5.5f, Angle.Degrees(0), Angle.Degrees(360), ArcDirection.Clockwise); p.Stroke();
            }

            // Diğer gemiler.
            foreach (GemiGorunumu g in o.Gemiler.Values)
            {
                // Your own ship and mines are skipped; your ship is drawn separately below.
                if (g == null || g.Ben || g.Mayin) continue;
                // The world position is converted back into integer map coordinates before
                // scaling.
                Donusum.Haritaya(g.transform.position, out int haritaX, out int haritaY);
                // Colour priority is rock, then crate, then NPC, then same-faction ships in their
                // faction colour, and anything else red.
                p.fillColor = g.Kaya ? GemiGorunumu.MadenRengi(g.Sinif) * 0.7f : g.Kutu ? new Color(1f, 0.82f, 0.4f)
                    : g.Npc ? new Color(1f, 0.25f, 0.5f) : g.Taraf == o.BenimTaraf ? Renkler.Taraf(g.Taraf) : new Color(1f, 0.3f, 0.3f);
                // Half-side of each square: rocks 1.5 px, NPCs 2.2 px, other ships 3 px.
                float bu = g.Kaya ? 1.5f : (g.Npc ? 2.2f : 3f);
                Vector2 q = new Vector2(haritaX * kx, haritaY * ky);
                p.BeginPath(); p.MoveTo(q + new Vector2(-bu, -bu)); p.LineTo(q + new Vector2(bu, -bu)); p.LineTo(q + new Vector2(bu, bu)); p.LineTo(q + new Vector2(-bu, bu)); p.ClosePath(); p.Fill();
            }
            // Kendi gemin — üçgen + baktığı yön.
            if (o.Benim != null)
            {
                Donusum.Haritaya(o.Benim.transform.position, out int haritaX, out int haritaY);
                Vector2 q = new Vector2(haritaX * kx, haritaY * ky);
                p.strokeColor = new Color(1f, 1f, 1f, 0.18f); p.lineWidth = 1f;
                // A faint ring shows the sight radius around your ship.
                p.BeginPath(); p.Arc(q, Kurallar.GorusYaricapi * kx, Angle.Degrees(0), Angle.Degrees(360), ArcDirection.Clockwise); p.Stroke();
                Vector3 fw = o.Benim.transform.forward;
                // World forward (x, z) becomes (x, −z) because screen y grows downward; sag is
                // perpendicular to yon and sets the triangle's width.
                Vector2 yon = new Vector2(fw.x, -fw.z).normalized, sag = new Vector2(-yon.y, yon.x);
                p.fillColor = Color.white;
                // The tip lies 7 px ahead of the ship and the base 4 px behind, 9 px wide.
                p.BeginPath(); p.MoveTo(q + yon * 7f); p.LineTo(q - yon * 4f + sag * 4.5f); p.LineTo(q - yon * 4f - sag * 4.5f); p.ClosePath(); p.Fill();
            }
        }
    }
}
