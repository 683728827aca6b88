/*
 * Base for data objects: creation time, completeness state, data sources and an optional object
 * ID.
 */
namespace DM
{
    public interface IDataCommon : IDated
    {
        ICompletenessState CompletenessStateInterface { get; }
        IDataSourceInfoContainer DataSourceInfoInterface { get; }
        long? ObjectID { get; set; }
        void SetKey(object _object);
    }
}
