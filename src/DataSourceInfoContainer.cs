/*
 * Keeps a lock-protected list of data source descriptions and reports changes through events.
 * AddSource merges a source that matches an existing entry's root, relative path and type into
 * that entry; otherwise it appends the source and raises SourceAdded. RemoveSource raises
 * LastSourceRemoved when the list becomes empty and NotLastSourceRemoved otherwise. The add and
 * remove events are raised after the write lock is released, and the IsRegistered helpers let
 * subscribers check for an existing subscription before adding one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Usuals.EventTools;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DM
{
  public class DataSourceInfoContainer : IDataSourceInfoContainer, INotifyPropertyChanged
  {

    public DataSourceInfoContainer()
    {

    }

    #region IDataSourceInfoContainer

    public IReadOnlyList<IDataSourceInfo> Sources
    {
      get {
        try
        {
          mSourcesLock.EnterReadLock();
          // Returns a copy taken under the read lock, so callers can enumerate it while other
          // threads add or remove sources.
          return mSources.ToList();
        }
        finally
        {
          mSourcesLock.ExitReadLock();
        }
      }
    }

    public bool IsLastSourceRemovedRegistered(SourceInfoDelegate _delegate)
    {
      return IsRegistered(LastSourceRemoved, _delegate);
    }

    public bool IsNotLastSourceRemovedRegistered(SourceInfoDelegate _delegate)
    { return IsRegistered(NotLastSourceRemoved, _delegate); }

    public void AddSource(IDataSourceInfo _source_info)
    {
      bool add_new = false;

      try
      {
        mSourcesLock.EnterWriteLock();

        // Matching ignores SourceAvailable. A duplicate only updates the stored entry's
        // availability and raises no SourceAdded event; the passed object itself is not stored.
        var existing_source = mSources.Where(src_info => src_info.RootSource == _source_info.RootSource
                                                      && src_info.RelativeSource == _source_info.RelativeSource
                                                      && src_info.SourceType == _source_info.SourceType
                                                ).FirstOrDefault();

        if (existing_source == null)
        {
          mSources.Add(_source_info);
          add_new = true;
        }
        else
          existing_source.SourceAvailable = _source_info.SourceAvailable;

      }
      finally
      { mSourcesLock.ExitWriteLock(); }

      // add_new carries the decision out of the locked block, so the event is raised only after
      // the lock is released.
      if (add_new)
        NotifySourceAdded(_source_info);
    }

    public void RemoveSource(IDataSourceInfo _source_info)
    {
      bool empty_source_list = false;
      bool removed = false;

      try
      {
        mSourcesLock.EnterWriteLock();
        // List.Remove uses the element's equality and removes only the first match. An unknown
        // source leaves removed false, and no event is raised.
        removed = mSources.Remove(_source_info);
        if (removed)
          empty_source_list = (mSources.Count == 0);
      }
      finally
      { mSourcesLock.ExitWriteLock(); }

      // Example: removing the only source raises LastSourceRemoved, while removing one of three
      // raises NotLastSourceRemoved.
      if (empty_source_list)
        NotifyLastSourceRemoved(_source_info);
      else if (removed)
        NotifyNotLastSourceRemoved(_source_info);
    }

    #endregion IDataSourceInfoContainer

    #region -- EventRegistration --

    private bool IsRegistered(EventHandler<RemovedEventArgs<IDataSourceInfo>> _handler, SourceInfoDelegate _delegate)
    {
      if (_handler == null)
        return false;

      // A subscription counts as present when some invocation list entry has the same method and
      // target instance as the given delegate. With no subscribers the event field is null and
      // false is returned.
      return _handler.GetInvocationList().Where(record => record.Method == _delegate.Method && record.Target == _delegate.Target).Any();
    }

    #endregion IsRegistered

    #region -- INotifyPropertyChanged --

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region -- Notification --

    private void NotifySourceAdded(IDataSourceInfo _source_info)
    { SourceAdded?.Invoke(this, new AddedEventArgs<IDataSourceInfo>(_source_info)); }

    private void NotifyNotLastSourceRemoved(IDataSourceInfo _source_info)
    { NotLastSourceRemoved?.Invoke(this, new RemovedEventArgs<IDataSourceInfo>(_source_info)); }

    private void NotifyLastSourceRemoved(IDataSourceInfo _source_info)
    { LastSourceRemoved?.Invoke(this, new RemovedEventArgs<IDataSourceInfo>(_source_info)); }

    #endregion Notification

    #region -- Events --

    #region IDataSourceInfoContainer Members

    public event EventHandler<AddedEventArgs<IDataSourceInfo>> SourceAdded;
    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler<RemovedEventArgs<IDataSourceInfo>> NotLastSourceRemoved;
    public event EventHandler<RemovedEventArgs<IDataSourceInfo>> LastSourceRemoved;

    #endregion

    #endregion Events

    private List<IDataSourceInfo> mSources = new List<IDataSourceInfo>();
    /// <summary>
    /// Recursion is allowed, so a thread already holding the lock may enter it again.
    /// </summary>
    private ReaderWriterLockSlim mSourcesLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
  }
}
