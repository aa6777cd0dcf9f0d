/*
 * Checks the grading curve commands through the shared host by reading back curve vertices, so
 * each assertion is a worked example of the geometry. Curves parses the host's List output, taking
 * the text after " curve " up to " keys=", and returns curves in document order. Indices therefore
 * follow creation order, with input curves that stay in the document coming first. A pick such as
 * #3 counts objects in the order they were made in the document, deleted ones included.
 */
using Rhino;
using TELSAZO.Grade.Extensions;
using Xunit;

[Collection("host")]
public class GradeLinesTests
{
    /// <summary>The vertices of every curve in the document, as List prints them.</summary>
    static string[] Curves() => Host.Run("List").Split('\n').Where(l => l.Contains(" curve "))
        .Select(l => l[(l.IndexOf(" curve ") + 7)..].Split(" keys=")[0].Trim()).ToArray();

    [Fact]
    public void GradeDropsTheEndByRunOverGradeAndAWidthGivesTwoEdges()
    {
        Host.NewDoc();
        // Grade 20 means 1 in 20, so over 1000 the end drops 1000 / 20 = 50, and width 200 puts an
        // edge 100 to either side.
        Host.Run("DLGRGrade 0,0,0 1000,0,0 20 200");
        var edges = Curves();
        Assert.Equal(2, edges.Length);
        Assert.StartsWith("0,100,0 ", edges[0]);
        Assert.EndsWith(" 1000,100,-50", edges[0]);
        Assert.StartsWith("0,-100,0 ", edges[1]);
        // A line shorter than the 100-unit sampling gets its edges too.
        Host.NewDoc();
        Host.Run("DLGRGrade 0,0,0 10,0,0 20 200");
        Assert.Equal(new[] { "0,100,0 10,100,-0.5", "0,-100,0 10,-100,-0.5" }, Curves());

        Host.NewDoc();
        // With width 0 only the centre line is drawn; the picked end's Z of 1 is not used, and the
        // end still drops 10 / 20 = 0.5 from the start.
        Assert.Contains("DLGRGrade: Success", Host.Run("DLGRGrade 0,0,0 10,0,1 20 0"));
        Assert.Equal(new[] { "0,0,0 10,0,-0.5" }, Curves());
    }

    [Fact]
    public void GradeCurveRisesFromThePickedEndAndAWidthOverAMeshAddsEdgesAndBatters()
    {
        Host.NewDoc();
        Host.Run("Polyline 0,0,0 6000,0,0 6000,8000,0 Enter");
        Assert.Contains("DLGRGradeCurve: Success", Host.Run("DLGRGradeCurve #1 0,0,0 0 20"));
        // Curves()[0] is the input. Levels rise from the picked start: 6000 / 20 = 300 at the
        // corner, then 300 + 8000 / 20 = 700 at the end.
        Assert.Equal("0,0,0 6000,0,300 6000,8000,700", Curves()[1]);
        // A path shorter than the minimum segment gets its edges too.
        Host.NewDoc();
        Host.Run("Line 0,0,0 100,0,0");
        Host.Run("DLGRGradeCurve #1 0,0,0 0 Width=1000 20");
        Assert.Equal(new[] { "0,500,0 100,500,5", "0,-500,0 100,-500,5" }, Curves()[1..]);

        Host.NewDoc();
        Host.Run("Line 0,0,0 1000,0,0");
        Host.Run("3DFace -20000,-20000,-1000 20000,-20000,-1000 20000,20000,-1000 -20000,20000,-1000");
        // The pick near X 1000 starts the grade there, so the edges at ±500 rise to 1000 / 20 = 50
        // at X 0. The batters run out 1 in 6 to the mesh 1000 below: 1000 × 6 + 500 = 6500 at the
        // start, and (1000 + 50) × 6 + 500 = 6800 at the far end.
        Host.Run("DLGRGradeCurve #1@1000,0,0 1000,0,0 0 Width=1000 SetExistingSurface #2 20");
        var curves = Curves();
        Assert.Equal(5, curves.Length);
        Assert.StartsWith("1000,-6500,-1000 ", curves[1]);
        Assert.EndsWith(" 0,6800,-1000", curves[2]);
        Assert.StartsWith("1000,-500,0 ", curves[3]);
        Assert.EndsWith(" 0,500,50", curves[4]);
        // Width back to 0 and the mesh cleared for the next run.
        Host.Run("DLGRGradeCurve #1 0,0,0 0 SetExistingSurface Cancel Width=0 Cancel");
    }

    [Fact]
    public void GradeCurveRemembersDeleteInputAndShowsIt()
    {
        var doc = Host.NewDoc();
        Host.Run("Line 0,0,0 1000,0,0");
        Host.Run("Line 0,1000,0 1000,1000,0");
        Host.Run("DLGRGradeCurve #1 0,0,0 0 DeleteInput 20");
        Assert.Equal(new[] { "0,1000,0 1000,1000,0", "0,0,0 1000,0,50" }, Curves());
        var second = Host.Run("DLGRGradeCurve #2 0,1000,0 0 20");
        Assert.Contains("DeleteInput=Yes", second);
        Assert.Equal(new[] { "0,0,0 1000,0,50", "0,1000,0 1000,1000,50" }, Curves());

        // #3 is the first graded line; toggling DeleteInput back off keeps it, which leaves three
        // objects.
        Host.Run("DLGRGradeCurve #3 0,0,0 0 DeleteInput 20");
        Assert.Equal(3, doc.Objects.Count());
    }

    [Fact]
    public void CurveBatterRunsDownToTheMeshOnTheSideOfThePickedEnd()
    {
        Host.NewDoc();
        Host.Run("3DFace -10000,-10000,0 20000,-10000,0 20000,20000,0 -10000,20000,0");
        Host.Run("Line 0,0,1000 1000,0,1000");
        // The batter drops 1000 to the mesh at 1 in 6, so it lies 6000 out and is sampled every
        // 200; the side it lies on flips with the picked end.
        Assert.Contains("BatterGrade=6", Host.Run("DLGRCurveBatter #2 #1 0,0,1000"));
        Host.Run("DLGRCurveBatter #2 #1 1000,0,1000");
        var curves = Curves();
        Assert.Equal("0,6000,0 200,6000,0 400,6000,0 600,6000,0 800,6000,0 1000,6000,0", curves[1]);
        Assert.Equal("0,-6000,0 200,-6000,0 400,-6000,0 600,-6000,0 800,-6000,0 1000,-6000,0", curves[2]);

        // A length that is no multiple of the division still runs to the end.
        Host.Run("Line 0,0,1000 1100,0,1000");
        Host.Run("DLGRCurveBatter #5 #1 0,0,1000");
        Assert.EndsWith(" 1000,6000,0 1100,6000,0", Curves()[4]);
    }

    [Fact]
    public void ExtendByLineAddsTheLineToTheCrossingAndAVertexInTheSecondCurve()
    {
        var doc = Host.NewDoc();
        Host.Run("Line 0,0,0 5,0,0");
        Host.Run("Line 10,-5,0 10,5,0");
        var id = doc.Objects.Last().Id;
        // The first line's end at X 5 is carried to the second line at X 10: a segment from 5 to
        // 10 is added, and 10,0,0 is inserted into the second line, which keeps its id.
        Assert.Contains("DLGRExtendByLine: Success", Host.Run("DLGRExtendByLine #1@5,0,0 #2"));
        Assert.Equal(new[] { "0,0,0 5,0,0", "10,-5,0 10,0,0 10,5,0", "5,0,0 10,0,0" }, Curves());
        Assert.Equal(id, doc.Objects.ElementAt(1).Id);
        // A curve cannot be extended to itself.
        Assert.Contains("DLGRExtendByLine: Failure", Host.Run("DLGRExtendByLine #1@5,0,0 #1"));
    }

    [Fact]
    public void RationaliseReplacesACurveWithASparsePolylineOnTheChosenLayer()
    {
        var doc = Host.NewDoc();
        Host.Run("Polyline " + string.Join(" ", Enumerable.Range(0, 101).Select(i => i * 10 + ",0,0")) + " Enter");
        Host.Run("Layer Other");
        // The replacement stays on the input's layer, Default, rather than the current layer,
        // Other, and the 1000-long run is split into four spans of 250.
        Host.Run("DLGRRationaliseCurve #1 Enter");
        var result = Assert.Single(doc.Objects);
        Assert.Equal("Default", result.Layer.FullPath);
        Assert.Equal(new[] { "0,0,0 250,0,0 500,0,0 750,0,0 1000,0,0" }, Curves());

        // Toggling both options keeps the input and puts the new curve on the current layer.
        Host.Run("DLGRRationaliseCurve DeleteInput OutputTarget #2 Enter");
        Assert.Equal(2, doc.Objects.Count());
        Assert.Equal("Other", doc.Objects.Last().Layer.FullPath);
        // Back to the defaults (the toggles are remembered for the session).
        Assert.Contains("DeleteInput=No OutputTarget=Current", Host.Run("DLGRRationaliseCurve DeleteInput OutputTarget #3 Enter"));

        // A long segment is divided at the maximum curve division (1000).
        Host.NewDoc();
        Host.Run("Line 0,0,0 3000,0,0 DLGRRationaliseCurve #1 Enter");
        Assert.Equal(new[] { "0,0,0 1000,0,0 2000,0,0 3000,0,0" }, Curves());

        // A piece shorter than two minimum divisions (200) between a kink and an end is one span.
        Host.NewDoc();
        // Twenty spans of 50 run along X to a kink at 1000,0, then six spans of 50 run up Y. The
        // 1000 piece splits into spans of 250, while the 300 piece, being under 400, stays one
        // span.
        Host.Run("Polyline " + string.Join(" ", Enumerable.Range(0, 21).Select(i => i * 50 + ",0,0")
            .Concat(Enumerable.Range(1, 6).Select(i => "1000," + i * 50 + ",0"))) + " Enter");
        Assert.Contains("DLGRRationaliseCurve: Success", Host.Run("DLGRRationaliseCurve #1 Enter"));
        Assert.Equal(new[] { "0,0,0 250,0,0 500,0,0 750,0,0 1000,0,0 1000,300,0" }, Curves());
    }

    [Fact]
    public void SeamOffsetStoresTheOffsetAndZeroRemovesIt()
    {
        var doc = Host.NewDoc();
        Host.Run("Line 0,0,0 5,0,0");
        Host.Run("Line 10,-5,0 10,5,0");
        // Both picked lines take an offset of 500.
        Host.Run("DLGRSeamOffset #1 #2 Enter 500");
        Assert.All(doc.Objects, o => Assert.Equal(500, o.GetOffsetZ()));
        // Zero removes the stored value altogether, which leaves the dictionary empty, and
        // GetOffsetZ then reads 0.
        Host.Run("DLGRSeamOffset #2 Enter 0");
        Assert.Equal(500, doc.Objects.First().GetOffsetZ());
        Assert.Equal(0, doc.Objects.Last().Attributes.UserDictionary.Count);
        // a cancelled selection ends the command rather than asking again
        Host.Run("DLGRSeamOffset Cancel #2 Enter 700");
        Assert.Equal(0, doc.Objects.Last().GetOffsetZ());
    }

    [Fact]
    public void WrongInputAddsOrChangesNothing()
    {
        var doc = Host.NewDoc();
        Host.Run("DLGRGrade 0,0,0 10,0,0 20 0");

        Host.Run("Line 0,0,0 0,0,1000");
        Assert.Contains("DLGRGradeCurve: Failure", Host.Run("DLGRGradeCurve #2 0,0,0 0 20"));

        Host.Run("3DFace -10000,-10000,-1000 20000,-10000,-1000 20000,20000,-1000 -10000,20000,-1000");
        Host.Run("Line 0,0,0 100,0,0");
        Host.Run("DLGRCurveBatter #4 #3 0,0,0");

        Host.Run("Line 0,10,0 20,10,0");
        // The two parallel lines never cross, so there is nothing to extend to.
        Assert.Contains("DLGRExtendByLine: Nothing", Host.Run("DLGRExtendByLine #4@100,0,0 #5"));

        Assert.Contains("DLGRRationaliseCurve: Nothing", Host.Run("DLGRRationaliseCurve Enter"));

        Host.Run("DLGRSeamOffset #4 Enter 500");
        // Cancel at the value prompt fails and leaves the 500 already stored.
        Assert.Contains("DLGRSeamOffset: Failure", Host.Run("DLGRSeamOffset #4 Enter Cancel"));
        Assert.Equal(500, doc.Objects.ElementAt(3).GetOffsetZ());

        // Only the width-0 grade added a curve; the batter and every refused command added
        // nothing.
        Assert.Equal(new[] { "0,0,0 10,0,-0.5", "0,0,0 0,0,1000", "0,0,0 100,0,0", "0,10,0 20,10,0" }, Curves());
        Assert.Equal(5, doc.Objects.Count());
    }
}
