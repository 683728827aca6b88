using System;
using Types = DM;

namespace DM
{
    public class DataFactory : IDataFactory
    {
        public DataFactory() { }

        public IDVH CreateDVH(Types.IROI _roi)
        {
            return new DVH(_roi);
        }
        public IDataModel CreateDataModel(Func<long> _generate_new_id = null)
        {
            return new DataModel(this, _generate_new_id);
        }
        public IDataModel CreateEmptyDataModel()
        {
            return new EmptyDataModel(this, null);
        }
        public Types.IPlan CreatePlan()
        {
            return new Plan();
        }
        public Types.IPatient CreatePatient(string _id, string _name)
        {
            return new Patient(_id, _name);
        }
        public Types.IROI CreateROI()
        {
            return new ROI();
        }
        public Types.IROIObservation CreateROIObservation()
        {
            return new ROIObservation();
        }
        public Types.IBeam CreateBeam()
        {
            return new Beam();
        }
        public Types.IContour CreateContour()
        {
            return new Contour();
        }
        public Types.IStructureSet CreateStructureSet()
        {
            return new StructureSet();
        }
        public Types.IImage CreateImage()
        {
            return new Image();
        }
        public Types.ISeries CreateSeries()
        {
            return new Series();
        }
        public Types.IDose CreateDose()
        {
            return new Dose();
        }
        public Types.IFrameOfReference CreateFOR()
        {
            return new FrameOfReference();
        }
        public Types.IControlPoint CreateControlPoint()
        {
            return new ControlPoint();
        }
        public Types.IBeamLimitingDevice CreateBeamLimitingDevice()
        {
            return new BeamLimitingDevice();
        }
        public Types.IBeamLimitingDevicePosition CreateBeamLimitingDevicePosition()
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
