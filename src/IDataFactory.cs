/*
 * One factory for every data model type, so callers get beams, plans, doses, images, ROIs, setups
 * and the rest without naming concrete classes.
 */
using System;

namespace DM
{
    // ReSharper disable once InconsistentNaming
    public interface IDataFactory
    {
        /// <summary>
        /// IDVH.Roi has no setter, so the ROI has to be given here when the DVH is created.
        /// </summary>
        IDVH CreateDVH(IROI _roi);
        IBeam CreateBeam();
        IContour CreateContour();
        /// <summary>
        /// Takes an optional delegate that returns a long, null by default. CreateEmptyDataModel
        /// takes none.
        /// </summary>
        IDataModel CreateDataModel(Func<long> _generate_new_id = null);
        IDataModel CreateEmptyDataModel();
        IImage CreateImage();       
        IPatient CreatePatient(string _id, string _name);
        IPlan CreatePlan();
        IROI CreateROI();
        IROIObservation CreateROIObservation();
        ISeries CreateSeries();
        IStructureSet CreateStructureSet();
        IDose CreateDose();
        IFrameOfReference CreateFOR();
        IControlPoint CreateControlPoint();
        IBeamLimitingDevice CreateBeamLimitingDevice();
        IBeamLimitingDevicePosition CreateBeamLimitingDevicePosition();
        IApplicationSetup CreateApplicationSetup();
        IRTImage CreateRTImage();
        IApprovalModule CreateApprovalModule();
        IDataConfiguration CreateDataConfiguration();
    }
}
