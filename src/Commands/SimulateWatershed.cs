/*
 * Hidden command that finds the meshes on the existing TIN layer and prints how many it found,
 * without changing any geometry.
 */
using System;
using System.Linq;
using TELSAZO.Grade.Extensions;
using TELSAZO.Licensing;
using TELSAZO.Logging;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace TELSAZO.Grade.Commands
{
    /// <summary>
    /// Hidden style keeps the command out of Rhino's command list, though it can still be run by
    /// its English name.
    /// </summary>
    [CommandStyle(Style.Hidden)]
    public class SimulateWatershed : Command
    {
        public override string EnglishName => "DLGRSimulateWatershed";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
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

        private Result CommandLogic(RhinoDoc doc, RunMode mode)
        {
            var tinLayer = doc.Layers.GetExistingTINLayer();
            var tins = doc.Objects.FindByFilter(new ObjectEnumeratorSettings
            {
                ObjectTypeFilter = ObjectType.Mesh,
                LayerIndexFilter = tinLayer.Index
            });
            // The printed count is the number of mesh objects found on that layer.
            RhinoApp.WriteLine("Simulating watershed on {0} meshes.", tins.Count());
            return Result.Success;
        }
    }
}
