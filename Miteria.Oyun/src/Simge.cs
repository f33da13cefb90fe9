/*
 * Draws one of many vector icons into a UI Toolkit element with Painter2D each time the element is
 * repainted. The constructor fixes a square size and hooks Ciz to generateVisualContent. Each
 * property setter calls MarkDirtyRepaint only when its value actually changes, and the next
 * repaint picks up the change. Ciz first sets the painter, centre and scale fields, and only then
 * calls the drawing helpers, which read those fields. The helpers take coordinates in a unit space
 * where -1..1 spans the shorter side around the centre, with y growing downward. Three tones
 * (base, light, dark) come from Renk, and Varyant and Kademe pick shape details for some icon
 * kinds.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    /// <summary>
    /// Arayüzde ikon olarak kullanılan vektör simge öğesi (Painter2D). Ana renkten daha
    /// açık ve daha koyu tonlar türetilir; <see cref="Varyant"/> ve <see cref="Kademe"/>
    /// bazı simgelerin biçimini değiştirir.
    /// </summary>
    public sealed class Simge : VisualElement
    {
        /// <summary>
        /// The icon kind; the default enum value makes Ciz draw nothing.
        /// </summary>
        private SimgeTuru _tur;
        private Color _renk;
        private int _varyant;
        private int _kademe;
        /// <summary>
        /// Centre of the content rectangle in local pixels, set at the start of every Ciz call.
        /// </summary>
        private Vector2 _m;
        /// <summary>
        /// Pixels per unit, half of the shorter content side; it turns unit-space coordinates and
        /// widths into pixels.
        /// </summary>
        private float _k;
        /// <summary>
        /// Painter of the current MeshGenerationContext. It is valid only while Ciz runs and is set
        /// back to null at its end, so the helpers must only be called from inside Ciz.
        /// </summary>
        private Painter2D _p;

        /// <summary>
        /// Setting the same value again requests no repaint; a new value marks the element dirty so
        /// that Ciz runs again.
        /// </summary>
        public SimgeTuru Tur { get => _tur; set { if (_tur != value) { _tur = value; MarkDirtyRepaint(); } } }
        public Color Renk { get => _renk; set { if (_renk != value) { _renk = value; MarkDirtyRepaint(); } } }
        /// <summary>
        /// Only the LazerMuhimmati, Roket and Mayin branches read this value; other kinds ignore
        /// it.
        /// </summary>
        public int Varyant { get => _varyant; set { if (_varyant != value) { _varyant = value; MarkDirtyRepaint(); } } }
        /// <summary>
        /// Read by the LazerTopu, Kalkan, Itici and Anahtar branches after clamping to 1..3, so 0
        /// (the initial value) draws like 1 and values above 3 draw like 3.
        /// </summary>
        public int Kademe { get => _kademe; set { if (_kademe != value) { _kademe = value; MarkDirtyRepaint(); } } }

        /// <summary>
        /// Varyant and Kademe start at 0 here; set them afterwards through the properties, which
        /// also trigger a repaint.
        /// </summary>
        public Simge(SimgeTuru tur, Color renk, float boy)
        {
            _tur = tur;
            _renk = renk;
            // With picking ignored, the icon does not become the target of pointer events, and
            // clicks go to the elements beneath it.
            pickingMode = PickingMode.Ignore;
            // The element is a square of side boy pixels; the drawing scales to the shorter side
            // in any case.
            style.width = boy;
            style.height = boy;
            // Flexbox'ta flex-shrink varsayılanı 1'dir; simgenin dar satırlarda ezilmemesi için kapatılır.
            style.flexShrink = 0f;
            // Ciz runs whenever UI Toolkit regenerates this element's visual content.
            generateVisualContent += Ciz;
        }

        /// <summary>
        /// Maps a unit-space point to local pixels as centre plus offset times scale. Example: for
        /// a 64-pixel square, _m is (32,32) and _k is 32, so V(0.5, -0.5) gives (48, 16).
        /// </summary>
        private Vector2 V(float x, float y)
        {
            return new Vector2(_m.x + x * _k, _m.y + y * _k);
        }

        /// <summary>
        /// Reads the arguments as x,y pairs: it moves to the first pair and draws a line to each
        /// later pair. A trailing unpaired value is skipped by the i + 1 &lt; Length test. The path
        /// is neither closed nor drawn here, so callers must fill or stroke it.
        /// </summary>
        private void Yol(params float[] xy)
        {
            _p.BeginPath();
            _p.MoveTo(V(xy[0], xy[1]));
            for (int i = 2; i + 1 < xy.Length; i += 2)
            {
                _p.LineTo(V(xy[i], xy[i + 1]));
            }
        }

        /// <summary>
        /// Closes the polyline and fills it with the current fill colour using the non-zero rule.
        /// </summary>
        private void Dolu(params float[] xy)
        {
            Yol(xy);
            _p.ClosePath();
            _p.Fill(FillRule.NonZero);
        }

        /// <summary>
        /// Closes the polyline and strokes only its outline, giving a hollow polygon.
        /// </summary>
        private void Cevre(params float[] xy)
        {
            Yol(xy);
            _p.ClosePath();
            _p.Stroke();
        }

        /// <summary>
        /// Strokes an open polyline, for example Hat(a,b,c,d) gives a single segment from (a,b) to
        /// (c,d).
        /// </summary>
        private void Hat(params float[] xy)
        {
            Yol(xy);
            _p.Stroke();
        }

        /// <summary>
        /// Full circle with the radius scaled by _k; dolu chooses between a filled disc and a
        /// stroked ring.
        /// </summary>
        private void Daire(float x, float y, float r, bool dolu)
        {
            _p.BeginPath();
            _p.Arc(V(x, y), r * _k, Angle.Degrees(0f), Angle.Degrees(360f), ArcDirection.Clockwise);
            if (dolu)
            {
                _p.Fill(FillRule.NonZero);
                return;
            }
            _p.Stroke();
        }

        /// <summary>
        /// Strokes an arc from a0 to a1 degrees, drawn clockwise. Angles follow Painter2D, starting
        /// at the positive x axis, so with y downward 270 points straight up.
        /// </summary>
        private void Yay(float x, float y, float r, float a0, float a1)
        {
            _p.BeginPath();
            _p.Arc(V(x, y), r * _k, Angle.Degrees(a0), Angle.Degrees(a1), ArcDirection.Clockwise);
            _p.Stroke();
        }

        /// <summary>
        /// Sets one colour for both stroke and fill, so a following Dolu and Hat share it. The
        /// width is given in unit space but never goes below 1.2 pixels. Example: a 16-pixel icon
        /// has _k = 8, so 0.1 × 8 = 0.8 is raised to 1.2.
        /// </summary>
        private void Kalem(Color c, float kalinlik)
        {
            _p.strokeColor = c;
            _p.fillColor = c;
            _p.lineWidth = Mathf.Max(1.2f, kalinlik * _k);
        }

        /// <summary>
        /// Builds a closed star with 2·kol vertices that alternate between the outer and inner
        /// radius, each one 180/kol degrees after the previous. Example: with kol = 4 and aci0 =
        /// -90, the tips sit at -90, 0, 90 and 180 degrees, that is up, right, down and left, and
        /// the inner corners fall on the diagonals between them.
        /// </summary>
        private void Yildiz(float x, float y, float dis, float ic, int kol, float aci0 = -90f)
        {
            _p.BeginPath();
            for (int i = 0; i < kol * 2; i++)
            {
                float aci = (aci0 + i * 180f / kol) * Mathf.Deg2Rad;
                float yaricap = i % 2 == 0 ? dis : ic;
                Vector2 nokta = V(x + Mathf.Cos(aci) * yaricap, y + Mathf.Sin(aci) * yaricap);
                if (i == 0)
                {
                    _p.MoveTo(nokta);
                }
                else
                {
                    _p.LineTo(nokta);
                }
            }
            _p.ClosePath();
            _p.Fill(FillRule.NonZero);
        }

        private void Ciz(MeshGenerationContext mgc)
        {
            Rect alan = contentRect;
            // Skips drawing when the content is under 2 pixels wide or no icon kind is set; _p
            // stays null in that case.
            if (alan.width < 2f || _tur == default(SimgeTuru))
            {
                return;
            }
            _p = mgc.painter2D;
            _m = new Vector2(alan.width / 2f, alan.height / 2f);
            // Using the shorter side keeps the -1..1 unit box inside a non-square content
            // rectangle.
            _k = Mathf.Min(alan.width, alan.height) * 0.5f;
            Color ana = _renk;
            // The light tone is 55% of the way to white. The dark tone scales the RGB channels by
            // 0.45 and keeps alpha. Example: base (0.2, 0.6, 1.0) gives light (0.64, 0.82, 1.0)
            // and dark (0.09, 0.27, 0.45).
            Color acik = Color.Lerp(ana, Color.white, 0.55f);
            Color koyu = new Color(ana.r * 0.45f, ana.g * 0.45f, ana.b * 0.45f, ana.a);
            // Round joins and caps apply to every stroke drawn below.
            _p.lineJoin = LineJoin.Round;
            _p.lineCap = LineCap.Round;
            // Default pen; every branch sets its own pen before it draws.
            Kalem(ana, 0.11f);
            int kademe = Mathf.Clamp(_kademe, 1, 3);
            switch (_tur)
            {
                case SimgeTuru.LazerTopu:
                    Kalem(koyu, 0.1f);
                    // Dark diagonal band drawn first, so the beams painted afterwards lie on top
                    // of it.
                    Dolu(-0.92f, 0.4f, -0.4f, 0.92f, -0.08f, 0.6f, -0.6f, 0.08f);
                    for (int i = 0; i < kademe; i++)
                    {
                        // Spreads the beams symmetrically across the diagonal: kademe 3 gives
                        // offsets -0.3, 0 and 0.3, and kademe 2 gives -0.15 and 0.15. A single
                        // beam is drawn wider (0.24) than several beams (0.17).
                        float kayma = (i - (kademe - 1) / 2f) * 0.3f;
                        Kalem(ana, kademe == 1 ? 0.24f : 0.17f);
                        Hat(-0.42f + kayma, 0.42f + kayma, 0.34f + kayma, -0.34f + kayma);
                        Kalem(acik, 0.08f);
                        Hat(0.4f + kayma, -0.4f + kayma, 0.62f + kayma * 0.6f, -0.62f + kayma * 0.6f);
                    }
                    Kalem(Color.white, 0.08f);
                    // A four-point white sparkle at the upper-right end where the beams point.
                    Yildiz(0.72f, -0.72f, 0.26f, 0.08f, 4, 0f);
                    break;
                case SimgeTuru.Kalkan:
                    {
                        // Same hue at alpha 0.22 gives a faint shield fill under the solid outline
                        // that follows with the same points.
                        Kalem(new Color(ana.r, ana.g, ana.b, 0.22f), 0.1f);
                        Dolu(0f, -0.92f, 0.8f, -0.58f, 0.66f, 0.28f, 0f, 0.94f, -0.66f, 0.28f, -0.8f, -0.58f);
                        Kalem(ana, 0.12f);
                        Cevre(0f, -0.92f, 0.8f, -0.58f, 0.66f, 0.28f, 0f, 0.94f, -0.66f, 0.28f, -0.8f, -0.58f);
                        Kalem(acik, 0.09f);
                        // The number of chevrons is 1 to 3. Chevron i is a V whose top is at y =
                        // -0.3 + 0.3·i and which dips 0.22 lower in the middle.
                        int seritSayisi = _kademe <= 0 ? 1 : kademe;
                        for (int i = 0; i < seritSayisi; i++)
                        {
                            float yy = -0.3f + i * 0.3f;
                            Hat(-0.36f, yy, 0f, yy + 0.22f, 0.36f, yy);
                        }
                        break;
                    }
                case SimgeTuru.Itici:
                    Kalem(ana, 0.12f);
                    Dolu(-0.34f, -0.9f, 0.34f, -0.9f, 0.58f, -0.1f, -0.58f, -0.1f);
                    Kalem(koyu, 0.1f);
                    // Dark nozzle band across the bottom of the thruster body.
                    Dolu(-0.66f, -0.1f, 0.66f, -0.1f, 0.56f, 0.12f, -0.56f, 0.12f);
                    for (int i = 0; i < kademe; i++)
                    {
                        // Flames are 0.38 apart around x = 0. A single flame reaches y = 0.92.
                        // With two or three flames, the one at index 1 reaches 0.95 and the others
                        // stop at 0.7. For kademe 2 that index is the right flame, and for kademe
                        // 3 it is the middle flame.
                        float xx = (i - (kademe - 1) / 2f) * 0.38f;
                        float uc = kademe == 1 ? 0.92f : i == 1 ? 0.95f : 0.7f;
                        Kalem(acik, 0.1f);
                        Dolu(xx - 0.17f, 0.18f, xx + 0.17f, 0.18f, xx, uc);
                    }
                    break;
                case SimgeTuru.Onarim:
                    Kalem(ana, 0.12f);
                    _p.BeginPath();
                    // Stroked hexagon with vertices every 60 degrees from 30, all at radius 0.9; a
                    // plus sign in the light tone goes inside it.
                    for (int i = 0; i < 6; i++)
                    {
                        float aci = (30 + i * 60) * Mathf.Deg2Rad;
                        Vector2 nokta = V(Mathf.Cos(aci) * 0.9f, Mathf.Sin(aci) * 0.9f);
                        if (i == 0)
                        {
                            _p.MoveTo(nokta);
                        }
                        else
                        {
                            _p.LineTo(nokta);
                        }
                    }
                    _p.ClosePath();
                    _p.Stroke();
                    Kalem(acik, 0.2f);
                    Hat(-0.38f, 0f, 0.38f, 0f);
                    Hat(0f, -0.38f, 0f, 0.38f);
                    break;
                case SimgeTuru.Hedefleme:
                    // Crosshair: a ring of radius 0.62, four ticks running from 0.4 to 0.95 on
                    // each axis, and a filled light dot at the centre.
                    Kalem(ana, 0.1f);
                    Daire(0f, 0f, 0.62f, false);
                    Hat(0f, -0.95f, 0f, -0.4f);
                    Hat(0f, 0.95f, 0f, 0.4f);
                    Hat(-0.95f, 0f, -0.4f, 0f);
                    Hat(0.95f, 0f, 0.4f, 0f);
                    Kalem(acik, 0.1f);
                    Daire(0f, 0f, 0.14f, true);
                    break;
                case SimgeTuru.MadenIsini:
                    Kalem(ana, 0.1f);
                    // Ore chunk in the lower right, dark facet lines over it, a light beam from
                    // the upper-left corner, and a white sparkle where the beam meets the chunk.
                    Dolu(0.05f, 0.05f, 0.5f, -0.15f, 0.92f, 0.25f, 0.7f, 0.85f, 0.15f, 0.8f, -0.1f, 0.45f);
                    Kalem(koyu, 0.07f);
                    Hat(0.5f, -0.15f, 0.45f, 0.4f, 0.7f, 0.85f);
                    Hat(0.45f, 0.4f, -0.1f, 0.45f);
                    Kalem(acik, 0.13f);
                    Hat(-0.9f, -0.9f, 0.1f, 0.1f);
                    Kalem(Color.white, 0.06f);
                    Yildiz(0.16f, 0.14f, 0.3f, 0.09f, 4, 0f);
                    break;
                case SimgeTuru.Maden:
                    Kalem(ana, 0.1f);
                    // Ore chunk polygon; the dark strokes afterwards trace facet edges from the
                    // inner point (0.05, 0.1).
                    Dolu(-0.55f, 0.1f, -0.15f, -0.75f, 0.45f, -0.55f, 0.8f, 0.15f, 0.4f, 0.8f, -0.35f, 0.75f);
                    Kalem(koyu, 0.07f);
                    Hat(-0.15f, -0.75f, 0.05f, 0.1f, 0.4f, 0.8f);
                    Hat(0.05f, 0.1f, 0.8f, 0.15f);
                    Hat(0.05f, 0.1f, -0.55f, 0.1f);
                    break;
                case SimgeTuru.Eslikci:
                    Kalem(new Color(ana.r, ana.g, ana.b, 0.45f), 0.06f);
                    // Faint arc above the body at alpha 0.45, from 200 to 340 degrees, drawn
                    // before the body.
                    Yay(0f, 0f, 0.92f, 200f, 340f);
                    Kalem(ana, 0.1f);
                    // Body and two swept wings are separate filled polygons that share the base
                    // colour.
                    Dolu(0f, -0.62f, 0.26f, 0.05f, 0f, 0.5f, -0.26f, 0.05f);
                    Dolu(-0.3f, 0.05f, -0.82f, 0.42f, -0.26f, 0.38f);
                    Dolu(0.3f, 0.05f, 0.82f, 0.42f, 0.26f, 0.38f);
                    Kalem(acik, 0.08f);
                    Daire(0f, -0.1f, 0.11f, true);
                    break;
                case SimgeTuru.LazerMuhimmati:
                    // Three faint streaks at alpha 0.35 appear for every variant; the switch below
                    // then adds the main shape.
                    Kalem(new Color(ana.r, ana.g, ana.b, 0.35f), 0.07f);
                    Hat(-0.92f, 0.62f, -0.5f, 0.62f);
                    Hat(-0.92f, 0.8f, -0.2f, 0.8f);
                    Hat(0.6f, -0.8f, 0.92f, -0.8f);
                    Kalem(ana, 0.1f);
                    // Varyant 2 to 6 choose dedicated shapes; any other value, including the
                    // initial 0, falls through to the default double star.
                    switch (_varyant)
                    {
                        case 2:
                            Dolu(0.8f, -0.8f, 0.3f, 0.2f, 0.02f, -0.02f, -0.2f, -0.3f);
                            Kalem(acik, 0.13f);
                            Hat(0f, 0f, -0.62f, 0.62f);
                            Kalem(koyu, 0.06f);
                            Hat(0.8f, -0.8f, 0.04f, -0.04f);
                            break;
                        case 3:
                            _p.BeginPath();
                            _p.MoveTo(V(0f, -0.9f));
                            // Four cubic segments trace a closed flame shape from the top point
                            // back to it; the light inner flame follows with two more segments.
                            _p.BezierCurveTo(V(0.2f, -0.4f), V(0.75f, -0.1f), V(0.6f, 0.4f));
                            _p.BezierCurveTo(V(0.5f, 0.85f), V(-0.5f, 0.85f), V(-0.6f, 0.4f));
                            _p.BezierCurveTo(V(-0.7f, 0.05f), V(-0.3f, -0.1f), V(-0.3f, -0.45f));
                            _p.BezierCurveTo(V(-0.1f, -0.3f), V(-0.05f, -0.6f), V(0f, -0.9f));
                            _p.ClosePath();
                            _p.Fill(FillRule.NonZero);
                            Kalem(acik, 0.1f);
                            _p.BeginPath();
                            _p.MoveTo(V(0.05f, -0.05f));
                            _p.BezierCurveTo(V(0.35f, 0.2f), V(0.3f, 0.62f), V(0f, 0.64f));
                            _p.BezierCurveTo(V(-0.3f, 0.62f), V(-0.3f, 0.25f), V(0.05f, -0.05f));
                            _p.ClosePath();
                            _p.Fill(FillRule.NonZero);
                            break;
                        case 4:
                            // Two mirrored blades, with a light bar across their tops at y =
                            // -0.74.
                            Dolu(-0.7f, -0.7f, -0.1f, -0.7f, -0.3f, 0.2f, -0.48f, 0.8f);
                            Dolu(0.7f, -0.7f, 0.1f, -0.7f, 0.3f, 0.2f, 0.48f, 0.8f);
                            Kalem(acik, 0.09f);
                            Hat(-0.8f, -0.74f, 0.8f, -0.74f);
                            break;
                        case 5:
                            // Filled zigzag bolt with a thin light stroke along its upper edge.
                            Dolu(0.25f, -0.92f, -0.5f, 0.12f, -0.02f, 0.12f, -0.28f, 0.92f, 0.55f, -0.18f, 0.02f, -0.18f);
                            Kalem(acik, 0.05f);
                            Hat(0.18f, -0.72f, -0.3f, 0.02f);
                            break;
                        case 6:
                            Kalem(ana, 0.14f);
                            _p.BeginPath();
                            _p.MoveTo(V(-0.1f, 0.7f));
                            // Two mirrored open curves stroked at 0.14, framing a small light star
                            // at the centre.
                            _p.BezierCurveTo(V(-0.95f, 0.5f), V(-0.95f, -0.4f), V(-0.45f, -0.85f));
                            _p.Stroke();
                            _p.BeginPath();
                            _p.MoveTo(V(0.1f, 0.7f));
                            _p.BezierCurveTo(V(0.95f, 0.5f), V(0.95f, -0.4f), V(0.45f, -0.85f));
                            _p.Stroke();
                            Kalem(acik, 0.1f);
                            Yildiz(0f, -0.05f, 0.42f, 0.16f, 4, -90f);
                            break;
                        default:
                            // A large four-point star, then a smaller light star rotated by 45
                            // degrees (aci0 = -45) so that its tips fall between the outer star's
                            // tips.
                            Yildiz(0f, 0f, 0.9f, 0.24f, 4, -90f);
                            Kalem(acik, 0.1f);
                            Yildiz(0f, 0f, 0.42f, 0.14f, 4, -45f);
                            break;
                    }
                    break;
                case SimgeTuru.Roket:
                    {
                        // u is the half-width of the rocket body, taken across its lower-left to
                        // upper-right axis: 0.15 for tip 22 or 25, 0.27 for 23 or 26, and 0.21 for
                        // any other value. Example: with u = 0.21 the tail corners are (-0.76,
                        // 0.34) and (-0.34, 0.76).
                        int tip = _varyant;
                        float u;
                        if (tip == 22 || tip == 25)
                        {
                            u = 0.15f;
                        }
                        else if (tip == 23 || tip == 26)
                        {
                            u = 0.27f;
                        }
                        else
                        {
                            u = 0.21f;
                        }
                        Kalem(acik, 0.1f);
                        // The light exhaust triangle and the dark fins are filled before the body,
                        // so the body covers their inner ends.
                        Dolu(-0.55f - u, 0.55f - u, -0.55f + u, 0.55f + u, -0.95f, 0.95f);
                        Kalem(koyu, 0.1f);
                        Dolu(-0.3f, 0.02f, -0.74f, 0.2f, -0.52f, 0.36f);
                        Dolu(-0.02f, 0.3f, -0.2f, 0.74f, -0.36f, 0.52f);
                        Kalem(ana, 0.1f);
                        // Body quadrilateral from the tail corners (-0.55±u, 0.55±u) to the nose
                        // base corners (0.36±u, -0.36±u).
                        Dolu(-0.55f - u, 0.55f - u, 0.36f - u, -0.36f - u, 0.36f + u, -0.36f + u, -0.55f + u, 0.55f + u);
                        Kalem(acik, 0.1f);
                        // Nose shape by tip: 23 gets a round head with an arc around it, 25 gets a
                        // long point to (0.95, -0.95) with two side strokes, and any other value
                        // gets a point to (0.78, -0.78).
                        if (tip == 23)
                        {
                            Daire(0.5f, -0.5f, 0.3f, true);
                            Kalem(ana, 0.07f);
                            Yay(0.5f, -0.5f, 0.48f, 250f, 380f);
                        }
                        else if (tip == 25)
                        {
                            Dolu(0.36f - u, -0.36f - u, 0.36f + u, -0.36f + u, 0.95f, -0.95f);
                            Kalem(ana, 0.06f);
                            Hat(-0.1f, -0.62f, 0.26f, -0.98f);
                            Hat(0.62f, 0.1f, 0.98f, -0.26f);
                        }
                        else
                        {
                            Dolu(0.36f - u, -0.36f - u, 0.36f + u, -0.36f + u, 0.78f, -0.78f);
                        }
                        // Extra markings by tip, drawn last on top of the body: 24 gets three
                        // white strokes 60 degrees apart crossing at (-0.62, -0.55), 26 gets a
                        // bracket with a light inner line, and 22 gets a dark stripe along the
                        // body.
                        if (tip == 24)
                        {
                            Kalem(Color.white, 0.06f);
                            for (int i = 0; i < 3; i++)
                            {
                                float aci = i * 60 * Mathf.Deg2Rad;
                                float dx = Mathf.Cos(aci) * 0.26f;
                                float dy = Mathf.Sin(aci) * 0.26f;
                                Hat(-0.62f - dx, -0.55f - dy, -0.62f + dx, -0.55f + dy);
                            }
                        }
                        if (tip == 26)
                        {
                            Kalem(ana, 0.08f);
                            Hat(-0.8f, -0.3f, -0.62f, -0.62f, -0.3f, -0.8f);
                            Kalem(acik, 0.06f);
                            Hat(-0.66f, -0.4f, -0.4f, -0.66f);
                        }
                        if (tip == 22)
                        {
                            Kalem(koyu, 0.05f);
                            Hat(-0.3f, 0.3f, 0.2f, -0.2f);
                        }
                        break;
                    }
                case SimgeTuru.Mayin:
                    Kalem(ana, 0.11f);
                    // Eight spikes 45 degrees apart, running from radius 0.55 to 0.94. They are
                    // drawn before the body disc of radius 0.6, which covers their inner ends.
                    for (int i = 0; i < 8; i++)
                    {
                        float aci = i * 45 * Mathf.Deg2Rad;
                        Hat(Mathf.Cos(aci) * 0.55f, Mathf.Sin(aci) * 0.55f, Mathf.Cos(aci) * 0.94f, Mathf.Sin(aci) * 0.94f);
                    }
                    Kalem(koyu, 0.1f);
                    // Dark filled disc followed by a base-colour ring of the same radius, giving
                    // an outlined body.
                    Daire(0f, 0f, 0.6f, true);
                    Kalem(ana, 0.1f);
                    Daire(0f, 0f, 0.6f, false);
                    Kalem(acik, 0.08f);
                    // Centre mark by Varyant: 42 gives three crossing strokes 60 degrees apart, 43
                    // a hexagonal outline with a zigzag inside, 44 two overlapping rings, and any
                    // other value a filled dot.
                    if (_varyant == 42)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            float aci = i * 60 * Mathf.Deg2Rad;
                            Hat(-Mathf.Cos(aci) * 0.36f, -Mathf.Sin(aci) * 0.36f, Mathf.Cos(aci) * 0.36f, Mathf.Sin(aci) * 0.36f);
                        }
                    }
                    else if (_varyant == 43)
                    {
                        Cevre(0f, -0.36f, 0.3f, -0.22f, 0.24f, 0.12f, 0f, 0.38f, -0.24f, 0.12f, -0.3f, -0.22f);
                        Hat(0.05f, -0.3f, -0.08f, 0f, 0.08f, 0.06f, -0.03f, 0.32f);
                    }
                    else if (_varyant == 44)
                    {
                        Daire(-0.13f, 0f, 0.2f, false);
                        Daire(0.13f, 0f, 0.2f, false);
                    }
                    else
                    {
                        Daire(0f, 0f, 0.2f, true);
                    }
                    break;
                case SimgeTuru.Anahtar:
                    Kalem(ana, 0.14f);
                    // Key bow ring at the upper left; the shaft starts at its edge and runs
                    // diagonally to (0.8, 0.8).
                    Daire(-0.48f, -0.48f, 0.34f, false);
                    Hat(-0.24f, -0.24f, 0.8f, 0.8f);
                    for (int i = 0; i < kademe; i++)
                    {
                        // Teeth sit along the shaft at 0.74, 0.48 and 0.22 for i = 0, 1 and 2.
                        // Each tooth is a short stroke at right angles to the shaft.
                        float dis = 0.74f - i * 0.26f;
                        Hat(dis, dis, dis + 0.24f, dis - 0.24f);
                    }
                    Kalem(acik, 0.06f);
                    Daire(-0.48f, -0.48f, 0.1f, true);
                    break;
                case SimgeTuru.Kristal:
                    {
                        // Kristal builds its own tones. The top is 62% of the way to white. The
                        // side scales red by 0.62, green by 0.42 and blue by 0.92, so it darkens
                        // blue least.
                        Color ust = Color.Lerp(ana, Color.white, 0.62f);
                        Color govde = ana;
                        Color yan = new Color(ana.r * 0.62f, ana.g * 0.42f, ana.b * 0.92f, ana.a);
                        Kalem(govde, 0.06f);
                        // Fill order matters: the whole gem first, then the top facet, the right
                        // facets, the lighter front facet and the sparkle. Each later fill covers
                        // the earlier ones where they overlap.
                        Dolu(-0.86f, -0.26f, -0.46f, -0.82f, 0.46f, -0.82f, 0.86f, -0.26f, 0f, 0.92f);
                        Kalem(ust, 0.06f);
                        Dolu(-0.46f, -0.82f, 0.46f, -0.82f, 0.3f, -0.26f, -0.3f, -0.26f);
                        Kalem(yan, 0.06f);
                        Dolu(0.3f, -0.26f, 0.86f, -0.26f, 0f, 0.92f);
                        Dolu(0.46f, -0.82f, 0.86f, -0.26f, 0.3f, -0.26f);
                        Kalem(Color.Lerp(ana, Color.white, 0.3f), 0.06f);
                        Dolu(-0.3f, -0.26f, 0.3f, -0.26f, 0f, 0.92f);
                        Kalem(Color.white, 0.05f);
                        Yildiz(-0.36f, -0.52f, 0.2f, 0.06f, 4, -90f);
                        break;
                    }
                case SimgeTuru.Kredi:
                    Kalem(koyu, 0.1f);
                    // Dark coin disc, a base-colour rim at radius 0.84, and a light Z-shaped
                    // stroke across the face.
                    Daire(0f, 0f, 0.9f, true);
                    Kalem(ana, 0.13f);
                    Daire(0f, 0f, 0.84f, false);
                    Kalem(acik, 0.12f);
                    Hat(-0.3f, -0.36f, 0.3f, -0.36f, -0.3f, 0.36f, 0.3f, 0.36f);
                    break;
                case SimgeTuru.Gemi:
                    Kalem(ana, 0.1f);
                    Dolu(0f, -0.92f, 0.3f, -0.1f, 0.86f, 0.62f, 0.26f, 0.42f, 0f, 0.78f, -0.26f, 0.42f, -0.86f, 0.62f, -0.3f, -0.1f);
                    Kalem(koyu, 0.08f);
                    // Dark triangular cockpit on the ship hull.
                    Dolu(0f, -0.42f, 0.13f, 0.02f, -0.13f, 0.02f);
                    break;
                case SimgeTuru.Filo:
                    Kalem(ana, 0.1f);
                    // Three small ships: one at the top centre and two lower at the left and
                    // right.
                    Dolu(0f, -0.92f, 0.34f, -0.1f, 0f, -0.3f, -0.34f, -0.1f);
                    Dolu(-0.52f, -0.02f, -0.18f, 0.8f, -0.52f, 0.6f, -0.86f, 0.8f);
                    Dolu(0.52f, -0.02f, 0.86f, 0.8f, 0.52f, 0.6f, 0.18f, 0.8f);
                    break;
                case SimgeTuru.Donanim:
                    // Eight short spokes 45 degrees apart and a thick ring of radius 0.5, forming
                    // a gear-like outline.
                    Kalem(ana, 0.2f);
                    for (int i = 0; i < 8; i++)
                    {
                        float aci = i * 45 * Mathf.Deg2Rad;
                        Hat(Mathf.Cos(aci) * 0.62f, Mathf.Sin(aci) * 0.62f, Mathf.Cos(aci) * 0.86f, Mathf.Sin(aci) * 0.86f);
                    }
                    Kalem(ana, 0.22f);
                    Daire(0f, 0f, 0.5f, false);
                    break;
                case SimgeTuru.Muhimmat:
                    // Three shells at x = -0.56, 0 and 0.56. The middle shell has a higher tip (y
                    // -0.92 against -0.62) and uses the light tone; each shell gets a dark band at
                    // y 0.52.
                    for (int i = -1; i <= 1; i++)
                    {
                        float xx = i * 0.56f;
                        float uc = i == 0 ? -0.92f : -0.62f;
                        Kalem(i == 0 ? acik : ana, 0.1f);
                        Dolu(xx - 0.19f, uc + 0.34f, xx, uc, xx + 0.19f, uc + 0.34f, xx + 0.19f, 0.86f, xx - 0.19f, 0.86f);
                        Kalem(koyu, 0.07f);
                        Hat(xx - 0.19f, 0.52f, xx + 0.19f, 0.52f);
                    }
                    break;
                case SimgeTuru.Yildiz8:
                    Kalem(ana, 0.1f);
                    // A diamond and an axis-aligned square, overlapped to give an eight-pointed
                    // outline, with a dark inner diamond and a light centre dot.
                    Dolu(0f, -0.92f, 0.92f, 0f, 0f, 0.92f, -0.92f, 0f);
                    Dolu(-0.65f, -0.65f, 0.65f, -0.65f, 0.65f, 0.65f, -0.65f, 0.65f);
                    Kalem(koyu, 0.08f);
                    Dolu(0f, -0.36f, 0.36f, 0f, 0f, 0.36f, -0.36f, 0f);
                    Kalem(acik, 0.08f);
                    Daire(0f, 0f, 0.12f, true);
                    break;
                case SimgeTuru.Hediye:
                    Kalem(ana, 0.1f);
                    // Box and lid as two rectangles, a light vertical ribbon, and two closed loops
                    // for the bow that meet at (0, -0.5).
                    Dolu(-0.74f, -0.1f, 0.74f, -0.1f, 0.74f, 0.88f, -0.74f, 0.88f);
                    Dolu(-0.88f, -0.46f, 0.88f, -0.46f, 0.88f, -0.14f, -0.88f, -0.14f);
                    Kalem(acik, 0.15f);
                    Hat(0f, -0.46f, 0f, 0.88f);
                    Kalem(acik, 0.1f);
                    Hat(0f, -0.5f, -0.42f, -0.9f, -0.56f, -0.58f, 0f, -0.5f);
                    Hat(0f, -0.5f, 0.42f, -0.9f, 0.56f, -0.58f, 0f, -0.5f);
                    break;
                case SimgeTuru.Cekic:
                    Kalem(ana, 0.16f);
                    // Handle stroke from the lower left, then a light head polygon across the
                    // handle's upper end.
                    Hat(-0.74f, 0.8f, 0.14f, -0.08f);
                    Kalem(acik, 0.1f);
                    Dolu(-0.16f, -0.62f, 0.26f, -0.96f, 0.92f, -0.3f, 0.5f, 0.04f);
                    break;
                case SimgeTuru.Girdap:
                    // Rings of radius 0.3, 0.58 and 0.86, each spanning 220 degrees and starting
                    // 120 degrees further round than the previous one. The innermost ring uses the
                    // light tone.
                    for (int i = 0; i < 3; i++)
                    {
                        Kalem(i == 0 ? acik : ana, 0.13f);
                        Yay(0f, 0f, 0.3f + i * 0.28f, i * 120, i * 120 + 220);
                    }
                    Kalem(Color.white, 0.06f);
                    Daire(0f, 0f, 0.1f, true);
                    break;
                case SimgeTuru.Degistir:
                    Kalem(ana, 0.14f);
                    // Two opposite arcs, each with a filled triangular arrowhead at one end.
                    Yay(0f, 0f, 0.62f, 200f, 330f);
                    Yay(0f, 0f, 0.62f, 20f, 150f);
                    Dolu(0.36f, -0.66f, 0.86f, -0.46f, 0.5f, -0.1f);
                    Dolu(-0.36f, 0.66f, -0.86f, 0.46f, -0.5f, 0.1f);
                    break;
                case SimgeTuru.Kilit:
                    Kalem(ana, 0.14f);
                    // Shackle: the arc from 180 to 360 degrees is the upper half circle because y
                    // grows downward, and two straight legs continue it down to the body.
                    Yay(0f, -0.26f, 0.38f, 180f, 360f);
                    Hat(-0.38f, -0.26f, -0.38f, 0f);
                    Hat(0.38f, -0.26f, 0.38f, 0f);
                    Kalem(ana, 0.1f);
                    Dolu(-0.6f, -0.02f, 0.6f, -0.02f, 0.6f, 0.86f, -0.6f, 0.86f);
                    Kalem(koyu, 0.1f);
                    Daire(0f, 0.38f, 0.13f, true);
                    break;
                case SimgeTuru.Tik:
                    Kalem(ana, 0.2f);
                    // Check mark as a single three-point stroke.
                    Hat(-0.7f, 0.05f, -0.22f, 0.55f, 0.74f, -0.52f);
                    break;
                case SimgeTuru.OkYukari:
                    Kalem(ana, 0.1f);
                    Dolu(0f, -0.8f, 0.8f, 0.62f, -0.8f, 0.62f);
                    break;
                case SimgeTuru.OkAsagi:
                    Kalem(ana, 0.1f);
                    Dolu(0f, 0.8f, 0.8f, -0.62f, -0.8f, -0.62f);
                    break;
                case SimgeTuru.Hasar:
                    Kalem(ana, 0.1f);
                    // Six-point star with inner radius 0.36 and a light centre dot.
                    Yildiz(0f, 0f, 0.94f, 0.36f, 6, -90f);
                    Kalem(acik, 0.1f);
                    Daire(0f, 0f, 0.16f, true);
                    break;
                case SimgeTuru.Hiz:
                    Kalem(ana, 0.17f);
                    // Two chevrons pointing right, the second in the light tone.
                    Hat(-0.74f, -0.6f, -0.14f, 0f, -0.74f, 0.6f);
                    Kalem(acik, 0.17f);
                    Hat(0.02f, -0.6f, 0.62f, 0f, 0.02f, 0.6f);
                    break;
                case SimgeTuru.Menzil:
                    Kalem(acik, 0.1f);
                    // Light source dot at (-0.62, 0.62) with three quarter-arcs of growing radius
                    // fanning up and to the right from it; the largest arc (1.5) is trimmed to
                    // 275–355 degrees.
                    Daire(-0.62f, 0.62f, 0.15f, true);
                    Kalem(ana, 0.12f);
                    Yay(-0.62f, 0.62f, 0.6f, 270f, 360f);
                    Yay(-0.62f, 0.62f, 1.05f, 270f, 360f);
                    Yay(-0.62f, 0.62f, 1.5f, 275f, 355f);
                    break;
                case SimgeTuru.Govde:
                    Kalem(ana, 0.12f);
                    _p.BeginPath();
                    for (int i = 0; i < 6; i++)
                    {
                        // Hexagon with its first vertex at -90 degrees, which is straight up
                        // because y grows downward, stroked around a light filled inner hexagon.
                        float aci = (i * 60 - 90) * Mathf.Deg2Rad;
                        Vector2 nokta = V(Mathf.Cos(aci) * 0.9f, Mathf.Sin(aci) * 0.9f);
                        if (i == 0)
                        {
                            _p.MoveTo(nokta);
                        }
                        else
                        {
                            _p.LineTo(nokta);
                        }
                    }
                    _p.ClosePath();
                    _p.Stroke();
                    Kalem(acik, 0.1f);
                    Dolu(0f, -0.46f, 0.4f, -0.23f, 0.4f, 0.23f, 0f, 0.46f, -0.4f, 0.23f, -0.4f, -0.23f);
                    break;
                case SimgeTuru.Sure:
                    Kalem(ana, 0.12f);
                    // Clock face ring with two light hands that meet at the centre.
                    Daire(0f, 0f, 0.84f, false);
                    Kalem(acik, 0.13f);
                    Hat(0f, -0.48f, 0f, 0f, 0.36f, 0.22f);
                    break;
                case SimgeTuru.Sezon:
                    Kalem(ana, 0.1f);
                    // Banner shape with a notch at the bottom centre and a light four-point star
                    // near the top.
                    Dolu(-0.56f, -0.9f, 0.56f, -0.9f, 0.56f, 0.9f, 0f, 0.5f, -0.56f, 0.9f);
                    Kalem(acik, 0.08f);
                    Yildiz(0f, -0.26f, 0.36f, 0.14f, 4, -90f);
                    break;
                case SimgeTuru.Damla:
                    Kalem(ana, 0.1f);
                    _p.BeginPath();
                    _p.MoveTo(V(0f, -0.92f));
                    // Three cubic segments trace a closed drop from the top point; a light arc
                    // near the bottom marks the shine.
                    _p.BezierCurveTo(V(0.3f, -0.4f), V(0.72f, 0f), V(0.62f, 0.4f));
                    _p.BezierCurveTo(V(0.5f, 0.95f), V(-0.5f, 0.95f), V(-0.62f, 0.4f));
                    _p.BezierCurveTo(V(-0.72f, 0f), V(-0.3f, -0.4f), V(0f, -0.92f));
                    _p.ClosePath();
                    _p.Fill(FillRule.NonZero);
                    Kalem(acik, 0.09f);
                    Yay(0f, 0.32f, 0.36f, 20f, 100f);
                    break;
                case SimgeTuru.Carpi:
                    Kalem(ana, 0.18f);
                    // Two crossing diagonal strokes; the plus sign below uses the axis strokes the
                    // same way.
                    Hat(-0.6f, -0.6f, 0.6f, 0.6f);
                    Hat(0.6f, -0.6f, -0.6f, 0.6f);
                    break;
                case SimgeTuru.Arti:
                    Kalem(ana, 0.2f);
                    Hat(-0.66f, 0f, 0.66f, 0f);
                    Hat(0f, -0.66f, 0f, 0.66f);
                    break;
                case SimgeTuru.Baglanti:
                    Kalem(ana, 0.15f);
                    Yay(-0.42f, 0.42f, 0.4f, 45f, 315f);
                    // The second link's arc runs from 225 to 495 degrees, which is the same
                    // 270-degree sweep as 45 to 315 turned by 180 degrees, so the two links mirror
                    // each other.
                    Yay(0.42f, -0.42f, 0.4f, 225f, 495f);
                    Kalem(acik, 0.09f);
                    Hat(-0.2f, -0.52f, -0.34f, -0.86f);
                    Hat(-0.52f, -0.2f, -0.86f, -0.34f);
                    Hat(0.2f, 0.52f, 0.34f, 0.86f);
                    Hat(0.52f, 0.2f, 0.86f, 0.34f);
                    break;
                case SimgeTuru.Depo:
                    Kalem(ana, 0.11f);
                    // Outline of a box seen from a corner, with light strokes marking the top
                    // edges and the front vertical edge.
                    Cevre(-0.8f, -0.3f, 0f, -0.8f, 0.8f, -0.3f, 0.8f, 0.5f, 0f, 0.92f, -0.8f, 0.5f);
                    Kalem(acik, 0.09f);
                    Hat(-0.8f, -0.3f, 0f, 0.14f, 0.8f, -0.3f);
                    Hat(0f, 0.14f, 0f, 0.92f);
                    break;
            }
            // The painter belongs to this generation context, so the field is cleared once drawing
            // ends.
            _p = null;
        }
    }
}
