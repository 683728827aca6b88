/*
 * Holds one ROI observation's interpreted type, label and referenced ROI number as plain settable
 * values. Unlike ROI, it raises no change notifications, and its strings start empty rather than
 * null.
 */
namespace DM
{
    public class ROIObservation : IROIObservation
    {
        private string mInterpretedType = "";
        private string mLabel = "";
        private int mNumber;

        public string RTROIInterpretedType
        {
            get => mInterpretedType;
            set
            {
                // Equal values return early; since there is no event to hold back, the guard only
                // skips the assignment.
                if (value == mInterpretedType)
                {
                    return;
                }

                mInterpretedType = value;
            }
        }

        public string ROIObservationLabel
        {
            get => mLabel;
            set
            {
                if (value == mLabel)
                {
                    return;
                }

                mLabel = value;
            }
        }

        public int ReferencedROINumber
        {
            get => mNumber;
            set
            {
                if (value == mNumber)
                {
                    return;
                }

                mNumber = value;
            }
        }
    }
}
