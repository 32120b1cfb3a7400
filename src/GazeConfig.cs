/*
 * Keeps the program's data-location settings, a shared flag and the folder user data lives in,
 * reading them from and writing them to config.ini in the master directory under Documents. Load
 * runs the media migration, parses the file or writes one when it is missing, and creates the
 * working folders. CreateShare and CancelShare change the values in MyConfig and persist them
 * through Save. The state sits in the static MyConfig object, so every property returns the values
 * last loaded or set.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace GazeSpeaker
{
	public static class GazeConfig
	{
		/// <summary>
		/// Settings object shared by all members; Load fills it from config.ini and Save writes its
		/// two values back.
		/// </summary>
		public static ConfigContext MyConfig = new ConfigContext();
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Static fields are initialised in textual order, so this must stay above _configFile;
		/// below it, the property would still return null and the config path would become just
		/// config.ini, relative to the working directory.
		/// </summary>
		private static string _GazeSpeakerMasterDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/gazespeaker/";
		private static string _configFile = GazeSpeakerMasterDataDirectory + "config.ini";

		/// <summary>
		/// Migration runs first, then the master folder is made, then the config is read. With no
		/// config file, the current MyConfig values are saved as the new file before the folders
		/// are created. Lines are split on '=' and only the first two pieces are used, so
		/// dir=C:/a=b sets DataDirectory to C:/a; lines of one character or less and unknown keys
		/// are ignored. Any exception, including one from CreateDirectories, is logged, not thrown.
		/// </summary>
		public static void Load()
		{
			try {
				ConfigMove.CheckMove();
				Directory.CreateDirectory(GazeSpeakerMasterDataDirectory);
				if (!File.Exists(_configFile)) {
					Save();
					CreateDirectories();
					return;
				}
				string[] lines = File.ReadAllLines(_configFile);
				foreach (string l in lines) {
					if (l.Length > 1) {
						string[] p = l.Split('=');
						if (p.Count() > 1) {
							switch (p[0]) {
							case "shared":
								MyConfig.IsShared = Utilities.BoolParse(p[1]);
								break;
							case "dir":
								MyConfig.DataDirectory = p[1];
								break;
							}
						}
					}
				}
				CreateDirectories();
			} catch (Exception e) {
				log.Error("load", e);
			}
		}
		/// <summary>
		/// Creates the local and shared data folders that the program reads and writes.
		/// </summary>
		private static void CreateDirectories()
		{
			// CreateDirectory makes any missing parents and leaves existing folders untouched, so
			// this runs on every load without changing folders that already exist.
			foreach (string d in new string[] { Utilities.DirectoryMedia, Utilities.DirectoryCalibration, Utilities.DirectoryEmails,
				Utilities.DirectorySessions, Utilities.DirectoryTemp, Utilities.DirectoryUpdates, Utilities.DirectoryUserData,
				Utilities.DirectoryContacts, Utilities.DirectoryNotes, Utilities.DirectoryGridsUser, Utilities.DirectoryQuizUser,
				Utilities.DirectoryUserImages, Utilities.DirectoryImages, Utilities.DirectoryVideos })
				Directory.CreateDirectory(d);
		}
		/// <summary>
		/// Overwrites config.ini with the two keys Load reads back; bool.ToString writes True or
		/// False. Errors are logged and not passed to the caller.
		/// </summary>
		public static void Save()
		{
			try {
				using (StreamWriter sw = new StreamWriter(_configFile, false)) {
					sw.WriteLine("shared=" + MyConfig.IsShared.ToString());
					sw.WriteLine("dir=" + MyConfig.DataDirectory);
				}
			} catch (Exception e) {
				log.Error("save", e);
			}
		}

		// configuration stored on desktop
		public static string GazeSpeakerMasterDataDirectory {
			get { return _GazeSpeakerMasterDataDirectory; }
		}
		/// <summary>
		/// Returns the same path as the master directory.
		/// </summary>
		public static string GazeSpeakerLocalDataDirectory {
			get { return _GazeSpeakerMasterDataDirectory; }
		}
		// user data can be shared between devices (phone, desktop, ...)
		public static bool GazeSpeakerDirectoryIsShared {
			get { return MyConfig.IsShared; }
		}
		public static string GazeSpeakerSharedDataDirectory {
			get { return MyConfig.DataDirectory; }
		}

		/// <summary>
		/// A folder whose last segment is gazespeaker-shared, in any letter case, is used as it is.
		/// Otherwise a gazespeaker-shared subfolder is used, and only when it does not exist yet is
		/// it created and filled with copies of the grids, notes, contacts, quiz, users and media
		/// folders. Example: E:/Cloud gives DataDirectory E:/Cloud/gazespeaker-shared/ with
		/// IsShared true, and Save then persists both.
		/// </summary>
		public static void CreateShare(string folder)
		{
			try {
				string f = "";
				if (GetFolderName(folder) == "gazespeaker-shared")
					f = folder;
				else {
					f = folder + "/gazespeaker-shared";
					if (!Directory.Exists(f)) {
						Directory.CreateDirectory(f);
						// copy contents of current folder there
						CopyFolder(Utilities.DirectoryGridsUser, f + "/grids");
						CopyFolder(Utilities.DirectoryNotes, f + "/notes");
						CopyFolder(Utilities.DirectoryContacts, f + "/contacts");
						CopyFolder(Utilities.DirectoryQuizUser, f + "/quiz");
						CopyFolder(Utilities.DirectoryUserData, f + "/users");
						CopyFolder(Utilities.DirectoryUserMedia, f + "/myMedia");
					}
				}
				MyConfig.DataDirectory = f + "/";
				MyConfig.IsShared = true;
				Save();
			} catch (Exception e) {
				log.Error("Move", e);
			}
		}
		/// <summary>
		/// Points DataDirectory back at the master directory path and saves; files in the shared
		/// folder are neither copied back nor removed.
		/// </summary>
		public static void CancelShare()
		{
			try {
				MyConfig.DataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/gazespeaker/";
				MyConfig.IsShared = false;
				Save();
			} catch (Exception e) {
				log.Error("CancelShare", e);
			}
		}

		/// <summary>
		/// Returns the last path segment in lower case after normalising separators. Example:
		/// D:\Sync\GazeSpeaker-Shared becomes D:/Sync/GazeSpeaker-Shared and yields
		/// gazespeaker-shared. A trailing separator leaves an empty last segment, so the result is
		/// empty.
		/// </summary>
		private static string GetFolderName(string dir)
		{
			try {
				if (dir.Length < 1)
					return "";
				string d = dir.Replace(@"\\", "/").Replace(@"\", "/").Replace("//", "/");
				string[] p = d.Split('/');
				if (p.Count() < 1)
					return "";
				return p[p.Count()-1].ToLower();
			} catch (Exception e) {
				log.Error("GetFolderName", e);
				return "";
			}
		}
		/// <summary>
		/// Skips a source that does not exist, so CreateShare copies only the folders that are
		/// present.
		/// </summary>
		private static void CopyFolder(string source, string destination)
		{
			try {
				if (Directory.Exists(source))
					DirectoryCopy(source, destination);
			} catch (Exception e) {
				log.Error("Copy", e);
			}
		}

		/// <summary>
		/// Recursive copy: the files of this level go first, then each subfolder is copied into a
		/// folder of the same name under the destination. CopyTo does not overwrite, so an existing
		/// destination file throws; the catch logs it and the rest of that level is skipped.
		/// </summary>
		private static void DirectoryCopy(string sourceDirName, string destDirName)
		{
		// http://msdn.microsoft.com/en-us/library/bb762914.aspx
			try {
				DirectoryInfo dir = new DirectoryInfo(sourceDirName);
				DirectoryInfo[] dirs = dir.GetDirectories();
				if (!dir.Exists)
					return;
				if (!Directory.Exists(destDirName))
					Directory.CreateDirectory(destDirName);

				FileInfo[] files = dir.GetFiles();
				foreach (FileInfo file in files) {
					string temppath = Path.Combine(destDirName, file.Name);
					file.CopyTo(temppath, false);
				}
				foreach (DirectoryInfo subdir in dirs) {
					string temppath = Path.Combine(destDirName, subdir.Name);
					DirectoryCopy(subdir.FullName, temppath);
				}
			} catch (Exception e) {
				log.Error("Directory Copy", e);
			}
		}
	}
}
