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

namespace Rhino.Geometry.Collections
{
    public class MeshFaceList : IEnumerable<MeshFace>
    {
        public IEnumerator<MeshFace> GetEnumerator() => throw new NotImplementedException();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public Mesh ExtractFaces(IEnumerable<int> p0) => throw new NotImplementedException();
        public MeshFace this[int index] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Point3d GetFaceCenter(int p0) => throw new NotImplementedException();
        public int Count { get; set; }
        public int CullDegenerateFaces() => throw new NotImplementedException();
    }
}
