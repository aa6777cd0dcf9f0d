/*
 * Splits each mesh on the generated TIN layer into pieces that carry render materials taken from
 * hatches. RunCommand wraps CommandLogic so any exception is reported through the logger and the
 * command ends as Failure. CommandLogic collects the meshes and every hatch in the document, and
 * asks FindMatchMaterialId for the material at each face's center. It groups face indices by that
 * material id and adds one new mesh per group, leaving the source meshes in place.
 */
using TELSAZO.Grade;
using TELSAZO.Grade.Extensions;
using TELSAZO.Logging;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BELVOVEX.GradingTools.Commands {
    [CommandStyle(Style.Hidden)]
    public class CmdPaintMesh : Command {

        public CmdPaintMesh() {
            // Rhino constructs the command, and the static property exposes that instance.
            Instance = this;
        }

        public static CmdPaintMesh Instance { get; private set; }

        public override string EnglishName => "DLGRPaintMesh";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
            try {
                return CommandLogic(doc, mode);
            } catch (Exception e) {
                Logger.ManageErrorWithUserFeedbackOpportunity(e, doc);
                return Result.Failure;
            }
        }
        Guid FindMatchMaterialId(RhinoDoc doc, RhinoObject[] hobjs, Point3d fpt)
        {
            // The first hatch whose boundary holds the point outside its holes wins, so
            // overlapping hatches resolve by document order.
            foreach (HatchObject hobj in hobjs) {
                // Passing true yields the outer boundary curves and false the inner ones, so a
                // point that lies in a hole is rejected below.
                var curves = hobj.HatchGeometry.Get3dCurves(true);
                var curves2 = hobj.HatchGeometry.Get3dCurves(false);
                var layer = doc.Layers[hobj.Attributes.LayerIndex];
                // A hatch on a layer without a render material reports Guid.Empty, the same key
                // returned when no hatch matches.
                var id = layer.RenderMaterial == null?Guid.Empty: layer.RenderMaterial.Id;
                for (var i = 0; i < curves.Length; ++i) {
                    // Containment is tested in the world XY plane, so only the point's plan
                    // position counts, not its elevation.
                    if (curves[i].Contains(fpt, Plane.WorldXY, doc.ModelAbsoluteTolerance) == PointContainment.Inside
                        && !curves2.Any(hole => hole.Contains(fpt, Plane.WorldXY, doc.ModelAbsoluteTolerance) == PointContainment.Inside))
                        return id;
                
                }
            }
            return Guid.Empty;
        }
        Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            Dictionary<Guid, List<int>> map = new Dictionary<Guid, List<int>>();
            var documentSettings = CalviViaPlugIn.Instance.DocumentSettings;
            // Without the generated TIN layer there are no meshes to paint.
            if (!doc.Layers.GetGeneratedTINLayerExists()) {
                return Result.Failure;
            }
            var meshLayer = doc.Layers.GetGeneratedTINLayer();
            var objectsSettings = new ObjectEnumeratorSettings() { ObjectTypeFilter = ObjectType.Mesh, LayerIndexFilter = meshLayer.Index};
            var meshobjs = doc.Objects.FindByFilter(objectsSettings);

            var objectsSettings2 = new ObjectEnumeratorSettings() { ObjectTypeFilter = ObjectType.Hatch};
            var hatchobjs = doc.Objects.FindByFilter(objectsSettings2);
            if (meshobjs.Length == 0) {
                return Result.Failure;
            }
            for(var i=0;i<meshobjs.Length;++i) {
                // Groups are rebuilt for each mesh so that faces from one mesh never end up in
                // another mesh's pieces.
                map.Clear();
                var meshobj = meshobjs[i] as MeshObject;
                var mesh = meshobj.MeshGeometry;
                for(int j=0;j<mesh.Faces.Count();++j) {
                    var meshface = mesh.Faces[j];
                    // search hatch
                    Point3d tpt = mesh.Faces.GetFaceCenter(j);
                    Guid mid = FindMatchMaterialId(doc, hatchobjs, tpt);
                    if (!map.ContainsKey(mid)) {
                        map.Add(mid, new List<int>());
                    }
                    // For example, ten faces whose centers 0–3 lie inside a hatch of material A
                    // give {A: [0..3], Guid.Empty: [4..9]}, so two meshes are added.
                    map[mid].Add(j);
                }
                foreach(var kv in map) {
                    // ExtractFaces removes the listed faces from the mesh it is called on, so
                    // working on a duplicate keeps the source faces intact for the later groups.
                    Mesh newMesh = mesh.DuplicateMesh().Faces.ExtractFaces(kv.Value);
                    var oa = new ObjectAttributes() { MaterialSource = ObjectMaterialSource.MaterialFromObject };
                    // If several materials share the id, the last one found wins; if none matches,
                    // the new object gets no render material.
                    foreach (var mat in doc.RenderMaterials)
                        if (mat.Id == kv.Key)
                            oa.RenderMaterial = mat;
                    Guid cnewMesh_Id = doc.Objects.AddMesh(newMesh, oa);
                    RhinoApp.WriteLine($"{cnewMesh_Id}");
                }

            }


            return Result.Success;
        }
    }
    }
