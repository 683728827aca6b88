/*
 * Records who reviewed an item, when, and with what approval status. Each setter raises
 * PropertyChanged only when it gets a value different from the stored one. The reviewer name and
 * review time start as null, and the status starts at its enum's default value.
 */
using System.Runtime.CompilerServices;
using System;

namespace DM
{
    public class ApprovalModule :
        IApprovalModule
    {
        #region Constructor
        public ApprovalModule()
        {
        }
        #endregion

        #region Properties
        public string ReviewerName
        {
            get { return mReviewerName; }
            set
            {
                if (value != mReviewerName)
                {
                    mReviewerName = value;
                    NotifyPropertyChanged("ReviewerName");
                }
            }
        }

        public DateTime? ReviewDateTime
        {
            get { return mReviewDateTime; }
            set
            {
                // Nullable DateTime comparison is lifted: null compared with null counts as equal
                // and raises nothing, while null compared with a date counts as a change.
                if (value != mReviewDateTime)
                {
                    mReviewDateTime = value;
                    NotifyPropertyChanged("ReviewDateTime");
                }
            }
        }

        public ApprovalStatus ApprovalStatus
        {
            get { return mApprovalStatus; }
            set
            {
                if (value != mApprovalStatus)
                {
                    mApprovalStatus = value;
                    NotifyPropertyChanged("ApprovalStatus");
                }
            }
        }
        #endregion

        #region Notification
        /// <summary>
        /// The event is raised only when it has subscribers, so a setter with no listeners just
        /// stores the value.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Local variables
        private ApprovalStatus mApprovalStatus;
        private DateTime? mReviewDateTime = null;
        private string mReviewerName = null;
        #endregion
    }
}
