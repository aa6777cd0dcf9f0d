// Part of the stand-in for the Rhino host.
using System;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>
    /// A fixed top view, 1 pixel per model unit, the world origin at the middle of a
    /// 1000 x 800 pixel screen; screen Y runs down.
    /// </summary>
    public class RhinoViewport
    {
        internal const int Width = 1000, Height = 800;

        internal RhinoViewport(RhinoView parent) { ParentView = parent; }

        public Guid Id { get; } = Guid.NewGuid();
        public RhinoView ParentView { get; }

        /// <summary>The world XY plane.</summary>
        public ConstructionPlane GetConstructionPlane() => new ConstructionPlane { Plane = Plane.WorldXY };

        /// <summary>World to screen and back; screen Z keeps the world Z.</summary>
        public Transform GetTransform(CoordinateSystem sourceSystem, CoordinateSystem destinationSystem)
        {
            if (sourceSystem == destinationSystem) return Transform.Identity;
            var toScreen = Transform.Identity;
            toScreen.M11 = -1;
            toScreen.M03 = Width / 2.0;
            toScreen.M13 = Height / 2.0;
            if (sourceSystem == CoordinateSystem.World && destinationSystem == CoordinateSystem.Screen) return toScreen;
            if (sourceSystem == CoordinateSystem.Screen && destinationSystem == CoordinateSystem.World)
            {
                var toWorld = Transform.Identity;
                toWorld.M11 = -1;
                toWorld.M03 = -Width / 2.0;
                toWorld.M13 = Height / 2.0;
                return toWorld;
            }
            throw new NotImplementedException("The stand-in's viewport maps only between world and screen.");
        }
    }
}
