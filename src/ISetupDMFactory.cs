/*
 * Lets callers create folder collections, single folders and settings objects without naming the
 * concrete types.
 */
namespace DM
{
    /// <remarks>The namespace Factory creates too much dependencies that could not be accessed from DMAPICoreEngine</remarks>
    public interface ISetupDMFactory
    {
        IFolders CreateFolders();
        IFolder CreateFolder();
        ISetupDM CreateSetupDM();
    }
}
