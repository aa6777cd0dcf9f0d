// Part of the stand-in for the Rhino host.
using System;

namespace Rhino.Display
{
    /// <summary>A document's view: one viewport and the pipeline that draws into it.</summary>
    public class RhinoView
    {
        readonly RhinoDoc _doc;

        internal RhinoView(RhinoDoc doc)
        {
            _doc = doc;
            ActiveViewport = new RhinoViewport(this);
            DisplayPipeline = new DisplayPipeline(ActiveViewport);
        }

        public DisplayPipeline DisplayPipeline { get; }
        public RhinoViewport ActiveViewport { get; }
        public Guid ActiveViewportID => ActiveViewport.Id;

        /// <summary>Draws a frame, unless the document's views have redrawing turned off.</summary>
        public void Redraw()
        {
            if (_doc?.Views == null || _doc.Views.RedrawEnabled) DrawFrame(_doc);
        }

        /// <summary>One frame: every enabled conduit widens the scene's box, then draws its passes.</summary>
        internal void DrawFrame(RhinoDoc doc)
        {
            var conduits = DisplayConduit.Enabled_.ToArray();
            var box = new CalculateBoundingBoxEventArgs(this, doc);
            foreach (var c in conduits) c.CalculateBox(box);
            var e = new DrawEventArgs(this, doc);
            foreach (var c in conduits) c.Draw(e);
        }
    }
}
