/*
 * Holds a structure set record: descriptive fields, links to its patient and series, and three
 * read-only collections for referenced series, referenced contour images paired with a string, and
 * ROIs. The collections can only be replaced through the Apply methods. Each Apply copies the
 * given items into a new list and assigns it, so it always raises PropertyChanged, and anyone
 * holding the old list never sees it change. Source tracking follows RTImage: after
 * RegisterSourceNotification, losing the last source clears the record to an empty STUB, detaches
 * the handlers and raises NoDataSource, while other removals are passed on as
 * NotLastDataSourceRemoved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Usuals.EventTools;

namespace DM
{
    public class StructureSet : IStructureSet, ISourceNotifier
    {
        //==================== Instrumentation
        static private long mInstanceCount = 0;
        static public long InstanceCount
        {
            get { return mInstanceCount; }
        }
        //==================== Instrumentation

        #region Constructor, Destructor
        public StructureSet()
        {
            System.Threading.Interlocked.Increment(ref mInstanceCount);
        }

        ~StructureSet()
        {
            System.Threading.Interlocked.Decrement(ref mInstanceCount);
        }
        #endregion

        #region IDataCommon

        public long? ObjectID { get; set; }

        public ICompletenessState CompletenessStateInterface { get { return mCompletenessState; } }
        public IDataSourceInfoContainer DataSourceInfoInterface { get { return mDataSourceInfoContainer; } }
        /// <summary>
        /// Created once with the object and never replaced; only the interface is exposed.
        /// </summary>
        private IDataSourceInfoContainer mDataSourceInfoContainer = new DataSourceInfoContainer();
        private DataCompletenessState mCompletenessState = new DataCompletenessState();
        #endregion //IDataCommon

        #region IStructureSet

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
            get { return mPatient; }
            set
            {
                // Compared by reference, as for Series, so only a different instance raises the
                // event.
                if (!ReferenceEquals(value, mPatient))
                {
                    mPatient = value;
                    NotifyPropertyChanged("Patient");
                }
            }
        }
        private IPatient mPatient;

        public bool ContoursInitialized
        {
            get { return mContoursInitialized; }
            set
            {
                if (value != mContoursInitialized)
                {
                    mContoursInitialized = value;
                    NotifyPropertyChanged("ContoursInitialized");
                }
            }
        }
        private bool mContoursInitialized;

        public ISeries Series
        {
            get { return mSeries; }
            set
            {
                if (!ReferenceEquals(value, mSeries))
                {
                    mSeries = value;
                    NotifyPropertyChanged("Series");
                }
            }
        }
        private ISeries mSeries;

        public IReadOnlyCollection<ISeries> ReferencedSeries
        {
            get { return mReferencedSeries; }
            private set
            {
                // The Apply methods always pass a newly built list, so this reference check always
                // passes for them and an event is raised even when the contents are identical.
                if (!ReferenceEquals(value, mReferencedSeries))
                {
                    mReferencedSeries = value;
                    NotifyPropertyChanged("ReferencedSeries");
                }
            }
        }
        private IReadOnlyCollection<ISeries> mReferencedSeries = new List<ISeries>();

        /// <summary>
        /// Each entry pairs a string with an image; this class stores the string without
        /// interpreting it.
        /// </summary>
        public IReadOnlyCollection<Tuple<string, IImage>> ReferencedContourImages
        {
            get { return mReferencedContourImages; }
            private set
            {
                if (!ReferenceEquals(value, mReferencedContourImages))
                {
                    mReferencedContourImages = value;
                    NotifyPropertyChanged("ReferencedContourImages");
                }
            }
        }
        private IReadOnlyCollection<Tuple<string, IImage>> mReferencedContourImages = new List<Tuple<string, IImage>>();

        public IReadOnlyCollection<IROI> ROIs
        {
            get { return mROIs; }
            private set
            {
                if (!ReferenceEquals(value, mROIs))
                {
                    mROIs = value;
                    NotifyPropertyChanged("ROIs");
                }
            }
        }
        private IReadOnlyCollection<IROI> mROIs = new List<IROI>();

        public DateTime? StructureSetDateTime
        {
            get { return mStructureSetDateTime; }
            set
            {
                if (value != mStructureSetDateTime)
                {
                    mStructureSetDateTime = value;
                    NotifyPropertyChanged("StructureSetDateTime");
                }
            }
        }
        private DateTime? mStructureSetDateTime;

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
        #endregion

        #region IStructureSetApplyer

        public void ApplyReferencedSeries(IReadOnlyCollection<ISeries> _refseries)
        {
            // Copies the caller's items into a new List, so later changes to the caller's
            // collection do not affect this one; a null argument makes the LINQ query throw
            // ArgumentNullException.
            ReferencedSeries = (from s in _refseries select s).ToList();
        }

        public void ApplyReferencedContourImages(IReadOnlyCollection<Tuple<string, IImage>> _refimages)
        {
            // Stores a copy, like the other Apply methods.
            ReferencedContourImages = (from i in _refimages select i).ToList();
            // This event follows PropertyChanged and passes the stored copy, not the caller's
            // collection; ApplyReferencedSeries and ApplyROIs have no matching event.
            NotifyNewReferencedImagesApplied(ReferencedContourImages);
        }

        public void ApplyROIs(IReadOnlyCollection<IROI> _rois)
        {
            ROIs = (from r in _rois select r).ToList();
        }
        #endregion IStructureSetApplyer

        #region ISourceNotifier

        /// <summary>
        /// Each handler is attached only when the container reports it is missing, so repeated
        /// calls do not duplicate NoDataSource; the constructor does not call this.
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

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }

        private void NotifyNewReferencedImagesApplied(IReadOnlyCollection<Tuple<string, IImage>> _images)
        {
            NewReferencedImagesApplied?.Invoke(this, new AddedEventArgs<IReadOnlyCollection<Tuple<string, IImage>>>(_images));
        }

        /// <summary>
        /// Resets the name, description, date, referenced series and referenced images, then marks
        /// the record STUB. ROIs, Patient, Series, Modality and ContoursInitialized keep their
        /// values. Each step raises its own PropertyChanged when the value changes, and resetting
        /// the images also raises NewReferencedImagesApplied with an empty list.
        /// </summary>
        private void Clean()
        {
            Name = System.String.Empty;
            Description = System.String.Empty;
            StructureSetDateTime = null;
            ApplyReferencedSeries(new List<ISeries>());
            ApplyReferencedContourImages(new List<Tuple<string, IImage>>());
            CompletenessStateInterface.CompletenessState = CompletenessStateType.STUB;
        }
        #endregion //Privates

        #region Event handlers

        /// <summary>
        /// The content is cleared and marked STUB before the handlers are detached and NoDataSource
        /// fires, so subscribers such as Series already see the emptied record.
        /// </summary>
        private void LastSourceInfo_Removed(System.Object sender, RemovedEventArgs<IDataSourceInfo> e)
        {
            Clean();
            DataSourceInfoInterface.LastSourceRemoved -= LastSourceInfo_Removed;
            DataSourceInfoInterface.NotLastSourceRemoved -= NotLastSourceRemoved;
            NoDataSource?.Invoke(this, new RemovedEventArgs<IDataCommon>(this));
        }

        /// <summary>
        /// Forwards the removed source without clearing anything, because other sources remain; if
        /// the argument is not an IDataSourceInfo, nothing is raised.
        /// </summary>
        private void NotLastSourceRemoved(System.Object sender, RemovedEventArgs<IDataSourceInfo> e)
        {
            IDataSourceInfo sourceInfo = e.ObjectRemoved;
            if (null == sourceInfo)
            { return; }
            NotLastDataSourceRemoved?.Invoke(this, new RemovedEventArgs<IDataSourceInfo>(sourceInfo));
        }
        #endregion Event handlers

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region IAddedNotifier

        /// <summary>
        /// Raised only by ApplyReferencedContourImages, including the call made from Clean.
        /// </summary>
        public event EventHandler<AddedEventArgs<IReadOnlyCollection<Tuple<string, IImage>>>> NewReferencedImagesApplied;
        #endregion IAddedNotifier

        #region IObjectCommon

        /// <summary>
        /// Raised once per last-source removal, with this record as the removed item.
        /// </summary>
        public event EventHandler<RemovedEventArgs<IDataCommon>> NoDataSource;

        public event EventHandler<RemovedEventArgs<IDataSourceInfo>> NotLastDataSourceRemoved;
        #endregion IObjectCommon
    }
}
