// Part of the stand-in for the Rhino host: a linetype, its dash pattern held as segment lengths.
using System.Collections.Generic;

namespace Rhino.DocObjects
{
    public class Linetype : ModelComponent
    {
        internal Linetype() { }

        public bool IsDeleted { get; internal set; }

        /// <summary>Dash and gap lengths, in order.</summary>
        internal List<double> Segments = new List<double>();

        internal Linetype Copy()
        {
            var copy = new Linetype { Id = Id, Name = Name, Segments = new List<double>(Segments) };
            copy.CopyUserDataFrom(this);
            return copy;
        }
    }
}
