using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using Usuals.EventTools;

namespace DM
{
    public interface IStructureSet : IDataCommon, IDated, IObjectCommon, INotifyPropertyChanged, ISourceNotifier
    {
        string Name { get; set; }
        new long? ObjectID { get; set; }
        IReadOnlyCollection<ISeries> ReferencedSeries { get; }
        IReadOnlyCollection<IROI> ROIs { get; }
        IReadOnlyCollection<Tuple<string, IImage>> ReferencedContourImages { get; }
        DateTime? StructureSetDateTime { get; set; }
        string Description { get; set; }
        bool ContoursInitialized { get; set; }
        void ApplyReferencedSeries(IReadOnlyCollection<ISeries> _refseries);
        void ApplyReferencedContourImages(IReadOnlyCollection<Tuple<string, IImage>> _refimages);
        void ApplyROIs(IReadOnlyCollection<IROI> _rois);
        event EventHandler<AddedEventArgs<IReadOnlyCollection<Tuple<string, IImage>>>> NewReferencedImagesApplied;
    }
}
