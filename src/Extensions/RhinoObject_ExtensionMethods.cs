/*
 * Stores a vertical offset for each object in its user dictionary under one fixed key, and reads
 * it back as 0 when the key is absent.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;

namespace TELSAZO.Grade.Extensions
{
    public static class RhinoObject_ExtensionMethods
    {
        public static double GetOffsetZ(this RhinoObject obj)
        {
            return obj.Attributes.UserDictionary.GetDouble("telsazo.grade.offset_z", 0.0);
        }

        public static void SetOffsetZ(this RhinoObject obj, double offset)
        {
            if (obj == null) return;
            if (obj.Attributes == null) return;

            // A zero offset removes the key instead of storing it, so an absent key and zero mean
            // the same thing.
            if (offset == 0.0)
                obj.Attributes.UserDictionary.Remove("telsazo.grade.offset_z");
            else
                obj.Attributes.UserDictionary.Set("telsazo.grade.offset_z", offset);
        }
    }
}
