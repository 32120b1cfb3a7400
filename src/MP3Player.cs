/*
 * Plays an audio file through the Windows MCI string interface in winmm.dll, keeping at most one
 * file open under the alias MediaFile. Play closes the file it opened before, then opens and
 * starts the new one; Close releases it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Lecteur MP3 - MP3 Player
    /// </summary>
    public static class MP3Player
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string _command;
        private static bool _isOpen;

        /// <summary>
        /// Every call here sends a command string with no return buffer and no callback window.
        /// </summary>
        [DllImport("winmm.dll")]
        private static extern long mciSendString(string strCommand, StringBuilder strReturn, int iReturnLength, IntPtr hwndCallback);
        static MP3Player()
        {
            _isOpen = false;
        }

        public static void Close()
        {
            try
            {
                _command = "close MediaFile";
                mciSendString(_command, null, 0, IntPtr.Zero);
                _isOpen = false;
            }catch(Exception ex)
            {
                log.Error("close",ex);
            }
        }

        public static void Play(string sFileName)
        {
            try
            {
                if (_isOpen) Close();
                // The quotes keep a path with spaces as a single argument, and type mpegvideo lets
                // MCI open MP3 files.
                _command = "open \"" + sFileName + "\" type mpegvideo alias MediaFile";
                mciSendString(_command, null, 0, IntPtr.Zero);
                // Play without wait returns at once, so the audio keeps playing until Close or the
                // next Play.
                _command = "play MediaFile";
                mciSendString(_command, null, 0, IntPtr.Zero);
                _isOpen = true;
            }catch(Exception ex)
            {
                log.Error("play",ex);
            }
        }

    }
}
