/*
 * Checks the level commands. DLGRElevate moves picked objects in place by a level difference, and
 * DLGRMeasureHeight reports the height between two points or above a chosen datum without touching
 * the document. Both report Cancel and change nothing when a prompt is cancelled or no object is
 * picked.
 */
using Rhino;
using Rhino.Geometry;
using Xunit;

[Collection("host")]
public class LevelsTests
{
    [Fact]
    public void ElevateMovesByTheLevelDifferenceKeepsTheIdAndOffersTheLastTargetAgain()
    {
        var doc = Host.NewDoc();
        Host.Run("3DFace 0,0,10 1000,0,10 1000,1000,10 0,1000,10");
        var id = Assert.Single(doc.Objects).Id;

        // The reference point at 10 and the target of 12.5 move the face up 2.5.
        Assert.Contains("DLGRElevate: Success", Host.Run("DLGRElevate #1 Enter 0,0,10 12.5"));
        Assert.Equal(12.5, Assert.Single(doc.Objects).Geometry.GetBoundingBox(true).Min.Z, 9);

        // The second Enter takes the offered last target, 12.5, as the level to move from, so a
        // target of 15 lifts the face a further 2.5.
        Assert.Contains("DLGRElevate: Success", Host.Run("DLGRElevate #1 Enter Enter 15"));
        var face = Assert.Single(doc.Objects);
        Assert.Equal(id, face.Id);
        var box = face.Geometry.GetBoundingBox(true);
        Assert.Equal(15, box.Min.Z, 9);
        Assert.Equal(15, box.Max.Z, 9);
    }

    [Fact]
    public void MeasureHeightShowsLevelsHeightAndAdviceAndLeavesTheDocument()
    {
        var doc = Host.NewDoc();
        var close = Host.Run("DLGRMeasureHeight 0,0,2000 0,0,500");
        // The points 2000 and 500 read as 2.000 and 0.500, so the height is 1.500.
        Assert.Contains("[view] H:1.500 (T 2.000, B 0.500)", close);
        Assert.Contains("[view] A balustrade is required at this height.", close);
        Assert.Contains("DLGRMeasureHeight: Success", close);

        // Points apart in plan give two levels and a height instead of the compact H: line.
        var apart = Host.Run("DLGRMeasureHeight 0,0,2000 1000,0,500");
        Assert.Contains("[view] RL 2.000\n[view] RL 0.500\n[view] HEIGHT 1.500 Meters", apart.Replace("\r", ""));
        Assert.DoesNotContain("H:", apart);
        Assert.Empty(doc.Objects);

        // the advice is in millimetres whatever the document's units
        Host.NewDoc().ModelUnitSystem = UnitSystem.Meters;
        Assert.Contains("[view] A balustrade is required at this height.", Host.Run("DLGRMeasureHeight 0,0,2 0,0,0.5"));
    }

    [Fact]
    public void MeasureHeightTakesTheHighestChosenSurfaceOrMeshAboveOrBelowThePoint()
    {
        var doc = Host.NewDoc();
        doc.Objects.Add(Surface.CreateExtrusion(new LineCurve(new Point3d(-500, -500, 300), new Point3d(500, -500, 300)), new Vector3d(0, 1000, 0)));
        Host.Run("3DFace -500,-500,800 500,-500,800 500,500,800 -500,500,800");

        // The point is above both datums, but only the surface at 300 is chosen, so 2000 − 300
        // reads H:1.700.
        Assert.Contains("[view] H:1.700 (T 2.000, B 0.300)", Host.Run("DLGRMeasureHeight ChooseDatumSurface #1 Enter 0,0,2000"));
        // With the point below both, the higher mesh at 800 becomes the top and the point the
        // bottom, so 800 − 100 reads H:0.700.
        Assert.Contains("[view] H:0.700 (T 0.800, B 0.100)", Host.Run("DLGRMeasureHeight ChooseDatumSurface #1 #2 Enter 0,0,100"));
    }

    [Fact]
    public void NoObjectPickedOrACancelledPromptEndsWithoutChange()
    {
        var doc = Host.NewDoc();
        Host.Run("3DFace 0,0,10 1000,0,10 1000,1000,10 Enter");
        Assert.Contains("DLGRElevate: Cancel", Host.Run("DLGRElevate Enter"));
        Assert.Contains("DLGRMeasureHeight: Cancel", Host.Run("DLGRMeasureHeight Cancel"));
        Assert.Contains("DLGRMeasureHeight: Cancel", Host.Run("DLGRMeasureHeight 0,0,100 Cancel"));
        Assert.Contains("DLGRMeasureHeight: Cancel", Host.Run("DLGRMeasureHeight ChooseDatumSurface Cancel"));
        Assert.Equal(10, Assert.Single(doc.Objects).Geometry.GetBoundingBox(true).Max.Z, 9);
    }
}
