/*
 * Keeps the global settings and the current user's settings as static state, and manages the
 * user_*.xml profile files. It loads the user named by Global.UserId and can add, delete and reset
 * profiles or cycle forward and back through them. Each change updates User and saves it, then
 * records the now-current id in Global and saves Global, so the global file points at the profile
 * last made current. Failures are caught and logged, and only UserDelete reports failure through
 * its return value. User is null until LoadUser runs, and every other user method dereferences it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace GazeSpeaker
{
    internal static class GazeSettings
    {
        public static GlobalSettings Global = new GlobalSettings();
        /// <summary>
        /// Null until LoadUser assigns it.
        /// </summary>
        public static UserSettings User;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Int values of Global.InputMode and Global.InputSelectionMode (Enums.cs InputMode and
        /// InputSelectionMode).
        /// </summary>
        public static class InputModes
        {
            public const int Empty = 0;
            public const int Mouse = 1;
            public const int Eyes = 2;
        }

        public static class SelectionModes
        {
            public const int Dwell = 0;
            public const int Click = 1;
            public const int Blink = 2;
        }

        /// <summary>
        /// Uses the same value, 2, as InputModes.Eyes.
        /// </summary>
        public static class SettingInputMode
        {
            public const int EyeTracker = 2;
        }

        public static bool Exists()
        {
            return Global.Exists();
        }

        public static void LoadUser()
        {
            try
            {
                // A fresh object replaces User before loading, so a failed Load leaves User
                // holding this new instance rather than the previous user.
                User = new UserSettings();
                User.Id = Global.UserId;
                User.Load("");
            }
            catch (Exception e)
            {
                log.Error("load user", e);
            }
        }
		
		public static void UserAdd()
		{
			try
			{
				// Saves the current profile under its old id first. The same in-memory settings
				// are then given a new id and saved again, so the new user starts as a clone. For
				// example, with UserCounter at 3, a user named "Default" is copied to id 4 as
				// "Default (4)".
				User.Save("");             

				Global.UserCounter++;
				Global.UserId = Global.UserCounter;
				User.Id = Global.UserCounter;
				User.Name = User.Name + " (" + Global.UserCounter + ")";
				User.Save("");
				// Global is saved last, so the incremented counter and the new current id are
				// persisted together.
				Global.Save();
			}
			catch (Exception e)
			{
                log.Error("user save", e);
			}
		}

        public static bool UserDelete()
        {
            try
            {
                // With fewer than two user_*.xml files nothing is deleted, so one user always
                // remains, and true is still returned. False comes only from a caught exception.
                string[] userFiles = Directory.GetFiles(Utilities.DirectoryUserData, "user_*.xml");
                if (userFiles.Count() > 1)
                {
                    User.Delete();
                    // listed again after the delete, so the deleted file is not the one reloaded
                    userFiles = Directory.GetFiles(Utilities.DirectoryUserData, "user_*.xml");
                    // Picks the first file in GetFiles' listing order as the new current user.
                    User.Load(userFiles[0]);
                    Global.UserId = User.Id;
                    Global.Save();
                    User.Save("");
                    return true;
                }
                else
                    return true;
            }
            catch (Exception e)
            {
                log.Error("user delete", e);
                return false;
            }
        }

        public static void UserReset()
        {
            try
            {
                // The reset is written straight back to the user's file.
                User.Reset();
                User.Save("");
            }
            catch (Exception e)
            {
                log.Error("user reset", e);
            }
        }

        public static void UserUp()
        {
            Move(1);
        }

        public static void UserDn()
        {
            Move(-1);
        }
		
        /// <summary>
        /// A dir of 1 steps forward and any other value steps backward, wrapping at both ends.
        /// </summary>
        private static void Move(int dir)
        {
            try
            {
                int index = -1;
                // Compared lower-cased, so a path that differs only in case still matches. A match
                // also needs FileName to return the same path form that GetFiles lists.
                string file = User.FileName().ToLower(); 
                string[] files = Directory.GetFiles(Utilities.DirectoryUserData, "user_*.xml");
                for (int i=0; i < files.Count(); i++)
                {
                    if (files[i].ToLower() == file)
                    {
                        index = i;
                        break;
                    }
                }

                
                // Example with three files: from index 2, forward wraps to 0, and from index 0,
                // backward wraps to 2. If the current file was not found (index -1), forward picks
                // 0 and backward picks the last file.
                if (dir == 1)
                {
                    if (index > -1 && index < files.Count() - 1) index++;
                    else index = 0;
                }
                else
                {
                    if (index > -1 && index > 0) index--;
                    else index = files.Count() - 1;
                }
                
                // With no files, backward yields -1 and forward yields 0, and both are rejected
                // here, so nothing is switched.
                if (index >= 0 && index < files.Count())
                {
                    // The current profile is saved before switching, so its changes carry over to
                    // its file.
                    User.Save("");
                    User.Load(files[index]);
                    Global.UserId = User.Id;
                    Global.Save();
                    User.Save("");
                }
            }
            catch (Exception e)
            {
                log.Error("move", e);
            }
        }
    }
}
