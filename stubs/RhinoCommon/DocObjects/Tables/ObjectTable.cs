// Part of the stand-in for the Rhino host: the document's objects. Geometry and attributes handed in are copied.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        /// <summary>Every object in the order added: live, deleted, and instance definition geometry.</summary>
        readonly List<RhinoObject> _objects = new List<RhinoObject>();
        uint _lastSerialNumber;

        internal ObjectTable(RhinoDoc doc) { Document = doc; }

        public RhinoDoc Document { get; }

        /// <summary>The live model objects (not deleted, not definition geometry), in the order added.</summary>
        public IEnumerator<RhinoObject> GetEnumerator() =>
            _objects.Where(o => !o.IsDeleted && !o.IsInstanceDefinitionObject).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

        public Guid Add(GeometryBase geometry) => Add(geometry, null);
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes) => AddCopy(geometry, attributes);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => AddCopy(curve, attributes);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => AddCopy(mesh, attributes);
        public Guid AddLeader(Leader leader, ObjectAttributes attributes) => AddCopy(leader, attributes);
        public Guid AddLinearDimension(LinearDimension dimension, ObjectAttributes attributes) => AddCopy(dimension, attributes);
        public Guid AddLine(Line line) => AddLine(line, null);
        public Guid AddLine(Line line, ObjectAttributes attributes) => line.IsValid ? AddOwnedId(new LineCurve(line), attributes) : Guid.Empty;
        public Guid AddPolyline(IEnumerable<Point3d> points) => AddPolyline(points, null);
        public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) =>
            points == null ? Guid.Empty : AddOwnedId(new PolylineCurve(points), attributes);

        public Guid AddTextDot(string text, Point3d location) => AddOwnedId(new TextDot(text, location), null);

        /// <summary>Adds an instance of the definition with this index, placed by the transform.</summary>
        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform) => AddInstanceObject(instanceDefinitionIndex, instanceXform, null);
        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
        {
            var idef = Document.InstanceDefinitions[instanceDefinitionIndex];
            if (idef == null || idef.IsDeleted) return Guid.Empty;
            return AddOwnedId(new InstanceReferenceGeometry(idef.Id, instanceXform), attributes);
        }

        Guid AddCopy(GeometryBase geometry, ObjectAttributes attributes) =>
            geometry == null ? Guid.Empty : AddOwnedId(geometry.Duplicate(), attributes);

        Guid AddOwnedId(GeometryBase owned, ObjectAttributes attributes) => AddOwned(owned, attributes, Guid.Empty, false)?.Id ?? Guid.Empty;

        /// <summary>The kind of document object for a kind of geometry; null for geometry a document cannot hold.</summary>
        static RhinoObject NewObjectFor(GeometryBase geometry)
        {
            switch (geometry)
            {
                case Curve _: return new CurveObject();
                case Mesh _: return new MeshObject();
                case Point _: return new PointObject();
                case PointCloud _: return new PointCloudObject();
                case TextDot _: return new TextDotObject();
                case Hatch _: return new HatchObject();
                case Leader _: return new LeaderObject();
                case LinearDimension _: return new LinearDimensionObject();
                case Dimension _: return new DimensionObject();
                case TextEntity _: return new TextObject();
                case AnnotationBase _: return new AnnotationObjectBase();
                case InstanceReferenceGeometry _: return new InstanceObject();
                case Extrusion _: return new ExtrusionObject();
                case Brep _: return new BrepObject();
                case Surface _: return new SurfaceObject();
                default: return null;
            }
        }

        /// <summary>
        /// Adds geometry the document now owns, with a copy of the attributes (default ones when null), under this id
        /// (a new one when empty). Invalid geometry is refused (null).
        /// </summary>
        internal RhinoObject AddOwned(GeometryBase owned, ObjectAttributes attributes, Guid id, bool definitionObject)
        {
            if (owned == null || !owned.IsValid) return null;
            var obj = NewObjectFor(owned);
            if (obj == null) return null;
            obj.Id = id == Guid.Empty || FindId(id) != null ? Guid.NewGuid() : id;
            obj.Document = Document;
            obj.Geometry = owned;
            obj.Attributes = attributes?.Duplicate() ?? Document.CreateDefaultAttributes();
            obj.IsInstanceDefinitionObject = definitionObject;
            if (!definitionObject) obj.RuntimeSerialNumber = ++_lastSerialNumber;
            Settle(obj.Attributes);
            _objects.Add(obj);
            return obj;
        }

        /// <summary>Takes attributes into the document: a layer that is not there becomes the current one, a render material is added.</summary>
        internal void Settle(ObjectAttributes attributes)
        {
            var layer = Document.Layers[attributes.LayerIndex];
            if (layer == null || layer.IsDeleted) attributes.LayerIndex = Document.Layers.CurrentLayerIndex;
            attributes.Settle(Document);
        }

        /// <summary>The live object (model or definition geometry) with this id, or null.</summary>
        public RhinoObject FindId(Guid id) => id == Guid.Empty ? null : _objects.Find(o => !o.IsDeleted && o.Id == id);
        public RhinoObject Find(Guid objectId) => FindId(objectId);

        /// <summary>The live model object with this runtime serial number (the host's "#n"), or null.</summary>
        internal RhinoObject Find(uint runtimeSerialNumber) =>
            runtimeSerialNumber == 0 ? null : _objects.Find(o => !o.IsDeleted && o.RuntimeSerialNumber == runtimeSerialNumber);

        public RhinoObject[] FindByFilter(ObjectEnumeratorSettings filter) => _objects.Where(o => Passes(o, filter)).ToArray();

        static bool Passes(RhinoObject o, ObjectEnumeratorSettings s)
        {
            bool state = o.IsDeleted ? s.DeletedObjects
                : o.IsInstanceDefinitionObject ? s.IdefObjects
                : o.IsHidden ? s.HiddenObjects
                : o.IsLocked ? s.LockedObjects
                : true;
            if (!state) return false;
            if (!o.IsInstanceDefinitionObject && !(o.IsReference ? s.ReferenceObjects : s.ActiveObjects)) return false;
            if (s.VisibleFilter && !o.IsVisible) return false;
            if (s.LayerIndexFilter >= 0 && o.Attributes.LayerIndex != s.LayerIndexFilter) return false;
            return IsOfType(o, s.ObjectTypeFilter);
        }

        /// <summary>None and AnyObject take every kind; the polysurface filter takes breps.</summary>
        internal static bool IsOfType(RhinoObject o, ObjectType filter)
        {
            if (filter == ObjectType.None || filter == ObjectType.AnyObject) return true;
            if ((o.ObjectType & filter) != 0) return true;
            return (filter & ObjectType.PolysrfFilter) != 0 && o.ObjectType == ObjectType.Brep;
        }

        /// <summary>The live model objects on the layer, hidden and locked ones too.</summary>
        public RhinoObject[] FindByLayer(Layer layer) =>
            layer == null ? new RhinoObject[0] : FindByFilter(new ObjectEnumeratorSettings { LayerIndexFilter = layer.Index, HiddenObjects = true });

        public RhinoObject[] FindByObjectType(ObjectType typeFilter) => FindByFilter(new ObjectEnumeratorSettings { ObjectTypeFilter = typeFilter });

        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) =>
            _objects.Where(o => o.IsSelected && !o.IsDeleted).ToList();

        public bool Delete(ObjRef objref, bool quiet) => objref != null && Delete(FindId(objref.ObjectId), quiet);
        public bool Delete(RhinoObject obj) => Delete(obj, true);
        public bool Delete(RhinoObject obj, bool quiet) => Delete(obj, quiet, false);

        /// <summary>Deletes a model object; unless modes are ignored, hidden and locked objects (or on such layers) stay.</summary>
        public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes)
        {
            if (obj == null || obj.Document != Document || obj.IsDeleted || obj.IsInstanceDefinitionObject) return false;
            if (!ignoreModes && (!obj.IsVisible || obj.IsLocked)) return false;
            obj.IsDeleted = true;
            obj.IsSelected = false;
            return true;
        }

        public bool Hide(Guid objectId, bool ignoreLayerMode)
        {
            var obj = FindId(objectId);
            if (obj == null || obj.IsInstanceDefinitionObject) return false;
            obj.IsHidden = true;
            obj.IsSelected = false;
            return true;
        }

        public bool Show(Guid objectId, bool ignoreLayerMode)
        {
            var obj = FindId(objectId);
            if (obj == null || obj.IsInstanceDefinitionObject) return false;
            obj.IsHidden = false;
            return true;
        }

        public bool Replace(Guid objectId, Leader leader) => leader != null && ReplaceGeometry(FindId(objectId), leader.Duplicate());
        public bool Replace(ObjRef objref, Curve curve) => objref != null && curve != null && ReplaceGeometry(FindId(objref.ObjectId), curve.Duplicate());

        /// <summary>
        /// Moves the object (in place, keeping its id, when the original goes) or adds a moved copy; returns the id
        /// of the moved object, or empty.
        /// </summary>
        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            var obj = FindId(objectId);
            if (obj == null || obj.IsInstanceDefinitionObject) return Guid.Empty;
            var moved = obj.Geometry.Duplicate();
            if (!moved.Transform(xform)) return Guid.Empty;
            if (!deleteOriginal) return AddOwnedId(moved, obj.Attributes);
            return ReplaceGeometry(obj, moved) ? objectId : Guid.Empty;
        }

        /// <summary>
        /// Gives the object new geometry (owned by the document), keeping its id, attributes and serial number. The
        /// same object is kept when the geometry is of its kind; otherwise a new object of the right kind takes its place.
        /// </summary>
        internal bool ReplaceGeometry(RhinoObject obj, GeometryBase owned)
        {
            if (obj == null || obj.IsInstanceDefinitionObject || owned == null || !owned.IsValid) return false;
            var fresh = NewObjectFor(owned);
            if (fresh == null) return false;
            if (fresh.GetType() == obj.GetType())
            {
                obj.Geometry = owned;
                obj.DropMeshes();
                return true;
            }
            fresh.Id = obj.Id;
            fresh.Document = Document;
            fresh.Geometry = owned;
            fresh.Attributes = obj.Attributes;
            fresh.IsHidden = obj.IsHidden;
            fresh.IsReference = obj.IsReference;
            fresh.IsSelected = obj.IsSelected;
            fresh.RuntimeSerialNumber = obj.RuntimeSerialNumber;
            _objects[_objects.IndexOf(obj)] = fresh;
            obj.IsDeleted = true;
            obj.IsSelected = false;
            return true;
        }
    }
}
