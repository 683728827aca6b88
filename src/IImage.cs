using System.ComponentModel;
using MathNet.Spatial.Euclidean;

namespace DM
{
    public interface IImage : IDataCommon, IDated, IObjectCommon, INotifyPropertyChanged, ISourceNotifier
    {
        int Colums { get; set; }      
        IFrameOfReference FOR { get; set; }
        new long? ObjectID { get; set; }
        int Rows { get; set; }
        double? SliceLocation { get; set; }
        double PixelSpacingRow { get; set; }
        double PixelSpacingColumn { get; set; }       
        double? SliceThickness { get; set; }
        // image pozice v patientovych souradnicich  
        Point3D Position { get; set; }
        // smer v patientovych souradnicich pro radky obrazu
        UnitVector3D OrientationRow { get; set; }
        // smer v patientovych souradnicich pro sloupce obrazu
        UnitVector3D OrientationColumn { get; set; }
    }
}
