/*
 * Holds one treatment plan's descriptive fields together with its beams, application setups,
 * doses, RT images and DVHs, and raises PropertyChanged or added/removed events when they change.
 * Beams and application setups are replaced as whole collections through the Apply methods. Doses,
 * RT images and DVHs are added one at a time, each under its own reader-writer lock, and are read
 * back as snapshot copies. The plan subscribes to NoDataSource on its structure set, doses and RT
 * images, and drops each one when that item reports losing its sources. After
 * RegisterSourceNotification, losing the last entry of its own data-source container turns the
 * plan into a stub, clears most fields and raises NoDataSource.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Usuals;
using Usuals.EventTools;

namespace DM
{
    public class Plan : IPlan
    {

        #region variables

        /// <summary>
        /// Counts Plan objects that have been constructed but not yet finalized, including
        /// unreachable ones still waiting for collection. It is shared by every instance and
        /// changed only through Interlocked, so concurrent constructors and the finalizer thread do
        /// not lose updates.
        /// </summary>
        private static long mInstanceCount;

        private string mModality;
        private string mName;
        private string mLabel;
        private string mDescription;
        private IReadOnlyDictionary<int, IBeam> mBeams = new Dictionary<int, IBeam>();
        private IPatient mPatient;
        private string mStructureSetUID;
        private DataSourceInfoContainer mDataSourceInfoContainer = new DataSourceInfoContainer();
        private ISeries mSeries;
        private IStructureSet mStructureSet;
        private IFrameOfReference mFrameOfReference;
        private DateTime? mPlanDateTime;
        private DateTime? mCreationDateTime;
        private string mPlanIntent;
        private PlanType mPlanType;
        private ExternalSubtype mExternalSubtype;
        private BrachyTreatmentType mBrachyTreatmentType;
        private DataCompletenessState mCompletenessState = new DataCompletenessState();
        private bool mHasBeams;
        private Collection<IDose> mDoses = new Collection<IDose>();
        /// <summary>
        /// Each of the three collections has its own lock. Recursion is allowed, so a thread that
        /// already holds one of these locks can enter it again instead of getting a
        /// LockRecursionException.
        /// </summary>
        private readonly ReaderWriterLockSlim mDosesLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private IApprovalModule mApprovalModule;
        private IReadOnlyList<IApplicationSetup> mApplicationSetups = new List<IApplicationSetup>();
        private Collection<IRTImage> mRTImages = new Collection<IRTImage>();
        private readonly ReaderWriterLockSlim mRTImagesLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Backing field for HasReferencesToObjects. UpdateIsReferenced recomputes it from the dose
        /// and RT image counts only; DVHs do not count.
        /// </summary>
        private bool mIsReferenced;
        private Collection<IDVH> mDVHs = new Collection<IDVH>();
        private readonly ReaderWriterLockSlim mDVHsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        #endregion

        #region constructor / destructor

        public Plan()
        {
            Interlocked.Increment(ref mInstanceCount);
        }

        /// <summary>
        /// Runs on the finalizer thread when the garbage collector reclaims the plan. InstanceCount
        /// therefore drops only after collection, not when the last reference goes away.
        /// </summary>
        ~Plan()
        {
            Interlocked.Decrement(ref mInstanceCount);
        }

        #endregion

        public static long InstanceCount => mInstanceCount;

        #region IPlan

        public long? ObjectID { get; set; }

        public IApprovalModule ApprovalModule
        {
            get => mApprovalModule;
            // Every setter in this class follows this pattern. An equal value returns early, so
            // PropertyChanged fires only on a real change. For interface-typed properties such as
            // this one, equality here means reference identity.
            set
            {
                if (value == mApprovalModule)
                {
                    return;
                }
                mApprovalModule = value;
                NotifyPropertyChanged();
            }
        }

        public bool HasReferencesToObjects
        {
            get => mIsReferenced;
            // Private, so only UpdateIsReferenced changes it. Listeners get one PropertyChanged
            // per switch between referenced and unreferenced.
            private set
            {
                if (value == mIsReferenced)
                {
                    return;
                }
                mIsReferenced = value;
                NotifyPropertyChanged();
            }
        }

        public ICompletenessState CompletenessStateInterface => mCompletenessState;

        #region Delegates

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<AddedEventArgs<IRTImage>> RTImageAdded;
        public event EventHandler<RemovedEventArgs<IRTImage>> RTImageRemoved;
        public event EventHandler<AddedEventArgs<IDose>> DoseAdded;
        public event EventHandler<RemovedEventArgs<IDose>> DoseRemoved;

        #endregion

        public string Modality
        {
            get => mModality;
            set
            {
                // Strings compare by value here, so assigning an equal string from a different
                // instance raises nothing.
                if (value == mModality)
                {
                    return;
                }
                mModality = value;
                NotifyPropertyChanged();
            }
        }

        public string Name
        {
            get => mName;
            set
            {
                if (mName == value)
                {
                    return;
                }

                mName = value;
                NotifyPropertyChanged();
            }
        }

        public string Label
        {
            get => mLabel;
            set
            {
                if (mLabel == value)
                {
                    return;
                }

                mLabel = value;
                NotifyPropertyChanged();
            }
        }

        public string Description
        {
            get => mDescription;
            set
            {
                if (mDescription == value)
                {
                    return;
                }

                mDescription = value;
                NotifyPropertyChanged();
            }
        }

        public IPatient Patient
        {
            get => mPatient;
            set
            {
                if (mPatient == value)
                {
                    return;
                }

                mPatient = value;
                NotifyPropertyChanged();
            }
        }

        public string StructureSetUID
        {
            get => mStructureSetUID;
            set
            {
                if (mStructureSetUID == value)
                {
                    return;
                }

                mStructureSetUID = value;
                NotifyPropertyChanged();
            }
        }

        public ISeries Series
        {
            get => mSeries;
            set
            {
                if (mSeries == value)
                {
                    return;
                }
                mSeries = value;
                NotifyPropertyChanged();
            }
        }

        public IStructureSet StructureSet
        {
            get => mStructureSet;
            set
            {
                if (mStructureSet == value)
                {
                    return;
                }

                // The handler moves from the old structure set to the new one, so only the current
                // structure set can clear this property through StructureSet_NoDataSource.
                // Assigning null just unsubscribes.
                if (mStructureSet != null)
                {
                    mStructureSet.NoDataSource -= StructureSet_NoDataSource;
                }
                mStructureSet = value;
                if (mStructureSet != null)
                {
                    mStructureSet.NoDataSource += StructureSet_NoDataSource;
                }
                NotifyPropertyChanged();
            }
        }

        public IFrameOfReference FOR
        {
            get => mFrameOfReference;
            set
            {
                if (mFrameOfReference == value)
                {
                    return;
                }

                mFrameOfReference = value;
                NotifyPropertyChanged();
            }
        }

        public DateTime? PlanDateTime
        {
            get => mPlanDateTime;
            set
            {
                // Lifted comparison: two nulls are equal and null differs from any value, so
                // setting null on an already null time raises nothing.
                if (mPlanDateTime == value)
                {
                    return;
                }
                mPlanDateTime = value;
                NotifyPropertyChanged();
            }
        }

        public DateTime? CreationDateTime
        {
            get => mCreationDateTime;
            set
            {
                if (mCreationDateTime == value)
                {
                    return;
                }
                mCreationDateTime = value;
                NotifyPropertyChanged();
            }
        }

        public string PlanIntent
        {
            get => mPlanIntent;
            set
            {
                if (value == mPlanIntent)
                {
                    return;
                }
                mPlanIntent = value;
                NotifyPropertyChanged();
            }
        }

        public PlanType PlanType
        {
            get => mPlanType;
            set
            {
                if (value == mPlanType)
                {
                    return;
                }

                mPlanType = value;
                NotifyPropertyChanged();
            }
        }

        public ExternalSubtype ExternalSubtype
        {
            get => mExternalSubtype;
            set
            {
                if (value == mExternalSubtype)
                {
                    return;
                }

                mExternalSubtype = value;
                NotifyPropertyChanged();
            }
        }

        public BrachyTreatmentType BrachyTreatmentType
        {
            get => mBrachyTreatmentType;
            set
            {
                if (value == mBrachyTreatmentType)
                {
                    return;
                }

                mBrachyTreatmentType = value;
                NotifyPropertyChanged();
            }
        }

        public IReadOnlyCollection<IDose> Doses
        {
            get
            {
                try
                {
                    mDosesLock.EnterReadLock();
                    // Returns a copy taken under the read lock, so callers can enumerate it while
                    // other threads add or remove doses. The copy does not follow later changes.
                    return mDoses.ToList();
                }
                finally
                {
                    mDosesLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Counts the current beam dictionary, which ApplyBeams replaces as a whole.
        /// </summary>
        public int NumberOfBeams => mBeams.Count();

        public int NumberOfDoses
        {
            get
            {
                try
                {
                    mDosesLock.EnterReadLock();
                    return mDoses.Count();
                }
                finally
                {
                    mDosesLock.ExitReadLock();
                }
            }
        }

        public IDataSourceInfoContainer DataSourceInfoInterface => mDataSourceInfoContainer;

        public IReadOnlyList<IApplicationSetup> ApplicationSetups
        {
            get => mApplicationSetups;
            private set
            {
                // Compares references, not contents. ApplyApplicationSetups always passes a fresh
                // list, so every call raises PropertyChanged even when the setups are identical.
                if (!ReferenceEquals(value, mApplicationSetups))
                {
                    mApplicationSetups = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public IReadOnlyDictionary<int, IBeam> Beams
        {
            get => mBeams;
            private set
            {
                // Same reference check as ApplicationSetups. ApplyBeams always builds a new
                // dictionary, so each call notifies.
                if (!ReferenceEquals(value, mBeams))
                {
                    mBeams = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Kept apart from Beams: ApplyBeams does not update it, so callers set it themselves.
        /// IsSame and Clean treat it as a field of its own.
        /// </summary>
        public bool HasBeams
        {
            get => mHasBeams;
            set
            {
                if (value == mHasBeams)
                {
                    return;
                }

                mHasBeams = value;
                NotifyPropertyChanged();
            }
        }

        public IReadOnlyCollection<IRTImage> RTImages
        {
            get
            {
                try
                {
                    mRTImagesLock.EnterReadLock();
                    return mRTImages.ToList();
                }
                finally
                {
                    mRTImagesLock.ExitReadLock();
                }
            }
        }

        public void ApplyBeams(IReadOnlyCollection<IBeam> _beams)
        {
            var beamsDictionary = new Dictionary<int, IBeam>();
            foreach (var beam in _beams)
            {
                // Keys beams by BeamNumber. Dictionary.Add throws ArgumentException if two beams
                // share a number, and Beams then stays unchanged because the assignment below is
                // never reached. For beams numbered 3 and 1, the keys are 3 and 1, which
                // GetBeamByBeamNumber looks up later.
                beamsDictionary.Add(beam.BeamNumber, beam);
            }
            Beams = beamsDictionary;
        }

        public void ApplyApplicationSetups(IReadOnlyCollection<IApplicationSetup> _application_setups)
        {
            // Copies the input into a new list, so later changes to the caller's collection do not
            // reach the plan.
            ApplicationSetups = _application_setups.ToList();
        }

        public IReadOnlyCollection<IDVH> DVHs
        {
            get
            {
                try
                {
                    mDVHsLock.EnterReadLock();
                    return mDVHs.ToList();
                }
                finally
                {
                    mDVHsLock.ExitReadLock();
                }
            }
        }

        #endregion IPlan

        #region IDataCommonSource

        /// <summary>
        /// The plan reacts to its data sources only after this call. LastSourceInfo_Removed
        /// unsubscribes both handlers, so a plan that became a stub needs this call again to hear
        /// later removals.
        /// </summary>
        public void RegisterSourceNotification()
        {
            // Checks before subscribing, so calling this more than once adds each handler at most
            // once.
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

        public bool IsSame(IPlan _plan)
        {
            // Compares only descriptive fields, so plans with different Modality, Patient, beams
            // or doses can still count as the same. _plan must not be null.
            if (Label != _plan.Label || Name != _plan.Name || Description != _plan.Description ||
                PlanDateTime != _plan.PlanDateTime || PlanIntent != _plan.PlanIntent || PlanType != _plan.PlanType ||
                ExternalSubtype != _plan.ExternalSubtype ||
                BrachyTreatmentType != _plan.BrachyTreatmentType || HasBeams != _plan.HasBeams)
            {
                return false;
            }
            return true;
        }

        public IBeam GetBeamByBeamNumber(int _beam_number)
        {
            IBeam beam = null;
            // TryGetValue leaves beam null when the number is absent, so an unknown beam number
            // yields null rather than an exception.
            mBeams.TryGetValue(_beam_number, out beam);
            return beam;
        }

        public IBeam GetBeam(int _index)
        {
            // The index is a position in the dictionary's enumeration order, not a beam number. An
            // index equal to or past Count returns null: with two beams, GetBeam(2) is null while
            // GetBeam(1) is the second beam enumerated.
            if (mBeams.Count <= _index)
            {
                return null;
            }
            return mBeams.ElementAt(_index).Value;
        }

        public IDose GetDose(int _index)
        {
            try
            {
                mDosesLock.EnterReadLock();
                // The bounds check and ElementAt run under one read lock, so a concurrent removal
                // cannot shrink the collection between them.
                if (mDoses.Count <= _index)
                {
                    return null;
                }
                return mDoses.ElementAt(_index);
            }
            finally
            {
                mDosesLock.ExitReadLock();
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Adds Dose to Plan
        /// </summary>
        public void AddDose(IDose _dose)
        {
            try
            {
                mDosesLock.EnterWriteLock();
                // Subscribes so that Dose_NoDataSource removes the dose from this plan once the
                // dose reports losing its data sources.
                _dose.NoDataSource += Dose_NoDataSource;
                mDoses.Add(_dose);
            }
            finally
            {
                mDosesLock.ExitWriteLock();
            }
            // Recomputed and announced after the lock is released, so DoseAdded handlers run
            // without the write lock held and reads of Doses from other threads are not blocked
            // meanwhile.
            UpdateIsReferenced();
            NotifyDoseAdded(_dose);
        }

        /// <inheritdoc />
        /// <summary>
        /// Adds the RTImage to the Plan
        /// </summary>
        public void AddRTImage(IRTImage _rt_image)
        {
            // A null RT image is ignored, and no event is raised.
            if (_rt_image == null)
            {
                return;
            }

            try
            {
                mRTImagesLock.EnterWriteLock();
                _rt_image.NoDataSource += RTImage_NoDataSource;
                mRTImages.Add(_rt_image);
            }
            finally
            {
                mRTImagesLock.ExitWriteLock();
            }
            UpdateIsReferenced();
            NotifyRTImageAdded(_rt_image);
        }

        /// <inheritdoc />
        /// <summary>
        /// Method to set Key
        /// </summary>
        public void SetKey(object _key)
        {
            Key = _key;
        }

        public void AddDVH(IDVH _dvh)
        {
            if (_dvh == null)
            {
                return;
            }

            try
            {
                mDVHsLock.EnterWriteLock();
                // DVHs get no NoDataSource subscription and do not affect HasReferencesToObjects,
                // so they stay until RemoveDVH is called.
                mDVHs.Add(_dvh);
            }
            finally
            {
                mDVHsLock.ExitWriteLock();
            }
            NotifyDVHAdded(_dvh);
        }

        public bool RemoveDVH(IDVH _dvh)
        {
            var dvh_removed = false;
            if (_dvh == null)
            {
                return false;
            }
            try
            {
                mDVHsLock.EnterWriteLock();
                // Collection.Remove returns false when the DVH is absent; no DVHRemoved event is
                // raised then, and the method returns false.
                if (mDVHs.Remove(_dvh))
                {
                    dvh_removed = true;
                }
            }
            finally
            {
                mDVHsLock.ExitWriteLock();
            }

            if (dvh_removed)
            {
                NotifyDVHRemoved(_dvh);
                return true;
            }

            return false;
        }

        private object Key { get; set; }

        private bool RemoveRTImage(IRTImage _rtimage)
        {

            var rt_removed = false;
            if (_rtimage == null)
            {
                return false;
            }

            // Unsubscribes even if the image turns out not to be in the collection, so an image
            // passed here no longer triggers removal through this plan.
            _rtimage.NoDataSource -= RTImage_NoDataSource;

            try
            {
                mRTImagesLock.EnterWriteLock();
                if (mRTImages.Remove(_rtimage))
                {
                    rt_removed = true;
                }
            }
            finally
            {
                mRTImagesLock.ExitWriteLock();
            }
            
            if (rt_removed)
            {
                UpdateIsReferenced();
                NotifyRTImageRemoved(_rtimage);
                return true;
            }
            return false;
        }

        private bool RemoveDose(IDose _dose)
        {
            var dose_removed = false;
            try
            {
                mDosesLock.EnterWriteLock();
                _dose.NoDataSource -= Dose_NoDataSource;
                mDoses.Remove(_dose);
                dose_removed = true;
            }
            finally
            {
                mDosesLock.ExitWriteLock();
            }
            
            if (dose_removed)
            {
                // UpdateIsReferenced reads the Doses and RTImages snapshots, so it takes the read
                // locks itself after the write lock has been released.
                UpdateIsReferenced();
                NotifyDoseRemoved(_dose);
                return true;
            }
            return false;
        }

        #region eventhandler

        private void RTImage_NoDataSource(object sender, RemovedEventArgs<IDataCommon> e)
        {
            // Events from senders that are not RT images are ignored.
            var item = sender as IRTImage;
            if (item == null)
            {
                return;
            }
            RemoveRTImage(item);
        }

        private void Dose_NoDataSource(object sender, RemovedEventArgs<IDataCommon> e)
        {
            var item = sender as IDose;
            if (item == null)
            {
                return;
            }
            RemoveDose(item);
        }

        private void StructureSet_NoDataSource(object sender, RemovedEventArgs<IDataCommon> e)
        {
            // Ignores notifications from a structure set that is no longer the current one.
            // Clearing the property via RemoveStructureset also detaches this handler through the
            // StructureSet setter.
            if(StructureSet == null || !ReferenceEquals(sender, StructureSet))
            {
                return;
            }
            RemoveStructureset();
        }
        #endregion

        private void RemoveStructureset()
        {
            if (StructureSet != null)
            {
                StructureSet = null;
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter reports itself.
        /// Copying the delegate to a local means a concurrent unsubscribe cannot null it between
        /// the check and the call.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void NotifyDoseAdded(IDose _dose)
        {
            DoseAdded?.Invoke(this, new AddedEventArgs<IDose>(_dose));
        }

        private void NotifyRTImageAdded(IRTImage _rtimage)
        {
            RTImageAdded?.Invoke(this, new AddedEventArgs<IRTImage>(_rtimage));
        }

        private void NotifyRTImageRemoved(IRTImage _rtimage)
        {
            RTImageRemoved?.Invoke(this, new RemovedEventArgs<IRTImage>(_rtimage));
        }

        private void NotifyDVHAdded(IDVH _dvh)
        {
            DVHAdded?.Invoke(this, new AddedEventArgs<IDVH>(_dvh));
        }

        private void NotifyDVHRemoved(IDVH _dvh)
        {
            DVHRemoved?.Invoke(this, new RemovedEventArgs<IDVH>(_dvh));
        }

        private void NotifyDoseRemoved(IDose _dose)
        {
            DoseRemoved?.Invoke(this, new RemovedEventArgs<IDose>(_dose));
        }

        private void LastSourceInfo_Removed(object _sender, RemovedEventArgs<IDataSourceInfo> _e)
        {
            // The order matters. The plan is marked STUB, cleared and unsubscribed before
            // NoDataSource is raised, so listeners already see the emptied plan, and a later
            // source removal does not repeat this work.
            CompletenessStateInterface.CompletenessState = CompletenessStateType.STUB;
            Clean();
            UnRegisterSourceNotification();
            NoDataSource?.Invoke(this, new RemovedEventArgs<IDataCommon>(this));
            UpdateIsReferenced();
        }

        private void UnRegisterSourceNotification()
        {
            DataSourceInfoInterface.LastSourceRemoved -= LastSourceInfo_Removed;
            DataSourceInfoInterface.NotLastSourceRemoved -= NotLastSourceRemoved;
        }

        private void NotLastSourceRemoved(object _sender, RemovedEventArgs<IDataSourceInfo> _e)
        {
            // A removal event without an object is dropped. Otherwise it is raised again with the
            // plan as sender, so listeners need not subscribe to the container themselves.
            var info = _e.ObjectRemoved;
            if (info == null)
            {
                return;
            }
            NotLastDataSourceRemoved?.Invoke(this, new RemovedEventArgs<IDataSourceInfo>(info));
        }

        private void Clean()
        {
            // Clearing StructureSet also detaches its NoDataSource handler. Strings become empty,
            // not null. Doses, RT images, DVHs, Modality, Patient, Series, FOR, StructureSetUID
            // and CreationDateTime are left as they are, so the UpdateIsReferenced call afterwards
            // still counts any remaining doses and RT images.
            StructureSet = null;
            ApprovalModule = null;
            Label = string.Empty;
            Name = string.Empty;
            Description = string.Empty;
            PlanDateTime = null;
            PlanIntent = string.Empty;
            PlanType = PlanType.UNDEFINED;
            ExternalSubtype = ExternalSubtype.UNDEFINED;
            BrachyTreatmentType = BrachyTreatmentType.UNDEFINED;
            HasBeams = false;
            ApplyBeams(new List<IBeam>());
            ApplyApplicationSetups(new List<IApplicationSetup>());
        }

        public event EventHandler<RemovedEventArgs<IDataCommon>> NoDataSource;
        public event EventHandler<RemovedEventArgs<IDataSourceInfo>> NotLastDataSourceRemoved;

        public event EventHandler<AddedEventArgs<IDVH>> DVHAdded;
        public event EventHandler<RemovedEventArgs<IDVH>> DVHRemoved;

        private void UpdateIsReferenced()
        {
            // Reads snapshot copies through the public getters, each under its own read lock. For
            // example, one RT image and no doses gives true.
            HasReferencesToObjects = Doses.Count > 0 || RTImages.Count > 0;
        }
    }
}
