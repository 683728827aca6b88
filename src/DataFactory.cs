/*
 * Turns each data-model interface into a new instance of its concrete class, so callers can depend
 * on the interfaces alone. The factory holds no state, and each Create method returns a fresh
 * object. Both model builders pass the factory itself into the model, so a model can create its
 * own parts through this same factory.
 */
using System;

namespace DM
{
    public class DataFactory : IDataFactory
    {
        public DataFactory() { }

        /// <summary>
        /// The given ROI goes unchanged into the DVH constructor, with no null check here.
        /// </summary>
        public IDVH CreateDVH(IROI _roi)
        {
            return new DVH(_roi);
        }
        /// <summary>
        /// The optional id generator defaults to null and is passed on as is, along with this
        /// factory.
        /// </summary>
        public IDataModel CreateDataModel(Func<long> _generate_new_id = null)
        {
            return new DataModel(this, _generate_new_id);
        }
        /// <summary>
        /// Builds an EmptyDataModel that gets this factory but never an id generator.
        /// </summary>
        public IDataModel CreateEmptyDataModel()
        {
            return new EmptyDataModel(this, null);
        }
        public IPlan CreatePlan()
        {
            return new Plan();
        }
        /// <summary>
        /// Id and name go straight to Patient, without validation.
        /// </summary>
        public IPatient CreatePatient(string _id, string _name)
        {
            return new Patient(_id, _name);
        }
        public IROI CreateROI()
        {
            return new ROI();
        }
        public IROIObservation CreateROIObservation()
        {
            return new ROIObservation();
        }
        public IBeam CreateBeam()
        {
            return new Beam();
        }
        public IContour CreateContour()
        {
            return new Contour();
        }
        public IStructureSet CreateStructureSet()
        {
            return new StructureSet();
        }
        public IImage CreateImage()
        {
            return new Image();
        }
        public ISeries CreateSeries()
        {
            return new Series();
        }
        public IDose CreateDose()
        {
            return new Dose();
        }
        /// <summary>
        /// Returns a FrameOfReference, the class behind the IFrameOfReference interface.
        /// </summary>
        public IFrameOfReference CreateFOR()
        {
            return new FrameOfReference();
        }
        public IControlPoint CreateControlPoint()
        {
            return new ControlPoint();
        }
        public IBeamLimitingDevice CreateBeamLimitingDevice()
        {
            return new BeamLimitingDevice();
        }
        public IBeamLimitingDevicePosition CreateBeamLimitingDevicePosition()
        {
            return new BeamLimitingDevicePosition();
        }
        public IApplicationSetup CreateApplicationSetup()
        {
            return new ApplicationSetup();
        }
        public IRTImage CreateRTImage()
        {
            return new RTImage();
        }
        public IApprovalModule CreateApprovalModule()
        {
            return new ApprovalModule();
        }

        public IDataConfiguration CreateDataConfiguration()
        {
            return new DataConfiguration();
        }
    }
}
