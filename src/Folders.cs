/*
 * Keeps a list of folders keyed by path and reconciles it with an incoming list. It also exposes
 * the paths filtered by lock state and a read-only live view of the folders. ApplyFolders drops
 * folders whose path is gone, updates matching ones in place so existing objects keep their
 * identity, and appends new ones in incoming order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DM
{
	public class Folders : IFolders
	{
		public Folders()
		{
			// The wrapper reads through to mFolders, so changes made later by ApplyFolders show up
			// in it without rebuilding.
			mReadOnlyFolders = new System.Collections.ObjectModel.ReadOnlyCollection<IFolder>(mFolders);
		}

		public int Count { get { return mFolders.Count; } }

		public System.Collections.Generic.IEnumerable<string> NotLockedFolderPaths
		{
			get
			{
				// Any state other than LOCKED counts here, so this is a superset of
				// UnlockedFolderPaths, which accepts only IS_UNLOCEKED.
				return from folder in mFolders where folder.LockedState != LockedState.LOCKED select folder.Path;
			}
		}

		public System.Collections.Generic.IEnumerable<string> UnlockedFolderPaths
		{
			get
			{
				return from folder in mFolders where folder.LockedState == LockedState.IS_UNLOCEKED select folder.Path;
			}
		}

		public IEnumerable<string> PathList { get {
				foreach (var folder in mFolders)
				{
					yield return folder.Path;
				}
			} }

		public void ApplyFolders(IReadOnlyCollection<IFolder> _folders)
		{
			if (_folders == null)
			{
				mFolders.Clear();
				return;
			}
			var new_paths = from new_folder in _folders select new_folder.Path;

			// ToList takes a snapshot first, so removing from mFolders does not disturb the
			// enumeration.
			foreach(IFolder old_folder in mFolders.Where(old_folder => !new_paths.Contains(old_folder.Path)).ToList())
				mFolders.Remove(old_folder);

			foreach(IFolder folder in _folders)
			{
				// If the incoming list has two folders with one new path, the first is added and
				// the second then matches it and overwrites its name and lock fields.
				IFolder current_folder = mFolders.FirstOrDefault(f => { return (f.Path == folder.Path); });
				if(current_folder == null)
					mFolders.Add(folder);
				else
				{
					current_folder.Name = folder.Name;
					current_folder.LockedSince = folder.LockedSince;
					current_folder.LockedState = folder.LockedState;
				}
			}
		}

		private System.Collections.Generic.IReadOnlyCollection<IFolder>	mReadOnlyFolders;
		private System.Collections.Generic.IList<IFolder>				mFolders = new System.Collections.Generic.List<IFolder>();
		System.Collections.Generic.IReadOnlyCollection<IFolder>						IFolders.Folders { get { return mReadOnlyFolders; } }
	}
}
