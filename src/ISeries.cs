/*
 * Defines an image series with descriptive and patient fields that can be set and observed, a
 * collection of records, and the data provider attached to the series.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Usuals.EventTools;

namespace DM
{
    /// <summary>
    /// Objects in the series are organized by FORs. 
    /// To view slice from the series the appropriate FOR needs to be selected.
    /// </summary>
    public partial interface ISeries : IDataCommon, IDated, INotifyPropertyChanged
    {
        IFrameOfReference FOR { get; set; }
        string Description { get; set; }
        string Modality { get; set; }
        string Name { get; set; }
        IPatient Patient { get; set; }
        DateTime? SeriesDateTime { get; set; }
        int? SeriesNumber { get; set; }

        /// <summary>
        /// Objects is read-only here: callers add records through AddObject and have no way to
        /// remove them directly.
        /// </summary>
        IEnumerable<IDataCommon> Objects { get; }
        int ObjectsCount { get; }
        void AddObject(IDataCommon _obj);

        IDataProvider DataProvider { get; set; }
    }
}
