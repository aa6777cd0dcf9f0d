// Part of the stand-in for the Rhino host: a render material, known by id and name.
namespace Rhino.Render
{
    public class RenderMaterial : RenderContent
    {
        internal RenderMaterial(string name) { Name = name; }

        internal override RenderContent CopyWithId() => new RenderMaterial(Name) { Id = Id, Reference = Reference };
    }
}
