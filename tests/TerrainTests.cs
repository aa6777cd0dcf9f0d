/*
 * Checks the terrain commands through Host scripts: TIN generation, seam offsets, cut and fill,
 * watershed, grade analysis, and what happens on bad input. Each test starts from Host.NewDoc and
 * looks up results by full layer path with On. Tin requires exactly one mesh on Generated TIN, so
 * any rerun that adds a mesh instead of replacing it fails there. Command output, including
 * "[view]" lines, is checked as text.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

[Collection("host")]
public class TerrainTests
{
    /// <summary>
    /// A 10 m square boundary rising from z 50 at y=0 to z 1050 at y=10000; the newlines separate
    /// commands.
    /// </summary>
    const string Boundary = "Layer \"Site Boundary\"\nPolyline 0,0,50 10000,0,50 10000,10000,1050 0,10000,1050 Close\n";

    /// <summary>The objects on the layer with this full path.</summary>
    static RhinoObject[] On(RhinoDoc doc, string layer) =>
        doc.Objects.Where(o => doc.Layers[o.Attributes.LayerIndex].FullPath == layer).ToArray();

    static Mesh Tin(RhinoDoc doc) => (Mesh)Assert.Single(On(doc, "Generated TIN")).Geometry;

    [Fact]
    public void GenerateTinMakesAnUpwardMeshWithContoursLabelsAndFlatCopiesAndARerunReplacesThem()
    {
        var doc = Host.NewDoc();
        // The control point at the centre has z 550, the boundary's own height at y=5000; the
        // leader line crosses the whole site along x=5000.
        Host.Run(Boundary + "Layer \"Control Curve\"\nPoint 5000,5000,550\nLayer \"Contour Label Leader\"\nLine 5000,-500,0 5000,10500,0");
        Host.Run("Layer \"Batter Top\"\nPolyline 2000,2000,250 8000,2000,250 Enter");
        // The second pass checks that a rerun replaces every output, since the Single and count
        // asserts would fail on leftovers.
        for (int run = 0; run < 2; run++)
        {
            Assert.Contains("DLGRGenerateTIN: Success", Host.Run("-DLGRGenerateTIN Enter"));
            var tin = Tin(doc);
            Assert.Contains(new Point3d(5000, 5000, 550), tin.Vertices.Points);
            Assert.All(tin.FaceNormals, n => Assert.True(n.Z > 0));
            // Minor contours fall at 100 to 900 and the major at 1000, within the boundary's range
            // of 50 to 1050.
            Assert.Equal(Enumerable.Range(1, 9).Select(i => i * 100.0), On(doc, "Contour - Minor").Select(o => ((Curve)o.Geometry).PointAtStart.Z));
            Assert.Equal(1000, ((Curve)Assert.Single(On(doc, "Contour - Major")).Geometry).PointAtStart.Z);
            var flat = On(doc, "Contour - Minor - 2DInterval").Concat(On(doc, "Contour - Major - 2DInterval")).Select(o => (Curve)o.Geometry).ToArray();
            // There are ten contours, and each flat copy is split in two where the leader crosses
            // it.
            Assert.Equal(20, flat.Length);
            // No piece spans x=5000 at its own y, so each piece lies wholly on one side of the
            // leader.
            Assert.All(flat, c => Assert.True(c.GetBoundingBox(true).Max.Z == 0 && !c.GetBoundingBox(true).Contains(new Point3d(5000, c.PointAtStart.Y, 0))));
            // Labels are in metres, so the 100 mm contour reads "0.1".
            Assert.Equal(new[] { "0.1", "0.2", "0.3", "0.4", "0.5", "0.6", "0.7", "0.8", "0.9" },
                On(doc, "Contour - Minor - 2DLabels").Select(o => ((TextEntity)o.Geometry).PlainText));
            Assert.Equal("1", ((TextEntity)Assert.Single(On(doc, "Contour - Major - 2DLabels")).Geometry).PlainText);
            var top = (Curve)Assert.Single(On(doc, "Batter Top - 2D")).Geometry;
            Assert.Equal(new Point3d(8000, 2000, 0), top.PointAtEnd);
        }
        // With zero decimal places, all nine minor labels read "0".
        Host.Run("DocumentProperties \"Label Decimal Places=0\" OK -DLGRGenerateTIN Enter");
        Assert.Equal(Enumerable.Repeat("0", 9), On(doc, "Contour - Minor - 2DLabels").Select(o => ((TextEntity)o.Geometry).PlainText));
    }

    [Fact]
    public void MultiPassRaisesTheTinAlongASeamByItsOffset()
    {
        var doc = Host.NewDoc();
        // #2 is the seam line drawn after the boundary; it is given an offset of 300.
        Host.Run(Boundary + "Layer \"Seam Curve\"\nLine 2000,5000,0 8000,5000,0\nDLGRSeamOffset #2 Enter 300");
        Assert.Contains("DLGRGenerateTIN: Success", Host.Run("-DLGRGenerateTIN TINGenerationMode=MultiPass"));
        var seam = Tin(doc).Vertices.Points.Where(p => p.Y == 5000).ToArray();
        // All seven TIN vertices on y=5000 sit at 850, the surface's 550 there plus the 300
        // offset.
        Assert.Equal(Enumerable.Repeat(850.0, 7), seam.Select(p => p.Z));
        // A boundary that encloses nothing in plan cannot be patched: it is reported and left out.
        var output = Host.Run("Layer \"Site Boundary\"\nPolyline 20000,0,0 20000,0,100 21000,0,100 Close\n-DLGRGenerateTIN Enter");
        Assert.Contains("Dialog: Support", output);
        Assert.Contains("DLGRGenerateTIN: Success", output);
        // The seam vertices are unchanged, so the bad boundary was left out and did not spoil the
        // rest.
        Assert.Equal(seam, Tin(doc).Vertices.Points.Where(p => p.Y == 5000));
        Assert.Contains("Dialog: Support", Host.Run("-DLGRGenerateTIN TINGenerationMode=SinglePass"));
    }

    [Fact]
    public void CutFillReportsCubicMetresAndReplacesItsMeshes()
    {
        var doc = Host.NewDoc();
        Host.Run("Layer \"Existing TIN\"\n3DFace 0,0,0 1000,0,0 1000,1000,0 0,1000,0");
        Host.Run("Layer \"Site Boundary\"\nPolyline 0,0,-200 1000,0,200 1000,1000,200 0,1000,-200 Close\n-DLGRGenerateTIN Enter");
        // Runs twice; the Single asserts below show the second run replaced the first run's
        // meshes.
        Host.Run("DLGRCalculateCutFill");
        var output = Host.Run("DLGRCalculateCutFill");
        // The designed plane runs from −200 to +200 across 1000 and meets the flat ground at
        // x=500, so cut and fill are each 0.5×500×200×1000 mm³, which is 0.05 m³.
        Assert.Contains("Cut = 0.05M3, Fill = 0.05M3, Balance = 0M3", output);
        var cut = Assert.Single(On(doc, "Cut Volume")).Geometry.GetBoundingBox(true);
        // −150 is the designed height at x=125: −200 + 400×125/1000.
        Assert.Equal((new Point3d(0, 0, -150), new Point3d(500, 1000, 0)), (cut.Min, cut.Max));
        var fill = Assert.Single(On(doc, "Fill Volume")).Geometry.GetBoundingBox(true);
        Assert.Equal((new Point3d(500, 0, 0), new Point3d(1000, 1000, 150)), (fill.Min, fill.Max));
        Assert.Contains("Simulating watershed on 1 meshes.", Host.Run("DLGRSimulateWatershed"));

        // a site 1100 by 200, no multiple of the 250 sample and narrower than it, is sampled whole
        Host.NewDoc();
        Host.Run("Layer \"Existing TIN\"\n3DFace 0,0,0 1100,0,0 1100,200,0 0,200,0");
        Host.Run("Layer \"Site Boundary\"\nPolyline 0,0,500 1100,0,500 1100,200,500 0,200,500 Close\n-DLGRGenerateTIN Enter");
        // All 1100×200 mm of the site is filled 500 deep: 1.1×10⁸ mm³, which is 0.11 m³.
        Assert.Contains("Cut = 0M3, Fill = 0.11M3, Balance = 0.11M3", Host.Run("DLGRCalculateCutFill"));
    }

    [Fact]
    public void GradeAnalysisColoursFacesBySlopeWithALegendAndShowsTheObjectsAgain()
    {
        var doc = Host.NewDoc();
        Host.Run(Boundary + "-DLGRGenerateTIN Enter");
        var output = Host.Run("-DLGRAnalyseSurfaceGrade AnalysisMode=Drainage ObjectSource=Layer Enter Enter");
        // On this plane every one of the 40 TIN faces gets the same colour.
        Assert.Contains("[view] false colours: 40 faces #D3D3D3", output);
        Assert.Contains("[view] Good Runoff", output);
        // The TIN is shown again once the analysis ends.
        Assert.False(Assert.Single(On(doc, "Generated TIN")).IsHidden);
        // typed without the dash, the command offers its options too
        Assert.Contains("[view] Planting Analysis", Host.Run("DLGRAnalyseSurfaceGrade AnalysisMode=Planting ObjectSource=Layer Enter Enter"));

        // One face slopes 100 over 1000; the other is a flat triangle.
        Host.Run("3DFace 0,0,0 1000,0,0 1000,1000,100 0,1000,100\n3DFace 0,0,0 1000,0,0 1000,1000,0 Enter");
        // Picks the last two objects by their # indexes in the document.
        output = Host.Run($"-DLGRAnalyseSurfaceGrade AnalysisMode=Access ObjectSource=Object Enter #{doc.Objects.Count() - 1} #{doc.Objects.Count()} Enter Enter");
        Assert.Contains("[view] false colours: 1 face #FF0000", output);
        Assert.Contains("[view] false colours: 1 face #86CFFA", output);
        Assert.Contains("[view] Accessibility Analysis", output);
        // Every object hidden for the analysis is shown again.
        Assert.DoesNotContain(doc.Objects, o => o.IsHidden);
    }

    [Fact]
    public void WrongInputStopsBeforeAnythingIsDeletedOrHidden()
    {
        var doc = Host.NewDoc();
        Host.Run("Layer \"Existing TIN\"\n3DFace 0,0,0 1000,0,0 1000,1000,0 Enter");
        // With only an existing TIN, analysing by layer fails and hides nothing.
        Assert.Contains("DLGRAnalyseSurfaceGrade: Failure", Host.Run("-DLGRAnalyseSurfaceGrade ObjectSource=Layer Enter"));
        Assert.False(doc.Objects.First().IsHidden);
        var cutFill = Host.Run("DLGRCalculateCutFill");
        Assert.Contains("Not enough information", cutFill);
        Assert.Contains("DLGRCalculateCutFill: Nothing", cutFill);

        Host.Run(Boundary + "-DLGRGenerateTIN Enter");
        // The count includes the boundary, which is deleted next.
        var count = doc.Objects.Count();
        doc.Objects.Delete(On(doc, "Site Boundary")[0], true);
        var none = Host.Run("-DLGRGenerateTIN Enter");
        Assert.Contains("No boundary curves found.", none);
        Assert.Contains("DLGRGenerateTIN: Nothing", none);
        // The old TIN is kept when no boundary is found.
        Tin(doc);

        // Two squares overlapping in plan, so the boundaries cross each other.
        var crossing = Host.Run("Polyline 0,0 1000,0 1000,1000 0,1000 Close\nPolyline 500,500 1500,500 1500,1500 500,1500 Close\n-DLGRGenerateTIN Enter Enter");
        Assert.Contains("Boundary curves intersect themselves or each other in plan.", crossing);
        Assert.Equal(2, crossing.Split("[view] !").Length - 1);
        Assert.Contains("DLGRGenerateTIN: Failure", crossing);
        // One object was deleted and two polylines added, so the failed run neither added nor
        // removed anything.
        Assert.Equal(count + 1, doc.Objects.Count());
        Host.Run("-DLGRAnalyseSurfaceGrade ObjectSource=Object Cancel");
    }
}
