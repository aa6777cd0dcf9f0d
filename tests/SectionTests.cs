/*
 * Checks the grade section command by running scripted command lines through Host against a fresh
 * document, then reading back what was drawn, sorted by full layer path. Every test draws the
 * Ground script first: a plane sloping along x, plus a TPZ square. Sections are then added, edited
 * or updated with DLGRGenerateSection. The drawing is read from the block definition in its stored
 * order through Drawing and On, and Points turns curves into vertex strings, so both vertex order
 * and exact coordinates are asserted.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using TELSAZO.Grade.Extensions;
using Xunit;

/// <summary>
/// xUnit never runs classes of one collection in parallel, so the tests of both classes here, which
/// all drive the same Host, run one at a time.
/// </summary>
[Collection("host")]
public class SectionTests
{
    // a ground rising from 10 m at x=0 to 12 m at x=20 m, a TPZ square around its middle, a section along y=10 m
    const string Ground = "Layer \"Generated TIN\" 3DFace 0,0,10000 20000,0,12000 20000,20000,12000 0,20000,10000 " +
                          "Layer \"Survey - TPZ\" Polyline 7000,7000 13000,7000 13000,13000 7000,13000 Close Layer Default ";
    /// <summary>
    /// Adds section A from (2000,10000) to (18000,10000), which is drawn into a block definition
    /// named GRADE_SECTION_(A).
    /// </summary>
    const string AddA = "DLGRGenerateSection Add 2000,10000 18000,10000 A ";

    /// <summary>
    /// Full paths are compared, so a nested layer must match its whole path, not just its last
    /// name.
    /// </summary>
    static string LayerOf(RhinoObject o) => o.Document.Layers[o.Attributes.LayerIndex].FullPath;

    /// <summary>The objects of the definition with this name, in order.</summary>
    static List<RhinoObject> Drawing(RhinoDoc doc, string name) =>
        doc.InstanceDefinitions.Find(name).GetObjectIds().Select(id => doc.Objects.FindId(id)).ToList();

    /// <summary>
    /// Keeps the definition's order, so indexes such as [0] below pick the first object drawn on
    /// that layer.
    /// </summary>
    static List<RhinoObject> On(List<RhinoObject> drawing, string layer) => drawing.Where(o => LayerOf(o) == layer).ToList();

    /// <summary>
    /// Casts to Curve, so it throws for texts or hatches; whole-number doubles print without
    /// decimals, giving strings like "2000,10000,0 18000,10000,0".
    /// </summary>
    static string Points(RhinoObject o) => string.Join(" ", ((Curve)o.Geometry).Vertices.Select(p => $"{p.X},{p.Y},{p.Z}"));

    [Fact]
    public void AddDrawsTheLineABlockOfTheGroundProfileWithScaleAndCutMarkersAndOneInstance()
    {
        var doc = Host.NewDoc();
        Assert.Contains("DLGRGenerateSection: Success", Host.Run(Ground + AddA));

        // The instance also sits on Section Marker, but only the plan line is a Curve, so exactly
        // one match is expected.
        var line = Assert.Single(doc.Objects, o => LayerOf(o) == "Section Marker" && o.Geometry is Curve);
        Assert.Equal("2000,10000,0 18000,10000,0", Points(line));
        var instance = Assert.Single(doc.Objects.OfType<InstanceObject>());
        Assert.Equal("GRADE_SECTION_(A)", instance.InstanceDefinition.Name);
        Assert.Equal("Section Marker", LayerOf(instance));
        Assert.True(instance.InstanceDefinition.GetIsSection());

        var drawing = Drawing(doc, "GRADE_SECTION_(A)");
        Assert.Equal("2000,10000,0 18000,10000,0", Points(Assert.Single(On(drawing, "Section Marker"))));
        // The ground rises 2 m over 20 m, so x=2000 gives 10000+2000×0.1=10200 and x=18000 gives
        // 11800; the profile lists the end point first.
        Assert.Equal("18000,10000,11800 10000,10000,11000 2000,10000,10200", Points(Assert.Single(On(drawing, "Designed Ground"))));
        // the mass: under the ground down to the scale's lowest level, 10 m
        Assert.Equal(16000 * 1000, ((Hatch)Assert.Single(On(drawing, "Designed Mass")).Geometry).Area, 3);
        // 1:100: majors every metre from 10 to 12 m, minors every 100 mm between, 50 mm past each end
        Assert.Equal(3, On(drawing, "Section - Major").Count);
        // Nine minors between 10 and 11 m, and nine more between 11 and 12 m, at 100 mm steps.
        Assert.Equal(18, On(drawing, "Section - Minor").Count);
        // The major at 10 m runs 50 mm past each end of the section: 2000−50=1950 and
        // 18000+50=18050.
        Assert.Equal("1950,10000,10000 18050,10000,10000", Points(On(drawing, "Section - Major")[0]));
        var levels = On(drawing, "Section Text").Select(o => (TextEntity)o.Geometry).ToList();
        Assert.Equal(new[] { "10", "11", "12" }, levels.Select(t => t.PlainText));
        Assert.Equal(new Point3d(1940, 10000, 10000), levels[0].Plane.Origin);
        Assert.Equal(150, levels[0].TextHeight, 6);
        // the TPZ square is crossed twice: a marker through the drawing and its label at each crossing
        var tpz = On(drawing, "Section - TPZ");
        Assert.Equal(new[] { "TPZ", "TPZ" }, tpz.Select(o => o.Geometry).OfType<TextEntity>().Select(t => t.PlainText));
        // Markers stand where the section crosses the square's sides at x=7000 and x=13000; at
        // 1:200 these ends move to −100 and 12250.
        Assert.Equal(new[] { "7000,10000,-50 7000,10000,12125", "13000,10000,-50 13000,10000,12125" },
            tpz.Where(o => o.Geometry is Curve).Select(Points));
    }

    [Fact]
    public void ASectionAlongTheTinsOuterEdgeHasItsGroundWhicheverWayItIsDrawn()
    {
        var doc = Host.NewDoc();
        // Both sections follow the TIN's edge at x=0 and run 1000 past it at each end, in opposite
        // directions.
        Host.Run(Ground + "DLGRGenerateSection Add 0,-1000 0,21000 N DLGRGenerateSection Add 0,21000 0,-1000 S");
        // The ground is clipped to the TIN, from y 0 to 20000, and stays at 10000 because the
        // ground changes only with x.
        Assert.Equal("0,0,10000 0,20000,10000", Points(Assert.Single(On(Drawing(doc, "GRADE_SECTION_(N)"), "Designed Ground"))));
        Assert.Single(On(Drawing(doc, "GRADE_SECTION_(S)"), "Designed Ground"));
    }

    [Fact]
    public void EditFlipsRescalesRenamesAndRepositionsAndEachRedraws()
    {
        var doc = Host.NewDoc();
        Host.Run(Ground + AddA);
        var idef = doc.InstanceDefinitions.Find("GRADE_SECTION_(A)");
        // The command picks the block by "#" and its runtime serial number.
        string block = "#" + doc.Objects.OfType<InstanceObject>().Single().RuntimeSerialNumber;
        // Reads from the definition each time, because every redraw replaces the drawn objects.
        TextEntity FirstLevel() => (TextEntity)On(Drawing(doc, "GRADE_SECTION_(A)"), "Section Text")[0].Geometry;

        Assert.Contains("DLGRGenerateSection: Success", Host.Run($"DLGRGenerateSection Edit {block} Enter Flip"));
        // Flip swaps the start and end points stored on the definition.
        Assert.Equal(new Point3d(18000, 10000, 0), idef.GetSectionStartPoint());
        Assert.Equal(new Point3d(2000, 10000, 0), idef.GetSectionEndPoint());
        // mirrored: the levels stand beyond the new start and read the other way
        Assert.Equal(new Point3d(18060, 10000, 10000), FirstLevel().Plane.Origin);
        // An X axis of −1 means the flipped labels read toward −X.
        Assert.Equal(-1, FirstLevel().Plane.XAxis.X, 9);

        Assert.Contains("DLGRGenerateSection: Success", Host.Run($"DLGRGenerateSection Edit {block} Enter Scale 200"));
        Assert.Equal(200, idef.GetTargetScale());
        var drawing = Drawing(doc, "GRADE_SECTION_(A)");
        Assert.Equal(2, On(drawing, "Section - Major").Count);
        Assert.Equal(new Point3d(18120, 10000, 10000), FirstLevel().Plane.Origin);
        Assert.Equal(300, FirstLevel().TextHeight, 6);

        Assert.Contains("DLGRGenerateSection: Success", Host.Run($"DLGRGenerateSection Edit {block} Enter Rename B"));
        Assert.Equal("B", idef.GetSectionName());

        // The given start has z 300, but the stored start has z 0.
        Assert.Contains("DLGRGenerateSection: Success", Host.Run($"DLGRGenerateSection Edit {block} Enter Reposition 10000,2000,300 10000,18000"));
        Assert.Equal(new Point3d(10000, 2000, 0), idef.GetSectionStartPoint());
        drawing = Drawing(doc, "GRADE_SECTION_(A)");
        // Along x=10000 the ground is level at 11000, so the profile is flat, with a vertex where
        // it crosses the first section's line.
        Assert.Equal("10000,2000,11000 10000,10000,11000 10000,18000,11000", Points(Assert.Single(On(drawing, "Designed Ground"))));
        Assert.Equal(new[] { "10000,7000,-100 10000,7000,12250", "10000,13000,-100 10000,13000,12250" },
            On(drawing, "Section - TPZ").Where(o => o.Geometry is Curve).Select(Points));
    }

    [Fact]
    public void UpdateRedrawsEverySectionOnTheGroundAsItIsNow()
    {
        var doc = Host.NewDoc();
        Host.Run(Ground + AddA + "DLGRGenerateSection Add 10000,2000 10000,18000 B");
        // Adding an existing ground does not redraw the sections by itself, as the next line
        // confirms.
        Host.Run("Layer \"Existing TIN\" 3DFace 0,0,9000 20000,0,9000 20000,20000,9000 0,20000,9000");
        Assert.Empty(On(Drawing(doc, "GRADE_SECTION_(A)"), "Existing Ground"));

        // Update redraws both sections, which now carry the existing ground at 9000.
        Assert.Contains("DLGRGenerateSection: Success", Host.Run("DLGRGenerateSection Update"));
        foreach (var name in new[] { "GRADE_SECTION_(A)", "GRADE_SECTION_(B)" })
        {
            var drawing = Drawing(doc, name);
            Assert.Equal(9000, Assert.Single(On(drawing, "Existing Ground")).Geometry.GetBoundingBox(true).Max.Z);
            Assert.Single(On(drawing, "Designed Ground"));
            // Because the lower ground is now included, the scale's lowest level drops to 9 m.
            Assert.Equal("9", ((TextEntity)On(drawing, "Section Text")[0].Geometry).PlainText);
        }
    }

    [Fact]
    public void APlainBlockIsNotEditedSameNamesAreMadeUniqueAndScalesOutOfRangeAreRefused()
    {
        var doc = Host.NewDoc();
        // The second AddA gets a definition name with "_1" added, while its section name stays
        // "A".
        Host.Run(Ground + AddA + AddA);
        Assert.NotNull(doc.InstanceDefinitions.Find("GRADE_SECTION_(A)_1"));
        Assert.Equal("A", doc.InstanceDefinitions.Find("GRADE_SECTION_(A)_1").GetSectionName());

        // A block with a single line that was never made by the section command.
        int plain = doc.InstanceDefinitions.Add("Plain", "", Point3d.Origin, new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), null);
        var plainId = doc.Objects.AddInstanceObject(plain, Transform.Identity);
        // Editing it reports Nothing, offers no Flip option, and leaves the block unmarked with
        // its one object.
        var edit = Host.Run($"DLGRGenerateSection Edit #{doc.Objects.FindId(plainId).RuntimeSerialNumber} Enter");
        Assert.Contains("DLGRGenerateSection: Nothing", edit);
        Assert.DoesNotContain("Flip", edit);
        Assert.False(doc.InstanceDefinitions[plain].GetIsSection());
        Assert.Single(doc.InstanceDefinitions[plain].GetObjectIds());

        // First() is the first section A, which still has its default scale of 100.
        var section = doc.Objects.OfType<InstanceObject>().First();
        var before = section.InstanceDefinition.GetObjectIds();
        // Both 0 and 100001 are refused before Cancel, so the prompt message appears twice.
        var refused = Host.Run($"DLGRGenerateSection Edit #{section.RuntimeSerialNumber} Enter Scale 0 100001 Cancel");
        // Splitting on the message gives one more piece than there are occurrences.
        Assert.Equal(2, refused.Split("The number must be a whole number from 1 to 100000.").Length - 1);
        Assert.Contains("DLGRGenerateSection: Cancel", refused);
        Assert.Equal(100, section.InstanceDefinition.GetTargetScale());
        // Cancel leaves the drawing untouched: the same object ids, in the same order.
        Assert.Equal(before, section.InstanceDefinition.GetObjectIds());
    }
}
