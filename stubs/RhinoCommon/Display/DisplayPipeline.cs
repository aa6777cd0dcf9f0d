// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using Rhino.Host;

namespace Rhino.Display
{
    /// <summary>
    /// Draws into a view. The stand-in has no screen: text drawn in a view is printed as
    /// "[view] text", a false-colour mesh prints how many faces it shows in each colour, and
    /// every other drawing shows nothing.
    /// </summary>
    public class DisplayPipeline
    {
        internal DisplayPipeline(RhinoViewport viewport) { Viewport = viewport; }

        public RhinoViewport Viewport { get; }
        public float DpiScale => 1;

        static void PrintText(string text)
        {
            if (!string.IsNullOrEmpty(text)) ScriptInput.Print("[view] " + text);
        }

        /// <summary>The text's box in pixels: width from its longest line, height from its lines; centred on the point or starting at it.</summary>
        public Rectangle Measure2dText(string text, Point2d definitionPoint, bool middleJustified, double rotationRadians, int height, string fontFace)
        {
            var lines = (text ?? "").Split('\n');
            int w = (int)Math.Round(lines.Max(l => l.Length) * height * AnnotationBase.CharacterWidthFactor);
            int h = height * lines.Length;
            int x = (int)Math.Round(definitionPoint.X), y = (int)Math.Round(definitionPoint.Y);
            return middleJustified ? new Rectangle(x - w / 2, y - h / 2, w, h) : new Rectangle(x, y, w, h);
        }

        public void Draw2dText(string text, Color color, Point2d screenCoordinate, bool middleJustified) => PrintText(text);
        public void Draw2dText(string text, Color color, Point2d screenCoordinate, bool middleJustified, int height) => PrintText(text);
        public void Draw2dText(string text, Color color, Point2d screenCoordinate, bool middleJustified, int height, string fontface) => PrintText(text);
        public void Draw2dText(string text, Color color, Point3d worldCoordinate, bool middleJustified) => PrintText(text);
        public void Draw2dText(string text, Color color, Point3d worldCoordinate, bool middleJustified, int height) => PrintText(text);
        public void Draw2dText(string text, Color color, Point3d worldCoordinate, bool middleJustified, int height, string fontface) => PrintText(text);
        public void DrawDot(Point3d worldPosition, string text) => PrintText(text);
        public void DrawDot(Point3d worldPosition, string text, Color dotColor, Color textColor) => PrintText(text);

        /// <summary>Prints the number of faces in each colour, in order of first appearance; a face whose corners differ counts as mixed.</summary>
        public void DrawMeshFalseColors(Mesh mesh)
        {
            var counts = new Dictionary<string, int>();
            foreach (var key in FaceColourKeys(mesh))
                counts[key] = counts.TryGetValue(key, out var n) ? n + 1 : 1;
            ScriptInput.Print("[view] false colours: " + (counts.Count == 0 ? "no faces" : string.Join(", ", counts.Select(kv => $"{kv.Value} {(kv.Value == 1 ? "face" : "faces")} {kv.Key}"))));
        }

        static IEnumerable<string> FaceColourKeys(Mesh mesh)
        {
            var colours = mesh.VertexColors;
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                var f = mesh.Faces[i];
                if (colours.Count != mesh.Vertices.Count) { yield return "uncoloured"; continue; }
                var corners = new[] { colours[f.A], colours[f.B], colours[f.C], colours[f.D] };
                yield return corners.All(c => c.ToArgb() == corners[0].ToArgb()) ? $"#{corners[0].R:X2}{corners[0].G:X2}{corners[0].B:X2}" : "mixed";
            }
        }

        public void Draw2dLine(PointF from, PointF to, Color color, float thickness) { }
        public void DrawAnnotation(AnnotationBase annotation, Color color) { }
        public void DrawCurve(Curve curve, Color color, int thickness) { }
        public void DrawDirectionArrow(Point3d location, Vector3d direction, Color color) { }
        public void DrawLine(Point3d from, Point3d to, Color color, int thickness) { }
        public void DrawPoint(Point3d point, PointStyle style, float radius, Color color) { }
        public void DrawPolyline(IEnumerable<Point3d> polyline, Color color, int thickness) { }
        public void DrawRoundedRectangle(PointF center, float pixelWidth, float pixelHeight, float cornerRadius, Color strokeColor, float strokeWidth, Color fillColor) { }
    }
}
