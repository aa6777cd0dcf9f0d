// Part of the stand-in for the Rhino host.
using System;

namespace Rhino.Geometry
{
    public struct Sphere
    {
        internal Point3d Center;
        internal double Radius;

        public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }

        /// <summary>A brep that knows it is this sphere, with a mesh of 32 meridians and 16 bands, faces outwards.</summary>
        public Brep ToBrep()
        {
            // RhinoCommon's ToBrep gives a brep with one exact spherical face; here the brep is
            // built around a faceted mesh and carries the centre and radius beside it.
            const int nu = 32, nv = 16;
            var m = new Mesh();
            int south = m.Vertices.Add(Center - Vector3d.ZAxis * Radius);
            for (int j = 1; j < nv; j++)
            {
                double phi = -Math.PI / 2 + Math.PI * j / nv;
                for (int i = 0; i < nu; i++)
                {
                    double th = 2 * Math.PI * i / nu;
                    m.Vertices.Add(Center + new Vector3d(Math.Cos(phi) * Math.Cos(th), Math.Cos(phi) * Math.Sin(th), Math.Sin(phi)) * Radius);
                }
            }
            int north = m.Vertices.Add(Center + Vector3d.ZAxis * Radius);
            int Ring(int j, int i) => 1 + (j - 1) * nu + (i % nu);
            for (int i = 0; i < nu; i++)
            {
                m.Faces.AddFace(south, Ring(1, i + 1), Ring(1, i));
                for (int j = 1; j < nv - 1; j++) m.Faces.AddFace(Ring(j, i), Ring(j, i + 1), Ring(j + 1, i + 1), Ring(j + 1, i));
                m.Faces.AddFace(north, Ring(nv - 1, i), Ring(nv - 1, i + 1));
            }
            return new Brep(m) { Center = Center, Radius = Radius };
        }
    }
}
