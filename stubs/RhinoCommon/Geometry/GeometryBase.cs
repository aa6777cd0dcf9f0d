// Part of the stand-in for the Rhino host.
using System.Collections.Generic;
using Rhino.Runtime;

namespace Rhino.Geometry
{
    /// <summary>Geometry; every kind copies itself and moves its own points.</summary>
    public abstract class GeometryBase : CommonObject
    {
        Dictionary<string, string> _userStrings = new Dictionary<string, string>();

        /// <summary>A member-wise copy with its own lists: each kind copies what it holds.</summary>
        public virtual GeometryBase Duplicate()
        {
            var copy = (GeometryBase)MemberwiseClone();
            copy._userStrings = new Dictionary<string, string>(_userStrings);
            copy.CopyUserDataFrom(this);
            copy.CopyInto();
            return copy;
        }

        /// <summary>Called on a fresh member-wise copy to give it its own mutable state.</summary>
        private protected virtual void CopyInto() { }

        /// <summary>Applies a transform to every point the geometry holds.</summary>
        private protected abstract void ApplyTransform(Transform xform);

        /// <summary>Every point the geometry holds, for its bounding box.</summary>
        private protected virtual IEnumerable<Point3d> BoxPoints() => System.Array.Empty<Point3d>();

        public bool Transform(Transform xform) { ApplyTransform(xform); return true; }
        public bool Translate(double x, double y, double z) => Transform(Geometry.Transform.Translation(new Vector3d(x, y, z)));
        public bool Translate(Vector3d v) => Transform(Geometry.Transform.Translation(v));
        public BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(BoxPoints());

        public bool SetUserString(string key, string value)
        {
            if (value == null) _userStrings.Remove(key); else _userStrings[key] = value;
            return true;
        }
        internal IReadOnlyDictionary<string, string> UserStrings => _userStrings;
    }
}
