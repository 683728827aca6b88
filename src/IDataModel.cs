/*
 * Central store for loaded data: patients, series, plans, structure sets, doses, images, RT images
 * and DVHs. Each kind is added through its own method and read back as a collection. Events report
 * each addition, and removal of plans, structure sets and DVHs. The store also maps source paths
 * to the objects loaded from them, so callers can look objects up by one path or by everything
 * under a folder, or drop a path. DVHs are kept per ROI and plan pair. LoadingStart and
 * LoadingFinish are separate calls next to a read-only ThreadsLoading count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Usuals.EventTools;

namespace DM
{
    public interface IDataModel : INotifyPropertyChanged
    {
        event EventHandler<AddedEventArgs<IPlan>> PlanAdded;
        event EventHandler<RemovedEventArgs<IPlan>> PlanRemoved;
        event EventHandler<AddedEventArgs<IDose>> DoseAdded;
        event EventHandler<AddedEventArgs<IStructureSet>> StructureSetAdded;
        event EventHandler<RemovedEventArgs<IStructureSet>> StructureSetRemoved;
        event EventHandler<AddedEventArgs<IPatient>> PatientAdded;
        event EventHandler<AddedEventArgs<IRTImage>> RTImageAdded;
        event EventHandler<AddedEventArgs<ISeries>> SeriesAdded;
        event EventHandler<AddedEventArgs<IDVH>> DVHAdded;
        event EventHandler<RemovedEventArgs<IDVH>> DVHRemoved;

        int ThreadsLoading { get; }

        void AddImage(IImage _image);
        /// <summary>
        /// Returns an IPatient rather than void, unlike the other Add methods. GetOrCreatePatient
        /// reports through its out flag whether it made a new patient.
        /// </summary>
        IPatient AddPatient(IPatient _patient);
        void AddPlan(IPlan _plan);
        void AddSeries(ISeries _series);
        void AddStructureSet(IStructureSet _structure_set);
        void AddDose(IDose _dose);
        void AddRTImage(IRTImage _rt_image);
        void AddSourceObject(string _path, object _obj);
        void RemoveSourcePath(string _path);
        HashSet<object> GetSourceObjects(string _path);
        /// <summary>
        /// A DVH is addressed by its ROI and plan together, and RemoveDVH and GetDVH take the same
        /// pair.
        /// </summary>
        void AddDVH(IDVH _dvh, IROI _roi, IPlan _plan);
        void RemoveDVH(IDVH _dvh, IROI _roi, IPlan _plan);
        IDVH GetDVH(IROI _roi, IPlan _plan);
        HashSet<object> GetSourceObjectsUnderLocation(string _folder_path);
        IEnumerable<IPatient> GetPatients();
        /// <summary>
        /// Pages through patients: _start is where the page begins and _count is how many patients
        /// are returned.
        /// </summary>
        IEnumerable<IPatient> GetPatientsRange(int _start, int _count);
        IPatient GetOrCreatePatient(string _id, string _name, out bool _created);
        IReadOnlyCollection<IPlan> GetPlans();
        IReadOnlyCollection<ISeries> GetSeries();
        IReadOnlyCollection<IStructureSet> GetStructureSets();
        IReadOnlyCollection<IDose> GetDoses();
        IReadOnlyCollection<IImage> GetImages();
        IReadOnlyCollection<IRTImage> GetRTImages();
        void LoadingStart();
        void LoadingFinish();
    }
}
