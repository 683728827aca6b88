/*
 * Creates directory collections, and creates file sets rooted at a directory from given file
 * properties.
 */
using System.Collections.Generic;
using RENRITIA;

namespace DM
{
    public interface IConfigurationFactory
    {
        IDirectories CreateDirectories();
        IFiles CreateFiles(string _root_directory, IEnumerable<FileProperties> _files_properties);
    }
}
