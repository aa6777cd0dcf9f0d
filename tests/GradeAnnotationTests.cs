/*
 * Drives the grade annotation command through the shared host against a metre mesh rising 1 in 20
 * along X, and checks each annotation's text, kind, layer and stored tags. SlopeDoc builds that
 * mesh as object #1, Annotate puts the same source and target options in front of each run, and
 * Texts reads back everything made after the mesh. Later tests lift the mesh and run the
 * recalculate and detach commands to see which annotations follow the terrain.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using TELSAZO.Grade;
using TELSAZO.Grade.Extensions;
using Xunit;

[Collection("host")]
public class GradeAnnotationTests
{
    /// <summary>A metre document with a plane mesh (#1) rising 1 in 20 along X over 0..100 x 0..100.</summary>
    static RhinoDoc SlopeDoc()
    {
        var doc = Host.NewDoc();
        doc.ModelUnitSystem = UnitSystem.Meters;
        // The far edge sits 5 above X 0 over a run of 100, so at X 5 the level is 5 × 5 / 100 =
        // 0.25 and every slope reads 1:20.
        Host.Run("Layer \"Generated TIN\" 3DFace 0,0,0 100,0,5 100,100,5 0,100,0");
        return doc;
    }

    /// <summary>
    /// The caller's options come after the defaults, so an ObjectSource or TargetLayer it passes
    /// overrides them, as in the Notes run.
    /// </summary>
    static string Annotate(string options, string input) =>
        Host.Run("-DLGRAnnotation ObjectSource=Object TargetLayer=UsePreference " + options + " Enter " + input);

    /// <summary>
    /// Skips the mesh, which is made first, and casts every later object to an annotation, so it
    /// suits only documents that hold the mesh and then annotations.
    /// </summary>
    static string[] Texts(RhinoDoc doc) => doc.Objects.Skip(1).Select(o => ((AnnotationBase)o.Geometry).PlainText).ToArray();

    [Fact]
    public void AnnotationAddsSpotLevelSpotGradeAndPointToPointTaggedOnTheirLayer()
    {
        var doc = SlopeDoc();
        Annotate("AnnotationType=SpotLevel", "#1 5,5");
        Annotate("AnnotationType=SpotGrade", "#1 5,5");
        // a contour label draws no leader, and adds none from the run before
        Annotate("AnnotationType=ContourLabel", "#1 60,60");
        // The two picks are 20 apart along X and 1 apart in height, a 1:20 grade, and it is drawn
        // as a linear dimension rather than a leader.
        Annotate("AnnotationType=PointToPointGrade", "#1 10,50 30,50");
        Host.Run("Layer Notes");
        // With the layer as source only a point is picked; the annotation goes to the current
        // layer, Notes, and at X 5 it still reads RL 0.25.
        Annotate("AnnotationType=SpotLevel ObjectSource=Layer TargetLayer=UseCurrent", "5,60");

        var made = doc.Objects.Skip(1).ToArray();
        Assert.Equal(new[] { "RL 0.25", "1:20", "1:20", "RL 0.25" }, Texts(doc));
        Assert.Equal(new[] { typeof(LeaderObject), typeof(LeaderObject), typeof(LinearDimensionObject), typeof(LeaderObject) }, made.Select(o => o.GetType()));
        Assert.Equal(new[] { "Grade Annotations", "Grade Annotations", "Grade Annotations", "Notes" }, made.Select(o => doc.Layers[o.Attributes.LayerIndex].FullPath));
        Assert.Equal(new[] { TELSAZOObjectType.SpotLevel, TELSAZOObjectType.SpotGrade, TELSAZOObjectType.PointToPointGrade, TELSAZOObjectType.SpotLevel },
            made.Select(o => o.Attributes.UserDictionary.GetTELSAZOObjectType()));
        Assert.Equal(doc.Objects.First().Id, made[0].Attributes.UserDictionary.GetSourceObjectId());
        Assert.Equal(TELSAZOObjectSource.Layer, made[3].Attributes.UserDictionary.GetTELSAZOObjectSource());

        // a point-to-point grade after a spot level stores its own slope, not the level's
        Annotate("AnnotationType=PointToPointGrade", "#1 10,50 30,50");
        Assert.Equal("1:20", doc.Objects.Last().Attributes.UserDictionary.GetFormattedSlopeValue());
    }

    [Fact]
    public void AfterOpenTheAnnotationTakesTheOpenedDocumentsLabelUnits()
    {
        Host.NewDoc();
        var path = Path.Combine(Path.GetTempPath(), "labels-mm-" + Guid.NewGuid().ToString("N") + ".3dm");
        // Saving and reopening replaces the document, so the check is that the label unit comes
        // from the opened file.
        Host.Run($"DocumentProperties \"Label Unit=Millimeters\" OK Save {path} Open {path}");
        Host.Run("3DFace 0,0,0 100000,0,5000 100000,100000,5000 0,100000,0");
        var preview = Annotate("AnnotationType=PointToPointGrade", "#1 10000,50000 Cancel");
        File.Delete(path);
        // At X 10000 the level is 10000 / 20 = 500; the trailing newline rules out a longer
        // reading.
        Assert.Contains("[view] RL 500" + Environment.NewLine, preview);
    }

    [Fact]
    public void SelAnnotationsSelectsThePlugInsAnnotationsNotPlainLeaders()
    {
        var doc = SlopeDoc();
        Annotate("AnnotationType=SpotLevel", "#1 5,5");
        Annotate("AnnotationType=SpotGrade", "#1 5,5");
        Annotate("AnnotationType=PointToPointGrade", "#1 10,50 30,50");
        // This leader is added straight through the object table, so it carries no plug-in tags
        // and must stay unselected.
        doc.Objects.AddLeader(Leader.Create("plain", Plane.WorldXY, null, new[] { new Point3d(1, 1, 0), new Point3d(3, 1, 0) }), null);

        Host.Run("SelAnnotations");
        Assert.Equal(new uint[] { 2, 3, 4 }, doc.Objects.GetSelectedObjects(false, false).Select(o => o.RuntimeSerialNumber));
    }

    [Fact]
    public void DetachFreesTheSelectedAnnotationsOrAllAndRecalculationLeavesThemAlone()
    {
        var doc = SlopeDoc();
        Annotate("AnnotationType=SpotLevel", "#1 5,5");
        Annotate("AnnotationType=SpotLevel", "#1 5,60");
        doc.Objects.Find(2u).Select(true);

        Assert.Contains("[OK] [Cancel]", Host.Run("DLGRDetachGradeAnnotations OK"));
        // The lift of 1 reaches only the second annotation, which is still attached and now reads
        // RL 1.25; the detached first one keeps RL 0.25, and its kind reads Unknown.
        Host.Run("SelNone DLGRElevate #1 Enter 0,0,0 0,0,1 DLGRRecalculateGradeAnnotations");
        Assert.Equal(new[] { "RL 0.25", "RL 1.25" }, Texts(doc));
        Assert.Equal(TELSAZOObjectType.Unknown, doc.Objects.Find(2u).Attributes.UserDictionary.GetTELSAZOObjectType());

        // With nothing selected, detach acts on every remaining annotation.
        Host.Run("DLGRDetachGradeAnnotations OK");
        Assert.Empty(doc.Objects.FindCalviViaAnnotationObjects());
        Assert.Equal(new[] { "RL 0.25", "RL 1.25" }, Texts(doc));
    }

    [Fact]
    public void RecalculateSamplesEachAnnotationsSourceAgain()
    {
        var doc = SlopeDoc();
        Annotate("AnnotationType=SpotLevel", "#1 5,5");
        Annotate("AnnotationType=SpotGrade", "#1 5,5");
        Annotate("AnnotationType=PointToPointGrade", "#1 10,50 30,50");
        Host.Run("DLGRElevate #1 Enter 0,0,0 0,0,1");
        Assert.Equal("RL 0.25", Texts(doc)[0]);

        Assert.Contains("DLGRRecalculateGradeAnnotations: Success", Host.Run("DLGRRecalculateGradeAnnotations"));
        Assert.Equal(new[] { "RL 1.25", "1:20", "1:20" }, Texts(doc));
    }

    [Fact]
    public void WrongInputAddsOrChangesNothingAndMissingTerrainReadsQuestionMarks()
    {
        var doc = SlopeDoc();
        Assert.Contains("DLGRAnnotation: Nothing", Annotate("AnnotationType=SpotLevel", "Enter"));
        Assert.Single(doc.Objects);

        Annotate("AnnotationType=SpotLevel", "#1 200,5");
        Annotate("AnnotationType=SpotGrade", "#1 5,5");
        Annotate("AnnotationType=PointToPointGrade", "#1 10,50 30,50");
        Assert.Equal("RL ?.??", Texts(doc)[0]);

        // An annotation with one end off the mesh is still added and reports Success, reading
        // ?:??; at X 40 the level is 40 / 20 = 2.
        Assert.Contains("DLGRAnnotation: Success", Annotate("AnnotationType=PointToPointGrade", "#1 10,50 200,50 Cancel"));
        Assert.Contains("DLGRAnnotation: Success", Annotate("AnnotationType=SpotLevel", "#1 40,5 Cancel"));
        Assert.Equal(new[] { "?:??", "RL 2" }, Texts(doc)[3..]);

        Assert.Contains("DLGRDetachGradeAnnotations: Nothing", Host.Run("DLGRDetachGradeAnnotations Cancel"));
        Assert.Equal(5, doc.Objects.FindCalviViaAnnotationObjects().Length);

        // With the mesh gone, recalculation turns all five annotations, levels included, into
        // ?:??; the mesh is no longer first, so every object is read.
        doc.Objects.Delete(doc.Objects.First());
        Assert.Contains("DLGRRecalculateGradeAnnotations: Success", Host.Run("DLGRRecalculateGradeAnnotations"));
        Assert.Equal(new[] { "?:??", "?:??", "?:??", "?:??", "?:??" }, doc.Objects.Select(o => ((AnnotationBase)o.Geometry).PlainText));
    }
}
