/*
 * Tests how a series reacts as its member images lose their sources, which records a patient
 * reports as complete, and how patients compare. It also checks how a dose picks its plan and
 * keeps beam numbers, frame offsets and referenced plan UIDs.
 */
using System.Collections.Generic;
using System.Linq;
using DM;
using Xunit;

namespace DM.Tests
{
    public class SeriesPatientDoseTests
    {
        private readonly IDataFactory mFactory = new DataFactory();

        /// <summary>
        /// Images built here are marked COMPLETE, so they count toward the series' completeness and
        /// the patient's complete records.
        /// </summary>
        private IImage CompleteImage()
        {
            IImage image = mFactory.CreateImage();
            image.CompletenessStateInterface.CompletenessState = CompletenessStateType.COMPLETE;
            return image;
        }

        [Fact]
        public void SeriesLosesMembersAndTurnsStubWithoutCompleteOnes()
        {
            IDataModel model = mFactory.CreateDataModel();
            ISeries series = mFactory.CreateSeries();
            series.CompletenessStateInterface.CompletenessState = CompletenessStateType.COMPLETE;
            model.AddSeries(series);
            IImage first = CompleteImage(), second = CompleteImage();
            IDataSourceInfo first_source = Sources.Add(first, "CT1.dcm");
            IDataSourceInfo second_source = Sources.Add(second, "CT2.dcm");
            var added = new List<IDataCommon>();
            var removed = new List<IDataCommon>();
            series.ObjectAdded += (_s, _e) => added.Add(_e.ObjectAdded);
            series.ObjectRemoved += (_s, _e) => removed.Add(_e.ObjectRemoved);
            series.AddObject(first);
            series.AddObject(second);
            Assert.Equal(new IDataCommon[] { first, second }, added);
            Assert.Equal(2, series.ObjectsCount);

            // Dropping the first image's only source removes it from the series. One COMPLETE
            // image remains, so the series stays COMPLETE and stays in the model.
            Sources.Remove(first, first_source);
            Assert.Equal(new IDataCommon[] { second }, series.Objects);
            Assert.Equal(CompletenessStateType.COMPLETE, series.CompletenessStateInterface.CompletenessState);
            Assert.Equal(new[] { series }, model.GetSeries());

            // With its last member gone the series turns STUB and the model no longer lists it.
            // ObjectRemoved fired for each image in removal order.
            Sources.Remove(second, second_source);
            Assert.Equal(new IDataCommon[] { first, second }, removed);
            Assert.Equal(0, series.ObjectsCount);
            Assert.Equal(CompletenessStateType.STUB, series.CompletenessStateInterface.CompletenessState);
            Assert.Empty(model.GetSeries());
        }

        [Fact]
        public void PatientGivesItsCompleteRecords()
        {
            IPatient patient = mFactory.CreatePatient("1", "A");
            IImage complete = CompleteImage(), stub = mFactory.CreateImage(), removed = CompleteImage();
            patient.AddObject(complete);
            patient.AddObject(stub);
            patient.AddObject(removed);
            patient.AddObject(mFactory.CreateFOR());
            patient.RemoveObject(removed);

            // Only the COMPLETE image still held is returned. The stub, the removed image and the
            // frame of reference are all left out.
            Assert.Equal(new IObjectCommon[] { complete }, patient.GetCompleteObjects());
            // IsSame compares both constructor arguments, and changing either one makes the
            // patients differ.
            Assert.True(patient.IsSame(mFactory.CreatePatient("1", "A")));
            Assert.False(patient.IsSame(mFactory.CreatePatient("1", "B")));
            Assert.False(patient.IsSame(mFactory.CreatePatient("2", "A")));
        }

        [Fact]
        public void DoseRefersToPlansBeamsAndFrames()
        {
            IDose dose = mFactory.CreateDose();
            IPlan plan = mFactory.CreatePlan(), other = mFactory.CreatePlan();
            Assert.Null(dose.GetPlan());

            // Once plans are applied, GetPlan gives the first of them.
            dose.ApplyPlans(new[] { plan, other });
            dose.ApplyBeamNumbers(new[] { 1, 2 });
            dose.ApplyGridFrameOffsetVector(new List<double> { 0, 2.5, 5 });
            dose.ApplyReferencedPlanUIDsVector(new List<string> { "1.2.3" });

            Assert.Same(plan, dose.GetPlan());
            Assert.Equal(new[] { 1, 2 }, dose.BeamNumbers);
            // NumberOfFrames matches the length of the grid frame offset vector, 3 here.
            Assert.Equal(3, dose.NumberOfFrames);
            Assert.Equal(new double[] { 0, 2.5, 5 }, dose.GridFrameOffsetVector);
            Assert.Equal(new[] { "1.2.3" }, dose.ReferencedPlanUIDs);

            // With a MULTI_PLAN summation GetPlan gives null even though plans were applied.
            dose.DoseSummationType = SummationType.MULTI_PLAN;
            Assert.Null(dose.GetPlan());
        }
    }
}
