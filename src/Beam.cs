/*
 * Models a treatment beam as identification properties that raise PropertyChanged on change, plus
 * collections of doses, RT images, control points and beam-limiting devices. Doses and RT images
 * live in lists, each guarded by its own reader-writer lock. Adding one of them subscribes to its
 * NoDataSource event, so when the item reports that it has lost its data source, the beam removes
 * it and raises the matching removed event. Control points and beam-limiting devices are never
 * edited in place: the Apply methods build fresh dictionaries and swap them in whole. Add and
 * remove events are raised only after the lock has been released.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

using Usuals;
using Usuals.EventTools;

namespace DM
{
    public class Beam :
        IBeam
    {
        #region Constructors
        /// <summary>
        /// The atomic increment keeps the shared count exact when instances are constructed on
        /// several threads at once.
        /// </summary>
        public Beam()
        {
            // Increment instance count.
            System.Threading.Interlocked.Increment(ref mInstanceCount);
        }

        /// <summary>
        /// The decrement happens only on finalization, so InstanceCount still counts instances that
        /// are unreachable but not yet collected.
        /// </summary>
        ~Beam()
        {
            // Decrement instance count.
            System.Threading.Interlocked.Decrement(ref mInstanceCount);
        }
        #endregion

        #region Properties
        public static Int64 InstanceCount
        {
            get { return mInstanceCount; }
        }

        public long? ObjectID
        {
            get;
            set;
        }

        public int BeamNumber
        {
            get { return mBeamNumber; }
            set
            {
                if (value != mBeamNumber)
                {
                    mBeamNumber = value;
                    NotifyPropertyChanged("BeamNumber");
                }
            }
        }

        public string BeamName
        {
            get { return mBeamName; }
            set
            {
                if (value != mBeamName)
                {
                    mBeamName = value;
                    NotifyPropertyChanged("BeamName");
                }
            }
        }

        public string BeamDescription
        {
            get { return mBeamDescription; }
            set
            {
                if (value != mBeamDescription)
                {
                    mBeamDescription = value;
                    NotifyPropertyChanged("BeamDescription");
                }
            }
        }

        public BeamTechniqueType BeamTechnique
        {
            get { return mBeamTechniqueType; }
            set
            {
                if (value != mBeamTechniqueType)
                {
                    mBeamTechniqueType = value;
                    NotifyPropertyChanged("BeamTechnique");
                }
            }
        }

        public DicomBeamType BeamType
        {
            get { return mDicomBeamType; }
            set
            {
                if (value != mDicomBeamType)
                {
                    mDicomBeamType = value;
                    NotifyPropertyChanged("BeamType");
                }
            }
        }

        public RadiationType RadiationType
        {
            get { return mRadiationType; }
            set
            {
                if (value != mRadiationType)
                {
                    mRadiationType = value;
                    NotifyPropertyChanged("RadiationType");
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

        /// <summary>
        /// Returns a copy made under the read lock, so callers can enumerate it while other threads
        /// add or remove doses.
        /// </summary>
        public IReadOnlyCollection<IDose> Doses
        {
            get
            {
                try
                {
                    mDosesLock.EnterReadLock();
                    return mDoses.ToList();
                }
                finally
                {
                    mDosesLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Holds either the empty initial dictionary or one built by ApplyControlPoints, so callers
        /// see the whole old set or the whole new set, never a partial one.
        /// </summary>
        public IReadOnlyDictionary<int, IControlPoint> ControlPoints
        {
            get { return mControlPoints; }
            // Compares references, and each ApplyControlPoints call builds a new dictionary, so
            // every call raises PropertyChanged even when the contents are identical.
            private set
            {
                if (value != mControlPoints)
                {
                    mControlPoints = value;
                    NotifyPropertyChanged("ControlPoints");
                }
            }
        }

        public IReadOnlyDictionary<RTBeamLimitingDeviceType, IBeamLimitingDevice> BeamLimitingDevices
        {
            get { return mBeamLimitingDevices; }
            private set
            {
                if (value != mBeamLimitingDevices)
                {
                    mBeamLimitingDevices = value;
                    NotifyPropertyChanged("BeamLimitingDevices");
                }
            }
        }

        /// <summary>
        /// Uses the same snapshot approach as Doses, under the separate RT image lock.
        /// </summary>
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
        #endregion

        #region Interface datetime methods
        public DateTime? CreationDateTime
        {
            get { return null; }
            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion

        #region Accumulation methods
        /// <summary>
        /// Returns true only when the dose was actually added. A null dose, or one already in the
        /// list by Contains equality, gives false with no event.
        /// </summary>
        public bool AddDose(IDose _dose)
        {
            bool added = false;

            if (_dose is null)
            {
                return false;
            }

            try
            {
                mDosesLock.EnterWriteLock();

                // This early return still releases the write lock, because the finally block runs
                // on every exit from the try.
                if (mDoses.Contains(_dose) == true)
                {
                    return false;
                }

                mDoses.Add(_dose);

                added = true;
            }
            finally
            {
                mDosesLock.ExitWriteLock();
            }

            // Subscribing and notifying happen outside the lock, so event handlers run without the
            // write lock held, for example when they read Doses.
            if (added == true)
            {
                // This subscription lets Dose_NoDataSource remove the dose later; RemoveDose
                // undoes it, so a removed dose no longer reaches this beam.
                _dose.NoDataSource += Dose_NoDataSource;
                NotifyDoseAdded(_dose);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors AddDose: it returns false for null or for a dose not in the list, and otherwise
        /// unsubscribes and raises DoseRemoved.
        /// </summary>
        public bool RemoveDose(IDose _dose)
        {
            bool removed = false;

            if (_dose is null)
            {
                return false;
            }

            try
            {
                mDosesLock.EnterWriteLock();

                if (mDoses.Remove(_dose) == true)
                {
                    removed = true;
                }
            }
            finally
            {
                mDosesLock.ExitWriteLock();
            }

            if (removed == true)
            {
                _dose.NoDataSource -= Dose_NoDataSource;
                NotifyDoseRemoved(_dose);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Follows the AddDose pattern for RT images with their own lock and events. There is no
        /// public removal; images leave only through RTImage_NoDataSource.
        /// </summary>
        public bool AddRTImage(IRTImage _rt_image)
        {
            bool added = false;

            if (_rt_image is null)
            {
                return false;
            }

            try
            {
                mRTImagesLock.EnterWriteLock();

                if (mRTImages.Contains(_rt_image) == true)
                {
                    return false;
                }

                mRTImages.Add(_rt_image);

                added = true;
            }
            finally
            {
                mRTImagesLock.ExitWriteLock();
            }

            if (added == true)
            {
                _rt_image.NoDataSource += RTImage_NoDataSource;
                NotifyRTImageAdded(_rt_image);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keys control points by ControlPointIndex, and when several share an index the first one
        /// enumerated wins. For example, indexes 0, 1, 1 give a two-entry dictionary holding the
        /// first index-1 point. A ControlPoint never assigned an index keeps its constructor value
        /// of -1, so such points also collide here.
        /// </summary>
        public void ApplyControlPoints(IReadOnlyCollection<IControlPoint> _control_points)
        {
            Dictionary<int, IControlPoint> new_control_points = new Dictionary<int, IControlPoint>();

            foreach (var control_point in _control_points)
            {
                if (new_control_points.ContainsKey(control_point.ControlPointIndex) == false)
                {
                    new_control_points.Add(control_point.ControlPointIndex, control_point);
                }
            }

            // Replaces the whole set in one assignment, so earlier control points missing from the
            // argument are dropped.
            ControlPoints = new_control_points;
        }

        /// <summary>
        /// Keys devices by Type with the same first-one-wins rule, so a second device of an
        /// already-seen type is skipped without notice.
        /// </summary>
        public void ApplyBeamLimitingDevices(IReadOnlyCollection<IBeamLimitingDevice> _beam_limiting_devices)
        {
            Dictionary<RTBeamLimitingDeviceType, IBeamLimitingDevice> new_beam_limiting_devices = new Dictionary<RTBeamLimitingDeviceType, IBeamLimitingDevice>();

            foreach (var beam_limiting_device in _beam_limiting_devices)
            {
                if (new_beam_limiting_devices.ContainsKey(beam_limiting_device.Type) == false)
                {
                    new_beam_limiting_devices.Add(beam_limiting_device.Type, beam_limiting_device);
                }
            }

            BeamLimitingDevices = new_beam_limiting_devices;
        }
        #endregion

        #region Interface methods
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

        #region Removal methods
        /// <summary>
        /// This handler is attached in AddRTImage, and the sender is the image that lost its data
        /// source. A sender that is not an IRTImage is ignored.
        /// </summary>
        private void RTImage_NoDataSource(object sender, RemovedEventArgs<IDataCommon> e)
        {
            IRTImage image = sender as IRTImage;

            if (image is null)
            {
                return;
            }

            RemoveRTImage(image);
        }

        /// <summary>
        /// Private counterpart of AddRTImage: it removes the image under the write lock, then
        /// unsubscribes and raises RTImageRemoved outside it. It returns false when the image is
        /// null or not present.
        /// </summary>
        private bool RemoveRTImage(IRTImage _rt_image)
        {
            bool removed = false;

            if (_rt_image is null)
            {
                return false;
            }

            try
            {
                mRTImagesLock.EnterWriteLock();

                if (mRTImages.Remove(_rt_image) == true)
                {
                    removed = true;
                }
            }
            finally
            {
                mRTImagesLock.ExitWriteLock();
            }

            if (removed == true)
            {
                _rt_image.NoDataSource -= RTImage_NoDataSource;
                NotifyRTImageRemoved(_rt_image);
                return true;
            }

            return false;
        }

        /// <summary>
        /// This handler is attached in AddDose and goes through the public RemoveDose, so
        /// unsubscribing and the DoseRemoved event happen exactly as for an explicit removal.
        /// </summary>
        private void Dose_NoDataSource(object sender, RemovedEventArgs<IDataCommon> e)
        {
            IDose dose = sender as IDose;

            if (dose is null)
            {
                return;
            }

            RemoveDose(dose);
        }
        #endregion

        #region Field Notification
        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Field events
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyDoseAdded(IDose _dose)
        {
            DoseAdded?.Invoke(this, new AddedEventArgs<IDose>(_dose));
        }
        public event EventHandler<AddedEventArgs<IDose>> DoseAdded;

        private void NotifyDoseRemoved(IDose _dose)
        {
            DoseRemoved?.Invoke(this, new RemovedEventArgs<IDose>(_dose));
        }
        public event EventHandler<RemovedEventArgs<IDose>> DoseRemoved;

        private void NotifyRTImageAdded(IRTImage _image)
        {
            RTImageAdded?.Invoke(this, new AddedEventArgs<IRTImage>(_image));
        }
        public event EventHandler<AddedEventArgs<IRTImage>> RTImageAdded;

        private void NotifyRTImageRemoved(IRTImage _rtimage)
        {
            RTImageRemoved?.Invoke(this, new RemovedEventArgs<IRTImage>(_rtimage));
        }
        public event EventHandler<RemovedEventArgs<IRTImage>> RTImageRemoved;
        #endregion

        #region Local Variables
        private static Int64 mInstanceCount = 0;

        private string mBeamDescription;
        private RadiationType mRadiationType;
        private string mBeamName;
        private int mBeamNumber;
        private BeamTechniqueType mBeamTechniqueType;
        private DicomBeamType mDicomBeamType;
        private DataSourceInfoContainer mDataSourceInfoContainer = new DataSourceInfoContainer();
        private DataCompletenessState mCompletenessState = new DataCompletenessState();
        private List<IDose> mDoses = new List<IDose>();
        /// <summary>
        /// SupportsRecursion lets a thread that already holds this lock enter it again instead of
        /// getting a LockRecursionException.
        /// </summary>
        private ReaderWriterLockSlim mDosesLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private IReadOnlyDictionary<int, IControlPoint> mControlPoints = new Dictionary<int, IControlPoint>();
        private IReadOnlyDictionary<RTBeamLimitingDeviceType, IBeamLimitingDevice> mBeamLimitingDevices = new Dictionary<RTBeamLimitingDeviceType, IBeamLimitingDevice>();
        /// <summary>
        /// Access is guarded by mRTImagesLock: the RTImages getter, AddRTImage and RemoveRTImage
        /// each take that lock before touching the collection.
        /// </summary>
        private ObservableCollection<IRTImage> mRTImages = new ObservableCollection<IRTImage>();
        private ReaderWriterLockSlim mRTImagesLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        #endregion
    }
}
