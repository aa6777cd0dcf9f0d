// Part of the stand-in for the Rhino host: a hatch pattern, known by its name.
namespace Rhino.DocObjects
{
    public class HatchPattern : ModelComponent
    {
        internal HatchPattern() { }

        internal bool IsDeleted;

        internal HatchPattern Copy()
        {
            var copy = new HatchPattern { Id = Id, Name = Name };
            copy.CopyUserDataFrom(this);
            return copy;
        }
    }
}
