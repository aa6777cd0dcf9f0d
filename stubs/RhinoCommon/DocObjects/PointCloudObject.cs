// Part of the stand-in for the Rhino host: a point cloud object.

namespace Rhino.DocObjects
{
    public class PointCloudObject : RhinoObject
    {
        internal PointCloudObject() { }
        public override ObjectType ObjectType => ObjectType.PointSet;
    }
}
