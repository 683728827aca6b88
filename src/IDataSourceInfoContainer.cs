/*
 * The list of sources a data object came from, with SourceAdded raised on add.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Usuals.EventTools;

namespace DM
{
    public interface IDataSourceInfoContainer : INotifyPropertyChanged
    {
        event EventHandler<AddedEventArgs<IDataSourceInfo>> SourceAdded;
        IReadOnlyList<IDataSourceInfo> Sources { get; }
        void AddSource(IDataSourceInfo _source_info);
        void RemoveSource(IDataSourceInfo _source_info);
        /// <summary>
        /// Check whether a given handler is already subscribed to one of the two removal events.
        /// </summary>
        bool IsNotLastSourceRemovedRegistered(SourceInfoDelegate _delegate);
        bool IsLastSourceRemovedRegistered(SourceInfoDelegate _delegate);

        /// <summary>
        /// Removing the last source raises a different event from removing any other source.
        /// </summary>
        event EventHandler<RemovedEventArgs<IDataSourceInfo>> NotLastSourceRemoved;
        event EventHandler<RemovedEventArgs<IDataSourceInfo>> LastSourceRemoved;
    }

    /// <summary>
    /// Same signature as the two removal events' handlers, so one method can be checked against
    /// either event.
    /// </summary>
    public delegate void SourceInfoDelegate(object sender, RemovedEventArgs<IDataSourceInfo> e);
}
