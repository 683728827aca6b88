/*
 * Defines an observable beam dose made of a 3D dose array, the geometry of its volume and a
 * maximum dose value, all of them settable.
 */
using System.ComponentModel;

namespace DM
{
    public interface IBeamDose : INotifyPropertyChanged
    {
        double[,,] Matrix3D { get; set; }
        IGeometryVolume<double> VolumeGeometry { get; set; }
        double DoseMax { get; set; }
    }
}
