/*
 * A contour as a read-only list of 3D points plus a geometric type. The nullable Get methods give
 * its plane, line or single point, and SetPlanePoints takes points separately from ApplyPoints.
 */
using System.Collections.Generic;
using System.ComponentModel;
using MathNet.Spatial.Euclidean;

namespace DM
{
    public interface IContour : INotifyPropertyChanged
    {
        IReadOnlyList<Point3D> Points { get; }
        ContourGeometricType GeometricType { get; set; }
        void ApplyPoints(ICollection<Point3D> _points);
        Plane? GetPlane();
        Line3D? GetLine();
        Point3D? GetPoint();
        void SetPlanePoints(ICollection<Point3D> _plane_points);
        ContourPointsGeometry GetContourPointGeometery();
    }
}
