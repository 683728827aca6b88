/*
 * Implements IDataModel as an empty model that stores nothing. Every event has empty add and
 * remove accessors, so subscriptions are discarded and nothing is ever raised. Every Add, Remove
 * and loading method does nothing, and every getter returns a new empty collection, null or zero.
 * Patient lookup is the one working path: GetPatient and GetOrCreatePatient create a fresh patient
 * through the supplied IDataFactory on each call.
 */
using System;
using System.Collections.Generic;
using Usuals.EventTools;
using System.ComponentModel;

namespace DM
{
  public class EmptyDataModel : IDataModel
  {
    #region -- Construction/Destruction --
    public EmptyDataModel(IDataFactory _data_factory, Func<long> _generate_new_id = null)
    {
      mDataFactory = _data_factory;
      mWeakRefPatients = new List<WeakReference<IPatient>>();
    }
    #endregion

    #region IDataModel
    #region -- Events --
    /// <summary>
    /// With empty accessors, "+=" compiles and runs but the handler is dropped, so callers
    /// subscribe the same way as with any IDataModel.
    /// </summary>
    public event EventHandler<AddedEventArgs<IDose>> DoseAdded {add{} remove{} }
    public event EventHandler<AddedEventArgs<IPatient>> PatientAdded { add { } remove{} }
    public event EventHandler<AddedEventArgs<IPlan>> PlanAdded { add { } remove{} }
    public event EventHandler<RemovedEventArgs<IPlan>> PlanRemoved { add { } remove{} }
    public event PropertyChangedEventHandler PropertyChanged { add { } remove{} }
    public event EventHandler<AddedEventArgs<IRTImage>> RTImageAdded { add { } remove{} }
    public event EventHandler<AddedEventArgs<ISeries>> SeriesAdded { add { } remove{} }
    public event EventHandler<AddedEventArgs<IStructureSet>> StructureSetAdded { add { } remove{} }
    public event EventHandler<RemovedEventArgs<IStructureSet>> StructureSetRemoved { add { } remove{} }
    public event EventHandler<AddedEventArgs<IDVH>> DVHAdded { add { } remove { } }
    public event EventHandler<RemovedEventArgs<IDVH>> DVHRemoved { add { } remove { } }

    #endregion Events

    #region -- Properties --
    /// <summary>
    /// No loading runs in this model, so zero threads are reported.
    /// </summary>
    public int ThreadsLoading
    {
      get { return 0; }
    }
    #endregion Properties

    #region -- Methods --
    #region -- AddNew --
    public void AddDose(IDose _dose)
    {
    }

    public void AddImage(IImage _image)
    {
    }

    public void AddPlan(IPlan _plan)
    {
    }

    public void AddRTImage(IRTImage _rt_image)
    {
    }

    public void AddSeries(ISeries _series)
    {
    }

    public void AddSourceObject(string _path, object _obj)
    {
    }

    public void AddStructureSet(IStructureSet _structure_set)
    {
    }

    public IReadOnlyCollection<IDose> GetDoses()
    {
      // Returns a new list on each call, so a caller that changes a result through a cast cannot
      // affect later results.
      return new List<IDose>();
    }

    public IReadOnlyCollection<IImage> GetImages()
    {
      return new List<IImage>();
    }
    public IPatient GetOrCreatePatient(string _id, string _name, out bool _created)
    {
      // Nothing is cached, so every lookup counts as a creation and returns a new object, even for
      // an id that was asked for before.
      _created = true;
      return GetPatient(_id, _name);
    }

    public IPatient GetPatient(string _id, string _name)
    {
      // Two calls with the same id and name give two separate patient objects, which are not
      // reference-equal.
      return mDataFactory.CreatePatient(_id, _name);
    }

    public IEnumerable<IPatient> GetPatients()
    {
      return new List<IPatient>();
    }
    public IReadOnlyCollection<IPlan> GetPlans()
    {
      return new List<IPlan>();
    }

    public IReadOnlyCollection<IRTImage> GetRTImages()
    {
      return new List<IRTImage>();
    }

    public IReadOnlyCollection<ISeries> GetSeries()
    {
      return new List<ISeries>();
    }

    public HashSet<object> GetSourceObjects(string _path)
    {
      // Like the collection getters, this returns a new empty set on each call, whatever path is
      // given.
      return new HashSet<object>();
    }


    public HashSet<object> GetSourceObjectsUnderLocation(string _folder_path)
    {
      return new HashSet<object>();
    }

    public IReadOnlyCollection<IStructureSet> GetStructureSets()
    {
      return new List<IStructureSet>();
    }

    public void LoadingFinish()
    {
    }

    public void LoadingStart()
    {
    }
    public void RemoveSourcePath(string _path)
    {
    }
    #endregion AddNew

    #region -- Obsolete--
    [Obsolete()]
    public IPatient AddPatient(IPatient _patient)
    {
      // Returns null rather than the given patient, so callers get no object back.
      return null;
    }

    [Obsolete()]
    public IEnumerable<IPatient> GetPatientsRange(int _start, int _count)
    {
      return new List<IPatient>();
    }
    
    public void AddDVH(IDVH _dvh, IROI _roi, IPlan _plan)
    {
    }

    public void RemoveDVH(IDVH _dvh, IROI _roi, IPlan _plan)
    {
    }

    public IDVH GetDVH(IROI _roi, IPlan _plan)
    {
      // No histograms are kept, so every lookup returns null.
      return null;
    }
    #endregion Obsolete
    #endregion Methods
    #endregion IDataModel 

    private object AddPatientLock = new object();
    private IDataFactory mDataFactory;
    private List<WeakReference<IPatient>> mWeakRefPatients;
  }
}
