/*
 * Represents one image series and the set of records that belong to it, along with descriptive
 * fields that raise PropertyChanged only when they change. Records arrive through AddObject, which
 * subscribes to their NoDataSource event when they implement ISourceNotifier. When such a record
 * loses its last source, Object_NoDataSource unsubscribes, removes the record under the write lock
 * and, if it was present, calls ObjectSourceRemoved. That method marks the series STUB once no
 * remaining record is COMPLETE and then raises ObjectRemoved. The patient and the data provider
 * are held through weak references, so the series does not keep them alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Usuals.EventTools;
using System.ComponentModel;

namespace DM
{
    public class Series : ISeries, IDataCommon, IDated
    {
        //==================== Instrumentation
        static private long mInstanceCount = 0;
        static public long InstanceCount
        {
            get { return mInstanceCount; }
        }
        //==================== Instrumentation

        #region Constructor, Destructor
        public Series()
        {
            System.Threading.Interlocked.Increment(ref mInstanceCount);
        }

        ~Series()
        {
            System.Threading.Interlocked.Decrement(ref mInstanceCount);
        }
        #endregion

        #region IDataCommon

        public long? ObjectID { get; set; }

        public ICompletenessState CompletenessStateInterface { get { return mCompletenessState; } }
        public IDataSourceInfoContainer DataSourceInfoInterface { get { return mDataSourceInfoContainer; } }
        private DataSourceInfoContainer mDataSourceInfoContainer = new DataSourceInfoContainer();
        private DataCompletenessState mCompletenessState = new DataCompletenessState();
        #endregion //IDataCommon

        #region ISeriesInfo

        public IFrameOfReference FOR
        {
            get { return mFrameOfReference; }
            set
            {
                // The frame of reference is compared by reference, so only assigning a different
                // instance raises the event.
                if (!ReferenceEquals(mFrameOfReference, value))
                {
                    mFrameOfReference = value;
                    NotifyPropertyChanged("FOR");
                }
            }
        }
        private IFrameOfReference mFrameOfReference;

        public string Description
        {
            get { return mDescription; }
            set
            {
                if (value != mDescription)
                {
                    mDescription = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }
        private string mDescription;

        public string Modality
        {
            get { return mModality; }
            set
            {
                if (value != mModality)
                {
                    mModality = value;
                    NotifyPropertyChanged("Modality");
                }
            }
        }
        private string mModality;

        public string Name
        {
            get { return mName; }
            set
            {
                if (value != mName)
                {
                    mName = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        private string mName;

        public IPatient Patient
        {
            get
            {
                // Returns null both when no patient was set and when the patient has been
                // garbage-collected; callers cannot tell these two cases apart.
                IPatient patient = null;
                mWeakRefPatient.TryGetTarget(out patient);
                return patient;
            }
            set
            {
                IPatient oldPatient = null;
                // Compares with the current target: if the old patient was collected, oldPatient
                // is null, so assigning null at that point raises no event.
                mWeakRefPatient.TryGetTarget(out oldPatient);
                if (!ReferenceEquals(oldPatient, value))
                {
                    mWeakRefPatient.SetTarget(value);
                    NotifyPropertyChanged("Patient");
                }
            }
        }
        private WeakReference<IPatient> mWeakRefPatient = new WeakReference<IPatient>(null);

        public DateTime? SeriesDateTime
        {
            get { return mSeriesDateTime; }
            set
            {
                if (value != mSeriesDateTime)
                {
                    mSeriesDateTime = value;
                    NotifyPropertyChanged("SeriesDateTime");
                }
            }
        }

        public int? SeriesNumber
        {
            get { return mSeriesNumber; }
            set
            {
                if (value != this.mSeriesNumber)
                {
                    mSeriesNumber = value;
                    NotifyPropertyChanged("SeriesNumber");
                }
            }
        }
        private int? mSeriesNumber;
        private DateTime? mSeriesDateTime;
        #endregion //ISeriesInfo

        #region ISeries

        /// <summary>
        /// Returns a list copied under the read lock, so callers can enumerate it while other
        /// threads add or remove records; changes made later do not appear in that copy.
        /// </summary>
        public IEnumerable<IDataCommon> Objects
        {
            get
            {
                try
                {
                    mObjectsLock.EnterReadLock();
                    return mObjects.ToList();
                }
                finally
                {
                    mObjectsLock.ExitReadLock();
                }
            }
        }
        /// <summary>
        /// A HashSet, so adding the same record twice keeps one entry; AddObject still attaches the
        /// handler again and raises ObjectAdded again, and the wasRemoved check later limits
        /// ObjectRemoved to one event.
        /// </summary>
        private HashSet<IDataCommon> mObjects = new HashSet<IDataCommon>();
        /// <summary>
        /// Recursion is allowed, so a thread that already holds the lock can enter it again without
        /// a LockRecursionException.
        /// </summary>
        private ReaderWriterLockSlim mObjectsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// The count is read under the read lock and can be out of date as soon as the lock is
        /// released.
        /// </summary>
        public int ObjectsCount
        {
            get
            {
                try
                {
                    mObjectsLock.EnterReadLock();
                    return mObjects.Count;
                }
                finally
                {
                    mObjectsLock.ExitReadLock();
                }
            }
        }

        public void AddObject(IDataCommon _object)
        {
            try
            {
                mObjectsLock.EnterWriteLock();
                if (_object is ISourceNotifier)
                { (_object as ISourceNotifier).NoDataSource += Object_NoDataSource; }
                mObjects.Add(_object);
            }
            finally
            {
                mObjectsLock.ExitWriteLock();
            }
            // ObjectAdded is raised after the write lock is released, so handlers can call Objects
            // or AddObject without deadlocking on this lock.
            ObjectAdded?.Invoke(this, new AddedEventArgs<IDataCommon>(_object));
        }

        public IDataProvider DataProvider
        {
            // The field is an untyped weak reference; the getter returns null if the provider was
            // collected or the target is not an IDataProvider.
            get { return mDataProvider.Target as IDataProvider; }
            set
            {
                if (!ReferenceEquals(value, mDataProvider.Target))
                {
                    mDataProvider.Target = value;
                    NotifyPropertyChanged("DataProvider");
                }
            }
        }
        private WeakReference mDataProvider = new WeakReference(null);
        #endregion ISeries

        #region IDated

        /// <summary>
        /// A series has no creation time of its own: the getter always returns null and the setter
        /// always throws NotSupportedException, so code handling IDated generally must not assign
        /// it.
        /// </summary>
        public DateTime? CreationDateTime
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }
        #endregion IDated

        #region IStringKey

        public void SetKey(object _key)
        {
            Key = _key;
        }
        private object Key { get; set; }
        #endregion

        #region Privates

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion //Privates

        #region Event handlers

        /// <summary>
        /// The sender, not the event argument, identifies the record; the handler is removed before
        /// the lock is taken, so it fires once for each subscription.
        /// </summary>
        private void Object_NoDataSource(System.Object sender, RemovedEventArgs<IDataCommon> e)
        {
            bool wasRemoved = false;
            IDataCommon _object = sender as IDataCommon;
            if (null == _object)
            { return; }
            if (_object is ISourceNotifier)
            { (_object as ISourceNotifier).NoDataSource -= Object_NoDataSource; }
            try
            {
                mObjectsLock.EnterWriteLock();
                if (mObjects.Remove(_object))
                { wasRemoved = true; }
            }
            finally
            {
                mObjectsLock.ExitWriteLock();
            }
            // Only a record that was really in the set triggers the completeness check and
            // ObjectRemoved, so a repeated notification for the same record is ignored.
            if (wasRemoved)
            { ObjectSourceRemoved(_object); }
        }

        private void NotifyObjectRemoved(IDataCommon _object)
        {
            ObjectRemoved?.Invoke(this, new RemovedEventArgs<IDataCommon>(_object));
        }

        private void ObjectSourceRemoved(IDataCommon _data)
        {
            // Counts the remaining COMPLETE records. For example, if three remain as STUB,
            // METADATA and COMPLETE, the count is 1 and the state stays; with none COMPLETE the
            // series drops to STUB. This method only ever lowers the state.
            if (0 == (from record in Objects where record.CompletenessStateInterface.CompletenessState == CompletenessStateType.COMPLETE select record).Count())
            { CompletenessStateInterface.CompletenessState = CompletenessStateType.STUB; }
            NotifyObjectRemoved(_data);
        }
        #endregion Event handlers

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region ISeriesControllerClient

        public event EventHandler<AddedEventArgs<IDataCommon>> ObjectAdded;
        public event EventHandler<RemovedEventArgs<IDataCommon>> ObjectRemoved;
        #endregion ISeriesControllerClient
    }
}
