// Part of the stand-in for the Rhino host.
namespace Rhino.Geometry
{
    /// <summary>A triangle (D repeats C) or a quad of vertex indices, counter-clockwise about its normal.</summary>
    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }

        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsQuad => C != D;

        /// <summary>The face with its corners in reverse order.</summary>
        internal MeshFace Flipped => IsQuad ? new MeshFace(A, D, C, B) : new MeshFace(A, C, B);

        /// <summary>The corner indices, three or four.</summary>
        internal int[] Corners => IsQuad ? new[] { A, B, C, D } : new[] { A, B, C };
    }
}
