/*
 * Switches between the application's windows without closing any of them. Each screen is created
 * on its first request and kept in a static field with a matching flag; later requests show the
 * same instance again, so its state survives between visits. The main window is hidden whenever
 * another screen appears, and the return methods show it again. Some switches also reset a reused
 * screen: the grid restarts tracking, replay reloads, and training reinitialises tracking on every
 * visit.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace GazeSpeaker
{

    static class Navigation
    {
        #region VARIABLES

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static  Window       main;

        private static GridUI       _Grid;
        private static CalibrationUI _Calibration;
        private static GridEditorUI _GridEditor;
        private static TrainingUI   _Training;
        private static SettingsUI   _Settings;
        private static ContactUI    _Contacts;
        private static QuizUI       _Quiz;
        private static ReplayUI     _Replay;
        private static UpdateUI     _Update;
        
        /// <summary>
        /// Each flag is set right after its window is constructed. If a constructor throws, the
        /// flag stays false and the next request tries again.
        /// </summary>
        private static bool         _grid = false;
        private static bool         _calibration = false;
        private static bool         _gridEditor = false;
        private static bool         _training = false;
        private static bool         _settings = false;
        private static bool         _contacts = false;
        private static bool         _quiz = false;
        private static bool         _replay = false;
        private static bool         _update = false;


        #endregion
        #region METHODS
        
        public static void SwitchToCalibration()
        {
            try
            {
                if (!_calibration)
                {
                    _Calibration = new CalibrationUI();
                    _calibration = true;
                }  

                _Calibration.Show();
                Application.Current.MainWindow.Hide();
            }
            catch (Exception e)
            {
                log.Error("SwitchToCalibration",e);
            }
        }

        /// <summary>
        /// Only a reused GridUI gets GridTracking.Restart; a new one is shown as constructed. This
        /// pairs with the GridTracking.Stop calls in ReturnToMain and ReturnToReplay.
        /// </summary>
        public static void SwitchToGrid()
        {
            try
            {
                if(!_grid)
                {
                    _Grid = new GridUI();
                    _grid = true;  
                }
                else
                    GridTracking.Restart();

                _Grid.Show();
                Application.Current.MainWindow.Hide();
            }
            catch (Exception e)
            {
                log.Error("SwitchToGrid", e);
            }
        }

        public static void SwitchToGridEditor()
        {
            try
            {
                if (!_gridEditor)
                {
                    _GridEditor = new GridEditorUI();
                    _gridEditor = true;
                }

                _GridEditor.Show();
                Application.Current.MainWindow.Hide();
            }
            catch (Exception e)
            {
                log.Error("SwitchToEditor",e);
            }
        }

        public static void SwitchToTraining()
        {
            try
            {
                if(!_training)
                {
                    _Training = new TrainingUI();
                    _training = true;
                }

                _Training.Show();
                // InitializeTracking runs after Show on every visit, not only when the window is
                // created.
                _Training.InitializeTracking();
                Application.Current.MainWindow.Hide();
            }
            catch (Exception e)
            {
                log.Error("SwitchToTraining",e);
            }
        }

        public static void SwitchToReplay()
        {
            try
            {
                if (!_replay)
                {
                    _Replay = new ReplayUI();
                    _replay = true;
                }
                else
                    _Replay.ReLoad(false);

                _Replay.Show();
                Application.Current.MainWindow.Hide();
            }
            catch (Exception e)
            {
                log.Error("SwitchToReplay",e);
            }
        }

        /// <summary>
        /// Unlike the other switches, the window is shown only on the first call. Later calls do
        /// nothing, so the update screen appears at most once per run.
        /// </summary>
        public static void SwitchToUpdate()
        {
            try
            {
                if (!_update)
                {
                    _Update = new UpdateUI();
                    _update = true;

                    _Update.Show();
                    Application.Current.MainWindow.Hide();
                }
            }
            catch (Exception e)
            {
                log.Error("SwitchToUpdate", e);
            }
        }

        public static void SwitchToSettings()
        {
            try
            {
                if (!_settings)
                {
                    _Settings = new SettingsUI();
                    _settings = true;
                } 

                _Settings.Show();
                Application.Current.MainWindow.Hide();
            }
            catch (Exception e)
            {
                log.Error("SwitchToSettings",e);
            }
        }

        public static void SwitchToContacts()
        {
            try
            {
                if (!_contacts)
                {
                    _Contacts = new ContactUI();
                    _contacts = true;
                } 

                _Contacts.Show();
                Application.Current.MainWindow.Hide();
            }
            catch (Exception e)
            {
                log.Error("SwitchToContacts",e);
            }
        }

        public static void SwitchToQuiz()
        {
            try
            {
                if (!_quiz)
                {
                    _Quiz = new QuizUI();
                    _quiz = true;
                } 

                _Quiz.Show();
                Application.Current.MainWindow.Hide();
            }
            catch (Exception e)
            {
                log.Error("SwitchToQuiz",e);
            }
        }

        /// <summary>
        /// Hides the given window rather than closing it, so the Navigation field that refers to it
        /// still holds a usable instance for the next switch.
        /// </summary>
        public static void SwitchToMain(Window w)
        {
            try
            {
                Application.Current.MainWindow.Show();
                w.Hide();
            }
            catch (Exception e)
            {
                log.Error("SwitchToMain",e);
            }
        }

        /// <summary>
        /// The main window is shown before tracking stops and the grid hides. If the grid screen
        /// was never created, _Grid is null, and the exception is logged after the main window is
        /// already visible.
        /// </summary>
        public static void ReturnToMain()
        {
            try 
            {
                Application.Current.MainWindow.Show();
                GridTracking.Stop();
                _Grid.Hide();
            }
            catch (Exception e)
            {
                log.Error("return to main", e);
            }
        }

        /// <summary>
        /// Works like ReturnToMain but goes back to the replay window, which has to exist already.
        /// </summary>
        public static void ReturnToReplay()
        {
            try
            {
                _Replay.Show();
                GridTracking.Stop();
                _Grid.Hide();
            }
            catch (Exception e)
            {
                log.Error("return to replay", e);
            }
        }

        #endregion
    }
}
