/*
 * Stand-in for the maker's BaseMath geometry helpers, which no registry serves: GetPlane, the only
 * member that DM calls, handing the work to MathNet.Spatial.
 */
using MathNet.Spatial.Euclidean;

namespace BaseMath
{
    public static class Point3DExtensions
    {
        /// <summary>
        /// The plane through the three points, or null when two of them are equal or all three lie on one line.
        /// </summary>
        public static Plane? GetPlane(this Point3D _first, Point3D _second, Point3D _third)
        {
            Vector3D to_second = _first.VectorTo(_second);
            Vector3D to_third = _first.VectorTo(_third);
            Vector3D normal = to_second.CrossProduct(to_third);
            if (normal.Length <= 1e-9 * to_second.Length * to_third.Length)
                return null;
            return new Plane(normal.Normalize(), _first);
        }
    }
}
