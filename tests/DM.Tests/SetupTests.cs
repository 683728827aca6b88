/*
 * Tests the setup data model from its factory. It covers watched-folder updates and their
 * announcements, how applying a new folder list merges into an existing one, and the starting
 * values and change notifications of the licence fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DM;
using Xunit;

namespace DM.Tests
{
    public class SetupTests
    {
        private readonly ISetupDMFactory mFactory = new SetupDMFactory();

        private IFolder Folder(string _path, string _name, LockedState _state)
        {
            IFolder folder = mFactory.CreateFolder();
            folder.Path = _path;
            folder.Name = _name;
            folder.LockedState = _state;
            return folder;
        }

        private IFolders Folders(params IFolder[] _folders)
        {
            IFolders folders = mFactory.CreateFolders();
            folders.ApplyFolders(_folders);
            return folders;
        }

        [Fact]
        public void WatchedFoldersAreAnnounced()
        {
            ISetupDM setup = mFactory.CreateSetupDM();
            int updated = 0;
            setup.FoldersToWatchUpdated += (_s, _e) => updated++;
            IFolders folders = Folders(Folder("/a", "A", LockedState.IS_UNLOCEKED));

            setup.FoldersToWatch = folders;
            // Assigning the same folders object again raises no FoldersToWatchUpdated, so with the
            // Update call that makes two events.
            setup.FoldersToWatch = folders;
            setup.UpdateFoldersToWatch(Folders(Folder("/b", "B", LockedState.LOCKED)));

            Assert.Equal(2, updated);
            // UpdateFoldersToWatch changes the contents of the held folders object rather than
            // replacing it, so the same instance now lists only /b.
            Assert.Same(folders, setup.FoldersToWatch);
            Assert.Equal(new[] { "/b" }, setup.FoldersToWatch.PathList);
        }

        [Fact]
        public void ApplyFoldersDropsUpdatesAndAppends()
        {
            IFolder gone = Folder("/gone", "Gone", LockedState.IS_UNLOCEKED);
            IFolder kept = Folder("/kept", "Kept", LockedState.IS_UNLOCEKED);
            IFolders folders = Folders(gone, kept);
            DateTime since = new DateTime(2026, 1, 2);
            IFolder kept_update = Folder("/kept", "Renamed", LockedState.LOCKED);
            kept_update.LockedSince = since;

            // gone is missing from the new list and is dropped. kept matches by path and is
            // updated in place, and /new and /free are added after it in the order given.
            folders.ApplyFolders(new[] { Folder("/new", "New", LockedState.IS_BEEING_LOCKED), kept_update, Folder("/free", "Free", LockedState.IS_UNLOCEKED) });

            Assert.Equal(new[] { "/kept", "/new", "/free" }, folders.PathList);
            Assert.Same(kept, folders.Folders.First());
            Assert.Equal(("Renamed", LockedState.LOCKED, (DateTime?)since), (kept.Name, kept.LockedState, kept.LockedSince));
            Assert.Equal(3, folders.Count);
            // NotLockedFolderPaths leaves out only LOCKED folders, while UnlockedFolderPaths keeps
            // only IS_UNLOCEKED ones, so the being-locked /new shows in the first list alone.
            Assert.Equal(new[] { "/new", "/free" }, folders.NotLockedFolderPaths);
            Assert.Equal(new[] { "/free" }, folders.UnlockedFolderPaths);
        }

        [Fact]
        public void LicenceFieldsStartUnlicensedAndAnnounceChanges()
        {
            ISetupDM setup = mFactory.CreateSetupDM();
            Assert.Equal((-1, true, LicenseManagerResponse.NOTHING), (setup.LicenseExpiresIn, setup.IsLicenseTrial, setup.LastRespond));
            var changes = new List<string>();
            setup.PropertyChanged += (_s, _e) => changes.Add(_e.PropertyName);

            // Writing the starting values -1 and true raises nothing, and neither does writing
            // ActivationKey again with the same key.
            setup.LicenseExpiresIn = -1;
            setup.IsLicenseTrial = true;
            setup.ActivationKey = "key";
            setup.ComputerID = "computer";
            setup.LicenseExpiresIn = 30;
            setup.ExpirationDate = new DateTime(2027, 1, 1);
            setup.IsLicensePermanent = true;
            setup.IsLicenseTrial = false;
            setup.IsLicenseServerAllowed = true;
            setup.ActivationKey = "key";
            // LastRespond is announced on every set, even when it stays NOTHING, unlike the other
            // licence fields.
            setup.LastRespond = LicenseManagerResponse.NOTHING;
            setup.LastRespond = LicenseManagerResponse.NOTHING;

            Assert.Equal(new[] { "ActivationKey", "ComputerID", "LicenseExpiresIn", "ExpirationDate", "IsLicensePermanent", "IsLicenseTrial",
                "IsLicenseServerAllowed", "LastRespond", "LastRespond" }, changes);
        }
    }
}
