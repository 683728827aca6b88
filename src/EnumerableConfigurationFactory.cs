/*
 * Creates directories like ConfigurationFactory, but returns EnumerableFiles instead of Files for
 * the given root directory and file properties.
 */
using System.Collections.Generic;
using RENRITIA;

namespace DM
{
    public class EnumerableConfigurationFactory : IConfigurationFactory
    {
        #region Interface Methods
        public IDirectories CreateDirectories()
        {
            return new Directories();
        }
        public IFiles CreateFiles(string _root_directory, IEnumerable<FileProperties> _files_properties)
        {
            return new EnumerableFiles(_root_directory, _files_properties);
        }
        #endregion
    }
}
