/*
 * Tracks how complete a data object is, starting at STUB, and raises PropertyChanged for
 * CompletenessState whenever the value actually changes. ApplicationSetup, Beam,
 * BeamLimitingDevice, BeamLimitingDevicePosition and ControlPoint each own one and expose it as
 * CompletenessStateInterface.
 */
using System.Runtime.CompilerServices;

namespace DM
{
    public class DataCompletenessState :
        ICompletenessState
    {
        public DataCompletenessState()
        {
            // Goes through the property's change check, but no handler can be attached yet during
            // construction, so no listener is notified.
            CompletenessState = CompletenessStateType.STUB;
        }

        public CompletenessStateType CompletenessState
        {
            get
            {
                return mCompletenessState;
            }
            set
            {
                if (mCompletenessState != value)
                {
                    mCompletenessState = value;
                    NotifyPropertyChanged("CompletenessState");
                }
            }
        }

        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #region Local Variables
        private CompletenessStateType mCompletenessState;
        #endregion

        #region Event Stuff
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
