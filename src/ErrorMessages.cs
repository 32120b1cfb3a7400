/*
 * Shows error messages in a modal box, with one variant ending the process once the user confirms;
 * failures of the display itself are logged.
 */
using System;
using System.Windows;

namespace GazeSpeaker
{
    public static class ErrorMessages
    { //reacciones ante errores fatales
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        //fatal errors with exit
        public static void Fatal(string errormsg, string context)
        {
            try
            {
                string msg = errormsg + ":" + context + Environment.NewLine + Environment.NewLine + Localization.Strings.FatalErrorRestart;
                MessageBoxResult r = MessageBox.Show(msg, Localization.Strings.FatalError, MessageBoxButton.OK);
                // Runs only after the box is dismissed; if showing it throws, the catch logs the
                // exception and the process keeps running.
                Environment.Exit(110);
            }
            catch (Exception e)
            { log.Error("fatal", e); }
        }

        public static void Error(string errormsg, string context = "")
        {
            try
            {
                string msg = errormsg;
                // A colon joins the context only when one is given, e.g. Error("Save failed",
                // "notes.txt") shows "Save failed:notes.txt".
                if (context != "") msg += ":" + context;
                MessageBoxResult r = MessageBox.Show(msg, Localization.Strings.Error, MessageBoxButton.OK);
            }
            catch (Exception e)
            { log.Error("error", e); }
        }
    }
}
