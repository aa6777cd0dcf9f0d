/*
 * Lets the user draw a rectangle that defines planar TIN texture mapping and saves it in the
 * document settings. After a licence agreement check, the rectangle's first corner becomes the
 * plane origin, its two edges from that corner become the plane axes, and the edge lengths become
 * the mapping's width and height, with channel 1.
 */
using System;
using TELSAZO.Grade.Data;
using TELSAZO.Grade.Extensions;
using TELSAZO.Licensing;
using TELSAZO.Logging;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;

namespace TELSAZO.Grade.Commands
{
    public class CmdSetTINMapping : Command
    {
        static CmdSetTINMapping _instance;
        public CmdSetTINMapping()
        {
            _instance = this;
        }

        public static CmdSetTINMapping Instance => _instance;

        public override string EnglishName => "DLGRSetTINMapping";
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenceManagement.EnsureUserHasAcceptedEULA(PlugIn))
                return Result.Failure;
            try
            {
                return CommandLogic(doc, mode);
            }
            catch (Exception error)
            {
                Logger.ManageErrorWithUserFeedbackOpportunity(error, doc);
                return Result.Failure;
            }
        }

        protected Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            var resultRectangle = RhinoGet.GetRectangle("Select a rectangle to define the area for the TIN",
                out var corners);
            // A cancelled or failed pick is reported as Failure rather than Cancel, and the
            // existing mapping stays untouched.
            if (resultRectangle != Result.Success || corners == null)
            {
                RhinoApp.WriteLine("No planar mapping applied.");
                return Result.Failure;
            }

            var origin = corners[0];
            // Edges run from corner 0 to corner 1 and from corner 0 to corner 3, which gives width
            // and height along the two sides.
            var xAxis = corners[1] - corners[0];
            var yAxis = corners[3] - corners[0];
            var width = xAxis.Length;
            var height = yAxis.Length;
            // Lengths are taken before unitizing, because Unitize makes each vector length 1; for
            // corners (0,0), (10,0), (10,4), (0,4) this gives width 10, height 4 and the world X
            // and Y axes.
            xAxis.Unitize();
            yAxis.Unitize();
            var plane = new Plane(origin, xAxis, yAxis);
            // If the edges cannot form a valid plane, the command fails and no definition is
            // stored.
            if (!plane.IsValid) return Result.Failure;
            var mapping = new TINMappingDefinition
            {
                Plane = plane,
                Width = width,
                Height = height,
                Channel = 1
            };
            CalviViaPlugIn.Instance.DocumentSettings.SetTINMappingDefinition(mapping);
            return Result.Success;
        }
    }
}
