/*
 * Members shared by patient- and series-linked objects: modality, optional object ID, patient and
 * series.
 */
namespace DM
{
    public interface IObjectCommon
    {
        string Modality { get; set; }
        long? ObjectID { get; set; }
        new IPatient Patient { get; set; }
        new ISeries Series { get; set; }
    }
}
