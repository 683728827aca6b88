/*
 * Holds the root directories of a data configuration as a settable property.
 */
namespace DM
{
    public class DataConfiguration : IDataConfiguration
    {
        public DataConfiguration()
        {
        }

        public IDirectories RootDirectories
        {
            get;
            set;
        }
    }
}
