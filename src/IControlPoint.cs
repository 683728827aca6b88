/*
 * One control point of a beam: its index, an optional gantry angle and cumulative meterset weight,
 * and the rotation direction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Usuals.EventTools;

namespace DM
{
    public interface IControlPoint : IDataCommon, IDated, INotifyPropertyChanged
    {
        event EventHandler<AddedEventArgs<IBeamLimitingDevicePosition>> BeamLimitingDevicePositionAdded;
        int ControlPointIndex { get; set; }
        double? GantryAngle { get; set; }
        double? CumulativeMetersetWeight { get; set; }
        GantryRotationDirection ControlPointGantryRotationDirection { get; set; }
        IReadOnlyDictionary<RTBeamLimitingDeviceType, IBeamLimitingDevicePosition> BeamLimitingDevicePositions { get; }
        /// <summary>
        /// Positions are keyed by device type, so a control point keeps at most one position per
        /// type. The bool result reports the outcome of the add.
        /// </summary>
        bool AddBeamLimitingDevicePosition(IBeamLimitingDevicePosition _beam_limiting_device_position);
    }
}
