/*
 * Holds one dose grid's descriptive data: grid geometry, scaling, units, frame offsets, referenced
 * plans and beams, plus links to patient, series and frame of reference. Most settable properties
 * raise PropertyChanged only when the value changes. Collection data is replaced wholesale through
 * the Apply methods, which raise nothing. Each Dose owns a DataSourceInfoContainer. After
 * RegisterSourceNotification, removing its last source marks the dose as a STUB, unsubscribes and
 * raises NoDataSource, while removing any other source is forwarded as NotLastDataSourceRemoved. A
 * static counter tracks instances that have been created and not yet finalized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Usuals.EventTools;
using System.Threading;

namespace DM
{
  public class Dose : IDose, ISourceNotifier
  {
    #region -- Construction/Destruction --

    static Dose()
    { }
    public Dose()
    { Interlocked.Increment(ref mInstanceCount);
      // A new dose starts with UNKNOWN summation, which GetPlan treats like any non-MULTI_PLAN
      // type.
      DoseSummationType = SummationType.UNKNOWN;
    }
    ~Dose()
    { Interlocked.Decrement(ref mInstanceCount); }
    #endregion

    #region -- INotifyPropertyChanged --
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion INotifyPropertyChanged

    #region -- DataSourceNotification --

    public event EventHandler<RemovedEventArgs<IDataCommon>> NoDataSource;
    public event EventHandler<RemovedEventArgs<IDataSourceInfo>> NotLastDataSourceRemoved;

    /// <summary>
    /// Can be called more than once: each handler is added only if IsRegistered finds no entry with
    /// the same method and target, so repeated calls don't make one removal fire twice.
    /// </summary>
    public void RegisterSourceNotification()
    {
      if (!DataSourceInfoInterface.IsLastSourceRemovedRegistered(LastSourceInfo_Removed))
        DataSourceInfoInterface.LastSourceRemoved += LastSourceInfo_Removed;

      // The private handler NotLastSourceRemoved is passed as a method group; it shares the
      // container event's name but is this class's forwarding method.
      if (!DataSourceInfoInterface.IsNotLastSourceRemovedRegistered(NotLastSourceRemoved))
        DataSourceInfoInterface.NotLastSourceRemoved += NotLastSourceRemoved;
    } 
    #endregion DataSourceNotification

    #region ISopCommon Members
    public long? ObjectID { get; set; }
    #endregion

    #region IDose Members

    public string DoseType
    {
      get { return mDoseType; }
      set {
        if (mDoseType != value)
        {
          mDoseType = value;
          NotifyPropertyChanged("DoseType");
        }
      }
    }
    
    public string DoseComment
    {
      get { return mDoseComment; }
      set {
        if (value != mDoseComment)
        {
          mDoseComment = value;
          NotifyPropertyChanged("DoseComment");
        }
      }
    }

    public SummationType DoseSummationType
    {
      get { return mDoseSummationType; }
      set {
        if (mDoseSummationType != value)
        {
          mDoseSummationType = value;
          NotifyPropertyChanged("DoseSummationType");
        }
      }
    }

    public IReadOnlyCollection<IPlan> Plans
    { get { return mPlans; } }

    public ICompletenessState CompletenessStateInterface
    {
      get { return mCompletenessState; }
    }

    public IDataSourceInfoContainer DataSourceInfoInterface
    { get { return mDataSourceInfoContainer; } }

    public IReadOnlyCollection<int> BeamNumbers
    { get { return mBeamNumbers; } }

    public int FractionGroupNumber
    {
      get { return mFractionGroupNumber; }
      set {
        if (mFractionGroupNumber != value)
        {
          mFractionGroupNumber = value;
          NotifyPropertyChanged("FractionGroupNumber");
        }
      }
    }

    public IFrameOfReference FOR
    {
      get { return mFOR; }
      set {
        if (mFOR != value)
        {
          mFOR = value;
          NotifyPropertyChanged("FOR");
        }
      }
    }

    public string Modality
    {
      get { return mModality; }
      set {
        if (value != mModality)
        {
          mModality = value;
          NotifyPropertyChanged("Modality");
        }
      }
    }

    public IPatient Patient
    {
      get { return mPatient; }
      set {
        if (value != mPatient)
        {
          mPatient = value;
          NotifyPropertyChanged("Patient");
        }
      }
    }
    public ISeries Series
    {
      get { return mSeries; }
      set {
        if (mSeries != value)
        {
          mSeries = value;
          NotifyPropertyChanged("Series");
        }
      }
    }

    public MathNet.Spatial.Euclidean.Point3D Position
    {
      get { return mPosition; }
      set {
        if (value != mPosition)
        {
          mPosition = value;
          NotifyPropertyChanged("Position");
        }
      }
    }

    public MathNet.Spatial.Euclidean.UnitVector3D OrientationRow
    {
      get { return mOrientationRow; }
      set {
        if (value != mOrientationRow)
        {
          mOrientationRow = value;
          NotifyPropertyChanged("OrientationRow");
        }
      }
    }

    public MathNet.Spatial.Euclidean.UnitVector3D OrientationColumn
    {
      get { return mOrientationColumn; }
      set {
        if (value != mOrientationColumn)
        {
          mOrientationColumn = value;
          NotifyPropertyChanged("OrientationColumn");
        }
      }
    }

    public int NumberOfFrames
    {
      // Derived from the offset list, so it changes only through ApplyGridFrameOffsetVector and
      // raises no notification. Example: offsets [0, 2.5, 5] give 3 frames.
      get { return mGridFrameOffsetVector.Count; }
    }

    public double PixelSpacingRow
    {
      get { return mPixelSpacingRow; }
      set {
        if (value != mPixelSpacingRow)
        {
          mPixelSpacingRow = value;
          NotifyPropertyChanged("PixelSpacingRow");
        }
      }
    }

    public double PixelSpacingColumn
    {
      get { return mPixelSpacingColumn; }
      set {
        if (value != mPixelSpacingColumn)
        {
          mPixelSpacingColumn = value;
          NotifyPropertyChanged("PixelSpacingColumn");
        }
      }
    }

    public int Colums
    {
      get { return mColums; }
      set {
        if (value != mColums)
        {
          mColums = value;
          NotifyPropertyChanged("Colums");
        }
      }
    }

    public int Rows
    {
      get { return mRows; }
      set {
        if (value != mRows)
        {
          mRows = value;
          NotifyPropertyChanged("Rows");
        }
      }
    }

    public double? DoseGridScaling
    {
      get { return mDoseGridScaling; }
      set {
        if (value != mDoseGridScaling)
        {
          mDoseGridScaling = value;
          NotifyPropertyChanged("DoseGridScaling");
        }
      }
    }

    public IReadOnlyList<double> GridFrameOffsetVector
    {
      get { return mGridFrameOffsetVector; }
    }

    public IReadOnlyList<String> ReferencedPlanUIDs
    {
      get { return mReferencedPlanUIDs; }
    }

    public DoseUnits Units
    {
      get { return mUnits; }
      set {
        if (value != mUnits)
        {
          mUnits = value;
          NotifyPropertyChanged("Units");
        }
      }
    }

    public IDataProvider DataProvider
    {
      // The provider is held weakly, so this returns null once the provider has been collected,
      // and also when the stored object is not an IDataProvider.
      get { return mDataProvider.Target as IDataProvider; }
      set {
        // Compares against the weak reference's current target; after collection that target is
        // null, so assigning null then raises nothing.
        if (value != mDataProvider.Target)
        {
          mDataProvider.Target = value;
          NotifyPropertyChanged("DataProvider");
        }
      }
    }
    public DateTime? CreationDateTime
    {
      get { return mCreationDateTime; }
      set {
        if(value != mCreationDateTime)
        { 
          mCreationDateTime = value;
          NotifyPropertyChanged("CreationDateTime");
        }
      }
    }

    /// <summary>
    /// Get directly referenced plan
    /// </summary>
    /// <returns>Single plan or null if it is not referenced directly</returns>
    public IPlan GetPlan()
    {
      // Example: with a non-MULTI_PLAN summation and plans [A, B] this returns A. With MULTI_PLAN
      // it returns null even if plans exist, since no single plan is referenced.
      if(DoseSummationType == SummationType.MULTI_PLAN)
        return null;
      if(Plans.Count() == 0)
        return null;
      return Plans.First();
    }

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Counts doses constructed and not yet finalized, so objects that are unreachable but not yet
    /// collected are still included.
    /// </summary>
    public static long InstanceCount
    {
      get { return mInstanceCount; }
    }
    public void ApplyPlans(IReadOnlyCollection<IPlan> _plans)
    {
      // ToList copies the caller's collection, so later changes to it don't reach the dose. Like
      // the other Apply methods, this raises no PropertyChanged.
      mPlans = _plans.ToList();
    }
    public void ApplyBeamNumbers(IReadOnlyCollection<int> _beamnumbers)
    {
      mBeamNumbers = _beamnumbers.ToList();
    }

    public void SetKey(object _key)
    {
      Key = _key;
    }

    private object Key { get; set; }
    #endregion IDose

    public void ApplyGridFrameOffsetVector(ICollection<double> _offsets)
    {
      // Replacing the offsets also changes NumberOfFrames.
      mGridFrameOffsetVector = _offsets.ToList();
    }

    public void ApplyReferencedPlanUIDsVector(ICollection<string> _ref_uids)
    {
      mReferencedPlanUIDs = _ref_uids.ToList();
    }

    private void LastSourceInfo_Removed(object sender, RemovedEventArgs<IDataSourceInfo> e)
    {
      // The dose is marked STUB before listeners hear of the loss, so NoDataSource handlers
      // already see the new state.
      CompletenessStateInterface.CompletenessState = CompletenessStateType.STUB;

      // Dropping both subscriptions means later changes to the container reach this dose only
      // after RegisterSourceNotification is called again.
      UnRegisterSourceNotification();
      if (NoDataSource != null)
        NoDataSource(this, new RemovedEventArgs<IDataCommon>(this));
    }
    private void UnRegisterSourceNotification()
    {
      DataSourceInfoInterface.LastSourceRemoved -= LastSourceInfo_Removed;
      DataSourceInfoInterface.NotLastSourceRemoved -= NotLastSourceRemoved;
    }
    private void NotLastSourceRemoved(object sender, RemovedEventArgs<IDataSourceInfo> e)
    {
      var source_info = e.ObjectRemoved;
      // A removal that carries no source object is not forwarded.
      if(source_info == null)
        return;
      NotLastDataSourceRemoved?.Invoke(this, new RemovedEventArgs<IDataSourceInfo>(source_info));
    }

    #region -- Fields --

    #region Constants
    /// <summary>
    /// Shared by all instances and changed only through Interlocked.
    /// </summary>
    private static long mInstanceCount = 0;
    #endregion

    private string mDoseType;
    private SummationType mDoseSummationType;
    private int mFractionGroupNumber;
    private string mDoseComment;
    private string mModality;

    private IFrameOfReference mFOR;
    private ISeries mSeries;
    private IPatient mPatient;

    int mColums;
    int mRows;
    double? mDoseGridScaling;

    double mPixelSpacingColumn;
    double mPixelSpacingRow;

    MathNet.Spatial.Euclidean.Point3D mPosition;
    MathNet.Spatial.Euclidean.UnitVector3D mOrientationRow;
    MathNet.Spatial.Euclidean.UnitVector3D mOrientationColumn;

    DoseUnits mUnits;

    DateTime? mCreationDateTime;

    /// <summary>
    /// Each dose creates its own container, and this is the one RegisterSourceNotification
    /// subscribes to.
    /// </summary>
    DataSourceInfoContainer mDataSourceInfoContainer = new DataSourceInfoContainer();
    DataCompletenessState mCompletenessState = new DataCompletenessState();
    /// <summary>
    /// Starts with a null target, so DataProvider returns null until a provider is assigned.
    /// </summary>
    WeakReference mDataProvider = new WeakReference(null);
    IReadOnlyCollection<IPlan> mPlans = new List<IPlan>();
    IReadOnlyCollection<int> mBeamNumbers = new List<int>();
    IReadOnlyList<double> mGridFrameOffsetVector = new List<double>();
    IReadOnlyList<string> mReferencedPlanUIDs = new List<string>();
    #endregion Fields

  }
}
