/*
 * Stores a region of interest's name, number, volume, display color, frame of reference, contours
 * and observations. Whenever a value actually changes, it raises PropertyChanged with the member's
 * name. Contours and observations can only be replaced as whole collections through ApplyContours
 * and ApplyROIObservations, which copy their input into new lists. ContoursInitialized is a
 * separate flag that neither Apply method touches.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;

namespace DM
{
    public class ROI : IROI
    {
        #region variables

        private string mName = "";
        private double? mVolume;
        private IReadOnlyCollection<IContour> mContours = new List<IContour>();
        /// <summary>
        /// Starts as an empty list and is only ever replaced by a copied list, so readers get an
        /// empty collection rather than null until observations are applied.
        /// </summary>
        [NotNull] private IReadOnlyCollection<IROIObservation> mROIObservations = new List<IROIObservation>();

        /// <summary>
        /// Set only through ContoursInitialized. ApplyContours leaves it unchanged, so callers must
        /// set it themselves after applying contours.
        /// </summary>
        private bool mCountoursInitialized;
        private Color? mDisplayColor;
        private int mNumber;
        private IFrameOfReference mReferencedFrameOfReferenece;


        #endregion

        #region constructors

        public ROI()
        {

        }

        #endregion

        #region Delegates

        /// <summary>
        /// The PropertyChanged event handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IROI

        public double? Volume
        {
            get => mVolume;

            set
            {
                // Lifted comparison on double?: null equals null, so clearing a volume that was
                // never set raises nothing.
                if (mVolume == value)
                {
                    return;
                }

                mVolume = value;
                NotifyPropertyChanged();
            }
        }


        public bool ContoursInitialized
        {
            get => mCountoursInitialized;
            set
            {
                if (mCountoursInitialized == value)
                {
                    return;
                }

                mCountoursInitialized = value;
                NotifyPropertyChanged();
            }
        }


        public IReadOnlyCollection<IContour> ContoursList
        {
            get => mContours;
            private set
            {
                // Reference check only. ApplyContours always supplies a new list, so each call
                // raises PropertyChanged even when the contours are identical.
                if (ReferenceEquals(mContours, value))
                {
                    return;
                }

                mContours = value;
                NotifyPropertyChanged();
            }
        }

        public Color? DisplayColor
        {
            get => mDisplayColor;
            set
            {
                if (mDisplayColor == value)
                {
                    return;
                }
                mDisplayColor = value;
                NotifyPropertyChanged();
            }
        }

        public string Name
        {
            get => mName;
            set
            {
                if (mName == value)
                {
                    return;
                }

                mName = value;
                NotifyPropertyChanged();
            }
        }

        public int Number
        {
            get => mNumber;
            set
            {
                if (mNumber == value)
                {
                    return;
                }

                mNumber = value;
                NotifyPropertyChanged();
            }
        }

        public IFrameOfReference ReferencedFrameOfReference
        {
            get => mReferencedFrameOfReferenece;
            set
            {
                if (mReferencedFrameOfReferenece == value)
                {
                    return;
                }
                mReferencedFrameOfReferenece = value;
                NotifyPropertyChanged();
            }
        }

        public IReadOnlyCollection<IROIObservation> ROIObservationsList
        {
            get => mROIObservations;
            private set
            {
                if (ReferenceEquals(mROIObservations, value))
                {
                    return;
                }

                mROIObservations = value;
                NotifyPropertyChanged();
            }
        }

        #endregion IROI

        public void ApplyContours(ICollection<IContour> _contours)
        {
            // ToList copies the caller's collection, so later edits to it do not change the ROI. A
            // null argument throws ArgumentNullException.
            ContoursList = _contours.ToList();
        }

        public void ApplyROIObservations(ICollection<IROIObservation> _roi_observations)
        {
            ROIObservationsList = _roi_observations.ToList();
        }

        /// <summary>
        /// The JetBrains annotation marks this method as the change notifier. CallerMemberName
        /// supplies the name of the calling setter.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
