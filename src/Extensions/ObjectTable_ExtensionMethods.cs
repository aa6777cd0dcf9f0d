/*
 * Queries a document's object table. It gathers the hatches to paint from, largest first, keeping
 * only those whose layer has a render material. It can delete a layer's objects, either all of
 * them or only those marked as generated. It also collects annotation objects tagged as spot
 * levels, spot grades or point-to-point grades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace TELSAZO.Grade.Extensions
{
    /// <summary>
    /// Extension methods for the <see cref="ObjectTable"/> type.
    /// </summary>
    public static class ObjectTable_ExtensionMethods
    {
        /// <summary>
        /// Retrieve the HatchObject instances in the document to be used in the TIN paint operation
        /// Order this list be the decreasing area of each of the hatches...
        /// </summary>
        /// <param name="table">This document's object table.</param>
        /// <returns></returns>
        public static HatchObject[] GetEligiblePaintTINHatchObjects(
            this ObjectTable table)
        {
            // Hidden and locked hatches are included, while deleted objects and those inside
            // instance definitions are excluded.
            var all_hatches = table.FindByFilter(new ObjectEnumeratorSettings
            {
                HiddenObjects = true,
                DeletedObjects = false,
                IdefObjects = false,
                LockedObjects = true,
                ObjectTypeFilter = ObjectType.Hatch
            });

            // Sorting happens before filtering, so area is computed even for hatches later
            // dropped; OrderByDescending is stable, so equal areas keep the table's order.
            return Array.ConvertAll(all_hatches.OrderByDescending(o => AreaMassProperties
                    .Compute(((HatchObject)o).HatchGeometry).Area).ToArray(), 
                    item => (HatchObject) item)
                .Where(o => table.Document.Layers[o.Attributes.LayerIndex].RenderMaterial != null).ToArray();
        }


        /// <summary>
        /// With generated_only true, only objects whose user dictionary marks them as generated are
        /// removed; otherwise every object on the layer is.
        /// </summary>
        public static void DeleteObjectsByLayer(this ObjectTable table, Layer layer, bool generated_only)
        {
            foreach (var o in table.FindByLayer(layer))
            {
                if (generated_only)
                {
                    if (o.Attributes.UserDictionary.GetTELSAZOObjectIsGenerated())
                    {
                        // Delete(o, true, true) deletes quietly and ignores object modes, so
                        // locked or hidden objects are also removed.
                        table.Delete(o, true, true);
                    }
                }
                else
                {
                    table.Delete(o, true, true);
                }
            }
        }


        /// <summary>
        /// Searches for annotation objects relating to the CalviVia plugin within a RhinoDoc's object
        /// table...
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static AnnotationObjectBase[] FindCalviViaAnnotationObjects(
            this Rhino.DocObjects.Tables.ObjectTable table)
        {
            var result = new List<AnnotationObjectBase>();

            var rhinoObjects = table.FindByFilter(new Rhino.DocObjects.ObjectEnumeratorSettings
            {
                HiddenObjects = true,
                ActiveObjects = true,
                DeletedObjects = false,
                ObjectTypeFilter = Rhino.DocObjects.ObjectType.Annotation
            });


            foreach (var rhinoObject in rhinoObjects)
            {
                // Annotations of any other type, or with no type, are skipped; the casts rely on
                // the Annotation filter above.
                switch (rhinoObject.Attributes.UserDictionary.GetTELSAZOObjectType())
                {
                    case TELSAZOObjectType.SpotLevel:
                        result.Add((Rhino.DocObjects.AnnotationObjectBase)rhinoObject);
                        continue;

                    case TELSAZOObjectType.SpotGrade:
                        result.Add((Rhino.DocObjects.AnnotationObjectBase)rhinoObject);
                        continue;

                    case TELSAZOObjectType.PointToPointGrade:
                        result.Add((Rhino.DocObjects.AnnotationObjectBase)rhinoObject);
                        continue;
                }
            }

            return result.ToArray();
        }
    }
}
