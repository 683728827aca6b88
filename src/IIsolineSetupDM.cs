/*
 * Isolines are exposed as a ReadOnlyObservableCollection, which raises change events that bound
 * views can follow. Callers change the list only through the add, remove and clear methods. A
 * separate live isoline is held next to the list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DM
{
    /// <summary>
    /// Interface for isoline setups
    /// </summary>
    public interface IIsolineSetupDM : INotifyPropertyChanged
    {
        int Count { get; }
        ReadOnlyObservableCollection<IIsolineDM> IsolinesList { get; }
        IIsolineDM LiveIsoline { get; set; }
        void AddIsoline(IIsolineDM _isoline);
        void ClearAllIsolines();
        bool RemoveIsoline(IIsolineDM _isoline);
    }
}
