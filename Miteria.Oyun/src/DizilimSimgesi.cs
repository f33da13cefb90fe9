/*
 * Draws a square, non-interactive icon for a formation value. The constructor fixes the size and
 * registers `Ciz` as the element's content generator, so the shape is redrawn from the current
 * `contentRect` whenever UI Toolkit repaints the element. `Ciz` draws a white arrow for the ship
 * at the centre, then a set of small diamonds in the given colour, one for each escort position of
 * the chosen formation. The shield ring formation also gets a faint circle. All positions are
 * normalised points scaled by half the smaller side, so the icon scales with `boy`.
 */
using Miteria.Ortak;
using UnityEngine;
using UnityEngine.UIElements;

namespace Miteria.Oyun
{
    // Dizilim simgesi: Kama, Kalkan Halkası, Kuyruk ve dağınık (Yok) — temel şekiller.
    public sealed class DizilimSimgesi : VisualElement
    {
        private readonly Dizilim _d;
        private readonly Color _renk;

        public DizilimSimgesi(Dizilim d, Color renk, float boy)
        {
            _d = d; _renk = renk;
            // Ignored for picking, so clicks pass through to whatever lies underneath the icon.
            pickingMode = PickingMode.Ignore;
            // A flex shrink of zero keeps the icon square at `boy` by `boy` even in a crowded row.
            style.width = boy; style.height = boy; style.flexShrink = 0;
            generateVisualContent += Ciz;
        }

        private void Ciz(MeshGenerationContext mgc)
        {
            var r = contentRect;
            // Skips drawing while the layout is still degenerate, for example before the first
            // layout pass.
            if (r.width < 2) return;
            var p = mgc.painter2D;
            var c = new Vector2(r.width / 2f, r.height / 2f);
            // Half of the smaller side is the unit length: with `boy` 40, `olcek` is 20, so the
            // point (0.8, 0.30) lands 16 right of and 6 below the centre.
            float olcek = Mathf.Min(r.width, r.height) * 0.5f;

            p.fillColor = Color.white;
            p.BeginPath();
            // UI Toolkit's y axis points down, so the tip at negative y faces up; positive y in
            // the tables below means behind the ship.
            p.MoveTo(c + new Vector2(0, -0.34f) * olcek);
            p.LineTo(c + new Vector2(0.22f, 0.24f) * olcek);
            p.LineTo(c + new Vector2(0, 0.12f) * olcek);
            p.LineTo(c + new Vector2(-0.22f, 0.24f) * olcek);
            p.ClosePath();
            p.Fill();

            // norm koordinatlar (-1..1)
            Vector2[] o;
            switch (_d)
            {
                case Dizilim.Kama: // ikişer, dışa ve geriye kademeli
                    o = new[] {
                        new Vector2(-0.45f, -0.25f), new Vector2(0.45f, -0.25f),
                        new Vector2(-0.8f, 0.30f),   new Vector2(0.8f, 0.30f) };
                    break;
                case Dizilim.KalkanHalkasi: // gemiyi saran çember
                    o = new[] {
                        new Vector2(0.0f, -0.85f), new Vector2(0.8f, -0.2f),
                        new Vector2(0.5f, 0.7f),   new Vector2(-0.5f, 0.7f), new Vector2(-0.8f, -0.2f) };
                    break;
                case Dizilim.Kuyruk: // tam arkada dar bir küme
                    o = new[] {
                        new Vector2(-0.25f, 0.55f), new Vector2(0.25f, 0.55f),
                        new Vector2(-0.4f, 0.9f),   new Vector2(0.4f, 0.9f) };
                    break;
                // Any value without its own case, `Yok` included, gets this scattered, asymmetric
                // layout.
                default:
                    o = new[] {
                        new Vector2(-0.7f, -0.5f), new Vector2(0.75f, -0.1f),
                        new Vector2(-0.4f, 0.75f), new Vector2(0.5f, 0.7f) };
                    break;
            }

            if (_d == Dizilim.KalkanHalkasi)
            {
                p.strokeColor = new Color(_renk.r, _renk.g, _renk.b, 0.45f);
                p.lineWidth = 1.5f;
                p.BeginPath();
                // The radius of 0.85 matches the ring's top point (0, -0.85), so the circle runs
                // through the escort markers.
                p.Arc(c, 0.85f * olcek, Angle.Degrees(0), Angle.Degrees(360));
                p.Stroke();
            }
            p.fillColor = _renk;
            foreach (var go in o)
            {
                var m = c + go * olcek;
                // Diamond half-size, for example 2.6 when `olcek` is 20.
                float b = 0.13f * olcek;
                p.BeginPath();
                p.MoveTo(m + new Vector2(0, -b)); p.LineTo(m + new Vector2(b, 0));
                p.LineTo(m + new Vector2(0, b));  p.LineTo(m + new Vector2(-b, 0));
                p.ClosePath(); p.Fill();
            }
        }
    }
}
