// Part of the stand-in for the Rhino host.
namespace Rhino.Geometry
{
    public class AreaMassProperties
    {
        AreaMassProperties(double area) { Area = area; }

        /// <summary>The hatch's area: its outer loops less its holes.</summary>
        public static AreaMassProperties Compute(Hatch hatch) => hatch == null ? null : new AreaMassProperties(hatch.Area);

        public double Area { get; }
    }
}
