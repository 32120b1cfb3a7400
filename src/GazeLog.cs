/*
 * Keeps per-session records in the sessions directory: an action log with one tab-separated line
 * per event, and a separate comments text file. Write and NewSession append to the log of the
 * session held in GazeSettings.Global, while Exists and Read take an explicit id; FileName and
 * FileComments build the two paths. Each method catches its own exceptions and reports them
 * through log4net, and the readers fall back to an empty list, false or null.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GazeSpeaker
{
    public static class GazeLog
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Marks the start of a session by appending a line whose action is the localized session
        /// label and whose content is empty.
        /// </summary>
        public static void NewSession()
        {
            try
            {
                Write(Localization.Strings.LogSession, "");
            }
            catch (Exception ex)
            {
                log.Error("new session", ex);
            }
        }

        public static void Write(string action, string content="")
        {
            try
            {
                // The file is opened in append mode on every call, so it is created on first use
                // and closed again before returning.
                using (StreamWriter w = new StreamWriter(FileName(), true))
                {
                    DateTime date = DateTime.Now;
                    // The date uses the current culture's default format, and Read hands it back
                    // as that same text.
                    w.WriteLine(date.ToString() +
                        "\t" + action + "\t" + content);
                }
            }
            catch (Exception ex)
            {
                log.Error("write", ex);
            }
        }

        /// <summary>
        /// A sessionId of 0 means the current session from GazeSettings.Global. The id is
        /// zero-padded to six digits, so session 42 maps to 000042.log.
        /// </summary>
        private static string FileName(long sessionId = 0)
        {
            try
            {
                if (sessionId == 0) sessionId = GazeSettings.Global.SessionId;
                return Utilities.DirectorySessions + sessionId.ToString("000000") + ".log";
            }
            catch (Exception ex)
            {
                log.Error("filename", ex);
                return "";
            }
        }

        public static bool Exists(long sessionId)
        {
            try
            {
                return System.IO.File.Exists( FileName(sessionId));
            }
            catch (Exception ex)
            {
                log.Error("exists", ex);
                return false;
            }
        }


        public static List<LogData> Read( long sessionId )
        {
            List<LogData> logData = new List<LogData>();
            try
            {
                if (File.Exists(FileName(sessionId)))
                {
                    string[] lines = File.ReadAllLines(FileName(sessionId));
                    foreach (string line in lines)
                    {
                        string[] split = line.Split('\t');
                        // Lines with fewer than three fields are skipped, and any text after a
                        // third tab is dropped. A missing file yields an empty list.
                        if (split.Length > 2)
                        {
                            LogData data = new LogData();
                            data.Date = split[0];
                            data.Action = split[1];
                            data.Content = split[2];
                            logData.Add(data);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("read", ex);
            }

            return logData;
        }

        private static string FileComments(long sessionId)
        {
            try
            {
                // Unlike FileName, the id is not padded and 0 is not replaced, so session 42 maps
                // to 42.txt.
                return Utilities.DirectorySessions + sessionId.ToString() + ".txt";
            }
            catch (Exception ex)
            {
                log.Error("file comments", ex);
                return "";
            }

        }

        public static bool ExistsComments(long sessionId)
        {
            try
            {
                return System.IO.File.Exists(FileComments(sessionId));
            }
            catch (Exception ex)
            {
                log.Error("exists comments", ex);
                return false;
            }

        }

        /// <summary>
        /// Returns null, not an empty array, when the file is absent or cannot be read, so callers
        /// must check for null.
        /// </summary>
        public static string[] ReadAllComments(long sessionId)
        {
            try
            {
                if (File.Exists(FileComments(sessionId)))
                {
                    return File.ReadAllLines(FileComments(sessionId));
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                log.Error("read all comments", ex);
                return null;
            }
        }

        public static void WriteComments( string text, long sessionId )
        {
            try
            {
                using (StreamWriter w = new StreamWriter(FileComments(sessionId), true))
                {
                    w.WriteLine( text);
                }
            }
            catch (Exception ex)
            {
                log.Error("write comments", ex);
            }
        }
    }
}
