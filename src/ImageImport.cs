/*
 * Lets the user pick one or more image files in a standard open dialog and copies them into the
 * given directory, creating it first if needed; any error is logged rather than thrown.
 */
using log4net;
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;

namespace GazeSpeaker
{
    public static class ImageImport
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void Get(string dir)
        {
            try
            {
                string fileName = "";
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.gif;*.tif;...";
                dlg.Multiselect = true;
                bool? result = dlg.ShowDialog();
                if (result == true)
                {
                    foreach (string file in dlg.FileNames)
                    { 
                        fileName = Path.GetFileName(file);
                        // Copy does not overwrite, so a name already in the folder is skipped and
                        // the remaining files are still imported.
                        if (File.Exists(dir + fileName)) continue;
                        // The target path is plain concatenation, so dir must end with a path
                        // separator. An exception here ends the loop and leaves the later files
                        // uncopied.
                        File.Copy(file, dir + fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("import", ex);
            }
        }
    }
}
