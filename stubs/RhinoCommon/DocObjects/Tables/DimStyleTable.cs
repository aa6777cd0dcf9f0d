// Part of the stand-in for the Rhino host: the document's dimension styles, with a current one.

namespace Rhino.DocObjects.Tables
{
    public class DimStyleTable : CommonComponentTable<DimensionStyle>
    {
        internal DimStyleTable(RhinoDoc doc) : base(doc) { }

        internal override bool IsDeletedItem(DimensionStyle item) => item.IsDeleted;

        internal int CurrentIndex;

        public DimensionStyle this[int index] => At(index);

        /// <summary>The current style (src/Utilities/DimensionStyleExportCompatibility.cs reads it by reflection).</summary>
        public DimensionStyle Current => At(CurrentIndex);

        /// <summary>The live style with this name (ignoring case), or null.</summary>
        public DimensionStyle FindName(string name) => FindLiveName(name);

        /// <summary>Adds a copy of the style; -1 when it has no name or the name is taken.</summary>
        public int Add(DimensionStyle dimstyle, bool reference)
        {
            if (dimstyle == null || string.IsNullOrEmpty(dimstyle.Name) || FindName(dimstyle.Name) != null) return -1;
            var copy = dimstyle.Duplicate();
            copy.IsReference = reference;
            return Append(copy);
        }

        /// <summary>Marks the style deleted (it keeps its index); the current style cannot be deleted.</summary>
        public bool Delete(int index, bool quiet)
        {
            var style = At(index);
            if (style == null || style.IsDeleted || index == CurrentIndex) return false;
            style.IsDeleted = true;
            return true;
        }

        public bool SetCurrent(int index, bool quiet)
        {
            var style = At(index);
            if (style == null || style.IsDeleted) return false;
            CurrentIndex = index;
            return true;
        }
    }
}
