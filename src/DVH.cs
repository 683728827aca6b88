/*
 * Holds the histogram results for one IROI, which is fixed at construction. The calculation state,
 * dose units, bin layout, sample count and cumulative counts are filled in from outside through
 * setters. Each setter compares the new value with the stored one and raises PropertyChanged,
 * named after the property, only on a real change, so re-assigning an unchanged value raises
 * nothing. Only CalculationState guards its write with a lock.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DM
{
  public class DVH : IDVH
  {
    #region -- Construction/Destruction --
    public DVH(IROI _roi)
    {
      Roi = _roi;
    }
    #endregion

    #region -- INotifyPropertyChanged --
    /// <summary>
    /// Raises PropertyChanged with the given name; nothing happens when no handler is attached.
    /// </summary>
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion INotifyPropertyChanged

    #region -- IDVH --
    #region -- Events --
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion Events

    #region -- Properties --
    public DVH_CALCULATION_STATE CalculationState
    {
      get { return mCalculationState; }
      set
      {
        if (value != mCalculationState)
        {
          // The store is done under mCalculationStateLock, but the event is raised after the lock
          // is released, so handlers run without holding it.
          lock (mCalculationStateLock)
          { mCalculationState = value; }
          NotifyPropertyChanged("CalculationState");
        }
      }
    }
    public bool RoiCoveredByDose
    {
      get { return mRoiCoveredByDose; }
      set
      {
        if (value != mRoiCoveredByDose)
        {
          mRoiCoveredByDose = value;
          NotifyPropertyChanged("RoiCoveredByDose");
        }
      }
    }
    /// <summary>
    /// Roi is set once in the constructor; the private setter keeps other classes from rebinding
    /// the histogram to another IROI.
    /// </summary>
    public IROI Roi { get; private set; }
    public DoseUnits DoseUnits
    {
      get { return mDoseUnits; }
      set
      {
        if (value != mDoseUnits)
        {
          mDoseUnits = value;
          NotifyPropertyChanged("DoseUnits");
        }
      }
    }
    public IEnumerable<uint> CumulativeHistogram
    {
      get { return mCumulativeHistogram; }
      set
      {
        // IEnumerable compares by reference here: assigning the same instance again raises
        // nothing, while a new sequence with identical counts still raises CumulativeHistogram.
        if (value != mCumulativeHistogram)
        {
          mCumulativeHistogram = value;
          NotifyPropertyChanged("CumulativeHistogram");
        }
      }
    }
    public double LowerBound
    {
      get { return mLowerBound; }
      set
      {
        if (value != mLowerBound)
        {
          mLowerBound = value;
          NotifyPropertyChanged("LowerBound");
        }
      }
    }
    public uint SamplesCount
    {
      get { return mSamplesCount; }
      set
      {
        if (value != mSamplesCount)
        {
          mSamplesCount = value;
          NotifyPropertyChanged("SamplesCount");
        }
      }
    }
    public double BinSize
    {
      get { return mBinSize; }
      set
      {
        if (value != mBinSize)
        {
          mBinSize = value;
          NotifyPropertyChanged("BinSize");
        }
      }
    }
    public int BinsCount
    {
      get { return mBinsCount; }
      set
      {
        if (value != mBinsCount)
        {
          mBinsCount = value;
          NotifyPropertyChanged("BinsCount");
        }
      }
    }
    #endregion Properties
    #endregion IDVH

    #region -- Fields --

    private DoseUnits mDoseUnits;
    private int mBinsCount;
    private double mBinSize;
    private uint mSamplesCount;
    private double mLowerBound;
    private IEnumerable<uint> mCumulativeHistogram;
    private bool mRoiCoveredByDose;
    private DVH_CALCULATION_STATE mCalculationState;
    private object mCalculationStateLock = new object();
    #endregion Fields
  }
}
