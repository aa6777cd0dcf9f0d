// Part of the stand-in for the Rhino host: the document's materials; each render material of the document has one.
namespace Rhino.DocObjects.Tables
{
    public class MaterialTable : CommonComponentTable<Material>
    {
        internal MaterialTable(RhinoDoc doc) : base(doc) { }

        /// <summary>The index of the material of this render material, added when there is none.</summary>
        internal int IndexFor(Rhino.Render.RenderMaterial renderMaterial)
        {
            int i = Items.FindIndex(m => m.RenderMaterialInstanceId == renderMaterial.Id);
            return i >= 0 ? i : Append(new Material { Name = renderMaterial.Name, RenderMaterialInstanceId = renderMaterial.Id });
        }
    }
}
