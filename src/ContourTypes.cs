/*
 * Classifies a contour's geometric type and the geometry its points span; in both, UNDEFINED is
 * the default and is kept separate from UNKNOWN.
 */
namespace DM
{
    public enum ContourGeometricType
    {
        UNDEFINED,
        UNKNOWN,
        POINT,
        OPEN_PLANAR,
        OPEN_NONPLANAR,
        CLOSED_PLANAR
    }

    public enum ContourPointsGeometry
    {
        UNDEFINED,
        UNKNOWN,
        POINT,
        LINE,
        PLANE
    }
}
