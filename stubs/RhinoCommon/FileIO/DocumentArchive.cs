// Part of the stand-in for the Rhino host: the document file, in the stand-in's own archive format (not openNURBS).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Host;
using Rhino.Render;
using Rhino.Runtime;

namespace Rhino.FileIO
{
    /// <summary>
    /// Writes and reads a whole document: a header, the settings, the tables (render materials, materials,
    /// linetypes, hatch patterns, layers, dimension styles, instance definitions with their geometry), the objects,
    /// then one block of data per plug-in. Each part is a plain sequence of values through BinaryArchiveWriter.
    /// </summary>
    internal static partial class DocumentArchive
    {
        const string Magic = "Rhino stand-in document";
        const int FormatVersion = 1;

        /// <summary>A plug-in's block of document data, by the plug-in's type name.</summary>
        internal sealed class PlugInData
        {
            internal string PlugIn;
            internal byte[] Data;
        }

        /// <summary>
        /// Rhino files each plug-in's document data under the plug-in's id. This stub uses the
        /// plug-in class's full name instead, so a block whose class was renamed or moved is never
        /// handed back.
        /// </summary>
        static string PlugInName(PlugIns.PlugIn plugIn) => plugIn.GetType().FullName;

        // ---------------------------------------------------------------- writing

        internal static byte[] Write(RhinoDoc doc, FileWriteOptions options)
        {
            var stream = new MemoryStream();
            var w = new BinaryArchiveWriter(stream);
            bool userData = options.WriteUserData;
            w.WriteString(Magic);
            w.WriteInt(FormatVersion);

            w.WriteInt((int)doc.ModelUnitSystem);
            w.WriteInt((int)doc.PageUnitSystem);
            w.WriteDouble(doc.ModelAbsoluteTolerance);
            w.WriteDouble(doc.PageAbsoluteTolerance);
            w.WriteDouble(doc.ModelAngleToleranceRadians);

            w.WriteInt(doc.Materials.Count);
            // Only a material's id, name and render-material link are kept; Rhino's files also
            // keep its colours, textures and other settings.
            foreach (var m in doc.Materials)
            {
                w.WriteGuid(m.Id);
                w.WriteString(m.Name);
                w.WriteGuid(m.RenderMaterialInstanceId);
            }

            w.WriteInt(doc.RenderMaterials.Count);
            // A render material keeps only its id, name and reference flag here, where Rhino's
            // files keep its whole content and parameters.
            foreach (var rm in doc.RenderMaterials)
            {
                w.WriteGuid(rm.Id);
                w.WriteString(rm.Name);
                w.WriteBool(rm.IsReference());
            }

            w.WriteInt(doc.Linetypes.Count);
            foreach (var lt in doc.Linetypes)
            {
                w.WriteGuid(lt.Id);
                w.WriteString(lt.Name);
                w.WriteBool(lt.IsDeleted);
                w.WriteInt(lt.Segments.Count);
                // Segments are kept as bare lengths; Rhino's linetypes also mark each segment as a
                // dash or a gap.
                foreach (var s in lt.Segments) w.WriteDouble(s);
                WriteUserDictionary(w, lt, userData);
            }

            w.WriteInt(doc.HatchPatterns.Count);
            foreach (var hp in doc.HatchPatterns)
            {
                w.WriteGuid(hp.Id);
                w.WriteString(hp.Name);
                w.WriteBool(hp.IsDeleted);
                WriteUserDictionary(w, hp, userData);
            }

            w.WriteInt(doc.Layers.Count);
            foreach (var l in doc.Layers)
            {
                w.WriteGuid(l.Id);
                w.WriteString(l.Name);
                w.WriteGuid(l.ParentLayerId);
                w.WriteColor(l.Color);
                w.WriteColor(l.PlotColor);
                w.WriteDouble(l.PlotWeight);
                w.WriteInt(l.LinetypeIndex);
                w.WriteBool(l.IsVisible);
                w.WriteBool(l.IsLocked);
                w.WriteBool(l.IsDeleted);
                w.WriteBool(l.IsReference);
                w.WriteBool(l.PersistentVisibility);
                w.WriteBool(l.PersistentLocking);
                w.WriteGuid(l.RenderMaterialId);
                WriteUserDictionary(w, l, userData);
            }
            w.WriteInt(doc.Layers.CurrentLayerIndex);

            w.WriteInt(doc.DimStyles.Count);
            foreach (var style in doc.DimStyles) WriteDimensionStyle(w, style, userData);
            w.WriteInt(doc.DimStyles.CurrentIndex);

            w.WriteInt(doc.InstanceDefinitions.Count);
            foreach (var idef in doc.InstanceDefinitions)
            {
                w.WriteGuid(idef.Id);
                w.WriteString(idef.Name);
                w.WriteString(idef.Description);
                w.WriteBool(idef.IsDeleted);
                WriteUserDictionary(w, idef, userData);
                var parts = idef.ObjectIds.Select(doc.Objects.FindId).Where(o => o != null).ToList();
                w.WriteInt(parts.Count);
                foreach (var o in parts) WriteObject(w, o, userData);
            }

            var objects = doc.Objects.Where(o => !options.WriteSelectedObjectsOnly || o.IsSelected).ToList();
            w.WriteInt(objects.Count);
            foreach (var o in objects) WriteObject(w, o, userData);

            var blocks = new List<PlugInData>();
            foreach (var plugIn in RhinoHost.PlugIns)
            {
                if (!plugIn.CallShouldWriteDocument(options)) continue;
                var data = new MemoryStream();
                var pw = new BinaryArchiveWriter(data);
                plugIn.CallWriteDocument(doc, pw, options);
                pw.Flush();
                blocks.Add(new PlugInData { PlugIn = PlugInName(plugIn), Data = data.ToArray() });
            }
            w.WriteInt(blocks.Count);
            foreach (var b in blocks)
            {
                w.WriteString(b.PlugIn);
                w.WriteBytes(b.Data);
            }
            w.WriteString(Magic);
            w.Flush();
            return stream.ToArray();
        }

        static void WriteUserDictionary(BinaryArchiveWriter w, CommonObject owner, bool userData)
        {
            bool any = userData && owner.HasUserDictionary;
            w.WriteBool(any);
            if (any) w.WriteDictionary(owner.UserDictionary);
        }

        static void WriteObject(BinaryArchiveWriter w, RhinoObject o, bool userData)
        {
            w.WriteGuid(o.Id);
            w.WriteBool(o.IsHidden);
            var a = o.Attributes;
            w.WriteInt(a.LayerIndex);
            w.WriteInt(a.MaterialIndex);
            w.WriteInt((int)a.MaterialSource);
            w.WriteGuid(a.DisplayModeOverride?.Id ?? Guid.Empty);
            WriteUserDictionary(w, a, userData);
            w.WriteInt(o.TextureMappings.Count);
            foreach (var kv in o.TextureMappings)
            {
                w.WriteInt(kv.Key);
                WriteTextureMapping(w, kv.Value);
            }
            WriteGeometry(w, o.Geometry, userData);
        }

        /// <summary>The dimension style settings: its public properties that can be read and written (not Index: tables set it).</summary>
        static readonly PropertyInfo[] StyleSettings = typeof(DimensionStyle)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0 && p.Name != nameof(ModelComponent.Index))
            .ToArray();

        const byte SettingString = 1, SettingBool = 2, SettingInt = 3, SettingDouble = 4, SettingGuid = 5, SettingColor = 6, SettingEnum = 7;

        static void WriteDimensionStyle(BinaryArchiveWriter w, DimensionStyle style, bool userData)
        {
            var settings = StyleSettings.Where(p => SettingKind(p.PropertyType) != 0).ToList();
            w.WriteInt(settings.Count);
            foreach (var p in settings)
            {
                w.WriteString(p.Name);
                byte kind = SettingKind(p.PropertyType);
                w.WriteByte(kind);
                object v = p.GetValue(style);
                switch (kind)
                {
                    case SettingString: w.WriteString((string)v); break;
                    case SettingBool: w.WriteBool((bool)v); break;
                    case SettingInt: w.WriteInt((int)v); break;
                    case SettingDouble: w.WriteDouble((double)v); break;
                    case SettingGuid: w.WriteGuid((Guid)v); break;
                    case SettingColor: w.WriteColor((System.Drawing.Color)v); break;
                    case SettingEnum: w.WriteInt(Convert.ToInt32(v)); break;
                }
            }
            WriteUserDictionary(w, style, userData);
        }

        static byte SettingKind(Type t) =>
            t == typeof(string) ? SettingString : t == typeof(bool) ? SettingBool : t == typeof(int) ? SettingInt
            : t == typeof(double) ? SettingDouble : t == typeof(Guid) ? SettingGuid : t == typeof(System.Drawing.Color) ? SettingColor
            : t.IsEnum ? SettingEnum : (byte)0;

        static void WritePoints(BinaryArchiveWriter w, IReadOnlyCollection<Point3d> points)
        {
            w.WriteInt(points.Count);
            foreach (var p in points) w.WritePoint3d(p);
        }

        static void WriteAnnotation(BinaryArchiveWriter w, AnnotationBase a)
        {
            // Only the plain text is written, for leaders, dimensions and texts alike; Rhino's
            // files also keep rich-text formatting.
            w.WriteString(a.PlainText);
            w.WritePlane(a.Plane);
            w.WriteGuid(a.DimensionStyleId);
            w.WriteDouble(a.TextHeight);
        }

        /// <summary>The geometry by kind, then its user strings and user dictionary.</summary>
        static void WriteGeometry(BinaryArchiveWriter w, GeometryBase g, bool userData)
        {
            switch (g)
            {
                // A curve is kept as its class name, vertices and parameters; Rhino's files keep
                // each curve's exact definition, such as a NURBS curve's degree, weights and
                // knots.
                case Curve c:
                    w.WriteString("Curve");
                    w.WriteString(c.GetType().Name);
                    WritePoints(w, c.Vertices);
                    foreach (var t in c.Parameters) w.WriteDouble(t);
                    break;
                case TextDot d:
                    w.WriteString("TextDot");
                    w.WriteString(d.Text);
                    w.WritePoint3d(d.Point);
                    break;
                case Leader l:
                    w.WriteString("Leader");
                    WriteAnnotation(w, l);
                    WritePoints(w, l.Points3D);
                    w.WriteInt((int)l.LeaderArrowType);
                    break;
                case LinearDimension d:
                    w.WriteString("LinearDimension");
                    WriteAnnotation(w, d);
                    d.Get3dPoints(out var e1, out var e2, out _, out _, out var dimLine, out _);
                    w.WritePoint3d(e1);
                    w.WritePoint3d(e2);
                    w.WritePoint3d(dimLine);
                    w.WriteInt((int)d.ArrowheadType1);
                    w.WriteInt((int)d.ArrowheadType2);
                    w.WriteInt(d.LengthResolution);
                    w.WriteBool(d.SuppressExtension1);
                    w.WriteBool(d.SuppressExtension2);
                    w.WriteDouble(d.FixedExtensionLength);
                    w.WriteInt((int)d.ArrowFit);
                    break;
                case TextEntity t:
                    w.WriteString("Text");
                    WriteAnnotation(w, t);
                    w.WriteInt((int)t.TextHorizontalAlignment);
                    w.WriteInt((int)t.TextVerticalAlignment);
                    break;
                // Only the boundary loops are kept; Rhino's files also keep the hatch pattern and
                // its rotation, scale and base point.
                case Hatch h:
                    w.WriteString("Hatch");
                    foreach (var loops in new[] { h.Get3dCurves(true), h.Get3dCurves(false) })
                    {
                        w.WriteInt(loops.Length);
                        foreach (var loop in loops) WriteGeometry(w, loop, false);
                    }
                    break;
                case InstanceReferenceGeometry r:
                    w.WriteString("InstanceReference");
                    w.WriteGuid(r.ParentIdefId);
                    w.WriteTransform(r.Xform);
                    break;
                default:
                    if (!WriteMeshKind(w, g)) throw new NotSupportedException("The document file cannot hold " + g.GetType().Name);
                    break;
            }
            var strings = userData ? g.UserStrings : new Dictionary<string, string>();
            w.WriteInt(strings.Count);
            foreach (var kv in strings) { w.WriteString(kv.Key); w.WriteString(kv.Value); }
            WriteUserDictionary(w, g, userData);
        }

        // ---------------------------------------------------------------- reading

        /// <summary>Reads a file into an empty document; returns the plug-ins' blocks, not yet handed over. Throws on a bad file.</summary>
        internal static List<PlugInData> Read(RhinoDoc doc, Stream stream)
        {
            var r = new BinaryArchiveReader(stream);
            try { return Read(doc, r); }
            catch (EndOfStreamException e) { throw new InvalidDataException("The file ends too soon: it is not a whole document.", e); }
        }

        static List<PlugInData> Read(RhinoDoc doc, BinaryArchiveReader r)
        {
            if (r.ReadString() != Magic) throw new InvalidDataException("Not a document file of the Rhino stand-in.");
            int version = r.ReadInt();
            if (version != FormatVersion) throw new InvalidDataException("Unknown document file version " + version);

            doc.ModelUnitSystem = (UnitSystem)r.ReadInt();
            doc.PageUnitSystem = (UnitSystem)r.ReadInt();
            doc.ModelAbsoluteTolerance = r.ReadDouble();
            doc.PageAbsoluteTolerance = r.ReadDouble();
            doc.ModelAngleToleranceRadians = r.ReadDouble();

            for (int i = 0, n = r.ReadInt(); i < n; i++)
                doc.Materials.Append(new Material { Id = r.ReadGuid(), Name = r.ReadString(), RenderMaterialInstanceId = r.ReadGuid() });

            for (int i = 0, n = r.ReadInt(); i < n; i++)
            {
                var id = r.ReadGuid();
                doc.RenderMaterials.Add(new RenderMaterial(r.ReadString()) { Id = id, Reference = r.ReadBool() });
            }

            for (int i = 0, n = r.ReadInt(); i < n; i++)
            {
                var lt = new Linetype { Id = r.ReadGuid(), Name = r.ReadString(), IsDeleted = r.ReadBool() };
                for (int k = 0, m = r.ReadInt(); k < m; k++) lt.Segments.Add(r.ReadDouble());
                ReadUserDictionary(r, lt);
                doc.Linetypes.Append(lt);
            }

            for (int i = 0, n = r.ReadInt(); i < n; i++)
            {
                var hp = new HatchPattern { Id = r.ReadGuid(), Name = r.ReadString(), IsDeleted = r.ReadBool() };
                ReadUserDictionary(r, hp);
                hp.Index = doc.HatchPatterns.Count;
                doc.HatchPatterns.Add(hp);
            }

            for (int i = 0, n = r.ReadInt(); i < n; i++)
            {
                var l = new Layer
                {
                    Id = r.ReadGuid(), Name = r.ReadString(), ParentLayerId = r.ReadGuid(), Color = r.ReadColor(), PlotColor = r.ReadColor(),
                    PlotWeight = r.ReadDouble(), LinetypeIndex = r.ReadInt(), IsVisible = r.ReadBool(), IsLocked = r.ReadBool(),
                    IsDeleted = r.ReadBool(), IsReference = r.ReadBool(), PersistentVisibility = r.ReadBool(), PersistentLocking = r.ReadBool(),
                };
                var materialId = r.ReadGuid();
                ReadUserDictionary(r, l);
                l.Document = doc;
                l.FindParent = doc.Layers.FindId;
                l.RenderMaterial = doc.RenderMaterials.FindId(materialId);
                doc.Layers.Append(l);
            }
            doc.Layers.SetCurrent(r.ReadInt());

            for (int i = 0, n = r.ReadInt(); i < n; i++) doc.DimStyles.Append(ReadDimensionStyle(r));
            doc.DimStyles.SetCurrent(r.ReadInt(), true);

            for (int i = 0, n = r.ReadInt(); i < n; i++)
            {
                var idef = doc.InstanceDefinitions.AddRead(r.ReadGuid(), r.ReadString(), r.ReadString());
                idef.IsDeleted = r.ReadBool();
                ReadUserDictionary(r, idef);
                for (int k = 0, m = r.ReadInt(); k < m; k++) ReadObject(r, doc, idef);
            }

            for (int i = 0, n = r.ReadInt(); i < n; i++) ReadObject(r, doc, null);

            var blocks = new List<PlugInData>();
            for (int i = 0, n = r.ReadInt(); i < n; i++) blocks.Add(new PlugInData { PlugIn = r.ReadString(), Data = r.ReadBytes() });
            if (r.ReadString() != Magic) throw new InvalidDataException("The document file does not end as it should.");
            return blocks;
        }

        /// <summary>Hands each loaded plug-in the block it wrote (blocks of plug-ins not loaded are left).</summary>
        internal static void HandToPlugIns(RhinoDoc doc, List<PlugInData> blocks)
        {
            foreach (var b in blocks)
            {
                var plugIn = RhinoHost.PlugIns.Find(p => PlugInName(p) == b.PlugIn);
                // Every plug-in gets fresh default read options whatever the read was, where Rhino
                // tells it whether the file is being opened, imported or referenced.
                plugIn?.CallReadDocument(doc, new BinaryArchiveReader(new MemoryStream(b.Data)), new FileReadOptions());
            }
        }

        static void ReadUserDictionary(BinaryArchiveReader r, CommonObject owner)
        {
            if (!r.ReadBool()) return;
            var read = r.ReadDictionary();
            var d = owner.UserDictionary;
            d.Version = read.Version;
            d.Name = read.Name;
            foreach (var kv in read) d.SetObject(kv.Key, kv.Value);
        }

        static void ReadObject(BinaryArchiveReader r, RhinoDoc doc, InstanceDefinition idef)
        {
            var id = r.ReadGuid();
            bool hidden = r.ReadBool();
            var a = new ObjectAttributes { LayerIndex = r.ReadInt(), MaterialIndex = r.ReadInt(), MaterialSource = (ObjectMaterialSource)r.ReadInt() };
            var mode = DisplayModeDescription.GetDisplayMode(r.ReadGuid());
            if (mode != null) a.SetDisplayModeOverride(mode);
            ReadUserDictionary(r, a);
            var mappings = new Dictionary<int, TextureMapping>();
            for (int i = 0, n = r.ReadInt(); i < n; i++)
            {
                int channel = r.ReadInt();
                mappings[channel] = ReadTextureMapping(r);
            }
            var g = ReadGeometry(r, doc);
            RhinoObject o;
            if (idef != null)
            {
                doc.InstanceDefinitions.AddDefinitionObject(idef, g, a, id);
                o = doc.Objects.FindId(idef.ObjectIds[idef.ObjectIds.Count - 1]);
            }
            else o = doc.Objects.AddOwned(g, a, id, false);
            if (o == null) throw new InvalidDataException("The document file holds geometry a document cannot take.");
            o.IsHidden = hidden;
            foreach (var kv in mappings) o.SetTextureMapping(kv.Key, kv.Value);
        }

        static DimensionStyle ReadDimensionStyle(BinaryArchiveReader r)
        {
            var style = new DimensionStyle();
            for (int i = 0, n = r.ReadInt(); i < n; i++)
            {
                string name = r.ReadString();
                byte kind = r.ReadByte();
                object v;
                switch (kind)
                {
                    case SettingString: v = r.ReadString(); break;
                    case SettingBool: v = r.ReadBool(); break;
                    case SettingInt: v = r.ReadInt(); break;
                    case SettingDouble: v = r.ReadDouble(); break;
                    case SettingGuid: v = r.ReadGuid(); break;
                    case SettingColor: v = r.ReadColor(); break;
                    case SettingEnum: v = r.ReadInt(); break;
                    default: throw new InvalidDataException("Unknown dimension style setting kind " + kind);
                }
                var p = Array.Find(StyleSettings, s => s.Name == name);
                if (p != null) p.SetValue(style, kind == SettingEnum ? Enum.ToObject(p.PropertyType, v) : v);
            }
            ReadUserDictionary(r, style);
            return style;
        }

        static List<Point3d> ReadPoints(BinaryArchiveReader r)
        {
            var points = new List<Point3d>();
            for (int i = 0, n = r.ReadInt(); i < n; i++) points.Add(r.ReadPoint3d());
            return points;
        }

        /// <summary>The text, plane and style of an annotation as written, and its text height.</summary>
        sealed class AnnotationData
        {
            internal string Text;
            internal Plane Plane;
            internal Guid StyleId;
            internal double TextHeight;
            internal DimensionStyle Style;

            internal static AnnotationData Read(BinaryArchiveReader r, RhinoDoc doc)
            {
                var a = new AnnotationData { Text = r.ReadString(), Plane = r.ReadPlane(), StyleId = r.ReadGuid(), TextHeight = r.ReadDouble() };
                a.Style = doc.DimStyles.FindId(a.StyleId);
                return a;
            }

            /// <summary>
            /// Gives the annotation the style id and the text height. A setting equal to what the style gives is
            /// left to the style, so it follows the style as before.
            /// </summary>
            internal void Apply(AnnotationBase annotation)
            {
                annotation.DimensionStyleId = StyleId;
                if (annotation.TextHeight != TextHeight) annotation.TextHeight = TextHeight;
            }
        }

        static GeometryBase ReadGeometry(BinaryArchiveReader r, RhinoDoc doc)
        {
            GeometryBase g;
            string kind = r.ReadString();
            switch (kind)
            {
                case "Curve":
                {
                    string curveKind = r.ReadString();
                    var points = ReadPoints(r);
                    // An ArcCurve or any other class not listed comes back as a plain Curve; Rhino
                    // restores each curve's own class.
                    Curve c = curveKind switch
                    {
                        nameof(PolylineCurve) => new PolylineCurve(),
                        nameof(LineCurve) => new LineCurve(Point3d.Origin, Point3d.Origin),
                        nameof(PolyCurve) => new PolyCurve(),
                        nameof(NurbsCurve) => new NurbsCurve(points),
                        _ => new Curve(),
                    };
                    c.Vertices = points;
                    c.Parameters = new List<double>();
                    for (int i = 0; i < points.Count; i++) c.Parameters.Add(r.ReadDouble());
                    g = c;
                    break;
                }
                case "TextDot": g = new TextDot(r.ReadString(), r.ReadPoint3d()); break;
                case "Leader":
                {
                    var a = AnnotationData.Read(r, doc);
                    var leader = Leader.Create(a.Text, a.Plane, a.Style, ReadPoints(r).ToArray());
                    a.Apply(leader);
                    var arrow = (DimensionStyle.ArrowType)r.ReadInt();
                    if (leader.LeaderArrowType != arrow) leader.LeaderArrowType = arrow;
                    g = leader;
                    break;
                }
                case "LinearDimension":
                {
                    var a = AnnotationData.Read(r, doc);
                    // Every linear dimension comes back aligned because no dimension type is
                    // written, whereas Rhino's files tell aligned dimensions from rotated ones.
                    var dim = LinearDimension.Create(AnnotationType.Aligned, a.Style, a.Plane, a.Plane.XAxis, r.ReadPoint3d(), r.ReadPoint3d(), r.ReadPoint3d(), 0);
                    a.Apply(dim);
                    var arrow1 = (DimensionStyle.ArrowType)r.ReadInt();
                    var arrow2 = (DimensionStyle.ArrowType)r.ReadInt();
                    int resolution = r.ReadInt();
                    if (dim.ArrowheadType1 != arrow1) dim.ArrowheadType1 = arrow1;
                    if (dim.ArrowheadType2 != arrow2) dim.ArrowheadType2 = arrow2;
                    if (dim.LengthResolution != resolution) dim.LengthResolution = resolution;
                    // the measured value shows unless other text was set
                    if (dim.PlainText != a.Text) dim.PlainText = a.Text;
                    dim.SuppressExtension1 = r.ReadBool();
                    dim.SuppressExtension2 = r.ReadBool();
                    dim.FixedExtensionLength = r.ReadDouble();
                    dim.ArrowFit = (DimensionStyle.ArrowFit)r.ReadInt();
                    g = dim;
                    break;
                }
                case "Text":
                {
                    var a = AnnotationData.Read(r, doc);
                    // Word wrapping comes back off for every text because it is neither written
                    // nor read here; Rhino's files keep it.
                    var text = TextEntity.Create(a.Text, a.Plane, a.Style, false, 0, 0);
                    a.Apply(text);
                    var horizontal = (TextHorizontalAlignment)r.ReadInt();
                    var vertical = (TextVerticalAlignment)r.ReadInt();
                    if (text.TextHorizontalAlignment != horizontal) text.TextHorizontalAlignment = horizontal;
                    if (text.TextVerticalAlignment != vertical) text.TextVerticalAlignment = vertical;
                    g = text;
                    break;
                }
                case "Hatch":
                {
                    var loops = new List<Curve>[2];
                    for (int k = 0; k < 2; k++)
                    {
                        loops[k] = new List<Curve>();
                        for (int i = 0, n = r.ReadInt(); i < n; i++) loops[k].Add((Curve)ReadGeometry(r, doc));
                    }
                    g = new Hatch(loops[0], loops[1]);
                    break;
                }
                case "InstanceReference": g = new InstanceReferenceGeometry(r.ReadGuid(), r.ReadTransform()); break;
                default: g = ReadMeshKind(r, kind) ?? throw new InvalidDataException("Unknown geometry kind in the document file: " + kind); break;
            }
            for (int i = 0, n = r.ReadInt(); i < n; i++) g.SetUserString(r.ReadString(), r.ReadString());
            ReadUserDictionary(r, g);
            return g;
        }
    }
}
