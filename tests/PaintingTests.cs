/*
 * Checks the TIN mapping and painting commands on a small terrain and two material hatches.
 * Triangles and Tin build twelve triangles on the "Generated TIN" layer, either as twelve meshes
 * or as one, and Hatches adds a Grass hatch with a hole and a Paving hatch, each on a layer with a
 * material. FacesByMaterial then sums faces per render material, so each painting rule shows up as
 * a count such as Grass=6 Paving=2 none=4.
 */
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using TELSAZO.Grade;
using TELSAZO.Grade.Extensions;
using Xunit;

[Collection("host")]
public class PaintingTests
{
    /// <summary>The TIN's triangles: three 5000 columns (A, B, C) of two 5000 squares, two triangles each.</summary>
    static IEnumerable<Point3d[]> Triangles()
    {
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 2; j++)
            {
                // Integer division in (x + y) / 100 gives whole heights, from 0 to 250 over the
                // grid.
                Point3d P(int x, int y) => new Point3d(x, y, (x + y) / 100);
                int x0 = i * 5000, y0 = j * 5000, x1 = x0 + 5000, y1 = y0 + 5000;
                // Each square is split along its diagonal from (x0, y0) to (x1, y1).
                yield return new[] { P(x0, y0), P(x1, y0), P(x1, y1) };
                yield return new[] { P(x0, y0), P(x1, y1), P(x0, y1) };
            }
    }

    /// <summary>On the generated TIN layer: the TIN as one 3DFace mesh per triangle, or as one mesh.</summary>
    static void Tin(RhinoDoc doc, bool oneMesh)
    {
        Host.Run("Layer \"Generated TIN\"");
        if (!oneMesh)
        {
            foreach (var t in Triangles()) Host.Run("3DFace " + string.Join(" ", t.Select(p => $"{p.X},{p.Y},{p.Z}")) + " Enter");
            return;
        }
        var mesh = new Mesh();
        foreach (var t in Triangles())
        {
            foreach (var p in t) mesh.Vertices.Add(p.X, p.Y, p.Z);
            // Vertices are not shared: each triangle adds its own three, and one face on the last
            // three indices.
            mesh.Faces.AddFace(mesh.Vertices.Count - 3, mesh.Vertices.Count - 2, mesh.Vertices.Count - 1);
        }
        doc.Objects.AddMesh(mesh, null);
    }

    /// <summary>
    /// Grass over A and B with a hole over B's north square (area 118.55e6), Paving over B (area 51.6e6);
    /// C lies under no hatch.
    /// </summary>
    static void Hatches()
    {
        Host.Run("Layer Hatches::Grass Material=Grass");
        // Grass's outer area is 10900 × 12000 = 130.8e6, less the hole of 3500 × 3500 = 12.25e6,
        // giving 118.55e6; Paving's area is 4300 × 12000 = 51.6e6.
        Host.Run("Polyline -1000,-1000 9900,-1000 9900,11000 -1000,11000 Close");
        Host.Run("Polyline 6000,6000 9500,6000 9500,9500 6000,9500 Close");
        // Picking the outer polyline and the inner one makes a single hatch with a hole.
        Host.Run("Hatch #1 #2 Enter");
        Host.Run("Layer Hatches::Paving Material=Paving");
        Host.Run("Polyline 5500,-1000 9800,-1000 9800,11000 5500,11000 Close");
        Host.Run("Hatch #4 Enter");
    }

    static MeshObject[] Meshes(RhinoDoc doc) => doc.Objects.OfType<MeshObject>().ToArray();

    /// <summary>Faces per material name over the given meshes, as "Grass=6 Paving=2 none=4".</summary>
    static string FacesByMaterial(IEnumerable<MeshObject> meshes) => string.Join(" ", meshes
        .GroupBy(m => m.Attributes.RenderMaterial?.Name ?? "none").OrderBy(g => g.Key, StringComparer.Ordinal)
        .Select(g => g.Key + "=" + g.Sum(m => m.MeshGeometry.Faces.Count)));

    static bool OnTinAndGenerated(RhinoDoc doc, RhinoObject o) =>
        doc.Layers[o.Attributes.LayerIndex].FullPath == "Generated TIN" && o.Attributes.UserDictionary.GetTELSAZOObjectIsGenerated();

    [Fact]
    public void SetTINMappingStoresTheRectangleAsAPlanarMappingOnChannelOne()
    {
        Host.NewDoc();
        // Corners 1000,2000 and 11000,6000 give a width of 10000 and a height of 4000 from the
        // origin 1000,2000.
        Assert.Contains("DLGRSetTINMapping: Success", Host.Run("DLGRSetTINMapping 1000,2000,0 11000,6000,0"));
        var mapping = CalviViaPlugIn.Instance.DocumentSettings.GetTINMappingDefinition();
        Assert.Equal(new Point3d(1000, 2000, 0), mapping.Plane.Origin);
        Assert.Equal(Vector3d.XAxis, mapping.Plane.XAxis);
        Assert.Equal(Vector3d.YAxis, mapping.Plane.YAxis);
        Assert.Equal((10000.0, 4000.0, 1), (mapping.Width, mapping.Height, mapping.Channel));

        // picked from the top left to the bottom right, the plane still faces up
        Host.Run("DLGRSetTINMapping 1000,6000,0 11000,2000,0");
        Assert.Equal(Vector3d.ZAxis, CalviViaPlugIn.Instance.DocumentSettings.GetTINMappingDefinition().Plane.ZAxis);
    }

    [Fact]
    public void ToggleOnMapsEachTINMeshAndShowsItRenderedAndOffRemovesTheOverride()
    {
        var doc = Host.NewDoc();
        Tin(doc, oneMesh: false);
        Host.Run("DLGRSetTINMapping 0,0,0 15000,10000,0");
        // Here the TIN is twelve 3DFace meshes, and each is mapped to the whole 15000 × 10000
        // rectangle rather than to its own extent.
        Assert.Contains("Apply TIN Texture Mapping is set to on.", Host.Run("DLGRToggleApplyTINMapping"));
        Assert.Equal(12, Meshes(doc).Length);
        foreach (var m in Meshes(doc))
        {
            var tm = m.GetTextureMapping(1);
            Assert.Equal((15000.0, 10000.0), (tm.U.Length, tm.V.Length));
            Assert.Equal(DisplayModeDescription.RenderedId, m.Attributes.DisplayModeOverride.Id);
        }

        Assert.Contains("Apply TIN Texture Mapping is set to off.", Host.Run("DLGRToggleApplyTINMapping"));
        Assert.All(Meshes(doc), m => Assert.Null(m.Attributes.DisplayModeOverride));
    }

    [Fact]
    public void PaintTINJoinsTheTINAndSplitsItByTheLargestHatchWhoseHolesMissTheFace()
    {
        var doc = Host.NewDoc();
        Hatches();
        Tin(doc, oneMesh: false);
        // The twelve meshes are joined, then split into three. A's four faces and B's south two
        // lie under Grass, the larger hatch. B's north two touch Grass's hole, so they go to
        // Paving. C's four lie under no hatch.
        Assert.Contains("DLGRPaintTIN: Success", Host.Run("DLGRPaintTIN"));
        var meshes = Meshes(doc);
        Assert.Equal(3, meshes.Length);
        Assert.Equal("Grass=6 Paving=2 none=4", FacesByMaterial(meshes));
        Assert.All(meshes, m => Assert.True(OnTinAndGenerated(doc, m)));
    }

    [Fact]
    public void PaintMeshAddsPiecesOfEachMeshByTheFirstHatchHoldingTheFaceAndKeepsTheMesh()
    {
        var doc = Host.NewDoc();
        Hatches();
        Tin(doc, oneMesh: true);
        var tin = Assert.Single(Meshes(doc));
        // The single mesh stays, and the output lists the id of each added piece.
        var output = Host.Run("DLGRPaintMesh");
        var pieces = Meshes(doc).Where(m => m.Id != tin.Id).ToArray();
        Assert.Equal(3, pieces.Length);
        Assert.All(pieces, m => Assert.Contains(m.Id.ToString(), output));
        // Grass is first in the document; the faces in its hole go to Paving; the pieces go to the default layer.
        Assert.Equal("Grass=6 Paving=2 none=4", FacesByMaterial(pieces));
        Assert.All(pieces, m => Assert.Equal(0, m.Attributes.LayerIndex));
    }

    [Fact]
    public void PaintTINLegacySplitsEachTINMeshByTheLargestHatchWhoseHolesMissTheFace()
    {
        var doc = Host.NewDoc();
        Hatches();
        Tin(doc, oneMesh: true);
        var tin = Assert.Single(Meshes(doc));
        // This is the same split as DLGRPaintTIN, but the one TIN mesh is replaced by its pieces.
        Assert.Contains("DLGRPaintTINLegacy: Success", Host.Run("DLGRPaintTINLegacy"));
        var meshes = Meshes(doc);
        Assert.DoesNotContain(meshes, m => m.Id == tin.Id);
        Assert.Equal("Grass=6 Paving=2 none=4", FacesByMaterial(meshes));
        Assert.All(meshes, m => Assert.True(OnTinAndGenerated(doc, m)));
    }

    [Fact]
    public void ResetEULAForgetsTheAcceptanceSoTheNextGatedCommandAsksAgain()
    {
        Host.NewDoc();
        Assert.Contains("EULA Reset", Host.Run("DLGRResetEULA"));
        // The reset removes the acceptance record from the settings file on disk.
        Assert.DoesNotContain("EULAAcceptanceMetadata", File.ReadAllText(Host.SettingsFile));
        // The agreement appears first; after Agree, cancelling the rectangle prompt applies no
        // mapping.
        var again = Host.Run("DLGRSetTINMapping \"I have read\" Agree Cancel");
        Assert.Contains("I have read", again);
        Assert.Contains("No planar mapping applied.", again);
        // Acceptance is stored again, so the next run goes straight to the rectangle prompt.
        Assert.DoesNotContain("I have read", Host.Run("DLGRSetTINMapping Cancel"));
    }

    [Fact]
    public void MappingWithoutARectangleOrADefinitionChangesNoMesh()
    {
        var doc = Host.NewDoc();
        foreach (var input in new[] { "Cancel", "0,0,0 Cancel" })
        {
            var output = Host.Run("DLGRSetTINMapping " + input);
            Assert.Contains("No planar mapping applied.", output);
            Assert.Contains("DLGRSetTINMapping: Failure", output);
        }
        // Both corners at the same point give a rectangle of zero size, which also fails, and no
        // definition is stored.
        Assert.Contains("DLGRSetTINMapping: Failure", Host.Run("DLGRSetTINMapping 5,5,0 5,5,0"));
        Assert.Null(CalviViaPlugIn.Instance.DocumentSettings.GetTINMappingDefinition());

        Tin(doc, oneMesh: true);
        var output2 = Host.Run("DLGRToggleApplyTINMapping");
        Assert.Contains("Apply TIN Texture Mapping is set to on.", output2);
        // The toggle still turns on, but with no definition it leaves the mesh without a mapping
        // or a display override.
        Assert.Contains("No TIN mapping definition found. Mapping cannot be applied.", output2);
        var tin = Assert.Single(Meshes(doc));
        Assert.Null(tin.GetTextureMapping(1));
        Assert.Null(tin.Attributes.DisplayModeOverride);
    }

    [Fact]
    public void PaintingFailsWithoutAGeneratedTINLayerAndLeavesTheTINWithoutAnEligibleHatch()
    {
        var doc = Host.NewDoc();
        foreach (var command in new[] { "DLGRPaintTIN", "DLGRPaintMesh", "DLGRPaintTINLegacy" })
            Assert.Contains(command + ": Failure", Host.Run(command));
        // The failing commands do not create the missing layer.
        Assert.Equal(-1, doc.Layers.FindByFullPath("Generated TIN", -1));

        Host.Run("Layer Plain");
        Host.Run("Polyline -1000,-1000 20000,-1000 20000,11000 -1000,11000 Close");
        // This hatch covers the whole TIN, but its layer, Plain, gets no material, unlike the
        // layers in Hatches.
        Host.Run("Hatch #1 Enter");
        Tin(doc, oneMesh: false);
        var before = Meshes(doc).Select(m => m.Id).ToArray();
        Assert.Contains("DLGRPaintTIN: Nothing", Host.Run("DLGRPaintTIN"));
        // The command reports Nothing and keeps the same meshes, with the same ids in the same
        // order.
        Assert.Equal(before, Meshes(doc).Select(m => m.Id));
    }
}
