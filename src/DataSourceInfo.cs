/*
 * Describes one data source as a root plus a relative location, with a type label and an
 * availability flag, starting as type "Undefined" and unavailable. Source is derived from the two
 * path parts, so changing either part raises PropertyChanged for that part and for Source.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DM
{
  public class DataSourceInfo : IDataSourceInfo, INotifyPropertyChanged
  {
    public DataSourceInfo()
    { SourceType = "Undefined";
      SourceAvailable = false;
    }

    /// <summary>
    /// Joins the parts by plain concatenation with no separator: root "A/" and relative "b" give
    /// "A/b". If either part is null the result is null.
    /// </summary>
    public string Source
    { get { 
        if(mRelativeSource != null && mRootSource != null)
          return mRootSource + mRelativeSource;
          
        return null;
      }
    }
    
    #region -- fields -- 
    private string mRelativeSource;
    private string mRootSource;
    private string mSourceType;
    private bool mSourceAvailable;
    #endregion fields

    #region -- INotifyPropertyChanged --
    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion INotifyPropertyChanged

    #region IDataSourceInfo Members

    public string SourceType
    {
      get { return mSourceType; }
      set {
        // String comparison is by value, so assigning an equal string raises nothing.
        if (value != mSourceType)
        {
          mSourceType = value;

          NotifyPropertyChanged("SourceType");
        }
      }
    }

    public bool SourceAvailable
    {
      get { return mSourceAvailable; }
      set {
        if (value != mSourceAvailable)
        {
          mSourceAvailable = value;

          NotifyPropertyChanged("SourceAvailable");
        }
      }
    }

    public string RootSource
    {
      get { return mRootSource; }
      set {
        if (value != mRootSource)
        {
          mRootSource = value;
          NotifyPropertyChanged("RootSource");
          // Source has no setter, so listeners learn of its change only through this extra
          // notification; RelativeSource does the same.
          NotifyPropertyChanged("Source");
        }
      }
    }

    public string RelativeSource
    {
      get { return mRelativeSource; }
      set {
        if (value != mRelativeSource)
        {
          mRelativeSource = value;
          NotifyPropertyChanged("RelativeSource");
          NotifyPropertyChanged("Source");
        }
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion
  }
}
