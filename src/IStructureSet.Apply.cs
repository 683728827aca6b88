/*
 * Lets a structure set take its referenced series, its string-keyed contour images and its ROIs,
 * and announces each newly applied image set; ObjectID is redeclared settable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using Usuals.EventTools;

namespace DM
{
    public partial interface IStructureSet : IDataCommon, IDated, IObjectCommon, INotifyPropertyChanged, ISourceNotifier
    {
        new long? ObjectID { get; set; }
        void ApplyReferencedSeries(IReadOnlyCollection<ISeries> _refseries);
        void ApplyReferencedContourImages(IReadOnlyCollection<Tuple<string, IImage>> _refimages);
        void ApplyROIs(IReadOnlyCollection<IROI> _rois);
        event EventHandler<AddedEventArgs<IReadOnlyCollection<Tuple<string, IImage>>>> NewReferencedImagesApplied;
    }
}
