/*
 * Implements a Rhino command that places a grade annotation on surfaces, polysurfaces or meshes: a
 * spot level leader, a spot grade leader or a point-to-point grade dimension. RunCommand first
 * requires EULA acceptance, then runs CommandLogic and sends any exception to the logger.
 * CommandLogic reads the target units and dimension styles, takes scripted options if the run is
 * scripted, gathers target objects from a layer or a single pick, and asks for one or two points.
 * While the cursor moves, DynamicDrawGrade intersects it with the targets and builds the same
 * leader or dimension that CommandLogic builds again at the picked points. Option values sit in
 * static fields and carry over between runs, while the geometry fields are instance state shared
 * by both methods and reset at each run.
 */
using System;
using System.Drawing;
using TELSAZO.Grade.Language;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using TELSAZO.Grade.Common;
using TELSAZO.Grade.Extensions;
using System.Linq;
using TELSAZO.Logging;
using TELSAZO.Licensing;

namespace TELSAZO.Grade.Commands
{
	[CommandStyle(Style.ScriptRunner)]
	public class CmdGradeAnnotation : Command
	{
		// Variables that retain their state between command instances.
		static CalviViaAnnotationType _GradeAnnotationType = CalviViaAnnotationType.SpotGrade;
		static TELSAZOObjectSource _ObjectSource = TELSAZOObjectSource.Object;
		static TELSAZOSlopeFormat _SlopeFormat = TELSAZOSlopeFormat.Ratio;
		static CalviViaAnnotationTarget _AnnotationTarget = CalviViaAnnotationTarget.Plane;
		static CalviViaAnnotationTargetLayer _AnnotationTargetLayer = CalviViaAnnotationTargetLayer.UsePreference;
		/// <summary>
		/// Prefix text passed to spot level calculations and stored on spot level annotations. It
		/// changes only through the scripted option prompt.
		/// </summary>
		static string _SpotLevelPrefix = "RL";
		/// <summary>
		/// Replaced by the document passed to each run, so the preview handler reads the tolerance
		/// and units of the document being worked on.
		/// </summary>
		private RhinoDoc doc = RhinoDoc.ActiveDoc;
		/// <summary>
		/// Evaluated on every access, and read only for the target units and their linear
		/// resolution.
		/// </summary>
		private ArchivableDictionary doc_settings => CalviViaPlugIn.Instance.DocumentSettings;

		// Intersection variables
		private RhinoObject[] target_objects = new RhinoObject[0];
		/// <summary>
		/// Filled only when the source is a picked object. It is read again later to store that
		/// object's Id.
		/// </summary>
		private ObjRef? oref_target;

		// Unit conversions from active document to target document.
		private UnitSystem UNITS_TARGET = (UnitSystem)255; // Initialised with invalid value.
		/// <summary>
		/// Resolution in target units, passed to CalculateGradePoint when a spot level string is
		/// formed.
		/// </summary>
		private int LINEAR_RESOLUTION;
		/// <summary>
		/// Set to twice the DPI-scaled small font size. For example, an 8 pt font at a DPI scale of
		/// 1.5 gives an int of 12 and an offset of 24.
		/// </summary>
		private double TEXT_OFFSET;
		/// <summary>
		/// From RhinoMath.UnitScale. With millimetre model units and metre target units this is
		/// 0.001, and the reverse multiplier below is 1000.
		/// </summary>
		private double DOCUMENT_UNIT_TO_TARGET_UNIT_MULTIPLIER;
		private double TARGET_UNIT_TO_DOCUMENT_UNIT_MULTIPLIER;
		
		/// <summary>
		/// DPI scale of the active view's display pipeline, used to size TEXT_OFFSET.
		/// </summary>
		private double DPI_MULTIPLIER;

		// Annotation Drawing Variables.
		private BoundingBox bbox;
		/// <summary>
		/// Result of intersecting the first pick with the targets. When it is false, the
		/// point-to-point preview labels the start with "?.??".
		/// </summary>
		private bool start_point_intersection_success = false;
		private System.Drawing.Color TEXT_MASK_COLOUR = System.Drawing.Color.White;
		/// <summary>
		/// Corner radius of the mask behind 2D preview text, a third of the small font size.
		/// </summary>
		private double MASK_CORNER_RADIUS = Fonts.SmallFont.Size / 3.0f;
		/// <summary>
		/// Stays Unset until the first point is picked. The preview compares it to Unset to tell
		/// the first-point stage of point-to-point grade from the second.
		/// </summary>
		private Point3d start_point = Point3d.Unset;
		private Point3d start_point_projected = Point3d.Unset;
		private Vector3d start_normal_projected = Vector3d.Unset;
		private Point3d end_point = Point3d.Unset;
		private Point3d end_point_projected = Point3d.Unset;

		/// <summary>
		/// Fetched from the document at the start of each run.
		/// </summary>
		DimensionStyle style_spot_grade;
		DimensionStyle style_spot_level;
		DimensionStyle style_p2p_grade;

		/// <summary>
		/// Latest calculation. Each preview frame overwrites it, and CommandLogic overwrites it
		/// again at the picked points before its grade string is stored.
		/// </summary>
		private GradeCalculationResult GradeCalculation;

		/// <summary>
		/// Holds the spot level or spot grade leader. It stays null for point-to-point grade.
		/// </summary>
		private Leader WorldAlignedLeader;
		private LinearDimension Point2PointDimension;

		public CmdGradeAnnotation()
		{
			// Rhino only creates one instance of each command class defined in a plug-in, so it is safe to store a refence in a static property.
			_instance = this;
		}

		///<summary>The only instance of this command.</summary>
		public static CmdGradeAnnotation Instance
		{
			get { return _instance; }
		}

		///<returns>The command name as it appears on the Rhino command line.</returns>
		public override string EnglishName { get { return "DLGRAnnotation"; } }

		/// <summary>
		/// Help link taken from the string resources.
		/// </summary>
		protected override string CommandContextHelpUrl { get { return Strings.CommandContextHelpUrl_GradeAnnotation; } }
		
		/// <summary>
		/// Returns Failure without running if the EULA has not been accepted. Any exception thrown
		/// by CommandLogic is logged with a chance for user feedback and is turned into Failure.
		/// </summary>
		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			try 
			{
				//This will not progress until the user accepts the EULA
				if(!LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn))
					return Result.Failure;
				
				return this.CommandLogic(doc, mode);
			}
			catch(Exception ex)
			{
				Logger.ManageErrorWithUserFeedbackOpportunity(ex, doc);
				
				return Result.Failure;
			}
		}

		CalviViaAnnotationType GradeAnnotationType
		{
			get { return _GradeAnnotationType; }
			set { _GradeAnnotationType = value; }
		}

		TELSAZOObjectSource ObjectSource
		{
			get { return _ObjectSource; }
			set { _ObjectSource = value; }
		}

		TELSAZOSlopeFormat SlopeFormat
		{
			get { return _SlopeFormat; }
			set { _SlopeFormat = value; }
		}

		CalviViaAnnotationTarget AnnotationTarget
		{
			get { return _AnnotationTarget; }
			set { _AnnotationTarget = value; }
		}

		CalviViaAnnotationTargetLayer AnnotationTargetLayer
		{
			get { return _AnnotationTargetLayer; }
			set { _AnnotationTargetLayer = value; }
		}
		string SpotLevelPrefix
		{
			get { return _SpotLevelPrefix; }
			set { _SpotLevelPrefix = value; }
		}

		private Result CommandLogic(RhinoDoc doc, RunMode mode)
		{
			// The template cache is refreshed at the start of every run.
			CalviViaPlugIn.Instance.UpdateTemplateCache();


			this.doc = doc;

			// Target units and resolution are read on every run, so changes to the document
			// settings take effect the next time the command runs.
			UNITS_TARGET = doc_settings.GetTargetUnits();
			LINEAR_RESOLUTION = doc_settings.GetTargetUnitsLinearResolution();

			DOCUMENT_UNIT_TO_TARGET_UNIT_MULTIPLIER = RhinoMath.UnitScale(doc.ModelUnitSystem, UNITS_TARGET);
			TARGET_UNIT_TO_DOCUMENT_UNIT_MULTIPLIER = RhinoMath.UnitScale(UNITS_TARGET, doc.ModelUnitSystem);

			// Reads the DPI scale of the active view.
			DPI_MULTIPLIER = doc.Views.ActiveView.DisplayPipeline.DpiScale;

			int SMALL_FONT_SIZE = (int)(Fonts.SmallFont.Size * DPI_MULTIPLIER);
			TEXT_OFFSET = 2 * SMALL_FONT_SIZE;

			style_spot_grade = doc.DimStyles.GetSpotGradeStyle();
			style_spot_level = doc.DimStyles.GetSpotLevelStyle();
			style_p2p_grade = doc.DimStyles.GetP2PGradeStyle();

			// Resetting the start point puts the point-to-point preview back into its first-point
			// stage.
			start_point = Point3d.Unset;
			start_point_projected = Point3d.Unset;
			start_normal_projected = Vector3d.Unset;
			end_point = Point3d.Unset;
			end_point_projected = Point3d.Unset;

			// These are cleared each run so a leader or dimension from an earlier run is not
			// added again. The preview rebuilds them for the types that draw one.
			WorldAlignedLeader = null;
			Point2PointDimension = null;

			// Only scripted runs show this option loop. Interactive runs use the values kept from
			// earlier runs.
			if (mode == RunMode.Scripted)
			{
				while (true)
				{
					// A fresh GetOption on each pass shows the options with their current values.
					var go = new GetOption();
					go.ClearCommandOptions();
					go.SetCommandPrompt(Strings.PointSlopeOptionsPrompt + ":");
					go.AcceptNothing(true);

					var slope_format_index = go.AddOptionEnumList<TELSAZOSlopeFormat>(Strings.SlopeFormat, SlopeFormat);
					var object_source_index = go.AddOptionEnumList<TELSAZOObjectSource>(Strings.ObjectSource, ObjectSource);
					var annotation_type_index = go.AddOptionEnumList<CalviViaAnnotationType>(Strings.AnnotationType, GradeAnnotationType);
					var annotation_target_index = go.AddOptionEnumList<CalviViaAnnotationTarget>(Strings.AnnotationTarget, AnnotationTarget);
					var annotation_target_layer_index = go.AddOptionEnumList<CalviViaAnnotationTargetLayer>(Strings.AnnotationTargetLayer, AnnotationTargetLayer);
					var spot_level_prefix_index = go.AddOption(Strings.SpotLevelPrefix, SpotLevelPrefix);

					var get_rc = go.Get();
					
					if (get_rc == GetResult.Cancel)
						return Result.Cancel;

					// Any result other than an option, such as Nothing from pressing Enter, leaves
					// the loop and keeps the current values.
					if (get_rc != GetResult.Option)
						break;

					// An option was selected.
					CommandLineOption? option = go.Option();

					if (option != null)
					{
						if (option.Index == slope_format_index)
							SlopeFormat = go.GetSelectedEnumValue<TELSAZOSlopeFormat>();

						else if (option.Index == object_source_index)
							ObjectSource = go.GetSelectedEnumValue<TELSAZOObjectSource>();

						else if (option.Index == annotation_type_index)
							GradeAnnotationType = go.GetSelectedEnumValue<CalviViaAnnotationType>();

						else if (option.Index == annotation_target_index)
							AnnotationTarget = go.GetSelectedEnumValue<CalviViaAnnotationTarget>();

						else if (option.Index == annotation_target_layer_index)
							AnnotationTargetLayer = go.GetSelectedEnumValue<CalviViaAnnotationTargetLayer>();

						else if (option.Index == spot_level_prefix_index)
						{
							// Read as a literal string so that it can contain spaces. A cancelled
							// prompt leaves the prefix unchanged.
							var gs = new GetString();
							gs.SetCommandPrompt(Strings.SpotLevelPrefix);
							
							if (gs.GetLiteralString() == GetResult.String)
								SpotLevelPrefix = gs.StringResult();
						}
					}
				}
			}

			// Identify the object to test
			Layer target_layer;

			switch(ObjectSource)
			{
				// Collects every surface, polysurface and mesh on the generated TIN layer,
				// including reference and hidden objects. An empty layer gives an empty array.
				case TELSAZOObjectSource.Layer:
					target_layer = doc.Layers.GetGeneratedTINLayer();

					target_objects = doc.Objects.FindByFilter(new ObjectEnumeratorSettings
					{
						LayerIndexFilter = target_layer.Index,
						ReferenceObjects = true,
						HiddenObjects = true,
						DeletedObjects = false,
						ObjectTypeFilter = ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.Mesh
					});
				break;

				case TELSAZOObjectSource.Object:

					// A failed or cancelled pick ends the command with Nothing.
					if (RhinoGet.GetOneObject(Strings.PickObjectPrompt, true, Rhino.DocObjects.ObjectType.Surface | Rhino.DocObjects.ObjectType.PolysrfFilter | Rhino.DocObjects.ObjectType.Mesh, out oref_target) != Result.Success)
						return Result.Nothing;

					if (oref_target == null)
						return Result.Nothing;

					target_objects = new RhinoObject[] { oref_target.Object() };

				break;
			}

			foreach (RhinoObject target_object in target_objects)
				bbox.Union(target_object.Geometry.GetBoundingBox(false));

			// Normals of target meshes are rebuilt before any intersection is run against them.
			foreach (var rhinoObject in target_objects)
			{
				if (rhinoObject.ObjectType == ObjectType.Mesh)
				{
					Mesh mesh = (Mesh)rhinoObject.Geometry;
					mesh.RebuildNormals();
				}
			}

			// The preview handler is attached before Get, and points are constrained to the
			// construction plane.
			var get_position = new GetPoint();
			get_position.DynamicDrawColor = System.Drawing.Color.HotPink;
			get_position.AcceptNothing(false);
			get_position.DynamicDraw += DynamicDrawGrade;
			get_position.ConstrainToConstructionPlane(true);

			GetResult get_rc2 = get_position.Get();

			if (get_rc2 != GetResult.Point)
			{
				return Result.Nothing;
			}

			// If the pick misses every target, the projected point is invalid and the start point
			// falls back to the picked XY at Z 0. For example, a pick at (10, 5) off the targets
			// gives (10, 5, 0).
			start_point_intersection_success = GradeCalculationResult.IntersectObjects(target_objects, get_position.Point(), out start_point_projected, out start_normal_projected, doc.ModelAbsoluteTolerance);
			
			start_point = start_point_projected.IsValid ? start_point_projected : new Rhino.Geometry.Point3d(get_position.Point().X, get_position.Point().Y, 0.0);

			// The annotation is built at the picked point as the preview builds it, since a typed
			// point draws no preview frame there.
			switch (GradeAnnotationType)
			{
				case CalviViaAnnotationType.SpotLevel:
					// Spot level uses the projected point, while spot grade below uses the raw
					// picked point together with the surface normal.
					GradeCalculation = GradeCalculator.CalculateGradePoint(start_point_projected, SpotLevelPrefix, doc.ModelUnitSystem, UNITS_TARGET, LINEAR_RESOLUTION);
					WorldAlignedLeader = GradeCalculation.CreateSpotLevelLeader(style_spot_level, start_point);
					break;

				case CalviViaAnnotationType.SpotGrade:
					GradeCalculation = GradeCalculator.CalculatePositionNormal(get_position.Point(), start_normal_projected);
					WorldAlignedLeader = GradeCalculation.CreateSpotGradeLeader(style_spot_grade, get_position.Point());
					break;
			}

			// The second pick draws a rubber band from the start point. Because start_point is now
			// set, the preview shows the grade between the two points.
			if (GradeAnnotationType == CalviViaAnnotationType.PointToPointGrade)
			{
				get_position.SetBasePoint(start_point, true);
				
				if (get_position.Get() != GetResult.Point)
					return Result.Nothing;

				end_point = get_position.Point();

				// The end point uses the same fallback as the start: if the pick misses, its XY at
				// Z 0 is used.
				var end_point_intersection_success = GradeCalculationResult.IntersectObjects(target_objects, get_position.Point(), out Point3d _end_point_projected, out Vector3d _end_normal_projected, doc.ModelAbsoluteTolerance);

				GradeCalculation = GradeCalculator.CalculatePoint2Point(start_point, _end_point_projected.IsValid ? _end_point_projected : new Point3d(end_point.X, end_point.Y, 0.0));
				Point2PointDimension = GradeCalculation.CreatePointToPointGradeDimension(style_p2p_grade);
			}

			ObjectAttributes attributes = doc.CreateDefaultAttributes();

			// Stash enumerated document settings
			ArchivableDictionary user_dict = attributes.UserDictionary;
			// The user dictionary travels with the added annotation and records how it was
			// produced.
			user_dict.SetTELSAZOObjectSource(ObjectSource);
			user_dict.SetTELSAZOSlopeFormat(SlopeFormat);
			// GradeCalculation is the calculation at the picked points, so the stored slope text
			// matches the annotation added.
			user_dict.SetFormattedSlopeValue(GradeCalculation.GradeString);

			// UsePreference puts the annotation on the plug-in's grade annotation layer.
			// UseCurrent puts it on the document's current layer.
			switch (AnnotationTargetLayer)
			{
				case CalviViaAnnotationTargetLayer.UsePreference:
					attributes.LayerIndex = doc.Layers.GetGradeAnnotationLayer().Index;
					break;
				case CalviViaAnnotationTargetLayer.UseCurrent:
					attributes.LayerIndex = doc.Layers.CurrentLayerIndex;
					break;
			}

			switch (GradeAnnotationType)
			{
				case CalviViaAnnotationType.SpotLevel:
					user_dict.SetTELSAZOObjectType(TELSAZOObjectType.SpotLevel);
					user_dict.SetTELSAZOSpotLevelPrefix(SpotLevelPrefix);
					break;

				case CalviViaAnnotationType.SpotGrade:
					user_dict.SetTELSAZOObjectType(TELSAZOObjectType.SpotGrade);
					break;

				case CalviViaAnnotationType.PointToPointGrade:
					user_dict.SetTELSAZOObjectType(TELSAZOObjectType.PointToPointGrade);
					break;
			}

			
			// Only an object source records the picked object's Id. A layer source stores no
			// source object.
			switch(ObjectSource)
			{
				case TELSAZOObjectSource.Layer:
				break;
				case TELSAZOObjectSource.Object:
					user_dict.SetSourceObjectId(oref_target.Object().Id);
				break;
			}

			switch(SlopeFormat)
			{
				case TELSAZOSlopeFormat.Ratio:
					user_dict.SetTELSAZOSlopeFormat(SlopeFormat);
				break;
				case TELSAZOSlopeFormat.Percentage:
					user_dict.SetTELSAZOSlopeFormat(SlopeFormat);
				break;
			}


			// Both target choices add the same leader and dimension.
			switch (AnnotationTarget)
			{
				case CalviViaAnnotationTarget.Plane:
					// The leader and dimension saved here are the ones built at the picked
					// points. A type that never set one of them leaves it null, and it is skipped.
					if (WorldAlignedLeader != null)
						doc.Objects.AddLeader(WorldAlignedLeader, attributes);

					if (Point2PointDimension != null)
						doc.Objects.AddLinearDimension(Point2PointDimension, attributes);

					break;

				case CalviViaAnnotationTarget.PlaneAndSurfaace:
					if (WorldAlignedLeader != null)
						doc.Objects.AddLeader(WorldAlignedLeader, attributes);

					if (Point2PointDimension != null)
						doc.Objects.AddLinearDimension(Point2PointDimension, attributes);

					break;
			}

			// The plug-in's dynamic content is refreshed before the views redraw, so the new
			// annotation is shown.
			doc.UpdateDynamicCalviViaContent();
			doc.Views.Redraw();
			return Result.Success;
		}

		/// <summary>
		/// Runs on every cursor move during the point picks. It intersects the cursor with the
		/// targets and draws the annotation that matches the current type.
		/// </summary>
		private void DynamicDrawGrade(object sender, GetPointDrawEventArgs e)
		{
			// Converts world points to screen coordinates for the 2D text labels.
			var xformWorldToPageView = e.Viewport.ParentView.ActiveViewport.GetTransform(CoordinateSystem.World, CoordinateSystem.Screen);

			bool intersected = GradeCalculationResult.IntersectObjects(target_objects, e.CurrentPoint, out Point3d current_point_projected, out Vector3d current_normal_projected, doc.ModelAbsoluteTolerance);

			// Falls back to the cursor's XY at Z 0 when the cursor misses the targets.
			var current_point = current_point_projected.IsValid ? current_point_projected : new Point3d(e.CurrentPoint.X, e.CurrentPoint.Y, 0.0);

			switch (GradeAnnotationType)
			{
				case CalviViaAnnotationType.SpotLevel:

					GradeCalculation = GradeCalculator.CalculateGradePoint(current_point_projected, SpotLevelPrefix, doc.ModelUnitSystem, UNITS_TARGET, LINEAR_RESOLUTION);
					WorldAlignedLeader = GradeCalculation.CreateSpotLevelLeader(style_spot_level, current_point);
					e.Display.DrawAnnotation(WorldAlignedLeader, Color.Black);
				break;

				case CalviViaAnnotationType.SpotGrade:

					GradeCalculation = GradeCalculator.CalculatePositionNormal(e.CurrentPoint, current_normal_projected);

					WorldAlignedLeader = GradeCalculation.CreateSpotGradeLeader(style_spot_grade, e.CurrentPoint);

					e.Display.DrawAnnotation(WorldAlignedLeader, Color.Black);

					break;

				case CalviViaAnnotationType.PointToPointGrade:

					// Cleared so that a leader left over from a spot preview is not added for a
					// point-to-point annotation.
					WorldAlignedLeader = null;

					// First-point stage: a level label is drawn at the cursor, or "?.??" when the
					// cursor is off the targets.
					if (start_point == Point3d.Unset)
					{
						GradeCalculationResult GradeCalculation_StartPoint = GradeCalculator.CalculateGradePoint(current_point_projected, SpotLevelPrefix, doc.ModelUnitSystem, UNITS_TARGET, LINEAR_RESOLUTION);

						var point_start = new Point3d(current_point.X, current_point.Y, 0.0);

						point_start.Transform(xformWorldToPageView);

						e.Display.Draw2dText(intersected ? GradeCalculation_StartPoint.RLStartString : "?.??", System.Drawing.Color.Black, point_start, true, Fonts.SmallFont, new Vector2d(Fonts.SmallFont.Size, 0.0), TEXT_MASK_COLOUR, Fonts.SmallFont.Size, (float)MASK_CORNER_RADIUS);
					}

					else
					{
						// Second-point stage: the start and end levels are labelled, and the
						// dimension is built from the fixed start point to the cursor.
						GradeCalculationResult GradeCalculation1 = GradeCalculator.CalculatePoint2Point(start_point, current_point);

						var point_start = new Point3d(start_point.X, start_point.Y, 0.0);

						point_start.Transform(xformWorldToPageView);

						e.Display.Draw2dText(start_point_intersection_success ? GradeCalculation1.RLStartString : "?.??", System.Drawing.Color.Black, point_start, true, Fonts.SmallFont, new Vector2d(Fonts.SmallFont.Size, 0.0), TEXT_MASK_COLOUR, Fonts.SmallFont.Size, (float)MASK_CORNER_RADIUS);

						var point_end = new Point3d(current_point.X, current_point.Y, 0.0);

						point_end.Transform(xformWorldToPageView);

						e.Display.Draw2dText(intersected ? GradeCalculation1.RLEndString : "?.??", System.Drawing.Color.Black, point_end, true, Fonts.SmallFont, new Vector2d(Fonts.SmallFont.Size, 0.0), TEXT_MASK_COLOUR, Fonts.SmallFont.Size, (float)MASK_CORNER_RADIUS);

						// The dimension is rebuilt on every preview frame; the one stored is built
						// again at the picked points.
						Point2PointDimension = GradeCalculation1.CreatePointToPointGradeDimension(style_p2p_grade);

						if(Point2PointDimension != null)
							e.Display.DrawAnnotation(Point2PointDimension, Color.Black);
					}

					break;
			}
		}

		/// <summary>
		/// Set by the constructor and returned by Instance.
		/// </summary>
		private static CmdGradeAnnotation _instance;
	}
}
