/*
 * Builds decorative panel elements and picks map sector colours. KoseSusle adds four KoseSusu
 * ornaments, one per corner, and Ayrac builds a divider with height and margins. Both elements
 * draw themselves with Painter2D, ignore pointer picking and carry the "sigdirma-yok" class, so
 * text fitting never descends into them. SektorRengi uses the side's colour when a map has a side;
 * otherwise it picks a colour by region.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Miteria.Ortak;

namespace Miteria.Oyun
{
    /// Panolar için köşe süsleri, ayraç ve sektör renkleri.
    public static class Motif
    {
        public static readonly Color Altin = new Color(0.86f, 0.72f, 0.42f);
        public static readonly Color Kor = new Color(1f, 0.42f, 0.2f);

        public static void KoseSusle(VisualElement panel, Color renk, float boy = 18f)
        {
            // Indices 0 to 3 are top-left, top-right, bottom-right and bottom-left, as KoseSusu
            // positions them.
            for (int c = 0; c < 4; c++) panel.Add(new KoseSusu(c, renk, boy));
        }

        public static VisualElement Ayrac(Color renk, float yukseklik = 14f)
        {
            return new Ayrac(renk)
            {
                style = { height = yukseklik, marginTop = 4, marginBottom = 4 }
            };
        }

        public static Color SektorRengi(HaritaTanimi h)
        {
            if (h.Taraf != (byte)Taraf.Yok) return Renkler.Taraf(h.Taraf);
            switch (h.Bolge)
            {
                case Bolge.Curuf: return new Color(1f, 0.69f, 0.18f);
                case Bolge.Ates: return Kor;
                case Bolge.Derinlik: return Renkler.Karanlik;
                default: return new Color(0.75f, 0.75f, 0.85f);
            }
        }
    }

    /// Panonun köşesine açı çizgisi, basamaklı iz ve küçük bir romb.
    public sealed class KoseSusu : VisualElement
    {
        private readonly int _kose;
        private readonly Color _renk;

        public KoseSusu(int kose, Color renk, float boy)
        {
            _kose = kose; _renk = renk;
            pickingMode = PickingMode.Ignore;
            AddToClassList("sigdirma-yok");
            style.position = Position.Absolute;
            style.width = boy; style.height = boy;
            // Offset by -1 so the ornament reaches one unit past the panel's edge.
            if (kose == 0 || kose == 3) style.left = -1; else style.right = -1;
            if (kose < 2) style.top = -1; else style.bottom = -1;
            generateVisualContent += Ciz;
        }

        private void Ciz(MeshGenerationContext mgc)
        {
            Rect b = contentRect;
            float s = Mathf.Min(b.width, b.height);
            // The ornament is a square of side s, and nothing is drawn when s is under 4.
            if (s < 4f) return;
            var p = mgc.painter2D;
            p.strokeColor = _renk; p.lineWidth = 2f;
            p.lineCap = LineCap.Round; p.lineJoin = LineJoin.Round;

            // The shape is drawn for the top-left corner and mirrored: corners 1 and 2 flip x, and
            // corners 2 and 3 flip y. For corner 2 with s = 18, (1, 1) maps to (17, 17).
            System.Func<float, float, Vector2> harita = (x, y) =>
                new Vector2(_kose == 1 || _kose == 2 ? s - x : x,
                            _kose >= 2 ? s - y : y);

            p.BeginPath();
            // Two-unit angle running along both outer edges.
            p.MoveTo(harita(1, s)); p.LineTo(harita(1, 1)); p.LineTo(harita(s, 1));
            p.Stroke();

            p.lineWidth = 1.5f;
            p.BeginPath();
            // Stepped trace that goes from the side edge across and up to the top edge, turning at
            // 0.38 and 0.62 of s.
            p.MoveTo(harita(1, s * 0.62f));
            p.LineTo(harita(s * 0.38f, s * 0.62f));
            p.LineTo(harita(s * 0.38f, s * 0.38f));
            p.LineTo(harita(s * 0.62f, s * 0.38f));
            p.LineTo(harita(s * 0.62f, 1));
            p.Stroke();

            p.fillColor = _renk;
            // Filled diamond centred at 0.2 s with a half-diagonal of 0.085 s.
            Vector2 z = harita(s * 0.2f, s * 0.2f);
            float e = s * 0.085f;
            p.BeginPath();
            p.MoveTo(z + new Vector2(0, -e)); p.LineTo(z + new Vector2(e, 0));
            p.LineTo(z + new Vector2(0, e)); p.LineTo(z + new Vector2(-e, 0));
            p.ClosePath(); p.Fill();
        }
    }

    /// Ortası rombsu bölünmüş çizgi: beş romb, iki yanında çizgi.
    public sealed class Ayrac : VisualElement
    {
        private readonly Color _renk;

        public Ayrac(Color renk)
        {
            _renk = renk;
            pickingMode = PickingMode.Ignore;
            AddToClassList("sigdirma-yok");
            style.alignSelf = Align.Stretch;
            style.flexShrink = 0f;
            generateVisualContent += Ciz;
        }

        private void Ciz(MeshGenerationContext mgc)
        {
            Rect b = contentRect;
            // Nothing is drawn when the width is under 20 units.
            if (b.width < 20f) return;
            var p = mgc.painter2D;
            float oy = b.height / 2f, cx = b.width / 2f;
            // Half-diagonal of the centre diamond: 0.42 of the height but at most 7, so the
            // default height 14 gives 5.88.
            float e = Mathf.Min(b.height * 0.42f, 7f);
            p.strokeColor = new Color(_renk.r, _renk.g, _renk.b, _renk.a * 0.45f);
            p.lineWidth = 1f;
            // Side lines use 45% of the colour's alpha and stop 5.2 e from the centre. The outer
            // diamonds sit at 4.1 e with half-size 0.38 e and end at 4.48 e, which leaves a gap.
            p.BeginPath(); p.MoveTo(new Vector2(0, oy)); p.LineTo(new Vector2(cx - e * 5.2f, oy)); p.Stroke();
            p.BeginPath(); p.MoveTo(new Vector2(cx + e * 5.2f, oy)); p.LineTo(new Vector2(b.width, oy)); p.Stroke();
            p.fillColor = _renk;
            for (int i = -2; i <= 2; i++)
            {
                // Sizes shrink outward: full at the centre, then 0.62 and 0.38 of it, with centres
                // 2.05 e apart.
                float boy = i == 0 ? e : e * (Mathf.Abs(i) == 1 ? 0.62f : 0.38f);
                Vector2 m = new Vector2(cx + i * e * 2.05f, oy);
                p.BeginPath();
                p.MoveTo(m + new Vector2(0, -boy)); p.LineTo(m + new Vector2(boy, 0));
                p.LineTo(m + new Vector2(0, boy)); p.LineTo(m + new Vector2(-boy, 0));
                p.ClosePath();
                // Only the centre diamond is outlined, at full alpha; the others are filled.
                if (i == 0) { p.strokeColor = _renk; p.lineWidth = 1.5f; p.Stroke(); }
                else p.Fill();
            }
            // A dot of radius 0.28 e fills the middle of the outlined centre diamond.
            p.BeginPath(); p.Arc(new Vector2(cx, oy), e * 0.28f, Angle.Degrees(0), Angle.Degrees(360), ArcDirection.Clockwise); p.Fill();
        }
    }
}
