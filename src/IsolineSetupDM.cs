/*
 * Keeps an observable list of isolines and a separately held live isoline. It subscribes to
 * PropertyChanged on each isoline added to the list and unsubscribes on removal. When an isoline's
 * Value changes, it moves that isoline to the end of the list. Readers get a read-only observable
 * view that mirrors every change.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace DM
{
	public class IsolineSetupDM : IIsolineSetupDM, INotifyPropertyChanged
	{
		public IsolineSetupDM()
		{
			mIsolines.CollectionChanged += Isolines_CollectionChanged;
		}

		public int Count
		{
			get
			{
				return mIsolines.Count;
			}
		}

		public ReadOnlyObservableCollection<IIsolineDM> IsolinesList
		{
			get
			{
				// Built on first use and then kept; as a wrapper over mIsolines it sees every
				// later add, remove and move.
				if (mROIsolines == null)
				{
					mROIsolines = new ReadOnlyObservableCollection<IIsolineDM>(mIsolines);
				}
				return mROIsolines;
			}
		}

		public IIsolineDM LiveIsoline
		{
			get
			{
				return mLiveIsoline;
			}

			set
			{
				// Compared by reference, and the live isoline need not be in the list.
				if(mLiveIsoline != value)
				{
					mLiveIsoline = value;
					NotifyPropertyChanged("LiveIsoline");
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public void AddIsoline(IIsolineDM _isoline)
		{
			mIsolines.Add(_isoline);
		}

		public void ClearAllIsolines()
		{
			// Clear raises Reset without the old items, so they are unhooked here.
			foreach (IIsolineDM isoline in mIsolines)
				isoline.PropertyChanged -= Item_PropertyChanged;
			mIsolines.Clear();
		}

		public bool RemoveIsoline(IIsolineDM _isoline)
		{
			return mIsolines.Remove(_isoline);
		}

		private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private bool Contains(IIsolineDM _isoline)
		{
			return mIsolines.Where(isoline_dm => isoline_dm.Value == _isoline.Value).Any();
		}

		private void Isolines_CollectionChanged(object _sender, NotifyCollectionChangedEventArgs _e)
		{
			if((_sender as System.Collections.Generic.ICollection<IIsolineDM>) != null)
				switch(_e.Action)
				{
					case NotifyCollectionChangedAction.Add:
						foreach (object item in _e.NewItems)
							(item as IIsolineDM).PropertyChanged += Item_PropertyChanged;
						break;

					case NotifyCollectionChangedAction.Remove:
						foreach (object item in _e.OldItems)
							(item as IIsolineDM).PropertyChanged -= Item_PropertyChanged;
						break;
				}
		}

		private void Item_PropertyChanged(object _sender, PropertyChangedEventArgs _e)
		{
			if(_sender as IIsolineDM != null)
			{
				IIsolineDM item = _sender as IIsolineDM;
				switch(_e.PropertyName)
				{
					case "Value":
						// Removing first raises a Remove change that unhooks this handler, and the
						// Add rehooks it, so the item stays subscribed exactly once. For example,
						// with values [10, 20, 30], changing 10 to 25 gives [20, 30, 25], which is
						// not sorted.
						RemoveIsoline(item);
						AddIsoline(item);
						break;
				}
			}
		}

		ReadOnlyObservableCollection<IIsolineDM>				mROIsolines;
		IIsolineDM												mLiveIsoline;

		ObservableCollection<IIsolineDM> mIsolines = new ObservableCollection<IIsolineDM>();
	}
}
