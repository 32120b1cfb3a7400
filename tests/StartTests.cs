/*
 * Tests start-up and user handling: the first run and the next start, round trips of the global
 * and user settings files, and adding, switching and deleting users. They also cover creating and
 * reading config.ini, and splitting sample media from the user's own media. Users() gives a test
 * an empty users folder and a new GlobalSettings, after asserting that the shared data folder lies
 * under the temp folder, so deleting it cannot touch a real home. That temp location comes from
 * TestHome, which sets HOME before any test runs.
 */
using System;
using System.IO;
using Xunit;

namespace GazeSpeaker.Tests
{
    [Collection("GazeSpeaker")]
    public class StartTests
    {
        // An empty users folder (the code does not create it yet) and fresh global settings.
        static string Users()
        {
            Assert.StartsWith(Path.GetTempPath(), GazeConfig.GazeSpeakerSharedDataDirectory);
            if (Directory.Exists(Utilities.DirectoryUserData)) Directory.Delete(Utilities.DirectoryUserData, true);
            Directory.CreateDirectory(Utilities.DirectoryUserData);
            // A new GlobalSettings restores the default UserId and UserCounter, which the
            // numbering of user files in these tests relies on.
            GazeSettings.Global = new GlobalSettings();
            return Utilities.DirectoryUserData;
        }

        /// <summary>
        /// Reads a user file into a new object, so the asserts see what was written to disk and not
        /// the live GazeSettings.User.
        /// </summary>
        static UserSettings Read(string file)
        {
            UserSettings u = new UserSettings();
            u.Load(file);
            return u;
        }

        [Fact]
        public void FirstRunSavesSettingsAndNextStartLoadsThem()
        {
            Users();
            // No global settings file has been saved yet, so Exists is false, as on a first start.
            Assert.False(GazeSettings.Exists());
            // InitUI: the first user, then Continue.
            GazeSettings.LoadUser();
            // With no user files, LoadUser gives a new user, whose Id is then taken from
            // UserCounter.
            GazeSettings.User.Id = GazeSettings.Global.UserCounter;
            GazeSettings.User.Name = "Anna";
            GazeSettings.User.Save("");
            GazeSettings.Global.Save();
            // Next start: MainWindow finds the settings and loads the user they name.
            Assert.True(GazeSettings.Exists());
            // A new GlobalSettings drops the values held in memory, so what follows reads them
            // from disk, including the user id that LoadUser uses.
            GazeSettings.Global = new GlobalSettings();
            GazeSettings.Global.Load();
            GazeSettings.LoadUser();
            Assert.Equal("Anna", GazeSettings.User.Name);
        }

        [Fact]
        public void GlobalSettingsSavedAndLoadedBack()
        {
            Users();
            GlobalSettings g = GazeSettings.Global;
            // Every field gets a different value, so two attributes read into each other's place
            // would fail the comparison.
            g.SessionId = 7; g.UserId = 3; g.UserCounter = 4; g.GridIdCounter = 9; g.GridIdMasterKey = "K";
            g.Save();
            // On .NET 10 Load stops at DefaultLanguage (GazeLanguages holds WPF types), so only
            // the attributes written before it are checked.
            GlobalSettings r = new GlobalSettings();
            r.Load();
            // The values are boxed into object arrays so that ints and a string compare in a
            // single assert.
            Assert.Equal(new object[] { 7, 3, 4, 9, "K" }, new object[] { r.SessionId, r.UserId, r.UserCounter, r.GridIdCounter, r.GridIdMasterKey });
            // The file is closed again, also when reading stops part way as here.
            Assert.False(TestHome.IsOpen(r.FileName()));
        }

        [Fact]
        public void UserSettingsSavedAndLoadedBack()
        {
            string file = Users() + "u.xml";
            UserSettings u = new UserSettings();
            // The fields cover int, string, bool and double values, each of a kind the file must
            // write and parse.
            u.Id = 5; u.Name = "Bob"; u.StartGridId = "G1"; u.StartUpGridsOnly = false; u.MailPort = 995;
            u.MailSSL = true; u.MailServerPop = "localhost"; u.TimingClick = 900; u.AlternatingEyeSpeed = 2.5; u.QuizRandom = false;
            u.Save(file);
            UserSettings r = Read(file);
            Assert.Equal(new object[] { 5, "Bob", "G1", false, 995, true, "localhost", 900, 2.5, false },
                new object[] { r.Id, r.Name, r.StartGridId, r.StartUpGridsOnly, r.MailPort, r.MailSSL, r.MailServerPop, r.TimingClick, r.AlternatingEyeSpeed, r.QuizRandom });
            // A field that was never set loads as an empty string.
            Assert.Equal("", r.MailUsername);
            // Loading leaves IsUpdated false, so a load alone does not count as a change to save.
            Assert.False(r.IsUpdated);
        }

        [Fact]
        public void UserSaveWritesTheDefaultFileOnlyAfterAChange()
        {
            Users();
            UserSettings u = new UserSettings();
            u.Id = 6;
            // Setting only Id does not count as a change, so Save("") writes no file here; setting
            // TimingClick below does.
            u.Save("");
            Assert.False(File.Exists(u.FileName()));
            u.TimingClick = 700;
            u.Save("");
            Assert.Equal(700, Read(u.FileName()).TimingClick);
        }

        [Fact]
        public void UserAddKeepsTheOldUserAndSelectsTheNewOne()
        {
            string users = Users();
            GazeSettings.LoadUser();
            GazeSettings.User.Name = "Anna";
            // UserAdd keeps the current user in user_0001 and saves a new user as user_0002, named
            // after the old one with the number 2 in brackets. The global file then holds 2 both
            // as the current user and as the counter.
            GazeSettings.UserAdd();
            Assert.Equal("Anna", Read(users + "user_0001.xml").Name);
            Assert.Equal("Anna (2)", Read(users + "user_0002.xml").Name);
            GlobalSettings g = new GlobalSettings();
            g.Load();
            Assert.Equal(new[] { 2, 2, 2 }, new[] { GazeSettings.User.Id, g.UserId, g.UserCounter });
        }

        [Fact]
        public void MoveSavesTheCurrentUserAndSwitches()
        {
            string users = Users();
            GazeSettings.LoadUser();
            GazeSettings.User.Name = "Anna";
            GazeSettings.UserAdd();
            GazeSettings.User.TimingClick = 900;
            // UserUp saves the current user before switching, which is why 900 is found in
            // user_0002. It then loads the other user and stores its id, 1, in the global file.
            GazeSettings.UserUp();
            Assert.Equal("Anna", GazeSettings.User.Name);
            Assert.Equal(900, Read(users + "user_0002.xml").TimingClick);
            GlobalSettings g = new GlobalSettings();
            g.Load();
            Assert.Equal(1, g.UserId);
            // Two users: down wraps round to the other one as well.
            GazeSettings.UserDn();
            Assert.Equal(new[] { 2, 2 }, new[] { GazeSettings.User.Id, GazeSettings.Global.UserId });
        }

        [Fact]
        public void UserDeleteOfTheFirstFileSwitchesToAnotherUserAndKeepsTheLast()
        {
            string users = Users();
            GazeSettings.LoadUser();
            GazeSettings.User.Name = "Anna";
            GazeSettings.UserAdd();
            // The fault: the current user is the first file listed.
            string first = Directory.GetFiles(users, "user_*.xml")[0];
            GazeSettings.User.Load(first);
            int deleted = GazeSettings.User.Id;
            GazeSettings.User.Name = "Gone";
            Assert.True(GazeSettings.UserDelete());
            Assert.False(File.Exists(first));
            Assert.NotEqual(deleted, GazeSettings.User.Id);
            Assert.Equal(GazeSettings.User.Id, GazeSettings.Global.UserId);
            // The last user is not deleted.
            Assert.True(GazeSettings.UserDelete());
            Assert.Single(Directory.GetFiles(users, "user_*.xml"), GazeSettings.User.FileName());
        }

        [Fact]
        public void ConfigIsCreatedWhenMissingAndLoadedBack()
        {
            Assert.StartsWith(Path.GetTempPath(), GazeConfig.GazeSpeakerMasterDataDirectory);
            Directory.CreateDirectory(GazeConfig.GazeSpeakerMasterDataDirectory);
            string ini = GazeConfig.GazeSpeakerMasterDataDirectory + "config.ini";
            string dir = GazeConfig.MyConfig.DataDirectory;
            File.Delete(ini);
            if (Directory.Exists(Utilities.DirectoryMedia)) Directory.Delete(Utilities.DirectoryMedia, true);
            // With config.ini and the media folder deleted, Load writes a new ini from the current
            // values and creates the media folders.
            GazeConfig.Load();
            // The ini holds two lines, the shared flag and then the data folder.
            Assert.Equal(new[] { "shared=False", "dir=" + dir }, File.ReadAllLines(ini));
            // The grid editor lists the image folders under this one first.
            Assert.True(Directory.Exists(Utilities.DirectoryImages));
            try
            {
                // The line without '=' and the unknown key are skipped, and shared and dir are
                // still read around them.
                File.WriteAllLines(ini, new[] { "shared=True", "x", "colour=red", "dir=/tmp/elsewhere/" });
                GazeConfig.Load();
                Assert.True(GazeConfig.GazeSpeakerDirectoryIsShared);
                // The users folder follows the loaded dir, with users/ appended.
                Assert.Equal("/tmp/elsewhere/users/", Utilities.DirectoryUserData);
            }
            finally
            {
                // The config is restored in memory and on disk for the tests that follow.
                GazeConfig.MyConfig.IsShared = false;
                GazeConfig.MyConfig.DataDirectory = dir;
                GazeConfig.Save();
            }
        }

        [Fact]
        public void CheckMoveSplitsSamplesFromTheUsersMedia()
        {
            string my = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/gazespeaker/";
            // Personal resolves under the temp HOME set by TestHome; this assert runs before
            // anything is deleted.
            Assert.StartsWith(Path.GetTempPath(), my);
            foreach (string d in new[] { "media", "myMedia", "mymedia" })
                if (Directory.Exists(my + d)) Directory.Delete(my + d, true);
            // Nothing to split: no folder is made, so the move is tried again next start.
            ConfigMove.CheckMove();
            Assert.False(Directory.Exists(my + "myMedia"));
            // The listed names carry '\' (one file name on Linux, a subfolder on Windows).
            Directory.CreateDirectory(my + "media/Balls");
            // On Linux the backslash is part of the name, so this is one file in media, named like
            // a listed sample.
            File.WriteAllText(my + "media/" + "Balls\\ball0.png", "sample");
            File.WriteAllText(my + "media/mine.jpg", "user");
            // The listed sample stays in media and the user's own file moves to myMedia, where no
            // Balls subfolder is made.
            ConfigMove.CheckMove();
            Assert.True(File.Exists(my + "media/" + "Balls\\ball0.png"));
            Assert.False(File.Exists(my + "myMedia/" + "Balls\\ball0.png"));
            Assert.True(File.Exists(my + "myMedia/mine.jpg"));
            Assert.False(Directory.Exists(my + "myMedia/Balls"));
            Directory.Delete(my + "media", true);
            Directory.Delete(my + "myMedia", true);
        }
    }
}
