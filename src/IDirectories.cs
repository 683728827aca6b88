/*
 * A set of directories, each listed as an IFiles, with the file properties of one directory
 * fetched by its path.
 */
using System.Collections.Generic;
using RENRITIA;

namespace DM
{
    public interface IDirectories
    {
        int Count { get; }
        IEnumerable<string> DirectoryPaths { get; }
        IEnumerable<IFiles> ListedDirectories { get; }
        bool Add(IFiles _item);
        IEnumerable<FileProperties> GetFiles(string _directory_path);        
    }
}
