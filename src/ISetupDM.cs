/*
 * Defines the settings of the data manager: the watched folders, an event for updates made to them
 * in place, and licence fields observed through INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;

namespace DM
{
    /// <summary>
    /// This interface should be the point outside the DM to get and set options what folder to be watched, etc.
    /// </summary>
    public interface ISetupDM : INotifyPropertyChanged
    {
        /// <summary>List folders to watch - when watchfolders change this property should be set with the new watch folders array. 
        /// </summary>
        IFolders FoldersToWatch { get; set; }

        /// <summary> Event is raised when FoldersToWatch.Folders is updated by copy. 
        /// </summary>
        event EventHandler FoldersToWatchUpdated;

        /// <summary>Sometimes a forced FoldersToWatch reset is to be done. This does not make <c> FoldersToWatch.Folders </c> <c>==</c> <paramref name="_folders_dm" />.<c>Folders</c>. 
        /// </summary>
        /// <param name="_folders_dm">The new foldersto watch.</param>
        void UpdateFoldersToWatch(IFolders _folders_dm);

        /// <summary>
        /// Activation key and computer ID are plain strings; the contract does not check their
        /// format.
        /// </summary>
        string ActivationKey { get; set; }

        string ComputerID { get; set; }

        /// <summary>
        /// SetupDM starts this at -1 until a value is assigned.
        /// </summary>
        int LicenseExpiresIn { get; set; }

        DateTime ExpirationDate { get; set; }

        bool IsLicensePermanent { get; set; }

        bool IsLicenseTrial { get; set; }

        bool IsLicenseServerAllowed { get; set; }

        /// <summary>
        /// Implementations may raise PropertyChanged on every assignment; SetupDM does so even when
        /// the value is unchanged.
        /// </summary>
        LicenseManagerResponse LastRespond { get; set; }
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
