/*
 * A treatment plan: name, label, description, intent and approval, plan type with brachy or
 * external subtype, and links to its structure set and frame of reference. Beams are keyed by int
 * and, like application setups, are supplied as whole collections through Apply methods. Doses, RT
 * images and DVHs are added one at a time, and Added and Removed events are declared for each.
 * NumberOfBeams and NumberOfDoses are read-only, while HasBeams has a setter of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Usuals.EventTools;

namespace DM
{
    public interface IPlan : IDataCommon, IDated, IObjectCommon, INotifyPropertyChanged, ISourceNotifier
    {
        event EventHandler<AddedEventArgs<IDose>> DoseAdded;
        event EventHandler<RemovedEventArgs<IDose>> DoseRemoved;
        event EventHandler<AddedEventArgs<IRTImage>> RTImageAdded;
        event EventHandler<RemovedEventArgs<IRTImage>> RTImageRemoved;
        event EventHandler<AddedEventArgs<IDVH>> DVHAdded;
        event EventHandler<RemovedEventArgs<IDVH>> DVHRemoved;
        IApprovalModule ApprovalModule { get; set; }
        string Name { get; set; }
        string Label { get; set; }
        string Description { get; set; }

        int NumberOfBeams { get; }
        /// <summary>
        /// Redeclared with new because IDataCommon and IObjectCommon both declare ObjectID, which
        /// would otherwise be ambiguous through IPlan.
        /// </summary>
        new long? ObjectID { get; set; }
        string StructureSetUID { get; set; }
        new IStructureSet StructureSet { get; set; }
        IFrameOfReference FOR { get; set; }
        DateTime? PlanDateTime { get; set; }
        string PlanIntent { get; set; }
        PlanType PlanType { get; set; }

        BrachyTreatmentType BrachyTreatmentType { get; set; }
        ExternalSubtype ExternalSubtype { get; set; }
        IReadOnlyCollection<IDose> Doses { get; }
        int NumberOfDoses { get; }
        IReadOnlyList<IApplicationSetup> ApplicationSetups { get; }
        IReadOnlyDictionary<int, IBeam> Beams { get; }
        bool HasBeams { get; set; }
        IReadOnlyCollection<IRTImage> RTImages { get; }
        IReadOnlyCollection<IDVH> DVHs { get; }
        bool HasReferencesToObjects { get; }
        bool IsSame(IPlan _plan);
        void ApplyBeams(IReadOnlyCollection<IBeam> _beams);
        void ApplyApplicationSetups(IReadOnlyCollection<IApplicationSetup> _application_setups);
        /// <summary>
        /// GetBeam takes an index and GetBeamByBeamNumber takes the beam's own number. The two
        /// differ when numbering has gaps, for example beams numbered 1 and 3.
        /// </summary>
        IBeam GetBeam(int _index);
        IBeam GetBeamByBeamNumber(int _beam_number);
        IDose GetDose(int _index);
        void AddDose(IDose _dose);
        void AddRTImage(IRTImage _rt_image);
        void AddDVH(IDVH _dvh);
        bool RemoveDVH(IDVH _dvh);
    }
}
