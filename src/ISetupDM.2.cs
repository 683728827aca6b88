using System;
using System.ComponentModel;

namespace DM
{
    public interface ISetupDM : INotifyPropertyChanged
    {
        event EventHandler FoldersToWatchUpdated;
        IFolders FoldersToWatch { get; set; }
        string ActivationKey { get; set; }
        string ComputerID { get; set; }
        int LicenseExpiresIn { get; set; }
        DateTime ExpirationDate { get; set; }
        bool IsLicensePermanent { get; set; }
        bool IsLicenseTrial { get; set; }
        bool IsLicenseServerAllowed { get; set; }
        LicenseManagerResponse LastRespond { get; set; }        
        void UpdateFoldersToWatch(IFolders _folders_dm);
    }

    public enum LicenseManagerResponse
    {
        INVALID_LICENSE_KEY = 0,
        LICENSE_IS_VALID = 1,
        LICENSE_KEY_EXPIRED = 2,
        LICENSE_KEY_REVOKED = 3,
        LICENSE_KEY_ALREADY_ACTIVATED = 4,
        LICENSE_KEY_NOT_CORRESPONDING_VERSION = 5,
        SERVER_AND_CLIENT_TIME_NOT_SYNCHRONIZED = 6,
        PERMANENT_LICENSE = 7,
        SERVER_CONNECTION_PROBLEM = 8,
        UNEXPECTED_ACTIVATION_ERROR = 9,
        NOTHING = 10,
    }
}
