/*
 * Exercises plans, beams, control points and beam limiting devices from the data factory. A plan
 * holds beams, doses, RT images and application setups and looks them up, and some of its changes
 * raise property notifications. The tests also cover which fields decide plan sameness and what a
 * plan or beam does when a record loses its last data source through the Sources helper. Beam
 * tests cover the refusal of null and repeated records, the keying of control points by index and
 * of devices by type, and bounds checks on leaf or jaw position edits.
 */
using System.Collections.Generic;
using System.Linq;
using DM;
using Xunit;

namespace DM.Tests
{
    public class PlanAndBeamTests
    {
        private readonly IDataFactory mFactory = new DataFactory();

        private IBeam Beam(int _number)
        {
            IBeam beam = mFactory.CreateBeam();
            beam.BeamNumber = _number;
            return beam;
        }

        [Fact]
        public void PlanHoldsBeamsDosesAndSetups()
        {
            IPlan plan = mFactory.CreatePlan();
            IBeam beam_3 = Beam(3), beam_7 = Beam(7);
            plan.ApplyBeams(new[] { beam_3, beam_7 });
            IDose dose = mFactory.CreateDose();
            IApplicationSetup setup = mFactory.CreateApplicationSetup();
            var changes = new List<string>();
            // Subscribed after ApplyBeams, so only the three calls below can appear in the
            // expected notifications.
            plan.PropertyChanged += (_s, _e) => changes.Add(_e.PropertyName);

            plan.AddDose(dose);
            plan.AddRTImage(mFactory.CreateRTImage());
            plan.ApplyApplicationSetups(new[] { setup });

            Assert.Equal(2, plan.NumberOfBeams);
            // GetBeam takes a zero-based position, so 1 is the second applied beam.
            // GetBeamByBeamNumber matches BeamNumber and gives null for 1, because no beam carries
            // that number.
            Assert.Same(beam_7, plan.GetBeam(1));
            Assert.Same(beam_7, plan.GetBeamByBeamNumber(7));
            Assert.Null(plan.GetBeamByBeamNumber(1));
            Assert.Equal(1, plan.NumberOfDoses);
            Assert.Same(dose, plan.GetDose(0));
            Assert.Single(plan.RTImages);
            Assert.True(plan.HasReferencesToObjects);
            Assert.Equal(new[] { setup }, plan.ApplicationSetups);
            // The three calls yield only two notifications. The dose and RT image adds together
            // give a single HasReferencesToObjects, and ApplyApplicationSetups names its own
            // property.
            Assert.Equal(new[] { "HasReferencesToObjects", "ApplicationSetups" }, changes);
        }

        [Fact]
        public void BeamAndDosePastTheEndAreNull()
        {
            IPlan plan = mFactory.CreatePlan();
            plan.ApplyBeams(new[] { Beam(1) });
            plan.AddDose(mFactory.CreateDose());

            // With one beam and one dose, index 1 is past the end and both lookups give null
            // instead of throwing.
            Assert.Null(plan.GetBeam(1));
            Assert.Null(plan.GetDose(1));
        }

        [Fact]
        public void PlansAreSameByTheirDescriptiveFields()
        {
            IPlan plan = mFactory.CreatePlan(), other = mFactory.CreatePlan();
            // The plans differ in ObjectID and beams yet still count as the same, so those fields
            // take no part in IsSame, while PlanType does.
            plan.Label = other.Label = "L";
            plan.ObjectID = 1;
            plan.ApplyBeams(new[] { Beam(1) });
            Assert.True(plan.IsSame(other));

            other.PlanType = PlanType.BRACHY;
            Assert.False(plan.IsSame(other));
        }

        [Fact]
        public void PlanIsCleanedWithItsLastSource()
        {
            IPlan plan = mFactory.CreatePlan();
            plan.Name = "Name";
            plan.Label = "Label";
            plan.Description = "Description";
            plan.HasBeams = true;
            plan.StructureSet = mFactory.CreateStructureSet();
            plan.ApplyBeams(new[] { Beam(1) });
            plan.ApplyApplicationSetups(new[] { mFactory.CreateApplicationSetup() });
            plan.CompletenessStateInterface.CompletenessState = CompletenessStateType.COMPLETE;
            // Sources.Add gives the plan its only data source and registers for source
            // notification, so removing that source fires NoDataSource.
            IDataSourceInfo source = Sources.Add(plan, "RP.dcm");
            int no_source = 0;
            plan.NoDataSource += (_s, _e) => no_source++;

            // Removing the last source fires the event once. It also resets the plan to STUB with
            // empty text fields, HasBeams false, no structure set, and no beams or application
            // setups.
            Sources.Remove(plan, source);

            Assert.Equal(1, no_source);
            Assert.Equal(CompletenessStateType.STUB, plan.CompletenessStateInterface.CompletenessState);
            Assert.Equal(("", "", ""), (plan.Name, plan.Label, plan.Description));
            Assert.False(plan.HasBeams);
            Assert.Null(plan.StructureSet);
            Assert.Equal(0, plan.NumberOfBeams);
            Assert.Empty(plan.ApplicationSetups);
        }

        [Fact]
        public void BeamRefusesNullAndRepeatedRecords()
        {
            IBeam beam = Beam(1);
            IDose dose = mFactory.CreateDose();
            IRTImage rt_image = mFactory.CreateRTImage();
            var events = new List<string>();
            beam.DoseAdded += (_s, _e) => events.Add("dose added");
            beam.DoseRemoved += (_s, _e) => events.Add("dose removed");
            beam.RTImageAdded += (_s, _e) => events.Add("rt image added");

            Assert.True(beam.AddDose(dose));
            // A repeated dose or a null dose returns false and raises no DoseAdded, as the event
            // list below shows.
            Assert.False(beam.AddDose(dose));
            Assert.False(beam.AddDose(null));
            Assert.True(beam.AddRTImage(rt_image));
            Assert.False(beam.AddRTImage(rt_image));
            Assert.False(beam.AddRTImage(null));
            Assert.Equal(new[] { dose }, beam.Doses);
            Assert.Equal(new[] { rt_image }, beam.RTImages);

            Assert.True(beam.RemoveDose(dose));
            Assert.False(beam.RemoveDose(dose));
            Assert.Empty(beam.Doses);
            Assert.Equal(new[] { "dose added", "rt image added", "dose removed" }, events);
        }

        [Fact]
        public void BeamDropsADoseThatLosesItsLastSource()
        {
            IBeam beam = Beam(1);
            IDose dose = mFactory.CreateDose();
            IDataSourceInfo source = Sources.Add(dose, "RD.dcm");
            beam.AddDose(dose);

            // Losing the dose's only source makes the beam drop the dose it was given.
            Sources.Remove(dose, source);

            Assert.Empty(beam.Doses);
        }

        [Fact]
        public void BeamKeysControlPointsAndDevices()
        {
            IBeam beam = Beam(1);
            IControlPoint first = mFactory.CreateControlPoint(), repeat = mFactory.CreateControlPoint(), second = mFactory.CreateControlPoint();
            // first and repeat share index 0, and the beam keeps first and drops repeat, so three
            // applied control points become two.
            first.ControlPointIndex = repeat.ControlPointIndex = 0;
            second.ControlPointIndex = 1;
            IBeamLimitingDevice x = mFactory.CreateBeamLimitingDevice(), mlc = mFactory.CreateBeamLimitingDevice();
            x.Type = RTBeamLimitingDeviceType.X;
            mlc.Type = RTBeamLimitingDeviceType.MLCX;

            beam.ApplyControlPoints(new[] { first, repeat, second });
            beam.ApplyBeamLimitingDevices(new[] { x, mlc });
            // The boundaries are applied after the device went to the beam, yet the beam's entry
            // shows them, so the beam holds this same device object.
            mlc.ApplyLeafPositionBoundaries(new List<double> { -10, 0, 10 });

            Assert.Equal(2, beam.ControlPoints.Count);
            Assert.Same(first, beam.ControlPoints[0]);
            Assert.Same(second, beam.ControlPoints[1]);
            Assert.Same(mlc, beam.BeamLimitingDevices[RTBeamLimitingDeviceType.MLCX]);
            Assert.Equal(new double[] { -10, 0, 10 }, beam.BeamLimitingDevices[RTBeamLimitingDeviceType.MLCX].LeafPositionBoundaries);
        }

        [Fact]
        public void ControlPointKeepsOnePositionPerDeviceAndPositionsChange()
        {
            IControlPoint control_point = mFactory.CreateControlPoint();
            IBeamLimitingDevicePosition jaws = mFactory.CreateBeamLimitingDevicePosition(), repeat = mFactory.CreateBeamLimitingDevicePosition();
            jaws.Type = repeat.Type = RTBeamLimitingDeviceType.ASYMX;
            var changed = new List<int>();
            jaws.LeafJawPositionsChanged += (_s, _e) => changed.Add(_e.Value);

            Assert.True(control_point.AddBeamLimitingDevicePosition(jaws));
            // A second position of the same device type is refused, so a control point keeps one
            // position per type.
            Assert.False(control_point.AddBeamLimitingDevicePosition(repeat));
            Assert.Same(jaws, control_point.BeamLimitingDevicePositions[RTBeamLimitingDeviceType.ASYMX]);

            Assert.Equal(2, jaws.SetLeafJawPositions(new List<double> { -50, 50 }));
            Assert.True(jaws.ChangeLeafJawPosition(1, 40));
            Assert.Equal(new double[] { -50, 40 }, jaws.LeafJawPositions);
            // SetLeafJawPositions returns the count set, 2. Its event carries -1 for the
            // whole-list set, and ChangeLeafJawPosition's event carries the changed index, 1.
            Assert.Equal(new[] { -1, 1 }, changed);
        }

        [Fact]
        public void LeafJawPositionOutOfRangeIsRefused()
        {
            IBeamLimitingDevicePosition jaws = mFactory.CreateBeamLimitingDevicePosition();
            jaws.SetLeafJawPositions(new List<double> { -50, 50 });
            int changed = 0;
            jaws.LeafJawPositionsChanged += (_s, _e) => changed++;

            // Index 2 is one past the end of the two positions and -1 is negative. Both are
            // refused, with no event and no change to the values.
            Assert.False(jaws.ChangeLeafJawPosition(2, 0));
            Assert.False(jaws.ChangeLeafJawPosition(-1, 0));
            Assert.Equal(0, changed);
            Assert.Equal(new double[] { -50, 50 }, jaws.LeafJawPositions);
        }
    }
}
