/*
 * Completeness levels of a record; a record reset after losing its last source becomes STUB.
 */
namespace DM
{
    public enum CompletenessStateType
    {
        STUB,
        METADATA,
        COMPLETE
    }
}
