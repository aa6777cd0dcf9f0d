// Part of the stand-in for the Rhino host.
using System;

namespace Rhino.Display
{
    /// <summary>A display mode by id and name; the stand-in has the wireframe, shaded and rendered modes.</summary>
    public class DisplayModeDescription
    {
        static readonly DisplayModeDescription[] Modes_ =
        {
            new DisplayModeDescription(new Guid("a1c3e0f4-2b1d-4c6e-9a1f-000000000001"), "Wireframe"),
            new DisplayModeDescription(new Guid("a1c3e0f4-2b1d-4c6e-9a1f-000000000002"), "Shaded"),
            new DisplayModeDescription(new Guid("a1c3e0f4-2b1d-4c6e-9a1f-000000000003"), "Rendered"),
        };

        DisplayModeDescription(Guid id, string name) { Id = id; EnglishName = name; }

        internal Guid Id { get; }
        internal string EnglishName { get; }

        /// <summary>The mode with that id, or null.</summary>
        public static DisplayModeDescription GetDisplayMode(Guid id) => Array.Find(Modes_, m => m.Id == id);

        public static Guid RenderedId => Modes_[2].Id;
    }
}
