// Part of the stand-in for the Rhino host: the host's own typed commands for documents (layers, simple input geometry, selection, files, listing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;

namespace Rhino.Host
{
    public static partial class RhinoHost
    {
        /// <summary>
        /// <c>Layer &lt;path&gt; [Material=&lt;name&gt;]</c>: makes the layer with this "::" path current, creating it and its
        /// parents. <c>Material=&lt;name&gt;</c> (before or right after the path) gives the layer the document's render
        /// material of that name, made when there is none.
        /// </summary>
        [HostCommand("Layer")]
        internal static Result Layer(RhinoDoc doc, RunMode mode)
        {
            const string materialOption = "Material=";
            string materialName = null, path;
            var gs = new GetString();
            gs.SetCommandPrompt("Layer to make current ( Material=<name> )");
            while (true)
            {
                if (gs.GetLiteralString() != GetResult.String) return gs.CommandResult();
                path = gs.StringResult().Trim();
                if (!path.StartsWith(materialOption, StringComparison.OrdinalIgnoreCase)) break;
                materialName = path.Substring(materialOption.Length);
            }
            var next = ScriptInput.Peek();
            if (next != null && next.StartsWith(materialOption, StringComparison.OrdinalIgnoreCase))
                materialName = ScriptInput.Next().Substring(materialOption.Length);
            if (path.Length == 0) return Result.Failure;

            var layer = doc.Layers.FindOrAddPath(path);
            if (layer == null) return Result.Failure;
            if (!string.IsNullOrEmpty(materialName))
            {
                var material = doc.RenderMaterials.FirstOrDefault(m => !m.IsReference() && m.Name == materialName);
                if (material == null)
                {
                    material = new RenderMaterial(materialName);
                    doc.RenderMaterials.Add(material);
                }
                layer.RenderMaterial = material;
            }
            doc.Layers.SetCurrent(layer.Index);
            RhinoApp.WriteLine("Current layer: " + layer.FullPath + (layer.RenderMaterial != null ? " (material " + layer.RenderMaterial.Name + ")" : ""));
            return Result.Success;
        }

        static bool GetOnePoint(string prompt, out Point3d point)
        {
            var gp = new GetPoint();
            gp.SetCommandPrompt(prompt);
            bool ok = gp.Get() == GetResult.Point;
            point = ok ? gp.Point() : Point3d.Unset;
            return ok;
        }

        static Result Added(RhinoDoc doc, Guid id, string what)
        {
            if (id == Guid.Empty) return Result.Failure;
            RhinoApp.WriteLine(what + " added: #" + doc.Objects.FindId(id).RuntimeSerialNumber);
            return Result.Success;
        }

        static Point NewPoint(Point3d location) => new Point(location);

        static Mesh OneFaceMesh(List<Point3d> corners)
        {
            var mesh = new Mesh();
            foreach (var c in corners) mesh.Vertices.Add(c.X, c.Y, c.Z);
            if (corners.Count == 4) mesh.Faces.AddFace(0, 1, 2, 3); else mesh.Faces.AddFace(0, 1, 2);
            return mesh;
        }

        /// <summary><c>Point &lt;point&gt;</c>: a point object.</summary>
        [HostCommand("Point")]
        internal static Result PointCommand(RhinoDoc doc, RunMode mode)
        {
            if (!GetOnePoint("Location of point object", out var p)) return Result.Cancel;
            return Added(doc, doc.Objects.Add(NewPoint(p)), "Point");
        }

        /// <summary><c>Line &lt;start&gt; &lt;end&gt;</c>: a line.</summary>
        [HostCommand("Line")]
        internal static Result LineCommand(RhinoDoc doc, RunMode mode)
        {
            if (!GetOnePoint("Start of line", out var a) || !GetOnePoint("End of line", out var b)) return Result.Cancel;
            return Added(doc, doc.Objects.AddLine(new Line(a, b)), "Line");
        }

        /// <summary><c>Polyline &lt;point&gt; &lt;point&gt;... Enter</c> (or <c>Close</c> instead of Enter): a polyline.</summary>
        [HostCommand("Polyline")]
        internal static Result PolylineCommand(RhinoDoc doc, RunMode mode)
        {
            if (!GetOnePoint("Start of polyline", out var start)) return Result.Cancel;
            var points = new List<Point3d> { start };
            while (true)
            {
                var gp = new GetPoint();
                gp.SetCommandPrompt("Next point of polyline. Press Enter when done");
                gp.AcceptNothing(true);
                // Close is the only option offered; Rhino's Polyline command also has others, such
                // as Undo and Length.
                int close = points.Count >= 3 ? gp.AddOption("Close") : -1;
                var got = gp.Get();
                if (got == GetResult.Point) { points.Add(gp.Point()); continue; }
                if (got == GetResult.Option && gp.Option()?.Index == close) { points.Add(start); break; }
                if (got == GetResult.Nothing) break;
                return Result.Cancel;
            }
            if (points.Count < 2) return Result.Failure;
            return Added(doc, doc.Objects.AddPolyline(points), "Polyline");
        }

        /// <summary><c>3DFace &lt;p1&gt; &lt;p2&gt; &lt;p3&gt; (&lt;p4&gt; | Enter)</c>: a mesh of one triangle or quad.</summary>
        [HostCommand("3DFace")]
        internal static Result Face3D(RhinoDoc doc, RunMode mode)
        {
            var corners = new List<Point3d>();
            for (int i = 0; i < 3; i++)
            {
                if (!GetOnePoint("Corner " + (i + 1) + " of face", out var p)) return Result.Cancel;
                corners.Add(p);
            }
            var gp = new GetPoint();
            gp.SetCommandPrompt("Corner 4 of face. Press Enter for a triangle");
            gp.AcceptNothing(true);
            var got = gp.Get();
            if (got == GetResult.Point) corners.Add(gp.Point());
            else if (got != GetResult.Nothing) return Result.Cancel;
            return Added(doc, doc.Objects.AddMesh(OneFaceMesh(corners), null), "Face");
        }

        /// <summary><c>Hatch &lt;curve&gt;... Enter</c>: hatches on the current layer bounded by the picked closed curves, one per outer loop with its holes.</summary>
        [HostCommand("Hatch")]
        internal static Result HatchCommand(RhinoDoc doc, RunMode mode)
        {
            // Only the curves are asked for; Rhino's Hatch command also takes a pattern, scale and
            // rotation, which this command gets no input for.
            var go = new GetObject();
            go.SetCommandPrompt("Select closed curves to hatch. Press Enter when done");
            go.GeometryFilter = ObjectType.Curve;
            if (go.GetMultiple(1, 0) != GetResult.Object) return go.CommandResult();
            var curves = go.Objects().Select(o => o.Curve()).Where(c => c != null && c.IsClosed).ToList();
            var hatches = Hatch.Create(curves);
            if (hatches.Length == 0)
            {
                RhinoApp.WriteLine("No closed curves to hatch.");
                return Result.Failure;
            }
            foreach (var hatch in hatches)
                if (Added(doc, doc.Objects.Add(hatch), "Hatch") != Result.Success) return Result.Failure;
            return Result.Success;
        }

        [HostCommand("SelAll")]
        internal static Result SelAll(RhinoDoc doc, RunMode mode)
        {
            int n = doc.Objects.Count(o => o.Select(true) > 0);
            RhinoApp.WriteLine(n + " objects selected.");
            return Result.Success;
        }

        [HostCommand("SelNone")]
        internal static Result SelNone(RhinoDoc doc, RunMode mode)
        {
            foreach (var o in doc.Objects) o.Select(false);
            return Result.Success;
        }

        /// <summary><c>Save &lt;path&gt;</c>: writes the document (and the plug-ins' data); the document's path becomes it.</summary>
        [HostCommand("Save")]
        internal static Result Save(RhinoDoc doc, RunMode mode)
        {
            // A path is always asked for, even when the document already has one, unlike Rhino's
            // Save, which writes to the document's own path without asking once it has been saved.
            var gs = new GetString();
            gs.SetCommandPrompt("File to save");
            if (gs.GetLiteralString() != GetResult.String) return gs.CommandResult();
            var path = gs.StringResult();
            if (!doc.Write3dmFile(path, new FileWriteOptions()))
            {
                RhinoApp.WriteLine("Cannot save " + path);
                return Result.Failure;
            }
            doc.Path = path;
            RhinoApp.WriteLine("Saved " + path);
            return Result.Success;
        }

        /// <summary><c>Open &lt;path&gt;</c>: closes the document and opens the file in a new one.</summary>
        [HostCommand("Open")]
        internal static Result Open(RhinoDoc doc, RunMode mode)
        {
            var gs = new GetString();
            gs.SetCommandPrompt("File to open");
            if (gs.GetLiteralString() != GetResult.String) return gs.CommandResult();
            var path = gs.StringResult();
            try { RhinoDoc.OpenFile(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                RhinoApp.WriteLine("Cannot open " + path + ": " + e.Message);
                return Result.Failure;
            }
            RhinoApp.WriteLine("Opened " + path);
            return Result.Success;
        }

        /// <summary><c>List</c>: one line per object: serial, id, type, layer, geometry, render material, user-dictionary keys (a block's objects below it).</summary>
        [HostCommand("List")]
        internal static Result List(RhinoDoc doc, RunMode mode)
        {
            // Every object is listed without a selection prompt, unlike Rhino's List command,
            // which asks for objects and writes a detailed report of several lines for each.
            foreach (var o in doc.Objects)
            {
                var keys = o.Attributes.UserDictionary.Keys.ToList();
                var material = o.Attributes.RenderMaterial;
                RhinoApp.WriteLine("#" + o.RuntimeSerialNumber + " " + o.Id + " " + o.ObjectType + " layer=" + o.Layer?.FullPath + " " + Summary(o)
                                   + (material != null ? " material=" + material.Name : "") + (keys.Count > 0 ? " keys=" + string.Join(",", keys) : ""));
                // a block instance: then its definition's objects, indented
                foreach (var id in (o as InstanceObject)?.InstanceDefinition?.GetObjectIds() ?? new Guid[0])
                    if (doc.Objects.FindId(id) is RhinoObject d) RhinoApp.WriteLine("    " + d.ObjectType + " layer=" + d.Layer?.FullPath + " " + Summary(d));
            }
            return Result.Success;
        }

        static string Num(double v) => (Math.Round(v, 6) + 0.0).ToString("0.######", CultureInfo.InvariantCulture);
        static string Pt(Point3d p) => Num(p.X) + "," + Num(p.Y) + "," + Num(p.Z);
        static string Box(GeometryBase g) { var b = g.GetBoundingBox(true); return "box=" + Pt(b.Min) + ".." + Pt(b.Max); }
        static string Quote(string text) => "\"" + (text ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";

        static string Summary(RhinoObject o)
        {
            switch (o.Geometry)
            {
                case Curve c: return "curve " + string.Join(" ", c.Vertices.Select(Pt));
                case Mesh m: return "mesh vertices=" + m.Vertices.Count + " faces=" + m.Faces.Count + " " + Box(m);
                case Point p: return "point " + Pt(p.Location);
                case TextDot d: return "dot " + Quote(d.Text) + " at " + Pt(d.Point);
                case Leader l: return "leader " + Quote(l.PlainText) + " at " + Pt(l.Points3D.FirstOrDefault());
                case LinearDimension d:
                    d.Get3dPoints(out _, out _, out _, out _, out _, out var textPoint);
                    return "dimension " + Quote(d.PlainText) + " at " + Pt(textPoint);
                case TextEntity t: return "text " + Quote(t.PlainText) + " at " + Pt(t.Plane.Origin);
                case Hatch h: return "hatch loops=" + (h.Get3dCurves(true).Length + h.Get3dCurves(false).Length) + " area=" + Num(h.Area);
                case InstanceReferenceGeometry r:
                    return "block " + Quote((o as InstanceObject)?.InstanceDefinition?.Name) + " at " + Pt(r.Xform * Point3d.Origin);
                default: return o.Geometry.GetType().Name.ToLowerInvariant() + " " + Box(o.Geometry);
            }
        }
    }
}
