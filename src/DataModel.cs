/*
 * Keeps an in-memory registry of loaded patients, plans, images, structure sets, doses, RT images,
 * series, DVHs and the source paths objects were read from, with one ReaderWriterLockSlim per
 * collection. Plans, series, structure sets, images and patients are checked for duplicates under
 * an upgradeable read lock, and the lock is upgraded to a write lock only to insert; doses and RT
 * images are appended under a write lock with no check. Added objects are subscribed to their
 * data-source events. When an object reports it has no source left, its handler unsubscribes,
 * removes it from its list and its patient, and drops its source path entry; plans go only once
 * they are STUB and unreferenced. Getters hand out cached snapshot lists that are rebuilt only
 * after a change flag is set.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.ComponentModel;
using Usuals;
using EventTools = Usuals.EventTools;

namespace DM
{
	/// <summary>
	/// Most mutations release their lock before raising an event, so event handlers can call back
	/// into the model without re-entering a held lock.
	/// </summary>
	public class DataModel : IDataModel, INotifyPropertyChanged
	{
		#region Fields

		/// <summary>
		/// Shared by all instances: the constructor increments it and the finalizer decrements it,
		/// so the count drops only after the garbage collector has finalized a model.
		/// </summary>
		private static long mInstanceCount;

		/// <summary>
		/// Optional; when null, GetOrCreatePatient's null-conditional call leaves the new patient's
		/// ObjectID null.
		/// </summary>
		Func<long> GenerateNewID;

		/// <summary>
		/// Used only by GetOrCreatePatient to build patients that are not yet registered.
		/// </summary>
		IDataFactory mDataFactory;

		#region Images
		/// <summary>
		/// Each collection below follows the same pattern: a list, its own lock, a cached read-only
		/// copy, and a flag marking the copy stale.
		/// </summary>
		private List<IImage> mImages = new List<IImage>();
		private ReaderWriterLockSlim mImagesLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		//Add for perfomance
		private IReadOnlyCollection<IImage> mImagesListClone = new List<IImage>();
		/// <summary>
		/// Starts true so the first GetImages call builds a copy; each insert or removal sets it
		/// again.
		/// </summary>
		private bool mImagesListChanged = true;

		#endregion

		#region Plans
		private List<IPlan> mPlans = new List<IPlan>();
		private ReaderWriterLockSlim mPlansLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		//Add for perfomance
		private IReadOnlyCollection<IPlan> mPlansListClone = new List<IPlan>();
		private bool mPlansListChanged = true;

		#endregion

		#region StructureSets

		private List<IStructureSet> mStructureSets = new List<IStructureSet>();
		private ReaderWriterLockSlim mStructureSetsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		//Add for perfomance
		private IReadOnlyCollection<IStructureSet> mStructureSetsListClone = new List<IStructureSet>();
		private bool mStructureSetsListChanged = true;

		#endregion

		#region Doses

		private List<IDose> mDoses = new List<IDose>();
		private ReaderWriterLockSlim mDosesLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		//Add for perfomance
		private IReadOnlyCollection<IDose> mDosesListClone = new List<IDose>();
		private bool mDosesListChanged = true;
		#endregion

		#region Series

		private List<ISeries> mSeries = new List<ISeries>();
		private ReaderWriterLockSlim mSeriesLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		//Add for perfomance
		private IReadOnlyCollection<ISeries> mSeriesListClone = new List<ISeries>();
		private bool mSeriesListChanged = true;

		#endregion

		#region Rt-img

		private List<IRTImage> mRTImages = new List<IRTImage>();
		private ReaderWriterLockSlim mRTImagesLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		//Add for perfomance
		private IReadOnlyCollection<IRTImage> mRTImagesListClone = new List<IRTImage>();
		private bool mRTImagesListChanged = true;

		#endregion

		#region Threads loading
		private ReaderWriterLockSlim mThreadsLoadingLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		/// <summary>
		/// Changed only through the ThreadsLoading setter, inside mThreadsLoadingLock.
		/// </summary>
		private int mThreadsLoading = 0;

		#endregion

		#region Patients
		/// <summary>
		/// Held weakly, so a patient no longer referenced elsewhere can be collected; its entry
		/// stays in the list but TryGetTarget fails and lookups skip it.
		/// </summary>
		private List<WeakReference<IPatient>> mWeakRefPatients = new List<WeakReference<IPatient>>();

		//Add for perfomance
		private bool mPatientsListChanged = true;
		/// <summary>
		/// Built from the live weak references by GetPatientsClone; patients collected after that
		/// stay in this copy until it is rebuilt.
		/// </summary>
		private IEnumerable<IPatient> mPatientsListClone = new List<IPatient>();

		private ReaderWriterLockSlim mPatientsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		#endregion

		#region Source paths
		/// <summary>
		/// One path maps to a set of objects; LastObjectSouceRemoved also searches it in reverse,
		/// from object to path.
		/// </summary>
		private MultiValueDictionary<string, object> mSourcesPaths = new MultiValueDictionary<string, object>();
		private ReaderWriterLockSlim mSourcePathsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
		#endregion

		#region DVH

		/// <summary>
		/// Indexed by ROI, then plan, so each ROI-plan pair holds at most one DVH; RemoveDVH drops
		/// an ROI entry once its inner dictionary is empty.
		/// </summary>
		private IDictionary<IROI, IDictionary<IPlan, IDVH>> mDVHs = new Dictionary<IROI, IDictionary<IPlan, IDVH>>();
		private ReaderWriterLockSlim mDVHsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

		#endregion

		#endregion

		public event System.EventHandler<EventTools.AddedEventArgs<IPlan>> PlanAdded;

		public event System.EventHandler<EventTools.RemovedEventArgs<IPlan>> PlanRemoved;

		public event System.EventHandler<EventTools.AddedEventArgs<IDose>> DoseAdded;

		public event System.EventHandler<EventTools.AddedEventArgs<IStructureSet>> StructureSetAdded;

		public event System.EventHandler<EventTools.RemovedEventArgs<IStructureSet>> StructureSetRemoved;

		public event System.EventHandler<EventTools.AddedEventArgs<IPatient>> PatientAdded;

		public event System.EventHandler<EventTools.AddedEventArgs<IRTImage>> RTImageAdded;

		public event System.EventHandler<EventTools.AddedEventArgs<ISeries>> SeriesAdded;

		/// <summary>
		/// Raised only for ThreadsLoading.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		public event System.EventHandler<EventTools.AddedEventArgs<IDVH>> DVHAdded;

		public event System.EventHandler<EventTools.RemovedEventArgs<IDVH>> DVHRemoved;

		public DataModel(IDataFactory _data_factory, Func<long> _generate_new_id = null)
		{
			mDataFactory = _data_factory;
			GenerateNewID = _generate_new_id;
			Interlocked.Increment(ref mInstanceCount);
		}

		/// <summary>
		/// Runs only when the garbage collector finalizes the object, so InstanceCount can stay
		/// high for a while after the model is dropped.
		/// </summary>
		~DataModel()
		{
			Interlocked.Decrement(ref mInstanceCount);
		}

		#region Properties

		public static long InstanceCount
		{
			get { return mInstanceCount; }
		}

		/// <summary>
		/// The setter runs inside mThreadsLoadingLock's write lock, so PropertyChanged handlers run
		/// with it held; because the lock forbids recursion, a handler calling LoadingStart or
		/// LoadingFinish on the same thread would throw LockRecursionException.
		/// </summary>
		public int ThreadsLoading
		{
			get { return mThreadsLoading; }
			private set
			{
				if (mThreadsLoading != value)
				{
					mThreadsLoading = value;
					NotifyPropertyChanged();
				}
			}
		}
		#endregion

		#region Public Methods

		#region DVH

		/// <summary>
		/// An existing DVH for the same ROI and plan is kept and the call does nothing: AddDVH(d1,
		/// r, p) then AddDVH(d2, r, p) leaves GetDVH(r, p) returning d1 and raises DVHAdded only
		/// once. The plan is told and the event raised only after the lock is released.
		/// </summary>
		public void AddDVH(IDVH _dvh, IROI _roi, IPlan _plan)
		{
			bool dvh_added = false;
			mDVHsLock.ExecuteWithUpgradeableReadLock(() =>
			{
				IDictionary<IPlan, IDVH> plan_dvh_container;
				if (!mDVHs.TryGetValue(_roi, out plan_dvh_container))
				{
					// Only the thread holding the upgradeable read lock may upgrade to write, so
					// the missing-ROI check and the insert cannot interleave with another AddDVH.
					mDVHsLock.ExecuteWithWriteLock(() =>
					{
						plan_dvh_container = new Dictionary<IPlan, IDVH>();
						mDVHs.Add(_roi, plan_dvh_container);
					});
				}

				if (!plan_dvh_container.ContainsKey(_plan))
				{
					mDVHsLock.ExecuteWithWriteLock(() =>
					{
						plan_dvh_container.Add(_plan, _dvh);
						dvh_added = true;
					});
				}
			});

			if (dvh_added)
			{
				_plan.AddDVH(_dvh);
				DVHAdded?.Invoke(this, new EventTools.AddedEventArgs<IDVH>(_dvh));
			}
		}

		/// <summary>
		/// Removes only when the stored DVH is the same reference as _dvh; with d1 stored,
		/// RemoveDVH(d2, r, p) leaves d1 in place and raises nothing.
		/// </summary>
		public void RemoveDVH(IDVH _dvh, IROI _roi, IPlan _plan)
		{
			IDictionary<IPlan, IDVH> plan_dvh_container;
			bool bRemoved = false;
			mDVHsLock.ExecuteWithWriteLock(() =>
			{
				IDVH existing_dvh;
				if (mDVHs.TryGetValue(_roi, out plan_dvh_container)
					&& plan_dvh_container.TryGetValue(_plan, out existing_dvh) && existing_dvh == _dvh)
				{
					bRemoved = plan_dvh_container.Remove(_plan);

					// Dropping the emptied inner dictionary keeps AddDVH's TryGetValue from
					// finding empty ROI entries.
					if (!plan_dvh_container.Any())
					{
						mDVHs.Remove(_roi);
					}
				}
			});

			if (bRemoved)
			{
				_plan.RemoveDVH(_dvh);
				DVHRemoved?.Invoke(this, new EventTools.RemovedEventArgs<IDVH>(_dvh));
			}
		}

		/// <summary>
		/// Returns null when either the ROI or the plan has no entry.
		/// </summary>
		public IDVH GetDVH(IROI _roi, IPlan _plan)
		{
			IDVH dvh = null;

			mDVHsLock.EnterReadLock();
			try
			{
				IDictionary<IPlan, IDVH> plan_dvh_container;
				if (mDVHs.TryGetValue(_roi, out plan_dvh_container))
				{
					if (!plan_dvh_container.TryGetValue(_plan, out dvh))
					{
						dvh = null;
					}
				}
			}
			finally
			{
				mDVHsLock.ExitReadLock();
			}
			return dvh;
		}

		#endregion

		#region images

		/// <summary>
		/// A duplicate is ignored. Unlike the other add methods, this one subscribes while still
		/// holding the upgradeable lock and raises no added event.
		/// </summary>
		public void AddImage(IImage _image)
		{
			mImagesLock.ExecuteWithUpgradeableReadLock(() =>
			{
				if (!mImages.Contains(_image))
				{
					mImagesLock.ExecuteWithWriteLock(() =>
					{
						mImages.Add(_image);
						mImagesListChanged = true;
					});
					_image.NoDataSource += Image_NoDataSource;
					_image.NotLastDataSourceRemoved += NotLastDataSourceRemoved;
				}
			});
		}
		#endregion

		#region patient

		/// <summary>
		///  Add patient to data model
		/// </summary>
		/// <param name="_patient"></param>
		/// <returns></returns>
		/// <remarks>
		///  if patient with specified ID and name exists then will be return exist
		///  else add/register new into data model.
		/// </remarks>
		public IPatient AddPatient(IPatient _patient)
		{
			IPatient existing_patient = null;
			bool patientAdded = false;

			mPatientsLock.ExecuteWithUpgradeableReadLock(() =>
			{
				// Matching uses exact string equality on both ID and Name, so a patient with the
				// same ID and a different name is added as a separate patient.
				existing_patient = GetPatient(_patient.ID, _patient.Name);
				if (existing_patient == null)
				{
					mPatientsLock.ExecuteWithWriteLock(() =>
					{
						mWeakRefPatients.Add(new WeakReference<IPatient>(_patient));
						existing_patient = _patient;
						patientAdded = true;
						mPatientsListChanged = true;
					});
				}
			});

			// The event carries the newly stored instance and is raised outside the lock.
			if (patientAdded)
			{
				PatientAdded?.Invoke(this, new EventTools.AddedEventArgs<IPatient>(existing_patient));
			}

			return existing_patient;
		}
		#endregion

		#region Plans

		public void AddPlan(IPlan _plan)
		{
			bool plan_added = false;
			mPlansLock.ExecuteWithUpgradeableReadLock(() =>
			{
				if (!mPlans.Contains(_plan))
				{
					mPlansLock.ExecuteWithWriteLock(() =>
					{
						mPlans.Add(_plan);
						plan_added = true;
						mPlansListChanged = true;
					});
				}
			});

			if (plan_added)
			{
				// The plan's own events are subscribed only after PlanAdded handlers have run.
				PlanAdded?.Invoke(this, new EventTools.AddedEventArgs<IPlan>(_plan));
				PlanEventsRegistration(_plan);
			}
		}
		#endregion

		#region Series

		public void AddSeries(ISeries _series)
		{
			bool series_added = false;
			mSeriesLock.ExecuteWithUpgradeableReadLock(() =>
			{
				if (!mSeries.Contains(_series))
				{
					// Subscribed before insertion; any PropertyChanged from this interface later
					// removes the series (see Series_CompletenessStateInterface_PropertyChanged).
					_series.CompletenessStateInterface.PropertyChanged += Series_CompletenessStateInterface_PropertyChanged;
					mSeriesLock.ExecuteWithWriteLock(() =>
					{
						mSeries.Add(_series);
						series_added = true;
						mSeriesListChanged = true;
					});
				}
			});

			if (series_added)
			{
				SeriesAdded?.Invoke(this, new EventTools.AddedEventArgs<ISeries>(_series));
			}
		}
		#endregion

		#region StructureSets

		public void AddStructureSet(IStructureSet _structure_set)
		{
			bool structure_set_added = false;
			mStructureSetsLock.ExecuteWithUpgradeableReadLock(() =>
			{
				if (!mStructureSets.Contains(_structure_set))
				{
					mStructureSetsLock.ExecuteWithWriteLock(() =>
					{
						mStructureSets.Add(_structure_set);
					});

					structure_set_added = true;
					mStructureSetsListChanged = true;
				}
			});

			if (structure_set_added)
			{
				// Subscriptions and the event happen only after the lock is released, and only for
				// a set not already present.
				_structure_set.NoDataSource += StructureSet_NoDataSource;
				_structure_set.NotLastDataSourceRemoved += NotLastDataSourceRemoved;
				StructureSetAdded?.Invoke(this, new EventTools.AddedEventArgs<IStructureSet>(_structure_set));
			}

		}
		#endregion

		#region Doses

		/// <summary>
		/// There is no duplicate check, so adding the same dose twice stores it twice, subscribes
		/// its handlers twice and raises DoseAdded twice.
		/// </summary>
		public void AddDose(IDose _dose)
		{
			mDosesLock.ExecuteWithWriteLock(() =>
			{
				_dose.NoDataSource += Dose_NoDataSource;
				_dose.NotLastDataSourceRemoved += NotLastDataSourceRemoved;
				mDoses.Add(_dose);
				mDosesListChanged = true;
			});

			DoseAdded?.Invoke(this, new EventTools.AddedEventArgs<IDose>(_dose));
		}
		#endregion

		#region RTImage

		/// <summary>
		/// Same as AddDose: there is no duplicate check, and the RT image's handlers are subscribed
		/// inside the write lock.
		/// </summary>
		public void AddRTImage(IRTImage _rt_image)
		{
			mRTImagesLock.ExecuteWithWriteLock(() =>
		   {
			   _rt_image.NoDataSource += RTImage_NoDataSource;
			   _rt_image.NotLastDataSourceRemoved += NotLastDataSourceRemoved;
			   mRTImages.Add(_rt_image);
			   mRTImagesListChanged = true;
		   });

			RTImageAdded?.Invoke(this, new EventTools.AddedEventArgs<IRTImage>(_rt_image));
		}
		#endregion

		#region Source path

		/// <summary>
		/// A path can collect several objects, and one object can be registered under several
		/// paths.
		/// </summary>
		public void AddSourceObject(string _path, object _obj)
		{
			mSourcePathsLock.ExecuteWithWriteLock(() =>
		   {
			   mSourcesPaths.Add(_path, _obj);
		   });
		}

		/// <summary>
		/// Drops every object registered under the path; an unknown path does nothing.
		/// </summary>
		public void RemoveSourcePath(string _path)
		{
			mSourcePathsLock.ExecuteWithWriteLock(() =>
		   {
			   HashSet<object> objects;
			   if (mSourcesPaths.TryGetValue(_path, out objects))
			   {
				   mSourcesPaths.Remove(_path);
			   }
		   });
		}

		public HashSet<object> GetSourceObjects(string _path)
		{
			HashSet<object> sourcePaths = null;
			mSourcePathsLock.ExecuteWithReadLock(() =>
			{
				sourcePaths = mSourcesPaths.GetValues(_path);
			});

			return sourcePaths;
		}


		/// <summary>
		/// Matches by plain string prefix, so "C:\data" also matches "C:\data2\x" as well as
		/// "C:\data\x". Returns null rather than an empty set when nothing matches.
		/// </summary>
		public HashSet<object> GetSourceObjectsUnderLocation(string _folder_path)
		{
			HashSet<object> src_objs = new HashSet<object>();
			mSourcePathsLock.ExecuteWithReadLock(() =>
			{
				foreach (var src_pair in mSourcesPaths)
				{
					if (src_pair.Key.Contains(_folder_path) && src_pair.Key.IndexOf(_folder_path) == 0)
					{
						foreach (var src_obj in src_pair.Value)
						{
							src_objs.Add(src_obj);
						}
					}
				}
			});

			if (src_objs.Count() == 0) return null;
			return src_objs;
		}

		#endregion

		#region GetDataObjects

		public IEnumerable<IPatient> GetPatients()
		{
			// The read lock is held while GetPatientsClone may rebuild the snapshot; until the
			// next change, every caller receives the same list instance.
			mPatientsLock.EnterReadLock();
			try
			{
				return GetPatientsClone();
			}
			finally
			{
				mPatientsLock.ExitReadLock();
			}
		}

		public IPatient GetOrCreatePatient(string _id, string _name, out bool _created)
		{
			// Trailing NUL characters are stripped so that "AB\0\0" and "AB" find the same
			// patient.
			_id = _id?.TrimEnd('\0');
			_name = _name?.TrimEnd('\0');
			IPatient patient = GetPatient(_id, _name);
			_created = false;
			if (patient == null)
			{
				patient = mDataFactory.CreatePatient(_id, _name);
				patient.ObjectID = GenerateNewID?.Invoke();
				// AddPatient checks again under its lock and may return a patient registered by
				// another thread in the meantime; _created is still set to true in that case.
				patient = AddPatient(patient);
				_created = true;
			}
			return patient;
		}

		/// <summary>
		/// The getters below return the same cached snapshot until the next insert or removal, so
		/// later changes do not show up in a snapshot already returned.
		/// </summary>
		public IReadOnlyCollection<IPlan> GetPlans()
		{
			mPlansLock.EnterReadLock();
			try
			{
				return GetPlansClone();
			}
			finally
			{
				mPlansLock.ExitReadLock();
			}
		}

		public IReadOnlyCollection<ISeries> GetSeries()
		{
			mSeriesLock.EnterReadLock();
			try
			{
				return GetSeriesClone();
			}
			finally
			{
				mSeriesLock.ExitReadLock();
			}
		}

		public IReadOnlyCollection<IStructureSet> GetStructureSets()
		{
			mStructureSetsLock.EnterReadLock();
			try
			{
				return GetStructureSetsClone();
			}
			finally
			{
				mStructureSetsLock.ExitReadLock();
			}
		}

		public IReadOnlyCollection<IDose> GetDoses()
		{
			mDosesLock.EnterReadLock();
			try
			{
				return GetDosesClone();
			}
			finally
			{
				mDosesLock.ExitReadLock();
			}
		}

		public IReadOnlyCollection<IImage> GetImages()
		{
			mImagesLock.EnterReadLock();
			try
			{
				return GetImagesClone();
			}
			finally
			{
				mImagesLock.ExitReadLock();
			}
		}

		public IReadOnlyCollection<IRTImage> GetRTImages()
		{
			mRTImagesLock.EnterReadLock();
			try
			{
				return GetRTImagesClone();
			}
			finally
			{
				mRTImagesLock.ExitReadLock();
			}
		}

		#endregion

		#region T-load
		/// <summary>
		/// Calls must be paired with LoadingFinish; the counter has no lower bound, so an extra
		/// finish makes it negative.
		/// </summary>
		public void LoadingStart()
		{
			mThreadsLoadingLock.ExecuteWithWriteLock(() =>
			{
				++ThreadsLoading;
			});
		}

		public void LoadingFinish()
		{
			mThreadsLoadingLock.ExecuteWithWriteLock(() =>
			{
				--ThreadsLoading;
			});
		}

		#endregion

		#endregion

		#region Private
		/// <summary>
		/// CallerMemberName fills in "ThreadsLoading" when the setter calls this method.
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Unsubscribing first means that a second NoDataSource from the same object does not reach
		/// this handler. The patient is updated while the list lock is held, and the source path
		/// entry is dropped afterwards.
		/// </summary>
		private void RTImage_NoDataSource(object sender, EventTools.RemovedEventArgs<IDataCommon> e)
		{
			IRTImage rtimage = sender as IRTImage;
			if (rtimage == null) return;

			rtimage.NoDataSource -= RTImage_NoDataSource;
			rtimage.NotLastDataSourceRemoved -= NotLastDataSourceRemoved;

			mRTImagesLock.ExecuteWithWriteLock(() =>
			{
				mRTImages.Remove(rtimage);
				rtimage.Patient.RemoveObject(rtimage);
				mRTImagesListChanged = true;
			});
			LastObjectSouceRemoved(sender);
		}

		private void Dose_NoDataSource(object sender, EventTools.RemovedEventArgs<IDataCommon> e)
		{
			IDose dose = sender as IDose;
			if (dose == null) return;
			dose.NoDataSource -= Dose_NoDataSource;
			dose.NotLastDataSourceRemoved -= NotLastDataSourceRemoved;

			mDosesLock.ExecuteWithWriteLock(() =>
			{
				mDoses.Remove(dose);
				dose.Patient.RemoveObject(dose);
				mDosesListChanged = true;
			});
			LastObjectSouceRemoved(sender);
		}

		private void StructureSet_NoDataSource(object sender, EventTools.RemovedEventArgs<IDataCommon> e)
		{
			IStructureSet structure_set = sender as IStructureSet;
			if (structure_set == null) return;
			structure_set.NoDataSource -= StructureSet_NoDataSource;
			structure_set.NotLastDataSourceRemoved -= NotLastDataSourceRemoved;

			bool bSSetRemoved = false;
			mStructureSetsLock.ExecuteWithWriteLock(() =>
			{
				bSSetRemoved = mStructureSets.Remove(structure_set);
				structure_set.Patient.RemoveObject(structure_set);
				mStructureSetsListChanged = true;
			});

			// StructureSetRemoved fires only if the set was actually in the list, though it is
			// removed from its patient either way.
			if (bSSetRemoved)
			{
				StructureSetRemoved?.Invoke(this, new EventTools.RemovedEventArgs<IStructureSet>(structure_set));
			}
			LastObjectSouceRemoved(sender);
		}

		private void Plan_NoDataSource(object sender, EventTools.RemovedEventArgs<IDataCommon> e)
		{
			IPlan plan = sender as IPlan;
			if (plan == null) return;

			// RTImageRemoved and DoseRemoved stay subscribed here, so a plan that is kept can
			// still be removed later when its last RT image or dose goes; RemovePlan unsubscribes
			// everything, and removing handlers that are already gone does nothing.
			plan.NoDataSource -= Plan_NoDataSource;
			plan.NotLastDataSourceRemoved -= NotLastDataSourceRemoved;
			plan.PropertyChanged -= Plan_PropertyChanged;
			if (!plan.HasReferencesToObjects && plan.CompletenessStateInterface.CompletenessState == CompletenessStateType.STUB)
			{
				RemovePlan(plan);
			}

			LastObjectSouceRemoved(sender);
		}

		private void Image_NoDataSource(object sender, EventTools.RemovedEventArgs<IDataCommon> e)
		{
			IImage image = sender as IImage;
			if (image == null) return;
			image.NoDataSource -= Image_NoDataSource;
			image.NotLastDataSourceRemoved -= NotLastDataSourceRemoved;

			RemoveImage(image);
			LastObjectSouceRemoved(sender);
		}

		/// <summary>
		/// Removing an RT image can leave a STUB plan with no references; such a plan is then
		/// removed.
		/// </summary>
		private void RTImageRemoved(object sender, EventTools.RemovedEventArgs<IRTImage> e)
		{
			IPlan plan = sender as IPlan;
			if (plan == null) return;
			if (IsStubEmptyPlan(plan))
			{
				RemovePlan(plan);
			}
		}

		private void DoseRemoved(object sender, EventTools.RemovedEventArgs<IDose> e)
		{
			IPlan plan = sender as IPlan;
			if (plan == null) return;
			if (IsStubEmptyPlan(plan))
			{
				RemovePlan(plan);
			}
		}

		/// <summary>
		/// This is the same removal test that Plan_NoDataSource and Plan_PropertyChanged write
		/// inline.
		/// </summary>
		private bool IsStubEmptyPlan(IPlan _plan)
		{
			return (_plan.CompletenessStateInterface.CompletenessState == CompletenessStateType.STUB)
				&& !_plan.HasReferencesToObjects;
		}

		private void PlanEventsRegistration(IPlan _plan, bool _register = true)
		{
			if (_register)
			{
				_plan.NoDataSource += Plan_NoDataSource;
				_plan.PropertyChanged += Plan_PropertyChanged;
				_plan.NotLastDataSourceRemoved += NotLastDataSourceRemoved;
				_plan.RTImageRemoved += RTImageRemoved;
				_plan.DoseRemoved += DoseRemoved;
			}
			else
			{
				_plan.NoDataSource -= Plan_NoDataSource;
				_plan.PropertyChanged -= Plan_PropertyChanged;
				_plan.NotLastDataSourceRemoved -= NotLastDataSourceRemoved;
				_plan.RTImageRemoved -= RTImageRemoved;
				_plan.DoseRemoved -= DoseRemoved;
			}
		}

		/// <summary>
		/// Removes the whole entry for the path TryGetKey reports, which also drops any other
		/// objects registered under that path.
		/// </summary>
		private void LastObjectSouceRemoved(object _object)
		{
			string src = string.Empty;
			mSourcePathsLock.ExecuteWithWriteLock(() =>
			{
				if (mSourcesPaths.TryGetKey(_object, out src))
				{
					mSourcesPaths.Remove(src);
				}
			});
		}

		/// <summary>
		/// Raises no event; the image is removed from its patient even if it was not in the list.
		/// </summary>
		private void RemoveImage(IImage _image)
		{
			mImagesLock.ExecuteWithWriteLock(() =>
			{
				mImages.Remove(_image);
				_image.Patient.RemoveObject(_image);
				mImagesListChanged = true;
			});
		}

		/// <summary>
		/// Several triggers can reach this method for the same plan; bRemoved makes sure the
		/// StructureSet reset, the unsubscription and PlanRemoved happen only once.
		/// </summary>
		private void RemovePlan(IPlan _plan)
		{
			bool bRemoved = false;
			mPlansLock.ExecuteWithWriteLock(() =>
			{
				bRemoved = mPlans.Remove(_plan);
				_plan.Patient.RemoveObject(_plan);
				mPlansListChanged = true;
			});

			if (bRemoved)
			{
				// A linked structure set is detached only if it is a STUB; a complete structure
				// set stays linked.
				if (_plan?.StructureSet?.CompletenessStateInterface.CompletenessState == CompletenessStateType.STUB)
				{
					_plan.StructureSet = null;
				}
				PlanEventsRegistration(_plan, false);
				PlanRemoved?.Invoke(this, new EventTools.RemovedEventArgs<IPlan>(_plan));
			}
		}

		private void Plan_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			IPlan plan = sender as IPlan;
			if (plan == null) return;
			// Reacts only to HasReferencesToObjects changes; other plan property changes are
			// ignored.
			if (e.PropertyName == nameof(IPlan.HasReferencesToObjects))
			{
				if (!plan.HasReferencesToObjects && plan.CompletenessStateInterface.CompletenessState == CompletenessStateType.STUB)
				{
					RemovePlan(plan);
				}
			}
		}

		/// <summary>
		/// When one of several sources of an object goes away, that source's path entry is removed
		/// while the object itself stays registered.
		/// </summary>
		private void NotLastDataSourceRemoved(object sender, EventTools.RemovedEventArgs<IDataSourceInfo> e)
		{
			IDataSourceInfo dsource_info = e.ObjectRemoved;
			if (dsource_info == null) return;

			RemoveSourcePath(dsource_info.Source);
		}

		/// <summary>
		/// Any property change on the interface removes the series, whatever its value; no event is
		/// raised and the handler stays subscribed.
		/// </summary>
		void Series_CompletenessStateInterface_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			mSeriesLock.ExecuteWithWriteLock(() =>
			{
				foreach (var series in mSeries)
				{
					if (series.CompletenessStateInterface == sender)
					{
						mSeries.Remove(series);
						mSeriesListChanged = true;
						// Leaving the loop right after Remove is required, because the next
						// MoveNext on a modified List throws InvalidOperationException.
						break;
					}
				}
			});
		}

		private IPatient GetPatient(string _id, string _name)
		{
			IPatient patient = null;
			mPatientsLock.ExecuteWithReadLock(() =>
			{
				IPatient pat = null;
				// The Select reuses pat from the Where on the same element, which works because
				// LINQ to Objects runs Select on each element right after it passes Where. Entries
				// whose targets were collected fail TryGetTarget and are skipped.
				patient = mWeakRefPatients.Where(weak_ref_pat => weak_ref_pat.TryGetTarget(out pat) && pat.ID == _id && pat.Name == _name)
					.Select(weak_ref_pat => pat).FirstOrDefault();
			});

			return patient;
		}

		/// <summary>
		/// Skip and Take run lazily after the lock is released, over the snapshot list; a _start
		/// past the end gives an empty sequence.
		/// </summary>
		public IEnumerable<IPatient> GetPatientsRange(int _start, int _count)
		{
			IEnumerable<IPatient> patient_list = null;
			mPatientsLock.ExecuteWithReadLock(() =>
			{
				patient_list = GetPatientsClone().Skip(_start).Take(_count);
			});
			return patient_list;
		}

		/// <summary>
		/// Wraps an in-memory query with AsQueryable, relying on the same captured variable shared
		/// by Where and Select as GetPatient.
		/// </summary>
		private IQueryable<IPatient> Patients
		{
			get
			{
				IPatient pat = null;
				return mWeakRefPatients.Where(weak_ref_pat => weak_ref_pat.TryGetTarget(out pat))
				.Select(weak_ref_pat => pat).AsQueryable();
			}
		}
		#endregion

		/// <summary>
		/// Callers hold mPatientsLock; the rebuild copies only the patients still alive at that
		/// moment.
		/// </summary>
		private IEnumerable<IPatient> GetPatientsClone()
		{
			if (mPatientsListChanged)
			{
				mPatientsListClone = Patients.ToList();
				mPatientsListChanged = false;
			}
			return mPatientsListClone;
		}

		/// <summary>
		/// The same copy-on-change cache as the other Clone methods: rebuilt only after a change
		/// flag is set, otherwise the previous instance is returned.
		/// </summary>
		private IReadOnlyCollection<IPlan> GetPlansClone()
		{
			if (mPlansListChanged)
			{
				mPlansListClone = new List<IPlan>(mPlans);
				mPlansListChanged = false;
			}
			return mPlansListClone;
		}

		private IReadOnlyCollection<IDose> GetDosesClone()
		{
			if (mDosesListChanged)
			{
				mDosesListClone = new List<IDose>(mDoses);
				mDosesListChanged = false;
			}
			return mDosesListClone;
		}

		private IReadOnlyCollection<IRTImage> GetRTImagesClone()
		{
			if (mRTImagesListChanged)
			{
				mRTImagesListClone = new List<IRTImage>(mRTImages);
				mRTImagesListChanged = false;
			}
			return mRTImagesListClone;
		}

		private IReadOnlyCollection<IImage> GetImagesClone()
		{
			if (mImagesListChanged)
			{
				mImagesListClone = new List<IImage>(mImages);
				mImagesListChanged = false;
			}
			return mImagesListClone;
		}

		private IReadOnlyCollection<IStructureSet> GetStructureSetsClone()
		{
			if (mStructureSetsListChanged)
			{
				mStructureSetsListClone = new List<IStructureSet>(mStructureSets);
				mStructureSetsListChanged = false;
			}
			return mStructureSetsListClone;
		}

		private IReadOnlyCollection<ISeries> GetSeriesClone()
		{
			if (mSeriesListChanged)
			{
				mSeriesListClone = new List<ISeries>(mSeries);
				mSeriesListChanged = false;
			}
			return mSeriesListClone;
		}

	}
}
