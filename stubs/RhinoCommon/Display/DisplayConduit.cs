// Part of the stand-in for the Rhino host: a display conduit draws when a view is redrawn while it is enabled.
using System.Collections.Generic;

namespace Rhino.Display
{
    public abstract class DisplayConduit
    {
        internal static readonly List<DisplayConduit> Enabled_ = new List<DisplayConduit>();
        bool _enabled;

        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                Enabled_.Remove(this);
                if (value) Enabled_.Add(this);
            }
        }

        protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) { }
        protected virtual void PreDrawObjects(DrawEventArgs e) { }
        protected virtual void PostDrawObjects(DrawEventArgs e) { }
        protected virtual void DrawForeground(DrawEventArgs e) { }
        protected virtual void DrawOverlay(DrawEventArgs e) { }

        /// <summary>The frame's first pass: the conduit widens the scene's box.</summary>
        internal void CalculateBox(CalculateBoundingBoxEventArgs e) => CalculateBoundingBox(e);

        /// <summary>The frame's drawing passes, in Rhino's order.</summary>
        internal void Draw(DrawEventArgs e)
        {
            PreDrawObjects(e);
            PostDrawObjects(e);
            DrawForeground(e);
            DrawOverlay(e);
        }
    }
}
