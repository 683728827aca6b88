/*
 * One beam limiting device: its type, its number of leaf or jaw pairs, and leaf position
 * boundaries that are read-only and are set only through ApplyLeafPositionBoundaries.
 */
using System.Collections.Generic;
namespace DM
{
    public interface IBeamLimitingDevice : IDataCommon, IDated
    {
        RTBeamLimitingDeviceType Type { get; set; }

        int NumberOfLeafJawPairs { get; set; }
        IReadOnlyList<double> LeafPositionBoundaries { get; }
        void ApplyLeafPositionBoundaries(ICollection<double> _boundaries);
    }
}
