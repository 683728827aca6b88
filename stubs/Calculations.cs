/*
 * Stand-in for IExtent of the maker's Calculations library, which no registry serves. DM only names
 * it in IRawFrameData, which the caller's data provider implements, so it has no members here.
 */
namespace Calculations
{
    public interface IExtent
    {
    }
}
