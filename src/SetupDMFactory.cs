/*
 * Creates new, empty settings objects (folder collections, single folders and SetupDM instances)
 * so that callers can work through ISetupDMFactory without naming the concrete classes. Every call
 * returns a new instance.
 */
using RENRITIA;

namespace DM
{
    /// <remarks>The file was moved from AE to DM because there AEFactory was depending too much on many other files that could not be accessed from LibraryWrapper_DMAPI_32 and other low levels DLLs.</remarks>
    public class SetupDMFactory : ISetupDMFactory
    {
        #region ISetupFactory

        public IFolders CreateFolders()
        {
            return new Folders();
        }

        public IFolder CreateFolder()
        {
            return new Folder();
        }

        public ISetupDM CreateSetupDM()
        {
            return new SetupDM();
        }
        #endregion ISetupFactory
    }
}
