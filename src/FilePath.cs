/*
 * Pairs a root and a relative path; FullPath joins them by concatenation with no separator.
 */
using System;

namespace DM
{
  public struct FilePath
  {
    public String Root;
    public String Relative;
    public String FullPath()
    { return Root + Relative; }

    public FilePath(string _root_path, string _relative)
    {
      Root = _root_path;
      Relative = _relative;
    }
  }
}
