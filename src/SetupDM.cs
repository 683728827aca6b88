/*
 * Holds the data manager's settings: the collection of folders to watch and the licence details,
 * meaning the activation key, computer ID, expiry, the permanent, trial and server flags, and the
 * last licence manager response. Licence fields raise PropertyChanged when their value changes,
 * but folder changes raise the separate FoldersToWatchUpdated event instead. The folders can be
 * replaced as a whole object through the property, or their contents can be refreshed in place
 * through UpdateFoldersToWatch; both paths end by raising the same event.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DM
{
    /// <summary>
    /// This interface should be the point outside the DM to get and set options what folder to be watched, etc.
    /// </summary>
    public class SetupDM : ISetupDM
    {
        #region Constructor, Destructor

        /// <summary>
        /// Every field starts from its initialiser: no folders, LicenseExpiresIn at -1,
        /// IsLicenseTrial true and LastRespond at NOTHING.
        /// </summary>
        public SetupDM()
        {
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region ISetup

        public event EventHandler FoldersToWatchUpdated;

        public IFolders FoldersToWatch
        {
            get { return mFoldersToWatch; }
            set
            {
                // Compared by reference: assigning the same collection raises nothing even if its
                // contents were edited, which is the case UpdateFoldersToWatch handles. This
                // property never raises PropertyChanged.
                if (!ReferenceEquals(value, mFoldersToWatch))
                {
                    mFoldersToWatch = value;
                    NotifyFoldersToWatchUpdated();
                }

            }
        }
        private IFolders mFoldersToWatch;

        public string ActivationKey
        {
            get { return mLicenseKey; }
            set
            {
                if (value != mLicenseKey)
                {
                    mLicenseKey = value;
                    NotifyPropertyChanged("ActivationKey");
                }
            }
        }
        private string mLicenseKey;

        public string ComputerID
        {
            get { return mHardwareKey; }
            set
            {
                if (value != mHardwareKey)
                {
                    mHardwareKey = value;
                    NotifyPropertyChanged("ComputerID");
                }
            }
        }
        private string mHardwareKey;

        public int LicenseExpiresIn
        {
            get { return mLicenseExpiresIn; }
            set
            {
                if (value != mLicenseExpiresIn)
                {
                    mLicenseExpiresIn = value;
                    NotifyPropertyChanged("LicenseExpiresIn");
                }
            }
        }
        private int mLicenseExpiresIn = -1;

        public DateTime ExpirationDate
        {
            get { return mExpirationDate; }
            set
            {
                if (value != mExpirationDate)
                {
                    mExpirationDate = value;
                    NotifyPropertyChanged("ExpirationDate");
                }
            }
        }
        private DateTime mExpirationDate;

        public bool IsLicensePermanent
        {
            get { return mIsLicensePermanent; }
            set
            {
                if (value != mIsLicensePermanent)
                {
                    mIsLicensePermanent = value;
                    NotifyPropertyChanged("IsLicensePermanent");
                }
            }
        }
        private bool mIsLicensePermanent;

        public bool IsLicenseTrial
        {
            get { return mIsLicenseTrial; }
            set
            {
                if (value != mIsLicenseTrial)
                {
                    mIsLicenseTrial = value;
                    NotifyPropertyChanged("IsLicenseTrial");
                }
            }
        }
        private bool mIsLicenseTrial = true;

        public bool IsLicenseServerAllowed
        {
            get { return mIsLicenseServerAllowed; }
            set
            {
                if (value != mIsLicenseServerAllowed)
                {
                    mIsLicenseServerAllowed = value;
                    NotifyPropertyChanged("IsLicenseServerAllowed");
                }
            }
        }
        private bool mIsLicenseServerAllowed;

        public LicenseManagerResponse LastRespond
        {
            get { return mLastRespond; }
            // Unlike the other setters, this one always raises PropertyChanged, even when the same
            // response is assigned again; CallerMemberName supplies the name LastRespond.
            set { mLastRespond = value; NotifyPropertyChanged(); }
        }
        private LicenseManagerResponse mLastRespond = LicenseManagerResponse.NOTHING;

        /// <remarks>It does not replace the object. Similar to Directory specific operations where we don't change .watchfolder, only update its contents.</remarks>
        public void UpdateFoldersToWatch(IFolders _folders_dm)
        {
            // FoldersToWatch must already be set, because it is dereferenced here; a null argument
            // is passed to ApplyFolders as null instead of being skipped.
            FoldersToWatch.ApplyFolders(_folders_dm != null ? _folders_dm.Folders : null);
            // Raised after every update, even when the applied folders match the current ones.
            NotifyFoldersToWatchUpdated();
        }

        private void NotifyFoldersToWatchUpdated()
        {
            // Passes null instead of EventArgs.Empty, so handlers must not read the argument.
            FoldersToWatchUpdated?.Invoke(this, null);
        }
        #endregion //ISetupDM

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
