/*
 * Adds source notification to RT images and makes ObjectID settable.
 */
using System.ComponentModel;

namespace DM
{
    public partial interface IRTImage : IDataCommon, IDated, IObjectCommon, INotifyPropertyChanged, ISourceNotifier
    {
        new long? ObjectID { get; set; }
    }
}
