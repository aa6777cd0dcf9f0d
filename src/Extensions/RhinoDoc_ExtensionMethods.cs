/*
 * Extends RhinoDoc with routines for the plug-in's dynamic annotations, instance definition names
 * and new object attributes. In UpdateDynamicCalviViaContent, each annotation carrying plug-in
 * data gets its source geometry, either the generated TIN layer or a stored object. That geometry
 * is intersected at the annotation's points, and the calculated level or grade is written back
 * through the annotation's own update method. DetachAllCalviViaContent asks every annotation to
 * drop its dynamic content. UniqueInstanceName relies on InstanceNameExists to append or bump a
 * numeric suffix until the name is free.
 */
using System;
using System.Text.RegularExpressions;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.Collections;
using TELSAZO.Grade.Common;


namespace TELSAZO.Grade.Extensions
{
    public static class RhinoDoc_ExtensionMethods
    {

        public static void DetachAllCalviViaContent(this RhinoDoc doc)
        {
            // Passes every annotation object in the document to the detach extension, whether or
            // not it carries plug-in data.
            var objs = doc.Objects.FindByObjectType(ObjectType.Annotation);
            
            foreach(RhinoObject rhino_object in objs)
            {
                (rhino_object as AnnotationObjectBase).DetachDynamicCalviViaContent();
            }
        }

        public static void UpdateDynamicCalviViaContent(this RhinoDoc doc)
        {
            var annotation_objects = doc.Objects.FindCalviViaAnnotationObjects();

            if(annotation_objects.Length == 0)
            {
                return;
            }


            RhinoObject[] source_objects = new RhinoObject[] { };
            RhinoObject[] generated_tins = new RhinoObject[] { };


            // Gathers the TIN layer objects once, before the loop, and shares them with every
            // annotation whose source is the layer. Hidden and reference objects are included;
            // deleted ones are not.
            var tin_layer = doc.Layers.GetGeneratedTINLayer();
            generated_tins = doc.Objects.FindByFilter(new ObjectEnumeratorSettings() { LayerIndexFilter = tin_layer.Index, ReferenceObjects = true, HiddenObjects = true, DeletedObjects = false, ObjectTypeFilter = ObjectType.Curve | ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.Mesh | ObjectType.Extrusion });
             

            foreach (AnnotationObjectBase annotation in annotation_objects)
            {

                GradeCalculationResult res = new GradeCalculationResult();

                ArchivableDictionary udict = annotation.Attributes.UserDictionary;

                LeaderObject? leader = null;
                LinearDimensionObject? linear = null;

                // Uses exact type checks, so only a LeaderObject or a LinearDimensionObject gets a
                // typed reference. The switch below skips an annotation when the reference its
                // kind needs stays null.
                if(annotation.GetType() == typeof(LeaderObject))
                {
                    leader = (LeaderObject)annotation;
                }
                else if(annotation.GetType() == typeof(LinearDimensionObject))
                {
                    linear = (LinearDimensionObject)annotation;
                }
                
                TELSAZOObjectSource source_type = udict.GetTELSAZOObjectSource();


                switch(source_type)
                {
                    case TELSAZOObjectSource.Layer:
                        source_objects = generated_tins;
                        break;
                    case TELSAZOObjectSource.Object:

                        Guid source_obj_id = udict.GetSourceObjectId();
                        RhinoObject source_obj = doc.Objects.FindId(source_obj_id);


                        // When the stored source object can no longer be found, the annotation
                        // text is replaced with a placeholder and committed, and the annotation is
                        // skipped without any calculation.
                        if(source_obj == null)
                        {
                            if(leader != null)
                            {
                                leader.LeaderGeometry.PlainText = "?:??";
                                leader.CommitChanges();
                            }

                            if(linear != null)
                            {
                                linear.LinearDimensionGeometry.PlainText = "?:??";
                                linear.CommitChanges();
                            }

                            continue;

                        }
                        else
                        {
                            source_objects = new RhinoObject[]{ source_obj };


                        }


                        break;
                }


                Point3d testp = Point3d.Unset;
                Vector3d normal = Vector3d.Unset;
                TELSAZOObjectType annotation_type = udict.GetTELSAZOObjectType();

                switch (annotation_type)
                {
                    case TELSAZOObjectType.SpotLevel:
                        // Inside the switch, continue moves on to the next annotation of the
                        // foreach.
                        if (leader == null)
                            continue;
                        
                        // Intersects the source geometry at the leader's first point. The level is
                        // then formatted from the hit, using the stored prefix, the model units,
                        // and the target units and resolution held in the plug-in's document
                        // settings.
                        GradeCalculationResult.IntersectObjects(source_objects, leader.LeaderGeometry.Points3D[0], out testp, out normal, doc.ModelAbsoluteTolerance);
                        res = GradeCalculator.CalculateGradePoint(testp, udict.GetTELSAZOSpotLevelPrefix(), doc.ModelUnitSystem, ArchivableDictionary_ExtensionMethods.GetTargetUnits(CalviViaPlugIn.Instance.DocumentSettings), ArchivableDictionary_ExtensionMethods.GetTargetUnitsLinearResolution(CalviViaPlugIn.Instance.DocumentSettings));
                        leader.UpdateDynamicCalviViaContent(res);

                        break;
                    case TELSAZOObjectType.SpotGrade:
                        if (leader == null)
                            continue;

                        GradeCalculationResult.IntersectObjects(source_objects, leader.LeaderGeometry.Points3D[0], out testp, out normal, doc.ModelAbsoluteTolerance);
                        // Computes the grade from the hit point and the normal returned at it.
                        res = GradeCalculator.CalculatePositionNormal(testp, normal);
                        leader.UpdateDynamicCalviViaContent(res);

                        break;
                    case TELSAZOObjectType.PointToPointGrade:

                        if (linear == null)
                            continue;

                        Point3d dStart, dEnd, extStart, extEnd, lineEnd, lineStart;
                        // Uses only the two extension-line points. Each is intersected separately
                        // with the source geometry, and the grade is computed between the two
                        // hits.
                        linear.LinearDimensionGeometry.Get3dPoints(out extStart, out extEnd, out dStart, out dEnd, out lineStart, out lineEnd);

                        GradeCalculationResult.IntersectObjects(source_objects, extStart, out Point3d p1, out Vector3d n1, doc.ModelAbsoluteTolerance);
                        GradeCalculationResult.IntersectObjects(source_objects, extEnd, out Point3d p2, out Vector3d n2, doc.ModelAbsoluteTolerance);


                        res = GradeCalculator.CalculatePoint2Point(p1, p2);
                        linear.UpdateDynamicCalviViaContent(res);

                        break;
                }

            }


        }


        /// <summary>
        /// Returns true when an instance definition with this name is found, and false when Find
        /// returns null.
        /// </summary>
        public static bool InstanceNameExists(this RhinoDoc doc, string name)
        {
            var idef = doc.InstanceDefinitions.Find(name);
            if (idef == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Tries names until one is free, raising the counter by one per attempt. Example: with
        /// Tree and Tree_1 taken, Tree becomes Tree_1, then the regex matches and it becomes
        /// Tree_2. A taken name such as Tree_5 restarts at Tree_1, because counter always begins at
        /// 1.
        /// </summary>
        public static string UniqueInstanceName(this RhinoDoc doc, string name)
        {
            int counter = 1;  // start suffix at 1

            // Regex to match existing suffix, capturing the number.
            // This will match names ending in "_" followed by digits.
            Regex rx = new Regex(@"^(?<name>.*)(_{1}(?<counter>\d+)$)",RegexOptions.ExplicitCapture | RegexOptions.Singleline);

            while (InstanceNameExists(doc, name))
            {
                var match = rx.Match(name);

                if (match.Success)
                {
                    // Replace the existing suffix with an incremented one.
                    name = rx.Replace(name, "${name}_" + (counter++).ToString(), 1);
                }
                else if (name.EndsWith("_"))
                {
                    // If the name ends with "_" but hasn't yet had a number appended.
                    name = $"{name}{counter++}";
                }
                else
                {
                    // Default: append a suffix starting at 1.
                    name = $"{name}_{counter++}";
                }
            }

            return name;
        }

        /// <summary>
        /// Starts from the document's default attributes and places the object on the given layer.
        /// When set_generated is true, it also marks the object as generated in its user
        /// dictionary.
        /// </summary>
        public static ObjectAttributes CreateDefaultAttributes( this RhinoDoc doc, Rhino.DocObjects.Layer layer, bool set_generated )
        {
            ObjectAttributes attributes = doc.CreateDefaultAttributes();

            attributes.LayerIndex = layer.Index;
            if (set_generated)
            {
                attributes.UserDictionary.SetTELSAZOObjectIsGenerated(true);
            }

            return attributes;
        }


    }
}
