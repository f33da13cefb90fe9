// Part of the stand-in for the Unity engine (UnityEngine.UIElements): Painter2D, the vector
// drawing API used from generateVisualContent. Nothing is drawn; the painter keeps its settings
// and counts the path commands it is given.
namespace UnityEngine.UIElements
{
    public enum ArcDirection { Clockwise }
    public enum FillRule { NonZero }
    public enum LineCap { Butt, Round }
    public enum LineJoin { Miter, Round }

    public class Painter2D
    {
        public Color fillColor { get; set; } = Color.white;
        public Color strokeColor { get; set; } = Color.black;
        public float lineWidth { get; set; } = 1f;
        public LineCap lineCap { get; set; } = LineCap.Butt;
        public LineJoin lineJoin { get; set; } = LineJoin.Miter;

        /// <summary>Path commands given so far, and how many fills and strokes were asked for.</summary>
        internal int Commands, Fills, Strokes;

        public void BeginPath() { Commands++; }
        public void ClosePath() { Commands++; }
        public void MoveTo(Vector2 pos) { Commands++; }
        public void LineTo(Vector2 pos) { Commands++; }
        public void BezierCurveTo(Vector2 p1, Vector2 p2, Vector2 p3) { Commands++; }
        public void Arc(Vector2 center, float radius, Angle startAngle, Angle endAngle, ArcDirection direction = ArcDirection.Clockwise) { Commands++; }
        public void Fill(FillRule fillRule = FillRule.NonZero) { Fills++; }
        public void Stroke() { Strokes++; }
    }
}
