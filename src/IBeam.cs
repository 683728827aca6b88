/*
 * One beam of a plan, as held in IPlan.Beams: its number, name, description, technique, beam type
 * and radiation type. Doses and RT images are added one at a time, and Added and Removed events
 * are declared for both. Control points and beam limiting devices are supplied as whole
 * collections through the Apply methods. All four are read back only through read-only collections
 * or dictionaries. Control points are keyed by int and limiting devices by device type, so a beam
 * holds at most one device of each type.
 */
using System;
using Usuals.EventTools;
using System.Collections.Generic;
using System.ComponentModel;

namespace DM
{
    public interface IBeam : IDataCommon,IDated, INotifyPropertyChanged
    {
        event EventHandler<AddedEventArgs<IDose>> DoseAdded;
        event EventHandler<RemovedEventArgs<IDose>> DoseRemoved;
        event EventHandler<AddedEventArgs<IRTImage>> RTImageAdded;
        event EventHandler<RemovedEventArgs<IRTImage>> RTImageRemoved;    
        int BeamNumber { get; set; }
        string BeamName { get; set; }
        string BeamDescription { get; set; }
        BeamTechniqueType BeamTechnique { get; set; }
        DicomBeamType BeamType { get; set; }
        RadiationType RadiationType { get; set; }
        IReadOnlyCollection<IDose> Doses {get;}
        IReadOnlyDictionary<int, IControlPoint> ControlPoints { get; }
        IReadOnlyDictionary<RTBeamLimitingDeviceType, IBeamLimitingDevice> BeamLimitingDevices { get; }
        IReadOnlyCollection<IRTImage> RTImages { get; }
        bool AddDose(IDose _dose);
        bool RemoveDose(IDose _dose);
        bool AddRTImage(IRTImage _rt_image);
        void ApplyControlPoints(IReadOnlyCollection<IControlPoint> _control_points);
        void ApplyBeamLimitingDevices(IReadOnlyCollection<IBeamLimitingDevice> _beam_limiting_devices);
    }
}
