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
        // one HOME per run: GazeConfig caches the Personal folder in its static fields
        static readonly string Home = Path.Combine(Path.GetTempPath(), "gs-home-" + Environment.ProcessId);
        readonly string _tmp = Path.Combine(Home, "settings-" + Guid.NewGuid().ToString("N"));
        readonly string _dir, _oldDir;
        readonly bool _oldShared;
        readonly UserSettings _oldUser;
        readonly int _oldUserId, _oldCounter;

        public SettingsTests()
        {
            // Personal is $HOME/Documents on .NET 10 Linux, and "" while that folder is missing
            Directory.CreateDirectory(Home + "/Documents");
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("USERPROFILE", Home);
            _oldDir = GazeConfig.MyConfig.DataDirectory;
            _oldShared = GazeConfig.MyConfig.IsShared;
            _oldUser = GazeSettings.User;
            _oldUserId = GazeSettings.Global.UserId;
            _oldCounter = GazeSettings.Global.UserCounter;
            _dir = _tmp + "/data/";
            GazeConfig.MyConfig.DataDirectory = _dir;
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
            u.Save("");
            return u;
        }

        [Fact]
        public void MailPassword_SurvivesEncryptSaveLoadDecrypt()
        {
            var u = SavedUser(1, "Ann");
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
            GazeSettings.UserReset();
            var back = new UserSettings { Id = 1 };
            back.Load("");

            Assert.Equal(600, back.TimingClick);
            Assert.Equal(5, back.CalibrationPoints);
            Assert.Equal(1, back.ScrollingSpeedMaps);
            Assert.Equal(8, back.QuizNumber);   // reset keeps the quiz settings
        }

        [Fact]
        public void UserAddThenUpAndDown_SwitchBetweenSavedUsers()
        {
            GazeSettings.Global.UserCounter = 1;
            GazeSettings.User = SavedUser(1, "Ann");
            GazeSettings.UserAdd();
            Assert.True(File.Exists(Utilities.DirectoryUserData + "user_0002.xml"));
            Assert.Equal("Ann (2)", GazeSettings.User.Name);

            GazeSettings.UserUp();
            Assert.Equal((1, "Ann"), (GazeSettings.User.Id, GazeSettings.User.Name));
            GazeSettings.UserDn();
            Assert.Equal((2, 2), (GazeSettings.User.Id, GazeSettings.Global.UserId));
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void UserDelete_SwitchesToTheOtherUser(int current)
        {
            SavedUser(1, "Ann");
            SavedUser(2, "Bob");
            GazeSettings.User = new UserSettings { Id = current };
            GazeSettings.User.Load("");
            Assert.True(GazeSettings.UserDelete());

            Assert.False(File.Exists(Utilities.DirectoryUserData + "user_000" + current + ".xml"));
            Assert.Equal(3 - current, GazeSettings.User.Id);
            Assert.Equal(3 - current, GazeSettings.Global.UserId);
        }

        [Fact]
        public void CreateShare_CopiesIntoNewFolderAndJoinsExistingWithoutCopying()
        {
            string config = GazeConfig.GazeSpeakerMasterDataDirectory + "config.ini";
            string oldConfig = File.Exists(config) ? File.ReadAllText(config) : null;
            Directory.CreateDirectory(GazeConfig.GazeSpeakerMasterDataDirectory);
            SavedUser(1, "Ann");
            try
            {
                GazeConfig.CreateShare(_tmp + "/sync");
                string shared = _tmp + "/sync/gazespeaker-shared/";
                Assert.Equal(shared, GazeConfig.MyConfig.DataDirectory);
                Assert.True(GazeConfig.MyConfig.IsShared);
                Assert.True(File.Exists(Utilities.DirectoryUserData + "user_0001.xml"));
                Assert.Contains("dir=" + shared, File.ReadAllText(config));

                GazeConfig.MyConfig.DataDirectory = _dir;
                Directory.CreateDirectory(_tmp + "/cloud/gazespeaker-shared");
                GazeConfig.CreateShare(_tmp + "/cloud");
                Assert.Equal(_tmp + "/cloud/gazespeaker-shared/", GazeConfig.MyConfig.DataDirectory);
                Assert.False(Directory.Exists(Utilities.DirectoryUserData));
                GazeConfig.CreateShare(_tmp + "/Drive/GazeSpeaker-Shared");
                Assert.Equal(_tmp + "/Drive/GazeSpeaker-Shared/", GazeConfig.MyConfig.DataDirectory);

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
