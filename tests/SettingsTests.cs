/*
 * Tests the settings jobs that run without a window: the mail password taken through Encrypt,
 * save, load and Decrypt; a user reset; and moving the data folder into a shared folder and back
 * again. The constructor records the config values and global user fields the tests change, then
 * points DataDirectory at a new temp folder. Dispose restores those values and deletes that
 * folder, so each test leaves the static state as it found it.
 */
using System;
using System.IO;
using Xunit;

namespace GazeSpeaker.Tests
{
    /// <summary>
    /// Jobs of the settings screen below the window: users, password, storage folder.
    /// Each test works in its own data folder (GazeConfig.MyConfig.DataDirectory).
    /// </summary>
    [Collection("GazeSpeaker")]
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// A GUID makes the folder name unique, because xUnit creates a new instance of the class
        /// for each test.
        /// </summary>
        readonly string _tmp = Path.Combine(Path.GetTempPath(), "gs-settings-" + Guid.NewGuid().ToString("N"));
        readonly string _dir, _oldDir;
        readonly bool _oldShared;
        readonly UserSettings _oldUser;
        readonly int _oldUserId, _oldCounter;

        public SettingsTests()
        {
            _oldDir = GazeConfig.MyConfig.DataDirectory;
            _oldShared = GazeConfig.MyConfig.IsShared;
            _oldUser = GazeSettings.User;
            _oldUserId = GazeSettings.Global.UserId;
            _oldCounter = GazeSettings.Global.UserCounter;
            // The data folder sits under data/ so that CreateShare can make sibling sync, cloud
            // and Drive folders inside the same temp root, which Dispose removes.
            _dir = _tmp + "/data/";
            GazeConfig.MyConfig.DataDirectory = _dir;
            // User files go under DirectoryUserData, which follows DataDirectory, so that folder
            // must exist before the first Save.
            Directory.CreateDirectory(Utilities.DirectoryUserData);
        }

        public void Dispose()
        {
            GazeConfig.MyConfig.DataDirectory = _oldDir;
            GazeConfig.MyConfig.IsShared = _oldShared;
            GazeSettings.User = _oldUser;
            GazeSettings.Global.UserId = _oldUserId;
            GazeSettings.Global.UserCounter = _oldCounter;
            Directory.Delete(_tmp, true);
        }

        static UserSettings SavedUser(int id, string name)
        {
            var u = new UserSettings { Id = id, Name = name };
            // Saving with an empty path writes the user's default file, named from its Id. A later
            // UserSettings with the same Id can read it back with Load("").
            u.Save("");
            return u;
        }

        [Fact]
        public void MailPassword_SurvivesEncryptSaveLoadDecrypt()
        {
            var u = SavedUser(1, "Ann");
            // The stored value is the encrypted text. After the load, the test checks that the
            // file does not hold the plain password and that the non-ASCII characters survive the
            // round trip.
            u.MailPassword = Utilities.Encrypt("pässwörd 1");
            u.Save("");
            var back = new UserSettings { Id = 1 };
            back.Load("");

            Assert.NotEqual("pässwörd 1", back.MailPassword);
            Assert.Equal("pässwörd 1", Utilities.Decrypt(back.MailPassword));
        }

        [Fact]
        public void UserReset_GivesDefaultsAndSavesThem()
        {
            GazeSettings.User = SavedUser(1, "Ann");
            GazeSettings.User.TimingClick = 1500;
            GazeSettings.User.CalibrationPoints = 9;
            GazeSettings.User.ScrollingSpeedMaps = 3;
            GazeSettings.User.QuizNumber = 8;
            // UserReset restores the defaults and saves them, so the file reads 600, 5 and 1,
            // while the quiz number of 8 stays.
            GazeSettings.UserReset();
            var back = new UserSettings { Id = 1 };
            back.Load("");

            Assert.Equal(600, back.TimingClick);
            Assert.Equal(5, back.CalibrationPoints);
            Assert.Equal(1, back.ScrollingSpeedMaps);
            Assert.Equal(8, back.QuizNumber);   // reset keeps the quiz settings
        }

        [Fact]
        public void CreateShare_CopiesIntoNewFolderAndJoinsExistingWithoutCopying()
        {
            string config = GazeConfig.GazeSpeakerMasterDataDirectory + "config.ini";
            // The master config.ini lies outside the temp data folder, so its text is kept here
            // and written back in finally, or the file is deleted if it was not there before.
            string oldConfig = File.Exists(config) ? File.ReadAllText(config) : null;
            Directory.CreateDirectory(GazeConfig.GazeSpeakerMasterDataDirectory);
            SavedUser(1, "Ann");
            try
            {
                // The sync folder has no gazespeaker-shared subfolder yet. CreateShare makes one,
                // sets it as the data folder, copies the user files into it and writes its path to
                // config.ini.
                GazeConfig.CreateShare(_tmp + "/sync");
                string shared = _tmp + "/sync/gazespeaker-shared/";
                Assert.Equal(shared, GazeConfig.MyConfig.DataDirectory);
                Assert.True(GazeConfig.MyConfig.IsShared);
                Assert.True(File.Exists(Utilities.DirectoryUserData + "user_0001.xml"));
                Assert.Contains("dir=" + shared, File.ReadAllText(config));

                GazeConfig.MyConfig.DataDirectory = _dir;
                Directory.CreateDirectory(_tmp + "/cloud/gazespeaker-shared");
                // Here gazespeaker-shared already exists, so it is joined without copying and no
                // users folder appears in it.
                GazeConfig.CreateShare(_tmp + "/cloud");
                Assert.Equal(_tmp + "/cloud/gazespeaker-shared/", GazeConfig.MyConfig.DataDirectory);
                Assert.False(Directory.Exists(Utilities.DirectoryUserData));
                // A path whose last folder already has the shared name, here in other letter case,
                // is used as the data folder itself with no further subfolder.
                GazeConfig.CreateShare(_tmp + "/Drive/GazeSpeaker-Shared");
                Assert.Equal(_tmp + "/Drive/GazeSpeaker-Shared/", GazeConfig.MyConfig.DataDirectory);

                // CancelShare clears the shared flag.
                GazeConfig.CancelShare();
                Assert.False(GazeConfig.MyConfig.IsShared);
            }
            finally
            {
                if (oldConfig == null) File.Delete(config); else File.WriteAllText(config, oldConfig);
            }
        }
    }
}
