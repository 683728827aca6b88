using System;
using System.Collections.Generic;
using System.ComponentModel;
using Usuals.EventTools;

namespace DM
{
    public interface ISeries : IDataCommon, IDated, INotifyPropertyChanged
    {
        IFrameOfReference FOR { get; set; }
        string Description { get; set; }
        string Modality { get; set; }
        string Name { get; set; }     
        IPatient Patient { get; set; }
        int? SeriesNumber { get; set; }
        IEnumerable<IDataCommon> Objects { get; }
        int ObjectsCount { get; }
        IDataProvider DataProvider { get; set; }       

        DateTime? SeriesDateTime { get; set; }
        void AddObject(IDataCommon _object);
        event EventHandler<AddedEventArgs<IDataCommon>> ObjectAdded;
        event EventHandler<RemovedEventArgs<IDataCommon>> ObjectRemoved;
    }
}
