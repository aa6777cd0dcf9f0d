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

namespace Rhino
{
    public class RhinoDoc : IDisposable
    {
        public static RhinoDoc CreateHeadless(string templateFileName) => throw new NotImplementedException();
        public void Dispose() { }
        public bool Write3dmFile(string path, FileWriteOptions options) => throw new NotImplementedException();
        public DimStyleTable DimStyles { get; set; }
        public static event EventHandler<DocumentEventArgs> CloseDocument;
        public static event EventHandler<DocumentEventArgs> NewDocument;
        public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;
        public InstanceDefinitionTable InstanceDefinitions { get; set; }
        public LayerTable Layers { get; set; }
        public LinetypeTable Linetypes { get; set; }
        public MaterialTable Materials { get; set; }
        public MeshingParameters GetMeshingParameters(MeshingParameterStyle p0) => throw new NotImplementedException();
        public ObjectAttributes CreateDefaultAttributes() => throw new NotImplementedException();
        public ObjectTable Objects { get; set; }
        public RenderMaterialTable RenderMaterials { get; set; }
        public static RhinoDoc ActiveDoc { get; set; }
        public static RhinoDoc FromRuntimeSerialNumber(uint p0) => throw new NotImplementedException();
        public UnitSystem ModelUnitSystem { get; set; }
        public UnitSystem PageUnitSystem { get; set; }
        public ViewTable Views { get; set; }
        public double ModelAbsoluteTolerance { get; set; }
        public double ModelAngleToleranceDegrees { get; set; }
        public double ModelAngleToleranceRadians { get; set; }
        public double PageAbsoluteTolerance { get; set; }
        public string Path { get; set; }
        public uint RuntimeSerialNumber { get; set; }
    }
}
