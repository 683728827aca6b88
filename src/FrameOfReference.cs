/*
 * Holds the UID of a frame of reference plus an object ID and an opaque key, and counts live
 * instances; it has no data source, completeness state or creation time.
 */
using System;
using System.Runtime.CompilerServices;
namespace DM
{
	public class FrameOfReference : IFrameOfReference
	{
		static long		mInstanceCount = 0;

		public FrameOfReference()
		{
			System.Threading.Interlocked.Increment(ref mInstanceCount);
		}

		/// <summary>
		/// The count rises in the constructor and falls only in the finalizer, so it still includes
		/// unreachable objects until the garbage collector finalizes them.
		/// </summary>
		~FrameOfReference()
		{
			System.Threading.Interlocked.Decrement(ref mInstanceCount);
		}

		public static long InstanceCount { get { return mInstanceCount; } }

		public long? ObjectID { get; set; }

		// IDataCommon
		public IDataSourceInfoContainer DataSourceInfoInterface { get { return null; } }
		public ICompletenessState		CompletenessStateInterface { get { return null; } }

		// IDated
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

		// IFrameOfReference
		public string FrameOfReferenceUID { get; set; }

		public void SetKey(object _key) { Key = _key; }
		private object Key { get; set; }


		private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
	}
}
