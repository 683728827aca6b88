/*
 * Represents a patient identified by ID and name, counts live instances, and holds the set of data
 * objects belonging to the patient. Adds and removes run under a write lock and mark a cached copy
 * of the set as stale. GetCompleteObjects takes a read lock, refreshes that copy if needed and
 * filters it for objects whose completeness state is COMPLETE.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Threading;
using System.Linq;

namespace DM
{
	public class Patient : IPatient
	{
		static long				mInstanceCount = 0;

		public Patient(string _id, string _name)
		{
			System.Threading.Interlocked.Increment(ref mInstanceCount);
			// Assigned through the setters, but no handler can be attached yet, so no listener
			// sees these changes.
			ID = _id;
			Name = _name;
		}

		~Patient()
		{
			System.Threading.Interlocked.Decrement(ref mInstanceCount);
		}

		public static long InstanceCount { get { return mInstanceCount; } }


		// IObjectCommon
		public long? ObjectID { get; set; }

		// IPatient

		public string ID
		{
			get
			{
				return mID;
			}
			set
			{
				if (value != mID)
				{
					mID = value;
					NotifyPropertyChanged("ID");
				}
			}
		}

		public string Name
		{
			get
			{
				return mName;
			}
			set
			{
				if (value != mName)
				{
					mName = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		public DateTime? BirthDateTime
		{
			get
			{
				return mBirthDateTime;
			}

			set
			{
				if (mBirthDateTime != value)
				{
					mBirthDateTime = value;
					NotifyPropertyChanged("BirthDateTime");
				}
			}
		}

		public ICompletenessState		CompletenessStateInterface { get { return null; } }

		// IDataCommon
		public IDataSourceInfoContainer DataSourceInfoInterface { get { return null; } }
		// IDated
		// Patients do not have a creation data time in our version of reality.
		public DateTime? CreationDateTime
		{
			get
			{
				return null;
			}

			set
			{
				throw new NotImplementedException();
			}
		}

		public bool IsSame(IPatient _patient)
		{
			// Matches by value on both fields only; ObjectID, birth date and held objects are
			// ignored.
			return ((ID == _patient.ID) && (Name == _patient.Name));
		}

		public void SetKey(object _key) { Key = _key; }
		public void AddObject(IDataCommon _new_object)
		{
			mObjectsLock.EnterWriteLock();
			try
			{
				// Adding an object already held leaves the set unchanged but still marks the copy
				// as stale.
				mObjects.Add(_new_object);
				mObjectsListChanged = true;
			}
			finally
			{
				mObjectsLock.ExitWriteLock();
			}
		}
		public void RemoveObject(IDataCommon _object_to_be_removed)
		{
			mObjectsLock.EnterWriteLock();
			try
			{
				mObjects.Remove(_object_to_be_removed);
				mObjectsListChanged = true;
			}
			finally
			{
				mObjectsLock.ExitWriteLock();
			}
		}
		public IEnumerable<IObjectCommon> GetCompleteObjects()
		{
			mObjectsLock.EnterReadLock();
			try
			{
				// GetObjectsClone runs now, under the lock, but the filter runs when the caller
				// enumerates, and over the copy rather than mObjects. Objects with a null
				// CompletenessStateInterface compare unequal to COMPLETE and are left out.
				return from obj in GetObjectsClone() where obj.CompletenessStateInterface?.CompletenessState == CompletenessStateType.COMPLETE select obj as IObjectCommon;
			}
			finally
			{
				mObjectsLock.ExitReadLock();
			}
		}

		private object Key { get; set; }

		private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		private HashSet<IDataCommon> GetObjectsClone()
		{
			if (mObjectsListChanged)
			{
				// Rebuilt only after a change, so calls between changes share one copy, and later
				// adds or removes never alter a copy already handed out.
				mObjectsListClone = new HashSet<IDataCommon>(mObjects);
				mObjectsListChanged = false;
			}
			return mObjectsListClone;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private string										mName;
		private string										mID;
		private DateTime?									mBirthDateTime;

		private HashSet<IDataCommon> mObjects = new HashSet<IDataCommon>();
		private ReaderWriterLockSlim mObjectsLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
		private HashSet<IDataCommon> mObjectsListClone = new HashSet<IDataCommon>();
		private bool mObjectsListChanged = true;
	}
}
