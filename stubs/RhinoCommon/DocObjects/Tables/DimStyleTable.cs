// Part of the stand-in for the Rhino host: the document's dimension styles, with a current one.
using System;
using System.Linq;
using System.Reflection;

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
            var copy = Copy(dimstyle);
            copy.IsDeleted = false;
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

        /// <summary>The style's public settings that can be read and written (Index excepted: tables set it).</summary>
        internal static readonly PropertyInfo[] Settings = typeof(DimensionStyle)
            .GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.Name != nameof(ModelComponent.Index)
                        && p.GetSetMethod() != null)
            .ToArray();

        /// <summary>A free copy with every setting, the id and the user data.</summary>
        internal static DimensionStyle Copy(DimensionStyle style)
        {
            var copy = new DimensionStyle();
            foreach (var p in Settings) p.SetValue(copy, p.GetValue(style));
            copy.CopyUserDataFrom(style);
            return copy;
        }
    }
}
