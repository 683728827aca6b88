/*
 * One observation on an ROI, linked back by referenced ROI number, with an interpreted type and a
 * label.
 */
namespace DM
{
    public interface IROIObservation
    {
        string RTROIInterpretedType { get; set; }
        string ROIObservationLabel { get; set; }
        int ReferencedROINumber { get; set; }
    }
}
