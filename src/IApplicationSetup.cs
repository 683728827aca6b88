/*
 * Defines a record with a type, number and name that shares the data identity, dating and change
 * notification of the other records.
 */
using System.ComponentModel;

namespace DM
{
    public interface IApplicationSetup : IDataCommon, IDated, INotifyPropertyChanged
    {
        string ApplicationSetupType { get; set; }
        int ApplicationSetupNumber { get; set; }
        string ApplicationSetupName { get; set; }
    }
}
