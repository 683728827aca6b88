/*
 * Holds one control point of a beam: its index, gantry angle, cumulative meterset weight and
 * gantry rotation direction, each raising PropertyChanged on change. It also holds beam-limiting
 * device positions keyed by device type, in a concurrent dictionary so they can be added from
 * several threads. Only the first position of each type is kept, and adding it raises
 * BeamLimitingDevicePositionAdded.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Usuals.EventTools;

namespace DM
{
    public class ControlPoint :
        IControlPoint
    {
        #region Constructors
        public ControlPoint() :
            base()
        {
            // Beam.ApplyControlPoints keeps only one control point per index, so control points
            // still at -1 collide with one another there.
            mControlPointIndex = -1;
            mGantryAngle = null;
            mCumulativeMetersetWeight = null;
        }
        #endregion

        #region Properties
        public long? ObjectID
        {
            get;
            set;
        }

        public int ControlPointIndex
        {
            get { return mControlPointIndex; }
            set
            {
                if (value != mControlPointIndex)
                {
                    mControlPointIndex = value;
                    NotifyPropertyChanged("ControlPointIndex");
                }
            }
        }

        public double? GantryAngle
        {
            get { return mGantryAngle; }
            set
            {
                // Nullable comparison is lifted: null to a value or back counts as a change, while
                // null to null does not.
                if (value != mGantryAngle)
                {
                    mGantryAngle = value;
                    NotifyPropertyChanged("GantryAngle");
                }
            }
        }

        public double? CumulativeMetersetWeight
        {
            get { return mCumulativeMetersetWeight; }
            set
            {
                if (value != mCumulativeMetersetWeight)
                {
                    mCumulativeMetersetWeight = value;
                    NotifyPropertyChanged("CumulativeMetersetWeight");
                }
            }
        }

        public GantryRotationDirection ControlPointGantryRotationDirection
        {
            get { return mGantryRotationDirection; }
            set
            {
                if (value != mGantryRotationDirection)
                {
                    mGantryRotationDirection = value;
                    NotifyPropertyChanged("ControlPointGantryRotationDirection");
                }
            }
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

        public IReadOnlyDictionary<RTBeamLimitingDeviceType, IBeamLimitingDevicePosition> BeamLimitingDevicePositions
        {
            // Wraps the live concurrent dictionary rather than copying it, so the view shows
            // positions added later but cannot be used to add or remove any.
            get { return new ReadOnlyDictionary<RTBeamLimitingDeviceType, IBeamLimitingDevicePosition>(mBeamLimitingDevicePositions); }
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
        /// Uses TryAdd keyed by the position's Type: the first position of a type is stored and
        /// announced, and a later one of the same type returns false with no event. When callers
        /// race, exactly one of them wins for a given type.
        /// </summary>
        public bool AddBeamLimitingDevicePosition(IBeamLimitingDevicePosition _beam_limiting_device_position)
        {
            if (mBeamLimitingDevicePositions.TryAdd(_beam_limiting_device_position.Type, _beam_limiting_device_position) == true)
            {
                NotifyBeamLimitingDevicePositionAdded(_beam_limiting_device_position);
                return true;
            }

            return false;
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

        private void NotifyBeamLimitingDevicePositionAdded(IBeamLimitingDevicePosition _beam_limiting_device_position)
        {
            BeamLimitingDevicePositionAdded?.Invoke(this, new AddedEventArgs<IBeamLimitingDevicePosition>(_beam_limiting_device_position));
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<AddedEventArgs<IBeamLimitingDevicePosition>> BeamLimitingDevicePositionAdded;
        #endregion

        #region Local variables
        private int mControlPointIndex;
        private double? mGantryAngle;
        private double? mCumulativeMetersetWeight;
        private GantryRotationDirection mGantryRotationDirection;
        private DataSourceInfoContainer mDataSourceInfoContainer = new DataSourceInfoContainer();
        private DataCompletenessState mCompletenessState = new DataCompletenessState();
        /// <summary>
        /// ConcurrentDictionary lets AddBeamLimitingDevicePosition run on several threads without a
        /// separate lock.
        /// </summary>
        private ConcurrentDictionary<RTBeamLimitingDeviceType, IBeamLimitingDevicePosition> mBeamLimitingDevicePositions = new ConcurrentDictionary<RTBeamLimitingDeviceType, IBeamLimitingDevicePosition>();
        #endregion
    }
}
