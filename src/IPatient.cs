/*
 * A patient with ID, name and optional birth date. Data objects are attached through AddObject and
 * RemoveObject, and GetCompleteObjects returns objects as IObjectCommon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DM
{
    public interface IPatient : IDataCommon, IDated, INotifyPropertyChanged
    {
        string ID { get; set; }
        string Name { get; set; }
        DateTime? BirthDateTime { get; set; }
        bool IsSame(IPatient _obj);
        void AddObject(IDataCommon _new_object);
        void RemoveObject(IDataCommon _object_to_be_removed);
        IEnumerable<IObjectCommon> GetCompleteObjects();
    }
}
