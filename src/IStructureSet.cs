/*
 * Defines a structure set record whose descriptive fields and links can be set freely, while its
 * referenced series, contour images and ROIs are exposed read-only and can only be changed by the
 * implementing class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DM
{
    public partial interface IStructureSet : IDataCommon, IDated, INotifyPropertyChanged
    {
        string Modality { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        IPatient Patient { get; set; }
        bool ContoursInitialized { get; set; }
        ISeries Series { get; set; }
        IReadOnlyCollection<ISeries> ReferencedSeries { get; }
        IReadOnlyCollection<Tuple<string, IImage>> ReferencedContourImages { get; }
        IReadOnlyCollection<IROI> ROIs { get; }
        DateTime? StructureSetDateTime { get; set; }
    }
}
