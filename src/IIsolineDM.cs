/*
 * One isoline: an optional dose value with its units and a display colour.
 */
using System.ComponentModel;
using System.Drawing;

namespace DM
{
    public interface IIsolineDM : INotifyPropertyChanged
    {
        double? Value { get; set; }
        DoseUnits Units { get; set; }
        Color Color { get; set; }
    }
}
