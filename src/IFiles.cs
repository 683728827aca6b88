using System.Collections.Generic;

namespace DM
{
    public interface IFiles
    {
        string RootDirectory { get; }
        IEnumerable<FileProperties> FilesProperties { get; }
        long Count { get; }
    }
}
