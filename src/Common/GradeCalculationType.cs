/*
 * Three grade calculation methods, with PointToPoint fixed at 0.
 */
namespace TELSAZO.Grade.Common
{
    public enum GradeCalculationType
    {
        PointToPoint = 0,
        SurfaceNormal,
        SpotLevel
    }
}
