/*
 * A named folder path with a lock state and an optional time since it was locked.
 */
using System;
using System.ComponentModel;

namespace DM
{
    public interface IFolder : INotifyPropertyChanged
    {
        DateTime? LockedSince { get; set; }
        LockedState LockedState { get; set; }
        string Name { get; set; }
        string Path { get; set; }
    }
}
