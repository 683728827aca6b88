/*
 * Holds the root directories that make up the data configuration.
 */
namespace DM
{
    public interface IDataConfiguration
    {
        IDirectories RootDirectories { get; set; }

    }
}
