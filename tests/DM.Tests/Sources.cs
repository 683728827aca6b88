using DM;

namespace DM.Tests
{
    /// <summary>
    /// Gives a record a data source the way a loader does, and takes it away again.
    /// </summary>
    internal static class Sources
    {
        public static IDataSourceInfo Add(IDataCommon _record, string _relative, string _root = "/data/")
        {
            IDataSourceInfo source = new DataSourceInfo { RootSource = _root, RelativeSource = _relative };
            _record.DataSourceInfoInterface.AddSource(source);
            (_record as ISourceNotifier)?.RegisterSourceNotification();
            return source;
        }

        public static void Remove(IDataCommon _record, IDataSourceInfo _source)
        {
            _record.DataSourceInfoInterface.RemoveSource(_source);
        }
    }
}
