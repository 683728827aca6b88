/*
 * Creates configuration objects: a Directories instance, and a Files instance for a root directory
 * and its file properties. Each call returns a new object.
 */
using System.Collections.Generic;
using RENRITIA;

namespace DM
{
    public class ConfigurationFactory : 
        IConfigurationFactory
    {
        #region Constructors
        public ConfigurationFactory() : 
            base()
        {
        }
        #endregion

        #region Interface Methods
        public IDirectories CreateDirectories()
        {
            return new Directories();
        }
        public IFiles CreateFiles(string _root_directory, IEnumerable<FileProperties> _files_properties)
        { 
            return new Files(_root_directory, _files_properties);
        }
        #endregion
    }
}
