/*
 * Writes the grid writer's current text to a fixed temporary file and opens it, either through
 * Process.Start on the path alone or with a given program, and can also launch an executable by
 * name. SaveTemp returns an empty string on failure, and OpenText uses that to skip the launch.
 * Each method logs its exceptions instead of throwing them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Speech.Synthesis;
using System.Windows.Automation;
using System.Diagnostics;

namespace GazeSpeaker
{
    public static class GazeInterface
    {
        #region Variables
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Files
        public static void OpenText(String program)
        {
            try
            {
                String File = SaveTemp();
                if (File != "")
                {
                    // An empty program passes only the file path to Process.Start; otherwise the
                    // path becomes the argument to the given program.
                    if (program == "") { Process.Start(File); }
                    else { Process.Start(program, File); } 
                }
            }
            catch (Exception e) { log.Error("Open Text", e); }
        }
        public static void RunExe(String program)
        {
            try
            {
                Process.Start(program);
            }
            catch (Exception e) { log.Error("Run Exe", e); }
        }
        public static string SaveTemp()
        {
            string path = "";
            try
            {
                if (!Directory.Exists(Utilities.DirectoryTemp)) { Directory.CreateDirectory(Utilities.DirectoryTemp); }
                path = Utilities.DirectoryTemp + "Gridwriter.txt";
                // Append is false, so each call replaces the previous contents of the same file.
                using (var tw = new StreamWriter(path, false))
                {
                    tw.WriteLine(GridWriter.TextWriter());
                }
            }
            catch (Exception e) { log.Error("Save Temp", e); path = ""; }
            return path;
        }
        #endregion
    }
}
