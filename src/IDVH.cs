/*
 * Dose-volume histogram of one ROI: the sample and bin counts, bin size and lower bound in its
 * dose units. It also holds the cumulative histogram counts, whether the ROI is covered by dose,
 * and the calculation state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace DM
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface IDVH : INotifyPropertyChanged
    {
        IROI Roi { get; }
        uint SamplesCount { get; set; }
        int BinsCount { get; set; }
        double BinSize { get; set; }
        double LowerBound { get; set; }
        DoseUnits DoseUnits { get; set; }
        bool RoiCoveredByDose { get; set; }
        IEnumerable<uint> CumulativeHistogram { get; set; }
        DVH_CALCULATION_STATE CalculationState { get; set; }
    }
}
