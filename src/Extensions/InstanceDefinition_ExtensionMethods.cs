/*
 * Stores and reads section settings in an instance definition's user dictionary: a section flag, a
 * target scale, start and end points, and a name. Each setter writes one key and its getter reads
 * the same key, so the key strings must match in both places. FlipSection swaps the two points by
 * using these get and set pairs.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Text;

namespace TELSAZO.Grade.Extensions
{
    public static class InstanceDefinition_ExtensionMethods
    {
        public static bool GetIsSection(this InstanceDefinition idef)
        {
            // Definitions that never had the flag set read as not a section.
            return idef.UserDictionary.GetBool("telsazo.grade.issection", false);
        }
        public static void SetIsSection(this InstanceDefinition idef, bool is_section)
        {
            idef.UserDictionary.Set("telsazo.grade.issection", is_section);
        }

        public static int GetTargetScale(this InstanceDefinition idef)
        {
            // When the definition has no TargetScale entry, the plugin's DefaultSectionScale
            // setting is returned, so the result follows that setting until SetTargetScale stores
            // a value.
            return idef.UserDictionary.GetInteger("TargetScale", CalviViaPlugIn.Instance.Settings.GetInteger("DefaultSectionScale"));
        }

        public static void SetTargetScale(this InstanceDefinition idef, int scale)
        {
            // This key has no telsazo.grade prefix, unlike the others; the reader and the writer
            // must both use it exactly as written.
            idef.UserDictionary.Set("TargetScale", scale);

        }

        public static Point3d GetSectionStartPoint(this InstanceDefinition idef)
        {
            return idef.UserDictionary.GetPoint3d("telsazo.grade.section.start.point");
        }

        public static void SetSectionStartPoint(this InstanceDefinition idef, Point3d point)
        {
            idef.UserDictionary.Set("telsazo.grade.section.start.point", point);

        }

        public static Point3d GetSectionEndPoint(this InstanceDefinition idef)
        {
            return idef.UserDictionary.GetPoint3d("telsazo.grade.section.end.point");
        }

        public static void SetSectionEndPoint(this InstanceDefinition idef, Point3d point)
        {
            idef.UserDictionary.Set("telsazo.grade.section.end.point", point);

        }

        public static void FlipSection(this InstanceDefinition idef)
        {
            // Both points are read before either is written; writing one first would lose its old
            // value.
            var start = idef.GetSectionStartPoint();
            var end = idef.GetSectionEndPoint();
            idef.SetSectionStartPoint(end);
            idef.SetSectionEndPoint(start);
        }

        public static string GetSectionName(this InstanceDefinition idef)
        {
            return idef.UserDictionary.GetString("telsazo.grade.section.name");
        }

        public static void SetSectionName(this InstanceDefinition idef, string name)
        {
            idef.UserDictionary.Set("telsazo.grade.section.name", name);
        }

    }
}
