/*
 * Declares the events a series raises when a record is added to or removed from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Usuals.EventTools;

namespace DM
{
    public partial interface ISeries : IDataCommon, IDated, INotifyPropertyChanged
    {
        event EventHandler<AddedEventArgs<IDataCommon>> ObjectAdded;
        event EventHandler<RemovedEventArgs<IDataCommon>> ObjectRemoved;
    }
}
