// Part of the stand-in for the Rhino host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;

namespace Rhino.Display
{
    public class DisplayPipeline
    {
        public Rectangle Measure2dText(string p0, Point2d p1, bool p2, double p3, int p4, string p5) => throw new NotImplementedException();
        public RhinoViewport Viewport { get; set; }
        public float DpiScale { get; set; }
        public void Draw2dLine(PointF p0, PointF p1, Color p2, float p3) => throw new NotImplementedException();
        public void Draw2dText(string p0, Color p1, Point2d p2, bool p3) => throw new NotImplementedException();
        public void Draw2dText(string p0, Color p1, Point2d p2, bool p3, int p4) => throw new NotImplementedException();
        public void Draw2dText(string p0, Color p1, Point2d p2, bool p3, int p4, string p5) => throw new NotImplementedException();
        public void Draw2dText(string p0, Color p1, Point3d p2, bool p3) => throw new NotImplementedException();
        public void Draw2dText(string p0, Color p1, Point3d p2, bool p3, int p4) => throw new NotImplementedException();
        public void Draw2dText(string p0, Color p1, Point3d p2, bool p3, int p4, string p5) => throw new NotImplementedException();
        public void DrawAnnotation(AnnotationBase p0, Color p1) => throw new NotImplementedException();
        public void DrawCurve(Curve p0, Color p1, int p2) => throw new NotImplementedException();
        public void DrawDirectionArrow(Point3d p0, Vector3d p1, Color p2) => throw new NotImplementedException();
        public void DrawDot(Point3d p0, string p1) => throw new NotImplementedException();
        public void DrawDot(Point3d p0, string p1, Color p2, Color p3) => throw new NotImplementedException();
        public void DrawLine(Point3d p0, Point3d p1, Color p2, int p3) => throw new NotImplementedException();
        public void DrawMeshFalseColors(Mesh p0) => throw new NotImplementedException();
        public void DrawPoint(Point3d p0, PointStyle p1, float p2, Color p3) => throw new NotImplementedException();
        public void DrawPolyline(IEnumerable<Point3d> p0, Color p1, int p2) => throw new NotImplementedException();
        public void DrawRoundedRectangle(PointF p0, float p1, float p2, float p3, Color p4, float p5, Color p6) => throw new NotImplementedException();
    }
}
