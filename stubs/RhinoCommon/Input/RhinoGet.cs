// Part of the stand-in for the Rhino host: one-call prompts.
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Rhino.Input
{
    public static class RhinoGet
    {
        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            rhObject = null;
            var go = new GetObject { GeometryFilter = filter };
            go.SetCommandPrompt(prompt);
            go.AcceptNothing(acceptNothing);
            var r = go.Get();
            if (r == GetResult.Object) rhObject = go.Object(0);
            return go.CommandResult();
        }

        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            rhObjects = null;
            var go = new GetObject { GeometryFilter = filter };
            go.SetCommandPrompt(prompt);
            go.AcceptNothing(acceptNothing);
            var r = go.GetMultiple(1, 0);
            if (r == GetResult.Object) rhObjects = go.Objects();
            return go.CommandResult();
        }

        public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber, int lowerLimit, int upperLimit)
        {
            var gn = new GetNumber();
            gn.SetCommandPrompt(prompt);
            gn.AcceptNothing(acceptNothing);
            gn.SetDefaultNumber(outputNumber);
            while (true)
            {
                var r = gn.Get();
                if (r != GetResult.Number) return gn.CommandResult();
                double n = gn.Number();
                if (n == System.Math.Round(n) && n >= lowerLimit && n <= upperLimit)
                {
                    outputNumber = (int)n;
                    return Result.Success;
                }
                Host.ScriptInput.Print($"The number must be a whole number from {lowerLimit} to {upperLimit}.");
            }
        }

        public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
        {
            var gs = new GetString();
            gs.SetCommandPrompt(prompt);
            gs.AcceptNothing(acceptNothing);
            if (outputString != null) gs.SetDefaultString(outputString);
            var r = gs.Get();
            if (r == GetResult.String) outputString = gs.StringResult();
            return gs.CommandResult();
        }

        /// <summary>Two opposite corners in the world XY plane give the four corners of the rectangle.</summary>
        public static Result GetRectangle(string prompt, out Point3d[] corners)
        {
            corners = null;
            var gp = new GetPoint();
            gp.SetCommandPrompt(prompt + " (first corner)");
            if (gp.Get() != GetResult.Point) return gp.CommandResult();
            var a = gp.Point();
            gp.SetCommandPrompt(prompt + " (other corner)");
            if (gp.Get() != GetResult.Point) return gp.CommandResult();
            var b = gp.Point();
            Point3d c1 = new Point3d(b.X, a.Y, a.Z), c3 = new Point3d(a.X, b.Y, a.Z);
            // counter-clockwise seen from above, from the first corner, for either diagonal
            if ((b.X - a.X) * (b.Y - a.Y) < 0) (c1, c3) = (c3, c1);
            corners = new[] { a, c1, new Point3d(b.X, b.Y, a.Z), c3 };
            return Result.Success;
        }
    }
}
