/*
 * Approval data for a plan: approval status, optional review time and reviewer name, with change
 * notification.
 */
using System;
using System.ComponentModel;
namespace DM
{
    public interface IApprovalModule : INotifyPropertyChanged
    {
        ApprovalStatus ApprovalStatus { get; set; }
        DateTime? ReviewDateTime { get; set; }
        string ReviewerName { get; set; }

    }
}
