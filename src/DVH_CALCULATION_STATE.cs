/*
 * States of a DVH calculation; UNDEFINED is first, so it is the default value.
 */
namespace DM
{
    public enum DVH_CALCULATION_STATE
    {
        UNDEFINED,
        IN_PROGRESS,
        FINISHED,
        FAILED
    }
}
