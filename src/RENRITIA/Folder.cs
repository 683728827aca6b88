/*
 * Holds a folder's name, path and lock state and tells PropertyChanged listeners when any of them
 * changes. Each setter compares the new value with its backing field, stores it only if it
 * differs, and then raises the event. Setting a value equal to the current one raises nothing.
 */
using System;
using DM;
using System.Runtime.CompilerServices;

namespace RENRITIA
{
    public class Folder : IFolder, System.ComponentModel.INotifyPropertyChanged
    {
        DateTime? mLockedSince;
        LockedState mLockedState;
        String mName;
        String mPath;

        public DateTime? LockedSince
        {
            get => mLockedSince;
            set
            {
                // The != on DateTime? treats two nulls as equal, so setting null again raises no
                // event.
                if (value != mLockedSince)
                {
                    mLockedSince = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public LockedState LockedState
        {
            get => mLockedState;
            set
            {
                if (value != mLockedState)
                {
                    mLockedState = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public string Name
        {
            get => mName;
            set
            {
                // String != compares the text by value, so assigning a new string with the same
                // characters raises no event.
                if (value != mName)
                {
                    mName = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public String Path
        {
            get => mPath;
            set
            {
                if (value != mPath)
                {
                    mPath = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling setter's property name, so a call from the Name
        /// setter reports "Name".
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // With no subscribers, ?. skips Invoke, so the call does nothing.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
