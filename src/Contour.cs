/*
 * Stores a contour as a list of 3D points with a geometric type. Separately, it classifies a set
 * of up to three reference points as a point, a line or a plane. ApplyPoints and the GeometricType
 * setter raise PropertyChanged. SetPlanePoints updates the point, line and plane fields and the
 * classification together, leaving at most one of the three fields set, and raises no event.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;

using MathNet.Spatial.Euclidean;

using BaseMath;

namespace DM
{
    public class Contour : IContour
    {
        #region Constructors
        public Contour()
        {

        }
        #endregion

        #region Event Stuff
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties
        public ContourGeometricType GeometricType
        {
            get
            {
                return mGeometricType;
            }
            set
            {
                if (value != mGeometricType)
                {
                    mGeometricType = value;
                    NotifyPropertyChanged("GeometricType");
                }
            }
        }
        #endregion

        #region Interface Properties
        public IReadOnlyList<Point3D> Points
        {
            get
            {
                // Returns the stored list itself, which ApplyPoints replaces rather than modifies.
                return mPoints;
            }
            private set
            {
                if (mPoints != value)
                {
                    mPoints = value;
                    NotifyPropertyChanged("Points");
                }
            }
        }
        #endregion

        #region Interface methods
        /// <summary>
        /// Null is ignored. Otherwise the points are copied into a new list, so the Points setter
        /// sees a new reference and raises PropertyChanged, and later changes to the caller's
        /// collection do not affect the contour.
        /// </summary>
        public void ApplyPoints(ICollection<Point3D> _points)
        {
            if (_points != null && mPoints != _points)
            {
                Points = _points.ToList();
            }
        }

        public Plane? GetPlane()
        {
            return mPlane;
        }

        public Line3D? GetLine()
        {
            return mLine;
        }

        public Point3D? GetPoint()
        {
            return mPoint;
        }

        /// <summary>
        /// The number of points decides the result: one gives POINT, two give a LINE through them,
        /// and three give a PLANE. Null, empty, or more than three points clear all three fields
        /// and report UNKNOWN.
        /// </summary>
        public void SetPlanePoints(ICollection<Point3D> _plane_points)
        {
            if (_plane_points == null || _plane_points.Count == 0 || _plane_points.Count > 3)
            {
                mContourPointGeometery = ContourPointsGeometry.UNKNOWN;
                mPoint = null;
                mLine = null;
                mPlane = null;
                return;
            }

            // Reuses the collection when it already supports indexing, otherwise copies it once,
            // so the cases below can read by position.
            IList<Point3D> plane_points = _plane_points as IList<Point3D> ?? _plane_points.ToList();

            switch (_plane_points.Count)
            {
                case 1:
                    mPoint = plane_points[0];
                    mLine = null;
                    mPlane = null;
                    mContourPointGeometery = ContourPointsGeometry.POINT;
                    break;
                case 2:
                    mPoint = null;
                    mPlane = null;
                    mLine = new Line3D(plane_points[0], plane_points[1]);
                    mContourPointGeometery = ContourPointsGeometry.LINE;
                    break;
                case 3:
                    mPoint = null;
                    mLine = null;
                    // When GetPlane yields null for the three points, no plane is stored and the
                    // classification is UNKNOWN.
                    var plane = plane_points[0].GetPlane(plane_points[1], plane_points[2]);
                    if (plane != null)
                    {
                        mPlane = plane;
                        mContourPointGeometery = ContourPointsGeometry.PLANE;
                    }
                    else
                    {
                        mPlane = null;
                        mContourPointGeometery = ContourPointsGeometry.UNKNOWN;
                    }
                    break;
                // Unreachable, because the guard above allows only counts of 1 to 3.
                default:
                    break;
            }
        }

        public ContourPointsGeometry GetContourPointGeometery()
        {
            return mContourPointGeometery;
        }
        #endregion

        #region Notification
        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion


        #region Local variables
        private ContourGeometricType mGeometricType = ContourGeometricType.UNKNOWN;
        private IReadOnlyList<Point3D> mPoints = new List<Point3D>();

        private Plane? mPlane;
        private Line3D? mLine;
        private Point3D? mPoint;
        /// <summary>
        /// Holds the enum's default value until SetPlanePoints is first called.
        /// </summary>
        private ContourPointsGeometry mContourPointGeometery;
        #endregion
    }
}
