namespace DM
{
    public interface ISetupDMFactory
    {
        IFolder CreateFolder();
        IFolders CreateFolders();
        ISetupDM CreateSetupDM();
    }
}
