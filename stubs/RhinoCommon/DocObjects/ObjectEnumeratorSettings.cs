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
    public class ObjectEnumeratorSettings
    {
        public ObjectEnumeratorSettings() { }
        public ObjectType ObjectTypeFilter { get; set; }
        public bool ActiveObjects { get; set; }
        public bool DeletedObjects { get; set; }
        public bool HiddenObjects { get; set; }
        public bool IdefObjects { get; set; }
        public bool LockedObjects { get; set; }
        public bool ReferenceObjects { get; set; }
        public bool VisibleFilter { get; set; }
        public int LayerIndexFilter { get; set; }
    }
}
