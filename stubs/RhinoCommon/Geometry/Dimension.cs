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

namespace Rhino.Geometry
{
    public abstract class Dimension : AnnotationBase
    {
        public DimensionStyle.ArrowType ArrowheadType1 { get; set; }
        public DimensionStyle.ArrowType ArrowheadType2 { get; set; }
        public bool SuppressExtension1 { get; set; }
        public bool SuppressExtension2 { get; set; }
        public double FixedExtensionLength { get; set; }
        public int LengthResolution { get; set; }
    }
}
