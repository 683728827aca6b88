/*
 * Holds the type, number and name of an application setup, and raises PropertyChanged only when a
 * setter receives a value different from the stored one. Each instance owns its own completeness
 * state and data source container, which are exposed read-only through the interface properties. A
 * static counter tracks how many instances exist: the constructor raises it and the finalizer
 * lowers it, both atomically.
 */
using System;
using System.Runtime.CompilerServices;

namespace DM
{
    public class ApplicationSetup :
        IApplicationSetup
    {
        #region Constructors
        /// <summary>
        /// Interlocked keeps the shared counter exact when instances are created on several threads
        /// at once.
        /// </summary>
        public ApplicationSetup()
        {
            // Increment instance count.
            System.Threading.Interlocked.Increment(ref mInstanceCount);
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the object, so InstanceCount still
        /// includes instances that are unreachable but not yet finalized.
        /// </summary>
        ~ApplicationSetup()
        {
            // Decrement instance count.
            System.Threading.Interlocked.Decrement(ref mInstanceCount);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Reads the shared counter kept by the constructor and finalizer, which makes it useful
        /// for watching for instances that stay alive.
        /// </summary>
        public static long InstanceCount
        {
            get { return mInstanceCount; }
        }

        public long? ObjectID
        {
            get;
            set;
        }

        // Application setup identification.
        public string ApplicationSetupType
        {
            get { return mApplicationSetupType; }
            set
            {
                // String inequality compares by value, so assigning an equal string stores nothing
                // and raises no event.
                if (value != mApplicationSetupType)
                {
                    mApplicationSetupType = value;
                    NotifyPropertyChanged("ApplicationSetupType");
                }
            }
        }

        public int ApplicationSetupNumber
        {
            get { return mApplicationSetupNumber; }
            set
            {
                if (value != mApplicationSetupNumber)
                {
                    mApplicationSetupNumber = value;
                    NotifyPropertyChanged("ApplicationSetupNumber");
                }
            }
        }

        public string ApplicationSetupName
        {
            get { return mApplicationSetupName; }
            set
            {
                if (value != mApplicationSetupName)
                {
                    mApplicationSetupName = value;
                    NotifyPropertyChanged("ApplicationSetupName");
                }
            }
        }
        #endregion

        #region Interface properties
        public ICompletenessState CompletenessStateInterface
        {
            get { return mCompletenessState; }
        }

        public IDataSourceInfoContainer DataSourceInfoInterface
        {
            get { return mDataSourceInfoContainer; }
        }
        #endregion

        #region Interface methods
        /// <summary>
        /// Stores the key in a private property that has no public getter.
        /// </summary>
        public void SetKey(object _key)
        {
            Key = _key;
        }
        #endregion

        #region Private properties
        private object Key
        {
            get;
            set;
        }
        #endregion

        #region Interface datetime methods
        public virtual DateTime? CreationDateTime
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion

        #region Notification
        /// <summary>
        /// Each setter passes its name explicitly; the CallerMemberName default applies only when
        /// no argument is given.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Local Variables
        private static Int64 mInstanceCount = 0;

        private string mApplicationSetupType;
        private int mApplicationSetupNumber;
        private string mApplicationSetupName;
        /// <summary>
        /// Created with the object and never replaced, so DataSourceInfoInterface always returns
        /// the same container.
        /// </summary>
        private DataSourceInfoContainer mDataSourceInfoContainer = new DataSourceInfoContainer();
        private DataCompletenessState mCompletenessState = new DataCompletenessState();
        #endregion
    }
}
