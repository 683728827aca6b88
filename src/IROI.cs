/*
 * A region of interest: number, name, optional colour and volume, and its frame of reference. Its
 * contours and observations are set in bulk through Apply methods and read back read-only.
 * ContoursInitialized is a separate settable flag next to the contour list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DM
{
    public interface IROI : INotifyPropertyChanged
    {
        bool ContoursInitialized { get; set; }
        IReadOnlyCollection<IContour> ContoursList { get; }
        Color? DisplayColor { get; set; }
        string Name { get; set; }
        int Number { get; set; }
        IFrameOfReference ReferencedFrameOfReference { get; set; }
        IReadOnlyCollection<IROIObservation> ROIObservationsList { get; }
        double? Volume { get; set; }
        void ApplyContours(ICollection<IContour> _contours);
        void ApplyROIObservations(ICollection<IROIObservation> _roi_observations);

    }
}
