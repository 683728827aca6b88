using System.ComponentModel;

namespace DM
{
    public interface IRTImage : IDataCommon, IDated, IObjectCommon, INotifyPropertyChanged, ISourceNotifier
    {
        new long? ObjectID { get; set; }
        string ReferencedPlanUID { get; set; }
        string RTImageLabel { get; set; }
        string RTImageName { get; set; }
        string RTImageDescription { get; set; }
        string RTImageType { get; set; }
        IPlan Plan { get; set; }
        int? BeamNumber { get; set; }
        double IsocenterPositionX { get; set; }
        double IsocenterPositionY { get; set; }
        double IsocenterPositionZ { get; set; }
        bool HasIsocenter { get; set; }
    }
}
