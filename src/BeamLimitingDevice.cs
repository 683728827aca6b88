/*
 * Describes one beam-limiting device by its type, its number of leaf or jaw pairs and its leaf
 * position boundaries. Unlike most data classes here it raises no change events: the setters and
 * ApplyLeafPositionBoundaries just store values. Boundaries come in through
 * ApplyLeafPositionBoundaries as a copy and are exposed read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DM
{
    public class BeamLimitingDevice :
        IBeamLimitingDevice
    {
        #region Constructor
        public BeamLimitingDevice() :
            base()
        {
        }
        #endregion

        #region Properties
        public long? ObjectID
        {
            get;
            set;
        }
        #endregion

        #region Interface properties
        public ICompletenessState CompletenessStateInterface
        {
            get { return mCompletenessState; }
        }

        public IDataSourceInfoContainer DataSourceInfoInterface
        {
            get { return mDataSourceInfoContainer; }
        }

        /// <summary>
        /// Returns the stored list itself; ApplyLeafPositionBoundaries replaces this list rather
        /// than editing it.
        /// </summary>
        public IReadOnlyList<double> LeafPositionBoundaries
        {
            get { return mLeafPositionBoundaries; }
        }

        /// <summary>
        /// Starts as UNKNOWN, and Beam.ApplyBeamLimitingDevices uses this value as its dictionary
        /// key.
        /// </summary>
        public RTBeamLimitingDeviceType Type
        {
            get { return mType; }
            set
            {
                if (value != mType)
                {
                    mType = value;
                }
            }
        }

        public int NumberOfLeafJawPairs
        {
            get;
            set;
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
        /// Copies the values into a new list, so later edits to the caller's collection do not show
        /// here. The copy is skipped only when the exact object already stored is passed back in.
        /// </summary>
        public void ApplyLeafPositionBoundaries(ICollection<double> _boundaries)
        {
            if (_boundaries != mLeafPositionBoundaries)
            {
                mLeafPositionBoundaries = _boundaries.ToList();
            }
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

        #region Local variables
        private DataSourceInfoContainer mDataSourceInfoContainer = new DataSourceInfoContainer();
        private DataCompletenessState mCompletenessState = new DataCompletenessState();
        private RTBeamLimitingDeviceType mType = RTBeamLimitingDeviceType.UNKNOWN;
        private IReadOnlyList<double> mLeafPositionBoundaries = new List<double>();
        #endregion
    }
}
