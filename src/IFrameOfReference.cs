/*
 * A frame of reference identified by its UID, referenced by images, doses, plans and ROIs.
 */
using System.ComponentModel;

namespace DM
{
    public interface IFrameOfReference : IDataCommon, IDated, INotifyPropertyChanged
    {
        string FrameOfReferenceUID { get; set; }
    }
}
