/*
 * Holds the loading status and reruns a fixed sequence of loaders on a background thread when the
 * language changes. Load records the language and keyboard to return to, loads two parts
 * synchronously and starts the thread; ChangeLanguage and RestoreLanguage change the global
 * settings and start it again. ThreadLoader marks the status Loading under a lock, runs the
 * loaders in order and sets Loaded whether or not they succeed.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Main GazeSpeaker context.
    /// </summary>
    static class GazeContext
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType); //!< For debugging.

        /// <summary>
        /// Status is context is loading or loaded.
        /// </summary>
        public enum Status
        {
            Empty,
            Loading,
            Loaded,
            Ready
        }

        public static Status Context { get; set; } //!< Current context status.

        /// <summary>
        /// Data used during loading process.
        /// </summary>
        public static LoadingContext Loading;

        /// <summary>
        /// Language and keyboard captured by Load; -1 means there is nothing to restore.
        /// </summary>
        static int _restoreLanguageId = -1;
        static string _restoreKeyboardId = "";

        static readonly object _loaderLock = new object();

        public static bool stopTracking = false;

        public static bool stopReturn = false;
        public static bool stopClearAll = false;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static GazeContext()
        {
            Loading = new LoadingContext();
            Context = Status.Empty;
        }

        /// <summary>
        /// Start loading process.
        /// </summary>
        public static void Load()
        {
            try
            {
                // Captured before any change so RestoreLanguage can return to the values in place
                // when Load ran.
                _restoreLanguageId = GazeSettings.Global.DefaultLanguageId;
                _restoreKeyboardId = GazeSettings.Global.KeyboardId;
                GazeIntelligent.Load();
                GazeTrackerCalibration.Load();
                Thread NewThread = new Thread(ThreadLoader);
                NewThread.Start();
            }
            catch (Exception e)
            {
                log.Error("load", e);
            }
        }

        public static void ChangeLanguage(string lang)
        {
            try
            {
                int languageId = GazeLanguages.FindLanguageId(lang);
                // An unknown language name changes nothing and starts no reload.
                if (languageId < 0) return;
                GazeSettings.Global.DefaultLanguageId = languageId;
                GazeSpeech.SetVoice(GazeSettings.Global.DefaultLanguage);

                // Changing language also resets the keyboard to that language's default.
                GazeSettings.Global.KeyboardId = GazeLanguages.DefaultKeyboardId(GazeSettings.Global.DefaultLanguage);

                UpdateLanguage();

            }
            catch (Exception e)
            {
                log.Error("change language", e);
            }

        }

        public static void UpdateLanguage()
        {
            try
            {
                Thread NewThread = new Thread(ThreadLoader);
                NewThread.Start();
            }
            catch (Exception e)
            {
                log.Error("update language", e);
            }
        }

        public static void RestoreLanguage()
        {
            try
            {
                // Returns when Load never ran or the saved language is already current; in that
                // second case the saved values are kept.
                if (_restoreLanguageId < 0) return;
                if (_restoreLanguageId == GazeSettings.Global.DefaultLanguageId) return;

                GazeSettings.Global.DefaultLanguageId = _restoreLanguageId;
                // Cleared so a second call does nothing.
                _restoreLanguageId = -1;

                GazeSettings.Global.KeyboardId = _restoreKeyboardId;
                _restoreKeyboardId = "";

              Thread NewThread = new Thread(ThreadLoader);
                NewThread.Start();
            }
            catch (Exception e)
            {
                log.Error("restore language", e);
            }
        }

        static void ThreadLoader()
        {
            try
            {
                // Only one loader runs at a time: a thread started while another is loading
                // returns here, so the request is skipped rather than queued.
                lock (_loaderLock)
                {
                    if (Context == Status.Loading) return;
                    Context = Status.Loading;
                }

                // Later steps read the DefaultLanguage the caller has already set in the global
                // settings.
                GridWriter.Reset();

                GazeLanguages.SetCulture();

                GazeLanguages.LoadEditLanguages();
                  
                GazeSpeech.SetVoice(GazeSettings.Global.DefaultLanguage);                

                Localization.Load(GazeSettings.Global.DefaultLanguage);

                Mail.Load();
                GridModel.LoadSystemGrids();

                if (VersionUpdates.ToggleFeatureQuiz) GridQuiz.Load();

                Predictive.Load();
                WordList.Load();
                
                GazeSettings.User.Refresh();

                GazeNotes.Load();
                
                // Set after every step above has finished; a step that throws sets it in the catch.
                Context = Status.Loaded;
            }
            catch (Exception e)
            {
                log.Error("thread", e);
                // Set even after a failure so the status never stays Loading, which would make
                // every later reload return early.
                Context = Status.Loaded;
            }
        }
    }
}
