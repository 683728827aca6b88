/*
 * Pairs a root directory with a sequence of file properties, both fixed at construction.
 */
using System.Collections.Generic;
using RENRITIA;

namespace DM
{
  public class EnumerableFiles : IFiles
  {
    #region Construction/Destruction

    public EnumerableFiles(string _root_directory, IEnumerable<FileProperties> _files_properties)
    {
      RootDirectory = _root_directory;
      FilesProperties = _files_properties;
    }
    #endregion Construction/Destruction

    #region IFiles Members

    public IEnumerable<FileProperties> FilesProperties { get; }

    public string RootDirectory { get; }

    public long Count
    {
      // LongCount enumerates the whole sequence on each read, so a lazy source runs again every
      // time; a null sequence counts as 0.
      get { return FilesProperties == null ? 0 : System.Linq.Enumerable.LongCount(FilesProperties); }
    }
    #endregion
  }
}
