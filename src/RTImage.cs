/*
 * Holds one treatment image record: its modality, type, naming, the plan, patient and series it
 * links to, and an isocentre position with a flag for whether that position is present. Every
 * setter compares the new value with the stored one and raises PropertyChanged only when they
 * differ, so repeated assignments produce no events. The object creates its own source container
 * and completeness state. After RegisterSourceNotification is called, losing the last source sets
 * the state to STUB, detaches both handlers and raises NoDataSource. Losing any other source is
 * passed on as NotLastDataSourceRemoved.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Usuals.EventTools;

namespace DM
{
    public class RTImage : IRTImage, ISourceNotifier
    {
        //==================== Instrumentation
        static private long mInstanceCount = 0;
        /// <summary>
        /// Counts live RTImage objects. The constructor raises it and the finalizer lowers it, so
        /// the count falls only when the garbage collector runs finalizers, not when the last
        /// reference is dropped.
        /// </summary>
        static public long InstanceCount
        {
            get { return mInstanceCount; }
        }
        //==================== Instrumentation

        #region Constructor, Destructor
        public RTImage()
        {
            // Interlocked keeps the count exact when several threads create objects at the same
            // time.
            System.Threading.Interlocked.Increment(ref mInstanceCount);
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread, so the decrement also has to be interlocked.
        /// </summary>
        ~RTImage()
        {
            System.Threading.Interlocked.Decrement(ref mInstanceCount);
        }
        #endregion


        #region IDataCommon

        /// <summary>
        /// Nullable and null at first; nothing in this class assigns it, so callers must set it.
        /// </summary>
        public long? ObjectID { get; set; }

        /// <summary>
        /// Neither interface property has a setter, so the source container and completeness state
        /// created with the object stay the same for its whole lifetime.
        /// </summary>
        public ICompletenessState CompletenessStateInterface { get { return mCompletenessState; } }
        public IDataSourceInfoContainer DataSourceInfoInterface { get { return mDataSourceInfoContainer; } }
        private DataSourceInfoContainer mDataSourceInfoContainer = new DataSourceInfoContainer();
        private DataCompletenessState mCompletenessState = new DataCompletenessState();
        #endregion //IDataCommon

        #region Properties

        public string Modality
        {
            get { return mModality; }
            set
            {
                // Strings are compared by value, so assigning an equal string raises no event,
                // while replacing null with a value or a value with null does raise one.
                if (value != mModality)
                {
                    mModality = value;
                    NotifyPropertyChanged("Modality");
                }
            }
        }
        private string mModality;

        public string RTImageType
        {
            get { return this.mRTImageType; }
            set
            {
                if (value != this.mRTImageType)
                {
                    this.mRTImageType = value;
                    NotifyPropertyChanged("RTImageType");
                }
            }
        }
        private string mRTImageType;

        public string ReferencedPlanUID
        {
            get { return this.mReferencedPlanUID; }
            set
            {
                if (value != this.mReferencedPlanUID)
                {
                    this.mReferencedPlanUID = value;
                    NotifyPropertyChanged("ReferencedPlanUID");
                }
            }
        }
        private string mReferencedPlanUID;

        public string RTImageName
        {
            get { return this.mRTImageName; }
            set
            {
                if (value != this.mRTImageName)
                {
                    this.mRTImageName = value;
                    NotifyPropertyChanged("RTImageName");
                }
            }
        }
        private string mRTImageName;

        public string RTImageLabel
        {
            get { return this.mRTImageLabel; }
            set
            {
                if (value != this.mRTImageLabel)
                {
                    this.mRTImageLabel = value;
                    NotifyPropertyChanged("RTImageLabel");
                }
            }
        }
        private string mRTImageLabel;

        public string RTImageDescription
        {
            get { return this.mRTImageDescription; }
            set
            {
                if (value != this.mRTImageDescription)
                {
                    this.mRTImageDescription = value;
                    NotifyPropertyChanged("RTImageDescription");
                }
            }
        }
        private string mRTImageDescription;

        public ISeries Series
        {
            get { return this.mSeries; }
            set
            {
                // Linked objects are compared by reference, not with Equals, so assigning a
                // different but equal object still counts as a change and raises the event.
                if (!ReferenceEquals(value, this.mSeries))
                {
                    this.mSeries = value;
                    NotifyPropertyChanged("Series");
                }
            }
        }
        private ISeries mSeries;

        public IPatient Patient
        {
            get { return this.mPatient; }
            set
            {
                if (!ReferenceEquals(value, this.mPatient))
                {
                    this.mPatient = value;
                    NotifyPropertyChanged("Patient");
                }
            }
        }
        private IPatient mPatient;

        public IPlan Plan
        {
            get { return this.mPlan; }
            set
            {
                if (!ReferenceEquals(value, this.mPlan))
                {
                    this.mPlan = value;
                    NotifyPropertyChanged("Plan");
                }
            }
        }
        private IPlan mPlan;

        public double IsocenterPositionZ
        {
            get { return this.mIsocenterPositionZ; }
            set
            {
                // The double comparison is exact, so any difference raises an event; assigning NaN
                // when NaN is already stored also raises one, because NaN never equals itself.
                if (value != this.mIsocenterPositionZ)
                {
                    this.mIsocenterPositionZ = value;
                    NotifyPropertyChanged("IsocenterPositionZ");
                }
            }
        }
        private double mIsocenterPositionZ;

        public double IsocenterPositionY
        {
            get { return this.mIsocenterPositionY; }
            set
            {
                if (value != this.mIsocenterPositionY)
                {
                    this.mIsocenterPositionY = value;
                    NotifyPropertyChanged("IsocenterPositionY");
                }
            }
        }
        private double mIsocenterPositionY;

        public double IsocenterPositionX
        {
            get { return this.mIsocenterPositionX; }
            set
            {
                if (value != this.mIsocenterPositionX)
                {
                    this.mIsocenterPositionX = value;
                    NotifyPropertyChanged("IsocenterPositionX");
                }
            }
        }
        private double mIsocenterPositionX;

        public int? BeamNumber
        {
            get { return this.mBeamNumber; }
            set
            {
                // This is a lifted comparison on int?: null against 5 differs, but null against
                // null does not, so clearing an already empty number raises nothing.
                if (value != this.mBeamNumber)
                {
                    this.mBeamNumber = value;
                    NotifyPropertyChanged("BeamNumber");
                }
            }
        }
        private int? mBeamNumber;

        public bool HasIsocenter
        {
            // This flag is stored independently of the three coordinates; the class does not link
            // them, so readers must check the flag before trusting the position.
            get { return this.mHasIsocenter; }
            set
            {
                if (value != this.mHasIsocenter)
                {
                    this.mHasIsocenter = value;
                    NotifyPropertyChanged("HasIsocenter");
                }
            }
        }
        private bool mHasIsocenter;

        public DateTime? CreationDateTime
        {
            get { return mCreationDateTime; }
            set
            {
                if (value != this.mCreationDateTime)
                {
                    mCreationDateTime = value;
                    NotifyPropertyChanged("CreationDateTime");
                }
            }
        }
        private DateTime? mCreationDateTime;
        #endregion

        #region ISourceNotifier

        /// <summary>
        /// Each handler is attached only when the container reports it is not attached yet, so
        /// calling this twice still gives one STUB change and one NoDataSource per last-source
        /// removal; the constructor does not call it.
        /// </summary>
        public void RegisterSourceNotification()
        {
            if (!DataSourceInfoInterface.IsLastSourceRemovedRegistered(LastSourceInfo_Removed))
            {
                DataSourceInfoInterface.LastSourceRemoved += LastSourceInfo_Removed;
            }
            if (!DataSourceInfoInterface.IsNotLastSourceRemovedRegistered(NotLastSourceRemoved))
            {
                DataSourceInfoInterface.NotLastSourceRemoved += NotLastSourceRemoved;
            }
        }
        #endregion

        #region IStringKey

        public void SetKey(object _key)
        {
            Key = _key;
        }
        private object Key { get; set; }
        #endregion

        #region Privates

        /// <summary>
        /// Raises PropertyChanged with the given name, or does nothing when no handler is attached;
        /// every setter here passes its name explicitly.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }
        #endregion //Privates

        #region Event handlers

        /// <summary>
        /// Order matters: the state becomes STUB and the handlers are detached before NoDataSource
        /// fires, so subscribers already see an incomplete record and a later removal cannot run
        /// this again.
        /// </summary>
        private void LastSourceInfo_Removed(System.Object sender, RemovedEventArgs<IDataSourceInfo> e)
        {
            CompletenessStateInterface.CompletenessState = CompletenessStateType.STUB;
            UnRegisterSourceNotification();
            NoDataSource?.Invoke(this, new RemovedEventArgs<IDataCommon>(this));
        }

        /// <summary>
        /// After this the object ignores the container until RegisterSourceNotification is called
        /// again.
        /// </summary>
        private void UnRegisterSourceNotification()
        {
            DataSourceInfoInterface.LastSourceRemoved -= LastSourceInfo_Removed;
            DataSourceInfoInterface.NotLastSourceRemoved -= NotLastSourceRemoved;
        }

        /// <summary>
        /// Forwards the removed source with this object as the sender; if the argument's
        /// ObjectRemoved is not an IDataSourceInfo, nothing is raised; completeness is left
        /// unchanged because other sources remain.
        /// </summary>
        private void NotLastSourceRemoved(System.Object sender, RemovedEventArgs<IDataSourceInfo> e)
        {
            IDataSourceInfo sourceInfo = e.ObjectRemoved;
            if (null == sourceInfo)
            { return; }
            NotLastDataSourceRemoved?.Invoke(this, new RemovedEventArgs<IDataSourceInfo>(sourceInfo));
        }
        #endregion Event handlers

        #region IObjectCommon

        /// <summary>
        /// Raised once per last-source removal and carries this object as the removed item; Series
        /// subscribes to it in AddObject so that it can drop the record.
        /// </summary>
        public event EventHandler<RemovedEventArgs<IDataCommon>> NoDataSource;

        public event EventHandler<RemovedEventArgs<IDataSourceInfo>> NotLastDataSourceRemoved;
        #endregion IObjectCommon

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
