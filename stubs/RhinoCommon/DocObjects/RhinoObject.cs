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

namespace Rhino.DocObjects
{
    public class RhinoObject : ModelComponent
    {
        public GeometryBase Geometry { get; set; }
        public Guid Id { get; set; }
        public Mesh[] GetMeshes(MeshType p0) => throw new NotImplementedException();
        public ObjectAttributes Attributes { get; set; }
        public ObjectType ObjectType { get; set; }
        public RhinoDoc Document { get; set; }
        public bool CommitChanges() => throw new NotImplementedException();
        public bool IsHidden { get; set; }
        public bool IsMeshable(MeshType p0) => throw new NotImplementedException();
        public bool IsReference { get; set; }
        public int CreateMeshes(MeshType p0, MeshingParameters p1, bool p2) => throw new NotImplementedException();
        public int MeshCount(MeshType p0, MeshingParameters p1) => throw new NotImplementedException();
        public int Select(bool p0) => throw new NotImplementedException();
        public int SetTextureMapping(int p0, TextureMapping p1) => throw new NotImplementedException();
    }
}
