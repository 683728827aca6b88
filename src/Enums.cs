/*
 * Enumerations used across the DM data model: dose summation level, provider mode, plan kind,
 * radiation type, beam limiting device type and folder lock state.
 */
namespace DM
{
    public enum SummationType
    {
        /// <summary>
        /// UNDEFINED is pinned to 0, so an enum field that is never assigned reads UNDEFINED. The
        /// members after it count up, so RECORD is 11.
        /// </summary>
        UNDEFINED=0,
        UNKNOWN,
        PLAN,
        MULTI_PLAN,
        FRACTION,
        BEAM,
        BRACHY,
        FRACTION_SESSION,
        BEAM_SESSION,
        BRACHY_SESSION,
        CONTROL_POINT,
        RECORD,
    }

    public enum ProviderType
    {
        INDIVIDUAL=0,
        BULK,
    }

    public enum PlanType
    {
        UNDEFINED=0,
        UNKNOWN,
        EXTERNAL,
        BRACHY,
    }

    public enum RadiationType
    {
        UNDEFINED=0,
        UNKNOWN,
        PHOTON,
        ELECTRON,
        NEUTRON,
        PROTON,
    }

    public enum RTBeamLimitingDeviceType
    {
        UNDEFINED,
        UNKNOWN,        
        X,            
        Y,
        ASYMX,
        ASYMY,
        MLCX,
        MLCY,
    }

    public enum LockedState
    {
        IS_UNLOCEKED = 0,
        IS_BEEING_LOCKED = 1,
        LOCKED = 2,
    }
}
