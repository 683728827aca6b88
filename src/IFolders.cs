/*
 * Folders set as a whole through ApplyFolders, exposed with their paths and two path lists
 * filtered by lock state.
 */
using System.Collections.Generic;

namespace DM
{
    public interface IFolders
    {
        int Count { get; }
        IReadOnlyCollection<IFolder> Folders { get; }
        IEnumerable<string> PathList { get; }
        IEnumerable<string> NotLockedFolderPaths { get; }
        IEnumerable<string> UnlockedFolderPaths { get; }
        void ApplyFolders(IReadOnlyCollection<IFolder> _folders);
    }
}
