/*
 * Checks the data model through IDataFactory. Every factory method must return a record. Patients
 * are matched on trimmed ID and name and numbered by the supplied generator. A record added twice
 * is kept and announced once. The tests also cover how doses, structure sets and stub plans leave
 * the model as their sources are removed, path lookups by file and folder, DVHs filed under an ROI
 * and a plan, the loading counter, and the empty model, which keeps nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DM;
using Usuals.EventTools;
using Xunit;

namespace DM.Tests
{
    public class DataModelTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so no factory state carries over
        /// between tests.
        /// </summary>
        private readonly IDataFactory mFactory = new DataFactory();

        [Fact]
        public void FactoryCreatesEveryRecord()
        {
            IROI roi = mFactory.CreateROI();
            // CreateDVH needs an ROI, so one is made first; the last assert checks that a DVH
            // keeps the ROI it was created with.
            var records = new object[]
            {
                mFactory.CreatePatient("1", "A"), mFactory.CreatePlan(), mFactory.CreateBeam(), mFactory.CreateControlPoint(),
                mFactory.CreateBeamLimitingDevice(), mFactory.CreateBeamLimitingDevicePosition(), mFactory.CreateApplicationSetup(),
                mFactory.CreateApprovalModule(), mFactory.CreateDose(), mFactory.CreateDVH(roi), mFactory.CreateImage(),
                mFactory.CreateRTImage(), mFactory.CreateSeries(), mFactory.CreateStructureSet(), roi, mFactory.CreateROIObservation(),
                mFactory.CreateContour(), mFactory.CreateFOR(), mFactory.CreateDataConfiguration(), mFactory.CreateDataModel(),
                mFactory.CreateEmptyDataModel()
            };
            Assert.All(records, Assert.NotNull);
            Assert.Same(roi, mFactory.CreateDVH(roi).Roi);
        }

        [Fact]
        public void GetOrCreatePatientTrimsReusesAndNumbersNewPatients()
        {
            // The generator pre-increments, so the first new patient gets 42 and the second gets
            // 43.
            long next_id = 41;
            IDataModel model = mFactory.CreateDataModel(() => ++next_id);
            var added = new List<IPatient>();
            model.PatientAdded += (_s, _e) => added.Add(_e.ObjectAdded);

            // Trailing NULs are trimmed, giving ID "ID1" and name "Doe", which the second call
            // then matches.
            IPatient first = model.GetOrCreatePatient("ID1\0\0", "Doe\0", out bool created_first);
            IPatient again = model.GetOrCreatePatient("ID1", "Doe", out bool created_again);
            // Same ID but a different name counts as a new patient, so a match needs both ID and
            // name.
            IPatient other = model.GetOrCreatePatient("ID1", "Roe", out bool created_other);

            Assert.True(created_first);
            Assert.Equal(("ID1", "Doe", 42L), (first.ID, first.Name, first.ObjectID.Value));
            Assert.Same(first, again);
            Assert.False(created_again);
            Assert.True(created_other);
            Assert.Equal(43L, other.ObjectID);
            // PatientAdded fires only for patients actually created, not for the reused one.
            Assert.Equal(new[] { first, other }, added);

            // AddPatient with an equal ID and name returns the stored patient instead of the new
            // object; a new pair is stored and returned as given.
            Assert.Same(first, model.AddPatient(mFactory.CreatePatient("ID1", "Doe")));
            IPatient third = mFactory.CreatePatient("ID3", "Poe");
            Assert.Same(third, model.AddPatient(third));
            Assert.Equal(new[] { first, other, third }, model.GetPatients());
            // With both arguments 1, the range holds only the second patient in insertion order.
            Assert.Equal(new[] { other }, model.GetPatientsRange(1, 1));
        }

        [Fact]
        public void AddedRecordsAreKeptOnceAndAnnounced()
        {
            IDataModel model = mFactory.CreateDataModel();
            var events = new List<string>();
            model.PlanAdded += (_s, _e) => events.Add("plan");
            model.StructureSetAdded += (_s, _e) => events.Add("structure set");
            model.DoseAdded += (_s, _e) => events.Add("dose");
            model.RTImageAdded += (_s, _e) => events.Add("rt image");
            model.SeriesAdded += (_s, _e) => events.Add("series");

            IPlan plan = mFactory.CreatePlan();
            IStructureSet structure_set = mFactory.CreateStructureSet();
            model.AddPlan(plan);
            // Taken after the first add, this snapshot still holds one plan at the end, so
            // GetPlans returns a copy, not a live view.
            IReadOnlyCollection<IPlan> snapshot = model.GetPlans();
            // Re-adding the same plan neither stores it again nor raises PlanAdded; the two "plan"
            // events come from two distinct plans.
            model.AddPlan(plan);
            model.AddPlan(mFactory.CreatePlan());
            model.AddStructureSet(structure_set);
            model.AddStructureSet(structure_set);
            model.AddDose(mFactory.CreateDose());
            // No image event is subscribed, so this add leaves no trace in the events list.
            model.AddImage(mFactory.CreateImage());
            model.AddRTImage(mFactory.CreateRTImage());
            model.AddSeries(mFactory.CreateSeries());

            Assert.Equal(new[] { "plan", "plan", "structure set", "dose", "rt image", "series" }, events);
            Assert.Single(snapshot);
            Assert.Equal(2, model.GetPlans().Count);
            Assert.Equal(new[] { structure_set }, model.GetStructureSets());
            Assert.Single(model.GetDoses());
            Assert.Single(model.GetImages());
            Assert.Single(model.GetRTImages());
            Assert.Single(model.GetSeries());
        }

        [Fact]
        public void SourceInfoJoinsRootAndRelativeAndIsKeptOnce()
        {
            var container = new DataSourceInfoContainer();
            int added = 0;
            container.SourceAdded += (_s, _e) => added++;

            container.AddSource(new DataSourceInfo { RootSource = "/data/", RelativeSource = "a.dcm" });
            // This duplicate of root and relative source raises no SourceAdded and is not stored
            // again, yet the kept entry ends up with SourceAvailable true.
            container.AddSource(new DataSourceInfo { RootSource = "/data/", RelativeSource = "a.dcm", SourceAvailable = true });
            container.AddSource(new DataSourceInfo { RootSource = "/data/", RelativeSource = "b.dcm" });

            Assert.Equal(2, added);
            Assert.Equal(new[] { "/data/a.dcm", "/data/b.dcm" }, container.Sources.Select(_source => _source.Source));
            Assert.True(container.Sources[0].SourceAvailable);
            // Without a RelativeSource, the joined Source is null.
            Assert.Null(new DataSourceInfo { RootSource = "/data/" }.Source);
        }

        [Fact]
        public void RecordLeavesModelWithItsLastSource()
        {
            IDataModel model = mFactory.CreateDataModel();
            IPatient patient = model.GetOrCreatePatient("1", "A", out _);
            IDose dose = mFactory.CreateDose();
            dose.Patient = patient;
            IDataSourceInfo first = Sources.Add(dose, "RD1.dcm");
            IDataSourceInfo second = Sources.Add(dose, "RD2.dcm");
            patient.AddObject(dose);
            model.AddDose(dose);
            // The dose is mapped under both of its paths, so each lookup can be checked on its
            // own.
            model.AddSourceObject(first.Source, dose);
            model.AddSourceObject(second.Source, dose);

            // Removing one of two sources clears only that path; the dose stays in the model while
            // another source remains.
            Sources.Remove(dose, first);
            Assert.Null(model.GetSourceObjects(first.Source));
            Assert.Equal(new object[] { dose }, model.GetSourceObjects(second.Source));
            Assert.Single(model.GetDoses());

            // Set to COMPLETE so the next step can show removal of the last source resetting it to
            // STUB and taking the dose out of the model.
            dose.CompletenessStateInterface.CompletenessState = CompletenessStateType.COMPLETE;
            Sources.Remove(dose, second);
            Assert.Equal(CompletenessStateType.STUB, dose.CompletenessStateInterface.CompletenessState);
            Assert.Empty(model.GetDoses());
            Assert.Null(model.GetSourceObjects(second.Source));
        }

        [Fact]
        public void StructureSetLeavingModelIsAnnounced()
        {
            IDataModel model = mFactory.CreateDataModel();
            IStructureSet structure_set = mFactory.CreateStructureSet();
            structure_set.Patient = model.GetOrCreatePatient("1", "A", out _);
            IDataSourceInfo source = Sources.Add(structure_set, "RS.dcm");
            model.AddStructureSet(structure_set);
            var removed = new List<IStructureSet>();
            model.StructureSetRemoved += (_s, _e) => removed.Add(_e.ObjectRemoved);

            // The structure set's only source goes, so StructureSetRemoved fires once with it and
            // the model's list empties.
            Sources.Remove(structure_set, source);

            Assert.Equal(new[] { structure_set }, removed);
            Assert.Empty(model.GetStructureSets());
        }

        [Fact]
        public void SourceObjectsAreFoundByPathAndFolder()
        {
            IDataModel model = mFactory.CreateDataModel();
            object image = mFactory.CreateImage(), dose = mFactory.CreateDose();
            model.AddSourceObject("/data/p1/CT1.dcm", image);
            model.AddSourceObject("/data/p1/CT1.dcm", dose);
            // The dose sits under two paths; only its CT1 path is removed later.
            model.AddSourceObject("/other/data/p1/RD.dcm", dose);

            Assert.Equal(new[] { image, dose }, model.GetSourceObjects("/data/p1/CT1.dcm"));
            Assert.Equal(new[] { image, dose }, model.GetSourceObjectsUnderLocation("/data/p1"));
            // A folder with nothing under it gives null rather than an empty set.
            Assert.Null(model.GetSourceObjectsUnderLocation("/data/p2"));

            model.RemoveSourcePath("/data/p1/CT1.dcm");
            Assert.Null(model.GetSourceObjects("/data/p1/CT1.dcm"));
            // Once the only path under "/data" is removed, the folder lookup is null again even
            // though "/other/data/p1/RD.dcm" remains.
            Assert.Null(model.GetSourceObjectsUnderLocation("/data"));
        }

        [Fact]
        public void StubPlanLeavesWithItsLastDoseOrRTImage()
        {
            IDataModel model = mFactory.CreateDataModel();
            IPlan plan = mFactory.CreatePlan();
            plan.Patient = model.GetOrCreatePatient("1", "A", out _);
            IStructureSet structure_set = mFactory.CreateStructureSet();
            // The plan's structure set is expected to be cleared when the stub plan leaves the
            // model.
            plan.StructureSet = structure_set;
            IDose dose = mFactory.CreateDose();
            IRTImage rt_image = mFactory.CreateRTImage();
            IDataSourceInfo dose_source = Sources.Add(dose, "RD.dcm");
            IDataSourceInfo rt_image_source = Sources.Add(rt_image, "RI.dcm");
            model.AddPlan(plan);
            plan.AddDose(dose);
            plan.AddRTImage(rt_image);
            int removed = 0;
            model.PlanRemoved += (_s, _e) => removed++;

            // The RT image still has its source, so the stub plan stays.
            Sources.Remove(dose, dose_source);
            Assert.Equal(new[] { plan }, model.GetPlans());

            // With the last of its dose and RT image gone, the stub plan leaves: PlanRemoved fires
            // once and StructureSet becomes null.
            Sources.Remove(rt_image, rt_image_source);
            Assert.Equal(1, removed);
            Assert.Empty(model.GetPlans());
            Assert.Null(plan.StructureSet);
        }

        [Fact]
        public void CompletePlanStaysWithoutDoses()
        {
            IDataModel model = mFactory.CreateDataModel();
            IPlan plan = mFactory.CreatePlan();
            // A COMPLETE plan is expected to stay in the model even after losing its only dose.
            plan.CompletenessStateInterface.CompletenessState = CompletenessStateType.COMPLETE;
            IDose dose = mFactory.CreateDose();
            IDataSourceInfo source = Sources.Add(dose, "RD.dcm");
            model.AddPlan(plan);
            plan.AddDose(dose);

            Sources.Remove(dose, source);

            Assert.Equal(0, plan.NumberOfDoses);
            Assert.Equal(new[] { plan }, model.GetPlans());
        }

        [Fact]
        public void DVHIsFiledUnderRoiAndPlan()
        {
            IDataModel model = mFactory.CreateDataModel();
            IROI roi = mFactory.CreateROI();
            IPlan plan = mFactory.CreatePlan();
            IDVH dvh = mFactory.CreateDVH(roi);
            var events = new List<string>();
            model.DVHAdded += (_s, _e) => events.Add("added");
            model.DVHRemoved += (_s, _e) => events.Add("removed");

            model.AddDVH(dvh, roi, plan);
            // A second DVH for the same ROI and plan raises no event, and GetDVH and plan.DVHs
            // still give the first DVH.
            model.AddDVH(mFactory.CreateDVH(roi), roi, plan);
            Assert.Same(dvh, model.GetDVH(roi, plan));
            Assert.Equal(new[] { dvh }, plan.DVHs);
            // The lookup needs both the ROI and the plan, so a different plan finds nothing.
            Assert.Null(model.GetDVH(roi, mFactory.CreatePlan()));

            model.RemoveDVH(dvh, roi, plan);
            Assert.Null(model.GetDVH(roi, plan));
            Assert.Empty(plan.DVHs);
            Assert.Equal(new[] { "added", "removed" }, events);
        }

        [Fact]
        public void RemovingAnotherDVHOfTheSameRoiAndPlanRemovesNothing()
        {
            IDataModel model = mFactory.CreateDataModel();
            IROI roi = mFactory.CreateROI();
            IPlan plan = mFactory.CreatePlan();
            IDVH dvh = mFactory.CreateDVH(roi);
            model.AddDVH(dvh, roi, plan);
            int removed = 0;
            model.DVHRemoved += (_s, _e) => removed++;

            // Another DVH of the same ROI and plan, and then the right DVH with another plan, both
            // remove nothing and raise no DVHRemoved.
            model.RemoveDVH(mFactory.CreateDVH(roi), roi, plan);
            model.RemoveDVH(dvh, roi, mFactory.CreatePlan());

            Assert.Equal(0, removed);
            Assert.Same(dvh, model.GetDVH(roi, plan));
            Assert.Equal(new[] { dvh }, plan.DVHs);
        }

        [Fact]
        public void LoadingCounterCountsThreads()
        {
            IDataModel model = mFactory.CreateDataModel();
            var changes = new List<string>();
            model.PropertyChanged += (_s, _e) => changes.Add(_e.PropertyName);

            // Each start and finish raises PropertyChanged for ThreadsLoading; two starts and one
            // finish leave the counter at 1.
            model.LoadingStart();
            model.LoadingStart();
            model.LoadingFinish();

            Assert.Equal(1, model.ThreadsLoading);
            Assert.Equal(new[] { "ThreadsLoading", "ThreadsLoading", "ThreadsLoading" }, changes);
        }

        [Fact]
        public void EmptyDataModelKeepsNothing()
        {
            // The empty model ignores every add and the loading counter. GetSourceObjects gives an
            // empty set here rather than null.
            IDataModel model = mFactory.CreateEmptyDataModel();
            model.AddPlan(mFactory.CreatePlan());
            model.AddStructureSet(mFactory.CreateStructureSet());
            model.AddDose(mFactory.CreateDose());
            model.AddImage(mFactory.CreateImage());
            model.AddRTImage(mFactory.CreateRTImage());
            model.AddSeries(mFactory.CreateSeries());
            model.AddSourceObject("/data/a.dcm", new object());
            model.LoadingStart();

            Assert.Empty(model.GetPlans());
            Assert.Empty(model.GetStructureSets());
            Assert.Empty(model.GetDoses());
            Assert.Empty(model.GetImages());
            Assert.Empty(model.GetRTImages());
            Assert.Empty(model.GetSeries());
            Assert.Empty(model.GetPatients());
            Assert.Empty(model.GetSourceObjects("/data/a.dcm"));
            Assert.Equal(0, model.ThreadsLoading);
            // No patient is stored, so each call creates a new one: created is true and the second
            // call returns a different object.
            IPatient first = model.GetOrCreatePatient("1", "A", out bool created);
            Assert.True(created);
            Assert.NotSame(first, model.GetOrCreatePatient("1", "A", out _));
        }
    }
}
