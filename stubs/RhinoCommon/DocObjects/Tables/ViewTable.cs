// Part of the stand-in for the Rhino host: the document's views: one model view, drawn when the document is redrawn.
using Rhino.Display;

namespace Rhino.DocObjects.Tables
{
    public class ViewTable
    {
        readonly RhinoDoc _doc;
        RhinoView _activeView;

        internal ViewTable(RhinoDoc doc) { _doc = doc; }

        public RhinoView ActiveView
        {
            get => _activeView ??= new RhinoView(_doc);
            set => _activeView = value;
        }

        /// <summary>The model views: the one model view.</summary>
        public RhinoView[] GetStandardRhinoViews() => new[] { ActiveView };

        /// <summary>There are no layouts, so model space is always active.</summary>
        public bool ModelSpaceIsActive => true;

        public bool RedrawEnabled { get; set; } = true;

        /// <summary>Draws the active view (its conduits) unless redrawing is off.</summary>
        public void Redraw()
        {
            if (!RedrawEnabled) return;
            ActiveView.DrawFrame(_doc);
        }
    }
}
