// Part of the stand-in for the Rhino host: a document: its settings, tables and objects; the active one, and its life (new, open, save, close).
using System;
using System.Collections.Generic;
using System.IO;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Render;

namespace Rhino
{
    public class RhinoDoc : IDisposable
    {
        static readonly List<RhinoDoc> _openDocuments = new List<RhinoDoc>();
        static uint _lastSerialNumber;
        double _angleToleranceRadians = RhinoMath.ToRadians(1);

        /// <summary>An empty document that belongs to no one yet (not open, not active, no events).</summary>
        internal RhinoDoc()
        {
            RuntimeSerialNumber = ++_lastSerialNumber;
            Layers = new LayerTable(this);
            Linetypes = new LinetypeTable(this);
            DimStyles = new DimStyleTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
            Materials = new MaterialTable(this);
            RenderMaterials = new RenderMaterialTable(this);
            Objects = new ObjectTable(this);
            Views = new ViewTable(this);
        }

        public static RhinoDoc ActiveDoc { get; private set; }

        public DimStyleTable DimStyles { get; }
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public LayerTable Layers { get; }
        public LinetypeTable Linetypes { get; }
        public MaterialTable Materials { get; }
        public ObjectTable Objects { get; }
        public RenderMaterialTable RenderMaterials { get; }
        public ViewTable Views { get; }
        /// <summary>The document's hatch patterns (nothing asks the document for them; they are saved with it).</summary>
        internal List<HatchPattern> HatchPatterns { get; } = new List<HatchPattern>();

        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
        public UnitSystem PageUnitSystem { get; set; } = UnitSystem.Millimeters;
        public double ModelAbsoluteTolerance { get; set; } = 0.01;
        public double PageAbsoluteTolerance { get; set; } = 0.01;
        public double ModelAngleToleranceRadians { get => _angleToleranceRadians; set => _angleToleranceRadians = value; }
        public double ModelAngleToleranceDegrees { get => RhinoMath.ToDegrees(_angleToleranceRadians); set => _angleToleranceRadians = RhinoMath.ToRadians(value); }
        /// <summary>The file the document was opened from or last saved to; null for a new document.</summary>
        public string Path { get; internal set; }
        public uint RuntimeSerialNumber { get; }

        public static event EventHandler<DocumentEventArgs> CloseDocument;
        public static event EventHandler<DocumentEventArgs> NewDocument;
        public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;

        /// <summary>The starting contents of a new document: the "Default" layer (current), a default style, a solid pattern.</summary>
        void AddDefaults()
        {
            Layers.Add(new Layer { Name = "Default" });
            Layers.SetCurrent(0);
            DimStyles.Add(new DimensionStyle { Name = "Default" }, false);
            DimStyles.SetCurrent(0, true);
            HatchPatterns.Add(new HatchPattern { Name = "Solid", Id = Guid.NewGuid(), Index = 0 });
        }

        /// <summary>The host's new document: millimetres, tolerance 0.01, the defaults; it becomes active and NewDocument is raised.</summary>
        internal static RhinoDoc CreateNew()
        {
            var doc = new RhinoDoc();
            doc.AddDefaults();
            _openDocuments.Add(doc);
            ActiveDoc = doc;
            NewDocument?.Invoke(doc, new DocumentEventArgs { Doc = doc });
            return doc;
        }

        /// <summary>A document for work out of sight: not active, no events; the template's contents when one is given.</summary>
        public static RhinoDoc CreateHeadless(string templateFileName)
        {
            var doc = new RhinoDoc();
            if (string.IsNullOrEmpty(templateFileName)) doc.AddDefaults();
            else using (var stream = File.OpenRead(templateFileName)) DocumentArchive.Read(doc, stream);
            _openDocuments.Add(doc);
            return doc;
        }

        /// <summary>Raises CloseDocument; the document is then no longer open (nor active).</summary>
        internal void Close()
        {
            CloseDocument?.Invoke(this, new DocumentEventArgs { Doc = this });
            _openDocuments.Remove(this);
            if (ActiveDoc == this) ActiveDoc = null;
        }

        /// <summary>
        /// Reads a file written by Write3dmFile into a new active document (the active one is closed first), hands
        /// each loaded plug-in its data, then raises EndOpenDocument. A file that cannot be read throws before anything closes.
        /// </summary>
        internal static RhinoDoc OpenFile(string path)
        {
            var doc = new RhinoDoc();
            List<DocumentArchive.PlugInData> plugInData;
            using (var stream = File.OpenRead(path)) plugInData = DocumentArchive.Read(doc, stream);
            ActiveDoc?.Close();
            doc.Path = path;
            _openDocuments.Add(doc);
            ActiveDoc = doc;
            DocumentArchive.HandToPlugIns(doc, plugInData);
            EndOpenDocument?.Invoke(doc, new DocumentOpenEventArgs { Doc = doc });
            return doc;
        }

        public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber) => _openDocuments.Find(d => d.RuntimeSerialNumber == serialNumber);

        /// <summary>Writes the document and the loaded plug-ins' data; false when the file cannot be written.</summary>
        public bool Write3dmFile(string path, FileWriteOptions options)
        {
            var bytes = DocumentArchive.Write(this, options ?? new FileWriteOptions());
            try { File.WriteAllBytes(path, bytes); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException) { return false; }
            return true;
        }

        /// <summary>Attributes of a new object: the current layer, material from the layer.</summary>
        public ObjectAttributes CreateDefaultAttributes() => new ObjectAttributes { LayerIndex = Layers.CurrentLayerIndex };

        public MeshingParameters GetMeshingParameters(MeshingParameterStyle style) => MeshingParameters.Default;

        /// <summary>The render material of the document material with this index, or null.</summary>
        internal RenderMaterial RenderMaterialOfMaterial(int materialIndex)
        {
            var material = Materials.At(materialIndex);
            return material == null ? null : RenderMaterials.FindId(material.RenderMaterialInstanceId);
        }

        /// <summary>A headless document is no longer open once disposed.</summary>
        public void Dispose()
        {
            if (ActiveDoc != this) _openDocuments.Remove(this);
        }
    }
}
