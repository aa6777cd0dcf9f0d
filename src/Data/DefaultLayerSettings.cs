/*
 * Groups the colour, visibility, plot weight and lock state that a layer is given as its defaults.
 */
using System.Drawing;
using System.Linq.Expressions;
using Rhino;
using Rhino.Geometry;


namespace TELSAZO.Grade.Data
{
    internal struct DefaultLayerSettings
    {
        public Color Color
        {
            get;
            set;
        }

        public bool Visible{ get; set; }

        public double PlotWeight
        { get; set; }

        public bool Locked
        { get; set; }
    }


}
