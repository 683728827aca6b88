/*
 * Defines a treatment image record: the shared data identity and dating from IDataCommon and
 * IDated, change notification, settable links to a patient, plan and series, naming fields, an
 * isocentre position with its presence flag, and an optional beam number.
 */
using System.ComponentModel;

namespace DM
{
    public partial interface IRTImage : IDataCommon, IDated, System.ComponentModel.INotifyPropertyChanged
    {
        IPatient Patient { get; set; }
        IPlan Plan { get; set; }
        string Modality { get; set; }
        string RTImageLabel { get; set; }
        string RTImageName { get; set; }
        string RTImageDescription { get; set; }
        string ReferencedPlanUID { get; set; }
        string RTImageType { get; set; }
        ISeries Series { get; set; }
        double IsocenterPositionZ { get; set; }
        double IsocenterPositionY { get; set; }
        double IsocenterPositionX { get; set; }
        int? BeamNumber { get; set; }
        bool HasIsocenter { get; set; }
    }
}
