/*
 * A dose grid and the plans it belongs to. Geometry comes from position, row and column
 * orientation, pixel spacing, row and column counts and per-frame offsets, with optional grid
 * scaling and dose units. Plans, beam numbers, frame offsets and referenced plan UIDs are exposed
 * read-only and filled through the Apply methods. Pixel data is reached through DataProvider.
 * Frame count and grid scaling are stored next to the offsets rather than worked out here.
 */
using System.Collections.Generic;
using System.ComponentModel;
using MathNet.Spatial.Euclidean;

namespace DM
{
    public interface IDose : IDataCommon, IDated, IObjectCommon, INotifyPropertyChanged, ISourceNotifier
    {
        string DoseType { get; set; }
        string DoseComment { get; set; }
        SummationType DoseSummationType { get; set; }
        /// <summary>
        /// Redeclared with new because IDataCommon and IObjectCommon both declare ObjectID. Without
        /// it, reading ObjectID through IDose would be ambiguous.
        /// </summary>
        new long? ObjectID { get; set; }
        IReadOnlyCollection<IPlan> Plans { get; }
        IReadOnlyCollection<int> BeamNumbers { get; }
        int FractionGroupNumber { get; set; }
        IFrameOfReference FOR { get; set; }
        Point3D Position { get; set; }
        UnitVector3D OrientationRow { get; set; }
        UnitVector3D OrientationColumn { get; set; }
        int NumberOfFrames { get; }
        double PixelSpacingRow { get; set; }
        double PixelSpacingColumn { get; set; }
        int Colums { get; set; }
        int Rows { get; set; }
        double? DoseGridScaling { get; set; }
        IReadOnlyList<double> GridFrameOffsetVector { get; }
        IReadOnlyList<string> ReferencedPlanUIDs { get; }
        DoseUnits Units { get; set; }

        IDataProvider DataProvider { get; set; }

        IPlan GetPlan();

        void ApplyPlans(IReadOnlyCollection<IPlan> _plans);
        void ApplyBeamNumbers(IReadOnlyCollection<int> _beamnumbers);
        void ApplyGridFrameOffsetVector(ICollection<double> _offsets);
        void ApplyReferencedPlanUIDsVector(ICollection<string> _ref_uids);
    }
}
