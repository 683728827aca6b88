/*
 * Lets a data object register for source notifications, then announce when it has no source left
 * or when one of several sources is removed.
 */
using Usuals.EventTools;
namespace DM
{
    public interface ISourceNotifier
    {
        void RegisterSourceNotification();
        event System.EventHandler<RemovedEventArgs<IDataCommon>> NoDataSource;
        event System.EventHandler<RemovedEventArgs<IDataSourceInfo>> NotLastDataSourceRemoved;
    }
}
