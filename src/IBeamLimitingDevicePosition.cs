/*
 * Leaf or jaw positions of one limiting device, as held by a control point. They can be changed at
 * a single index or set from a whole list, and LeafJawPositionsChanged carries an int value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using Usuals.EventTools;
namespace DM
{
    public interface IBeamLimitingDevicePosition : IDataCommon, IDated,INotifyPropertyChanged
    {
        RTBeamLimitingDeviceType Type { get; set; }
        IReadOnlyList<double> LeafJawPositions { get; }
        bool ChangeLeafJawPosition(int _index, double _position);
        int SetLeafJawPositions(List<double> _positions);
        event EventHandler<ValueEventArgs<int>> LeafJawPositionsChanged;
    }
    
}
