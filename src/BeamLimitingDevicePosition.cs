/*
 * Holds the leaf or jaw positions of one beam-limiting device type at a control point. A
 * reader-writer lock guards the positions: reads return a copy, and writes either replace the
 * whole list or change one entry. After each successful write, LeafJawPositionsChanged reports the
 * changed index, or -1 when the whole list was replaced, and it is raised after the lock is
 * released. Changing Type raises PropertyChanged.
 */
using System.Runtime.CompilerServices;
using System.Threading;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Usuals.EventTools;

namespace DM
{
    public class BeamLimitingDevicePosition :
        IBeamLimitingDevicePosition
    {
        #region Constructor
        public BeamLimitingDevicePosition() :
            base()
        {
        }
        #endregion

        #region Interface properties
        /// <summary>
        /// These auto-properties are initialized once per instance, so each position gets its own
        /// completeness state and source container.
        /// </summary>
        public ICompletenessState CompletenessStateInterface { get; } = new DataCompletenessState();

        public IDataSourceInfoContainer DataSourceInfoInterface { get; } = new DataSourceInfoContainer();

        public long? ObjectID
        {
            get;
            set;
        }
        #endregion

        #region Interface Properties
        /// <summary>
        /// The copy is taken under the read lock, so the returned list is unaffected by later
        /// writes.
        /// </summary>
        public IReadOnlyList<double> LeafJawPositions
        {
            get
            {
                try
                {
                    mJawLeafPositionsLock.EnterReadLock();
                    return mJawLeafPositions.ToList();
                }
                finally
                {
                    mJawLeafPositionsLock.ExitReadLock();
                }
            }
        }

        public RTBeamLimitingDeviceType Type
        {
            get { return mType; }
            set
            {
                if (value != mType)
                {
                    mType = value;
                    NotifyPropertyChanged("Type");
                }
            }
        }
        #endregion

        #region Interface datetime methods
        public DateTime? CreationDateTime
        {
            get { return null; }
            set
            {
                throw new NotImplementedException();
            }
        }
        #endregion

        #region Accumulation methods
        /// <summary>
        /// Only updates an existing entry and never grows the list: with three positions, index 3
        /// or -1 returns false and raises nothing. For an in-range index it returns true and raises
        /// the event, even when the new value equals the old one.
        /// </summary>
        public bool ChangeLeafJawPosition(int _index, double _position)
        {

            try
            {
                mJawLeafPositionsLock.EnterWriteLock();
                if (_index < 0 || _index >= mJawLeafPositions.Count)
                {
                    // The finally block still releases the write lock on this early return.
                    return false;
                }

                if (mJawLeafPositions[_index] != _position)
                {
                    mJawLeafPositions[_index] = _position;
                }
            }
            finally
            {
                mJawLeafPositionsLock.ExitWriteLock();
            }
            // Raised after the lock is released, so handlers run without the write lock held.
            LeafJawPositionsChanged?.Invoke(this, new ValueEventArgs<int>(_index));
            return true;
        }

        /// <summary>
        /// Replaces the whole list with the given values in order and returns how many there were.
        /// For example, three positions return 3 and raise the event with index -1. An empty list
        /// clears all positions and returns 0.
        /// </summary>
        public int SetLeafJawPositions(List<double> _positions)
        {
            try
            {
                mJawLeafPositionsLock.EnterWriteLock();

                mJawLeafPositions.Clear();

                for (int index = 0; index < _positions.Count; index++)
                {
                    mJawLeafPositions.Add(_positions[index]);
                }

            }
            finally
            {
                mJawLeafPositionsLock.ExitWriteLock();
            }
            LeafJawPositionsChanged?.Invoke(this, new ValueEventArgs<int>(-1));
            return _positions.Count;
        }
        #endregion

        #region Interface methods
        public void SetKey(object _key)
        {
            Key = _key;
        }
        #endregion

        #region Private properties
        private object Key
        {
            get;
            set;
        }
        #endregion

        #region Notification
        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The argument carries the changed index, or -1 after SetLeafJawPositions.
        /// </summary>
        public event EventHandler<ValueEventArgs<int>> LeafJawPositionsChanged;
        #endregion

        #region Local variables

        private RTBeamLimitingDeviceType mType = RTBeamLimitingDeviceType.UNKNOWN;
        private ObservableCollection<double> mJawLeafPositions = new ObservableCollection<double>();
        /// <summary>
        /// SupportsRecursion lets the owning thread re-enter the lock instead of getting a
        /// LockRecursionException.
        /// </summary>
        private ReaderWriterLockSlim mJawLeafPositionsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        #endregion
    }
}
