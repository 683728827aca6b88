/*
 * Enumerations for treatment attributes: approval status, beam technique, brachytherapy type,
 * gantry rotation direction, dose units, external beam subtype and beam type. In each one,
 * UNDEFINED is first and so is the default value; most also have a separate UNKNOWN, but DoseUnits
 * does not.
 */
namespace DM
{
    public enum ApprovalStatus
    {
        UNDEFINED,
        UNKNOWN,
        APPROVED,
        UNAPPROVED,
        REJECTED
    }

    public enum BeamTechniqueType
    {
        UNDEFINED,
        UNKNOWN,
        STATIC,
        ARC,
        IMRT,
        VMAT,
    }

    public enum BrachyTreatmentType
    {
        UNDEFINED,
        UNKNOWN,
        MANUAL,
        HDR,
        MDR,
        LDR,
        PDR
    }

    public enum GantryRotationDirection
    {
        UNDEFINED,
        UNKNOWN,
        CW,
        CC,
        NONE
    }

    public enum DoseUnits
    {
        UNDEFINED,
        GY,
        RELATIVE
    }

    public enum ExternalSubtype
    {
        UNDEFINED,
        UNKNOWN,
        PROTON,
        ELECTRON,
        NEUTRON,
        PHOTON,
        PHOTON_ELETRON
    }

    public enum DicomBeamType
    {
        UNDEFINED,
        UNKNOWN,
        STATIC,
        DYNAMIC
    }
}
