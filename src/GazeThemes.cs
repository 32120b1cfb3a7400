using static GazeSpeaker.Localization;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;

namespace GazeSpeaker
{
    public static class GazeThemes
    {
        #region Log
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Private and public members
        /// <summary>
        /// All themes.
        /// </summary>
        public static List<GazeTheme> AllThemes = new List<GazeTheme>();

        /// <summary>
        /// The one that is used now.
        /// </summary>
        public static GazeTheme Theme = new GazeTheme();
        #endregion

        /// <summary>
        /// Loads all themes.
        /// </summary>
        public static void LoadAll()
        {
            try
            {
                if (Directory.Exists(Utilities.DirectoryThemes))
                {
                    // GazeTheme.Load logs its own errors, so a file that fails to load is still
                    // listed and the files after it are read. The list is never cleared, so a
                    // second call adds duplicates.
                    foreach (string filename in Directory.GetFiles(Utilities.DirectoryThemes, "*.xml"))
                    {
                        GazeTheme theme = new GazeTheme();
                        theme.Load(filename);
                        AllThemes.Add(theme);
                    }
                }
                else
                {
                    log.Fatal("directory themes not found");
                    ErrorMessages.Fatal(Strings.ErrorDirectoryNotFound, "Programs: Gazespeaker/themes/");
                }
            }
            catch (Exception er)
            {
                log.Error("LoadAll", er);
            }
        }

        /// <summary>
        /// Find the theme with the given id in all themes.
        /// </summary>
        public static GazeTheme Find(string id)
        {
            try
            {
                foreach (GazeTheme th in GazeThemes.AllThemes)
                {
                    // Ids match by ordinal, case-sensitive comparison.
                    if (th.Id == id) return th;
                }
                // An unknown id falls back to the first theme. Null comes only when no theme is
                // loaded.
                if (AllThemes.Count > 0) return AllThemes[0];
                return null;
            }
            catch (Exception er)
            {
                log.Error("find " + id, er);
                return null;
            }
        }

        /// <summary>
        /// Find the theme with the given id in all themes and return its index.
        /// </summary>
        public static int FindIndex(string id)
        {
            try
            {
                int n = 0;
                foreach (GazeTheme th in GazeThemes.AllThemes)
                {
                    if (th.Id == id) return n;
                    n++;
                }
                // Unlike Find, there is no fallback here: -1 means no exact match.
                return -1;
            }
            catch (Exception er)
            {
                log.Error("find index " + id, er);
                return -1;
            }
        }

        /// <summary>
        /// Load the theme that is in settings.
        /// </summary>
        public static void LoadTheme()
        {
            try
            {
                int n = FindIndex(GazeSettings.Global.Theme);
                if (n < 0)
                {
                    if (AllThemes.Count > 0)
                        Theme.Load(Utilities.DirectoryThemes + AllThemes[0].Id + ".xml");
                    else
                    {
                        log.Fatal("no themes found");
                        ErrorMessages.Fatal(Strings.ErrorNoThemeFound, "Programs: Gazespeaker/themes/");
                    }
                }
                if (n >= 0)
                {
                    // The id is joined straight onto DirectoryThemes, so that path must end in a
                    // separator.
                    string filename = Utilities.DirectoryThemes + GazeSettings.Global.Theme + ".xml";
                    // A missing file leaves Theme unchanged and writes nothing to the log.
                    if (File.Exists(filename)) Theme.Load(filename);
                }
            }
            catch (Exception er)
            {
                log.Error("load theme", er);
            }
        }

    } // Class
}
