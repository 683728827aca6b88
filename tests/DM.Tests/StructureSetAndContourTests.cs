/*
 * Tests structure sets, ROIs and contours from the data factory. A structure set applies its ROIs,
 * referenced series and contour images, and its last data source going away resets some of its
 * contents while keeping others. ROIs raise change notifications for their lists, and a contour's
 * plane points are classed as a point, line, plane or unknown geometry.
 */
using System;
using System.Collections.Generic;
using DM;
using MathNet.Spatial.Euclidean;
using Xunit;

namespace DM.Tests
{
    public class StructureSetAndContourTests
    {
        private readonly IDataFactory mFactory = new DataFactory();

        [Fact]
        public void StructureSetAppliesItsContents()
        {
            IStructureSet structure_set = mFactory.CreateStructureSet();
            IROI roi = mFactory.CreateROI();
            ISeries series = mFactory.CreateSeries();
            var images = new List<Tuple<string, IImage>> { Tuple.Create("1.2.3", mFactory.CreateImage()) };
            IReadOnlyCollection<Tuple<string, IImage>> applied = null;
            // The event hands over the collection just applied, and the test keeps it to compare
            // it by reference with the property.
            structure_set.NewReferencedImagesApplied += (_s, _e) => applied = _e.ObjectAdded;

            structure_set.ApplyROIs(new[] { roi });
            structure_set.ApplyReferencedSeries(new[] { series });
            structure_set.ApplyReferencedContourImages(images);
            // Clearing the caller's list after applying leaves the structure set with one entry,
            // so later changes to that list don't reach the set.
            images.Clear();

            Assert.Equal(new[] { roi }, structure_set.ROIs);
            Assert.Equal(new[] { series }, structure_set.ReferencedSeries);
            Assert.Single(structure_set.ReferencedContourImages);
            Assert.Same(structure_set.ReferencedContourImages, applied);
        }

        [Fact]
        public void StructureSetIsEmptiedWithItsLastSource()
        {
            IStructureSet structure_set = mFactory.CreateStructureSet();
            IROI roi = mFactory.CreateROI();
            structure_set.Name = "Name";
            structure_set.Description = "Description";
            structure_set.StructureSetDateTime = DateTime.UtcNow;
            structure_set.ApplyROIs(new[] { roi });
            structure_set.ApplyReferencedSeries(new[] { mFactory.CreateSeries() });
            structure_set.ApplyReferencedContourImages(new[] { Tuple.Create("1.2.3", mFactory.CreateImage()) });
            structure_set.CompletenessStateInterface.CompletenessState = CompletenessStateType.COMPLETE;
            IDataSourceInfo source = Sources.Add(structure_set, "RS.dcm");
            IPlan plan = mFactory.CreatePlan();
            plan.StructureSet = structure_set;

            // Losing the only source detaches the set from the plan, empties its name,
            // description, date, referenced series and contour images, and makes it STUB, but its
            // ROIs stay.
            Sources.Remove(structure_set, source);

            Assert.Null(plan.StructureSet);
            Assert.Equal(("", "", (DateTime?)null), (structure_set.Name, structure_set.Description, structure_set.StructureSetDateTime));
            Assert.Empty(structure_set.ReferencedSeries);
            Assert.Empty(structure_set.ReferencedContourImages);
            Assert.Equal(new[] { roi }, structure_set.ROIs);
            Assert.Equal(CompletenessStateType.STUB, structure_set.CompletenessStateInterface.CompletenessState);
        }

        [Fact]
        public void RoiAppliesContoursAndObservations()
        {
            IROI roi = mFactory.CreateROI();
            IContour contour = mFactory.CreateContour();
            IROIObservation observation = mFactory.CreateROIObservation();
            var changes = new List<string>();
            roi.PropertyChanged += (_s, _e) => changes.Add(_e.PropertyName);

            roi.ApplyContours(new List<IContour> { contour });
            roi.ApplyROIObservations(new List<IROIObservation> { observation });

            Assert.Equal(new[] { contour }, roi.ContoursList);
            Assert.Equal(new[] { observation }, roi.ROIObservationsList);
            // Each apply call raises one notification naming its own list property.
            Assert.Equal(new[] { "ContoursList", "ROIObservationsList" }, changes);
        }

        [Fact]
        public void ContourGeometryFollowsItsPlanePoints()
        {
            IContour contour = mFactory.CreateContour();
            Point3D origin = new Point3D(0, 0, 0), x = new Point3D(1, 0, 0), y = new Point3D(0, 1, 0);
            // Points and plane points are set separately, and the geometry checks below follow
            // only SetPlanePoints.
            contour.ApplyPoints(new List<Point3D> { origin, x, y });
            Assert.Equal(new[] { origin, x, y }, contour.Points);

            // One plane point gives POINT geometry, and GetPoint returns that point.
            contour.SetPlanePoints(new List<Point3D> { x });
            Assert.Equal(ContourPointsGeometry.POINT, contour.GetContourPointGeometery());
            Assert.Equal(x, contour.GetPoint());

            contour.SetPlanePoints(new List<Point3D> { origin, x });
            Assert.Equal(ContourPointsGeometry.LINE, contour.GetContourPointGeometery());
            Assert.Equal(new Line3D(origin, x), contour.GetLine());
            // Once two points give a LINE, GetPoint returns null, so only the getter for the
            // current geometry gives a value.
            Assert.Null(contour.GetPoint());

            contour.SetPlanePoints(new List<Point3D> { origin, x, y });
            Assert.Equal(ContourPointsGeometry.PLANE, contour.GetContourPointGeometery());
            Plane plane = contour.GetPlane().Value;
            // The three points span the z = 0 plane, so a point with z 0 lies at distance 0 and
            // the normal lies along z, both checked to 12 decimal places.
            Assert.Equal(0, plane.SignedDistanceTo(new Point3D(5, -3, 0)), 12);
            Assert.Equal(1, System.Math.Abs(plane.Normal.Z), 12);
            Assert.Null(contour.GetLine());
        }

        [Fact]
        public void ContourWithoutAPlaneIsUnknown()
        {
            IContour contour = mFactory.CreateContour();
            var point_sets = new[]
            {
                new List<Point3D> { new Point3D(0, 0, 0), new Point3D(1, 1, 1), new Point3D(2, 2, 2) },
                new List<Point3D>(),
                new List<Point3D> { new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 1, 0), new Point3D(0, 0, 1) },
            };
            // Each case first sets a valid plane, so the next call must reset it. Collinear
            // points, no points, and four points not in one plane all give UNKNOWN and no plane.
            foreach (var points in point_sets)
            {
                contour.SetPlanePoints(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(1, 0, 0), new Point3D(0, 1, 0) });
                contour.SetPlanePoints(points);
                Assert.Equal(ContourPointsGeometry.UNKNOWN, contour.GetContourPointGeometery());
                Assert.Null(contour.GetPlane());
            }
        }
    }
}
