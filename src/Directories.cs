/*
 * Keeps a list of file groups, each with a root directory, guarded by a SpinLock. Readers get
 * snapshots, Add skips entries already present, and GetFiles returns the file properties of the
 * first group with a given root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RENRITIA;

namespace DM
{
  public class Directories : IDirectories
  {
    #region Construction/Destruction

    #endregion Construction/Destruction

    #region IDirectories

    public int Count
    { get { return mList.Count; } }

    public IEnumerable<string> DirectoryPaths
    {
      // Iterates a snapshot taken when enumeration starts and yields each group's root directory.
      get { foreach (var item in ListedDirectories)
              yield return item.RootDirectory; }
    }

    public IEnumerable<IFiles> ListedDirectories
    {
      get
      {
        bool success = false;
        try
        {
          // Enter sets success only when the lock is taken, so the finally block exits only a lock
          // that was acquired.
          mListLock.Enter(ref success);
          return mList.ToList();
        }
        finally
        {
          if (success)
            mListLock.Exit(false);
        }
      }
    }

    public bool Add(IFiles _item)
    {
      bool success = false;
      try
      {
        mListLock.Enter(ref success);
        if (mList.Contains(_item))
          return false;
        else
          mList.Add(_item);
        return true;
      }
      finally
      {
        if (success)
          mListLock.Exit(false);
      }
    }

    public IEnumerable<FileProperties> GetFiles(string _directory)
    {
      bool success = false;
      try
      {
        mListLock.Enter(ref success);
        // First throws InvalidOperationException when no group has this root; the finally block
        // still releases the lock.
        return mList.Where(item => item.RootDirectory == _directory).First().FilesProperties;
      }
      finally
      {
        if (success)
          mListLock.Exit(false);
      }
    }

    #endregion IDirectories

    private SpinLock mListLock;
    private List<IFiles> mList = new List<IFiles>();
  }
}
