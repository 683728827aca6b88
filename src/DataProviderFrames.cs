/*
 * Defines how frames of image data are identified, described and handed out. A frame is identified
 * by four 64-bit IDs (module, data access, group and frame) and described by IRawFrameData, which
 * gives its extents, column and row counts, value range and initialisation flags. Its voxels are
 * reached through IFrameDataBuffered as jagged double or ushort arrays. Provider results pair
 * frame data with an ErrorCode, and IDataProviderDataBlockFrame adds the IDs and the 3D and 2D
 * mapping values to a frame description.
 */
using System;
using Calculations;

namespace DM
{
    /// <summary>
    /// Identifies frame geometry and voxel location and mapping.
    /// </summary>
    /// <remarks>The interface is optimized to be used for array of voxels because it prepares the DICOM module to access the voxels</remarks>
    public interface IRawFrameID
    {
        /// <summary>
        /// The four IDs together identify one frame; all of them have setters, so the same
        /// identifier object can be pointed at a different frame.
        /// </summary>
        UInt64 ModuleId { get; set; }
        UInt64 DataAccessId { get; set; }
        UInt64 GroupId { get; set; }
        UInt64 FrameId { get; set; }
    }

    /// <summary>
    /// Contains frame geometry and voxel location and mapping. It is not constant - it can be an iterator on a group (if all frames in the group has the same geometry).
    /// </summary>
    /// <remarks>
    /// This is designed to access frame by frame because DICOM frames are usually of different geometries
    /// </remarks>
    public partial interface IRawFrameData
    {
        #region Frame geometry
        /// <summary>Multiply with the slice normal (cross product of <c>ImageOrientation</c>/2) to obtain second corner of the frame (other than <c>ImagePosition</c>)
        /// </summary>
        double SliceThickness { get; }
        /// <summary>
        /// Corners and center position
        /// </summary>
        IExtent GetFrameExtent();
        /// <summary>
        /// Extents are returned by methods rather than properties, so an implementation can compute
        /// them on each call.
        /// </summary>
        IExtent GetPixelExtent();
        #endregion //Frame geometry

        #region Data
        /// <summary>
        /// Signed 32-bit counts of the frame's columns and rows.
        /// </summary>
        Int32 NColumns { get; }
        Int32 NRows { get; }
        /// <summary>
        /// The range is given as doubles, so the same members cover integer and fractional data.
        /// </summary>
        double MinVal { get; }//HUSdose
        double MaxVal { get; }//HUSdose
        #endregion Data

        /// <summary>
        /// Kept separate from IsMatrixSet, so a frame can report that it is initialised even when
        /// the caller never set its matrix.
        /// </summary>
        bool IsInitialized { get; }
        /// <summary>
        /// Set when matrix is initialized from extern source - row count is usually 1 - can be used to check if matrix is set by the caller or it is automatically initialized
        /// </summary>
        bool IsMatrixSet { get; }
    }

    /// <summary>
    /// Used to get voxel data (HU values are to be set explicitly)
    /// </summary>
    public interface IFrameDataBuffered
    {
        /// <summary>
        /// Two parallel jagged buffers, one of doubles and one of ushorts; each row is its own
        /// array, so rows can be replaced one at a time.
        /// </summary>
        double[][] Data { get; set; }
        ushort[][] DataUShort { get; set; }
    }

    /// <summary>
    /// SUCCESS is the first member, so a default-initialised ErrorCode reads as success;
    /// ERROR_UNDEFINED is the last member and is not the default.
    /// </summary>
    public enum ErrorCode
    {
        SUCCESS,
        ERROR_TRY_LATER,
        ERROR_INVALID_PARAMETER,
        ERROR_INVALID_INSTANCE,
        ERROR_NOT_SUPPORTED_IMAGE_DATA,
        ERROR_UNAVAILABLE_IMAGE_DATA,
        ERROR_DICOM_FAIL,
        ERROR_INCONSISTENT_GEOMETRY,
        ERROR_NO_IMAGE_AT_CURENT_POSITION,
        ERROR_UNDEFINED
    }

    /// <summary>
    /// A value type that carries a frame together with its status; a default instance has a null
    /// FrameData and an ErrorCode of SUCCESS, so callers must check FrameData for null as well as
    /// checking the code.
    /// </summary>
    public struct DataProviderFrameInfo
    {
        public IRawFrameData FrameData;
        public ErrorCode ErrorCode;
    }

    /// <summary>
    /// Pairs an identifier with its frame description; both fields are interface references and are
    /// null in a default instance.
    /// </summary>
    public struct Frame_ID_Data_Pair
    {
        public IRawFrameID id;
        public IRawFrameData raw_frame_data;
    }

    /// <summary>
    /// DICOM frame of an IRawFrameData
    /// </summary>
    /// <remarks> All mapping come from DICOM. 
    /// Added functionality: 
    /// - 2D mapping: it is not standard DICOM mapping.
    /// - UIDs of extern provider frames stored on file.
    /// It has 4 IDs: 
    /// - Module:from where DICOM comes. It is necesary to be stored for all mappings.
    /// - Data Access: the way how the data is organized (single file,...). So far not used yet.
    /// - Group: it is stored for all mappings. It is used for generic system, no needed but to be stored.
    /// - Frame: to identify the frame. No needed for the SyntheticCT, only implementations with data sharing, sharing and data stored on file. So far not used yet.
    /// </remarks>
    public interface IDataProviderDataBlockFrame : IRawFrameData
    {
        /// <summary> IDs
        /// to access: single file, multiple file,....
        /// </summary>
        UInt64 DataAccessId { get; set; }
        /// <summary> IDs
        /// to metadata:module id, module version,...
        /// </summary>
        UInt64 ModuleId { get; set; }
        /// <summary> IDs
        /// to identify the dicom series of that frame or THE series of the frame.
        /// </summary>
        UInt64 GroupId { get; set; }
        /// <summary>
        /// These four IDs repeat those of IRawFrameID, but this interface does not derive from it,
        /// so a block frame cannot be passed where an IRawFrameID is expected.
        /// </summary>
        UInt64 FrameId { get; set; }

        #region 3D mapping
        /// <summary>Corresponding RT Image View Attribute of General Equipment Module. Equipment: Manufacturer, Institution name, ... Single mapping per dataset. 
        /// </summary>
        double PositionReferenceIndicator { get; }
        /// <summary>
        /// All the mapping values are read-only, so only the implementing class can fill them in.
        /// </summary>
        double GantryPitchAngle { get; }
        double GantryPitchAngleTolerance { get; }

        /// <summary>Corresponding RT Image View Attribute of General Equipment Module. Equipment: Manufacturer, Institution name, ... Single mapping per dataset. 
        /// </summary>
        double TableTopVerticalPosition { get; }
        double TableTopLongitudinalPosition { get; }
        double TableTopLateralPosition { get; }
        double TablePositionX_Direction { get; }
        double TablePositionY_Direction { get; }

        /// <summary>
        /// The gantry, patient support and beam-limiting device angles are plain doubles, with no
        /// range enforced by the contract.
        /// </summary>
        double GantryRotationAngle { get; }
        double PatientSupportAngle { get; }

        double BeamLimitingDeviceAngle { get; }

        /// <summary>
        /// Direction is not needed here since we encode the rotation in the rotation matrix
        /// </summary>
        double XRayImageReceptorAngle { get; }

        double TableTopEccentricAngle { get; }//pedestal / turntable angle - not used anywhere

        double RefBeam_Did_ControlPointIndex { get; }//this is what maps a beam to the plan
        #endregion 3D mapping

        #region 2D mapping
        /// <summary>
        /// Distance in the modality x direction from the isocenter
        /// </summary>
        double RTImagePosition2D_Did_ColIndex { get; }//always zero

        double RTImagePosition2D_Did_RowIndex { get; }//always zero

        /// <summary>Corresponding RT Image View Attribute of General Equipment Module. Equipment: Manufacturer, Institution name, ... Single mapping per dataset. 
        /// </summary>
        double PixelSpacing_In_Row_Direction { get; }
        /// <summary>Corresponding RT Image View Attribute of General Equipment Module. Equipment: Manufacturer, Institution name, ... Single mapping per dataset. 
        /// </summary>
        double PixelSpacing_In_Column_Direction { get; }
        #endregion 2D mapping
    }
}
