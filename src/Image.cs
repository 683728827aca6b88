/*
 * Models one image slice: grid size, pixel spacing, orientation, position, slice data and links to
 * patient, series and frame of reference. Every setter raises PropertyChanged only when the value
 * actually changes. The image owns a data-source container and a completeness state. Once
 * RegisterSourceNotification has been called, it marks itself a stub and raises NoDataSource when
 * the last source is removed; for any other removal it forwards a non-null removed source through
 * NotLastDataSourceRemoved.
 */
using System;
using System.Runtime.CompilerServices;
using BaseMath;
using Usuals.EventTools;
using System.ComponentModel;
using MathNet.Spatial.Euclidean;

namespace DM
{
	public class Image: IImage
	{
		static long				mInstanceCount = 0;

		public Image()
		{
			System.Threading.Interlocked.Increment(ref mInstanceCount);
		}

		/// <summary>
		/// As in the other counted types, the decrement runs in the finalizer, so InstanceCount
		/// lags behind reachability.
		/// </summary>
		~Image()
		{
			System.Threading.Interlocked.Decrement(ref mInstanceCount);
		}

		public static long InstanceCount { get { return mInstanceCount; } }


		// IObjectCommon
		public long? ObjectID { get; set; }



		// IDataCommon
		public ICompletenessState			CompletenessStateInterface { get { return mCompletenessState; } }
		public IDataSourceInfoContainer		DataSourceInfoInterface { get { return mDataSourceInfoContainer; } }

		/// <summary>
		/// Assigned once with the image and never replaced, so handlers registered on it stay
		/// attached to the same container for the image's lifetime.
		/// </summary>
		private DataSourceInfoContainer		mDataSourceInfoContainer = new DataSourceInfoContainer();
		private DataCompletenessState		mCompletenessState = new DataCompletenessState();

		// IImage

		public int Colums
		{
			get
			{
				return mColums;
			}

			set
			{
				if (value != mColums)
				{
					mColums = value;
					// The name is passed as a literal, so it must stay in step with the property
					// name, including the spelling Colums, or listeners will not match it.
					NotifyPropertyChanged("Colums");
				}
			}
		}

		public IFrameOfReference FOR
		{
			get
			{
				return mFrameOfReference;
			}

			set
			{
				// Interface references compare by identity, so a different frame object with the
				// same UID still counts as a change.
				if (mFrameOfReference != value)
				{
					mFrameOfReference = value;
					NotifyPropertyChanged("FOR");
				}
			}
		}

		public string Modality
		{
			get
			{
				return mModality;
			}

			set
			{
				if (value != mModality)
				{
					mModality = value;
					NotifyPropertyChanged("Modality");
				}
			}
		}

		public IPatient Patient
		{
			get
			{
				return mPatient;
			}

			set
			{
				if (value != mPatient)
				{
					mPatient = value;
					NotifyPropertyChanged("Patient");
				}
			}
		}

		public int Rows
		{
			get
			{
				return mRows;
			}

			set
			{
				if (value != mRows)
				{
					mRows = value;
					NotifyPropertyChanged("Rows");
				}
			}
		}

		public ISeries Series
		{
			get
			{
				return mSeries;
			}

			set
			{
				if (value != mSeries)
				{
					mSeries = value;
					NotifyPropertyChanged("Series");
				}
			}
		}

		public double PixelSpacingRow
		{
			get
			{
				return mPixelSpacingRow;
			}

			set
			{
				if (value != mPixelSpacingRow)
				{
					mPixelSpacingRow = value;
					NotifyPropertyChanged("PixelSpacingRow");
				}
			}
		}

		public double PixelSpacingColumn
		{
			get
			{
				return mPixelSpacingColumn;
			}

			set
			{
				if (value != mPixelSpacingColumn)
				{
					mPixelSpacingColumn = value;
					NotifyPropertyChanged("PixelSpacingColumn");
				}
			}
		}

		public double? SliceThickness
		{
			get
			{
				return mSliceThickness;
			}

			set
			{
				// The nullable comparison treats null as equal to null and unequal to any number,
				// so going from 2.5 to null raises an event.
				if (value != mSliceThickness)
				{
					mSliceThickness = value;
					NotifyPropertyChanged("SliceThickness");
				}
			}
		}

		public double? SliceLocation
		{
			get
			{
				return mSliceLocation;
			}

			set
			{
				if(value != mSliceLocation)
				{
					mSliceLocation = value;
					NotifyPropertyChanged("SliceLocation");
				}
			}
		}

		public UnitVector3D OrientationColumn
		{
			get
			{
				return mOrientationColumn;
			}

			set
			{
				// The MathNet structs compare by component values, so assigning an equal vector
				// raises nothing.
				if (value != mOrientationColumn)
				{
					mOrientationColumn = value;
					NotifyPropertyChanged("OrientationColumn");
				}
			}
		}

		public UnitVector3D OrientationRow
		{
			get
			{
				return mOrientationRow;
			}

			set
			{
				if (mOrientationRow != value)
				{
					mOrientationRow = value;
					NotifyPropertyChanged("OrientationRow");
				}
			}
		}

		public Point3D Position
		{
			get
			{
				return mPosition;
			}

			set
			{
				if (value != mPosition)
				{
					mPosition = value;
					NotifyPropertyChanged("Position");
				}
			}
		}

		// IDated
		public DateTime? CreationDateTime
		{
			get
			{
				return mCreationDateTime;
			}

			set
			{
				if (mCreationDateTime != value)
				{
					mCreationDateTime = value;
					NotifyPropertyChanged("CreationDateTime");
				}
			}
		}

		#region Notifications
		public void RegisterSourceNotification()
		{
			// The check makes repeated calls harmless: each handler is attached at most once, so a
			// removal is not reported twice.
			if (!DataSourceInfoInterface.IsLastSourceRemovedRegistered(LastSourceInfo_Removed))
				DataSourceInfoInterface.LastSourceRemoved += LastSourceInfo_Removed;

			if (!DataSourceInfoInterface.IsNotLastSourceRemovedRegistered(NotLastSourceRemoved))
				DataSourceInfoInterface.NotLastSourceRemoved += NotLastSourceRemoved;
		}
		#endregion

		#region Key
		public void SetKey(object _key) { Key = _key; }
		private object Key { get; set; }
		#endregion

		private double		mPixelSpacingColumn;
		private double		mPixelSpacingRow;
		private UnitVector3D	mOrientationRow;
		private UnitVector3D	mOrientationColumn;
		private Point3D		mPosition;
		private IFrameOfReference	mFrameOfReference;
		private int			mColums;
		private string		mModality;
		private IPatient	mPatient;
		private int			mRows;
		private ISeries		mSeries;
		private double?		mSliceThickness;
		private double?		mSliceLocation;

		private DateTime?	mCreationDateTime;

		private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public					event EventHandler<RemovedEventArgs<IDataCommon>>		NoDataSource;
		public					event EventHandler<RemovedEventArgs<IDataSourceInfo>>	NotLastDataSourceRemoved;


		private void LastSourceInfo_Removed(object sender, RemovedEventArgs<IDataSourceInfo> e)
		{
			// The state is set to STUB before listeners are told, so NoDataSource handlers already
			// see the image as a stub.
			CompletenessStateInterface.CompletenessState = CompletenessStateType.STUB;

			// After this, further removals on the container are not handled until
			// RegisterSourceNotification is called again.
			UnRegisterSourceNotification();

			NoDataSource?.Invoke(this, new RemovedEventArgs<IDataCommon>(this));
		}
		private void UnRegisterSourceNotification()
		{
			DataSourceInfoInterface.LastSourceRemoved -= LastSourceInfo_Removed;
			DataSourceInfoInterface.NotLastSourceRemoved -= NotLastSourceRemoved;
		}
		private void NotLastSourceRemoved(object sender, RemovedEventArgs<IDataSourceInfo> e )
		{
			IDataSourceInfo source = e.ObjectRemoved;
			// A removal without a source object is dropped rather than forwarded.
			if (source == null)
				return;

			NotLastDataSourceRemoved?.Invoke(this, new RemovedEventArgs<IDataSourceInfo>(source));
		}
	}
}
