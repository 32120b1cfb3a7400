using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GazeSpeaker
{
    /// <summary>
    /// Holds a displacement (dx, dy) with an associated value. All fields are public and mutable.
    /// </summary>
    public class Offset
    {
        public int dx;
        public int dy;
        public int weight;

        public Offset(int x, int y, int v)
        {
            dx = x;
            dy = y;
            weight = v;
        }
    }


    /// <summary>
    /// Settings of the application and of the users
    /// </summary>
    public partial class SettingsUI : Window
    {
        readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// True until the constructor ends, and while ShowPassword fills the box. Handlers return
        /// early while it is set, so events raised by InitializeComponent and by the password fills
        /// do not save settings, reload the language or restart the tracker.
        /// </summary>
        private bool _initializing = true;

        // cursor for test
        GazeCursor _cursor1 = new GazeCursor();
        GazeCursor _cursor2 = new GazeCursor();

        public SettingsUI()
        {
            try
            {
                // the settings to edit
                this.DataContext = GazeSettings.User;

                InitializeComponent();

                // the global tab edits the global settings
                GlobalBlock.DataContext = GazeSettings.Global;

                // The preview cursors are attached to their grids before the first draw.
                _cursor1.Define(GridCursor1);
                _cursor2.Define(GridCursor2);

                ChangeCursor();

                // password mask
                MailPassword.Password = Utilities.Decrypt(GazeSettings.User.MailPassword);

                _initializing = false;

                // to start the focus navigation
                Loaded += (sender, e) => MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            catch (Exception ex)
            {
                log.Error("main", ex);
            }
        }

        /// <summary>
        /// Need to update password for password mask
        /// </summary>
        private void UpdatePassword(object sender, RoutedEventArgs e)
        {
            if (_initializing) return;

            try
            {
                // Each change to the password box encrypts and saves the user settings at once.
                GazeSettings.User.MailPassword = Utilities.Encrypt(MailPassword.Password);
                GazeSettings.User.Save("");
            }
            catch (Exception ex)
            {
                log.Error("update password", ex);
            }
        }

        /// <summary>
        /// Save configuration to main
        /// </summary>
        private void SaveToMain(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GazeSettings.User.IsUpdated)
                {
                    // The password is taken from the box again before saving the updated user
                    // settings.
                    GazeSettings.User.MailPassword = Utilities.Encrypt(MailPassword.Password);
                    GazeSettings.User.Save("");
                }
                // Global settings are written only when flagged as updated.
                if (GazeSettings.Global.IsUpdated) GazeSettings.Global.Save();

                // back to the main window
                Navigation.SwitchToMain(this);
            }
            catch (Exception ex)
            {
                log.Error("save to main", ex);
            }
        }

        /// <summary>
        ///  Exit the settings
        /// </summary>
        private void Exit(object sender, RoutedEventArgs e)
        {
            try
            {
                // Leaving with Exit always goes through the save path.
                SaveToMain(sender, e);
            }
            catch (Exception ex)
            {
                log.Error("exit", ex);
            }
        }

        /// <summary>
        ///  User addition
        /// </summary>
        private void UserAdd(object sender, RoutedEventArgs e)
        {
            try
            {
                GazeSettings.UserAdd();
            }
            catch (Exception ex)
            {
                log.Error("user add", ex);
            }
        }

        /// <summary>
        ///  User delete
        /// </summary>
        private void UserDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                // The user is deleted only after OK.
                MessageBoxResult result = MessageBox.Show(Localization.Strings.WarningUserDelete, Localization.Strings.Warning, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    GazeSettings.UserDelete();
                    ShowPassword();
                }
            }
            catch (Exception ex)
            {
                log.Error("user delete", ex);
            }
        }

        /// <summary>
        ///  User up
        /// </summary>
        private void UserUp(object sender, RoutedEventArgs e)
        {
            try
            {
                GazeSettings.UserUp();
                ShowPassword();
            }
            catch (Exception ex)
            {
                log.Error("user up", ex);
            }
        }

        /// <summary>
        ///  User down
        /// </summary>
        private void UserDn(object sender, RoutedEventArgs e)
        {
            try
            {
                GazeSettings.UserDn();
                ShowPassword();
            }
            catch (Exception ex)
            {
                log.Error("user down", ex);
            }
        }

        /// <summary>
        ///  Password mask of the user now active, filled without saving it again
        /// </summary>
        private void ShowPassword()
        {
            try
            {
                _initializing = true;
                MailPassword.Password = Utilities.Decrypt(GazeSettings.User.MailPassword);
                _initializing = false;
            }
            catch (Exception ex)
            {
                log.Error("show password", ex);
            }
        }

        /// <summary>
        ///  User reset
        /// </summary>
        private void UserReset(object sender, RoutedEventArgs e)
        {
            try
            {
                GazeSettings.UserReset();
            }
            catch (Exception ex)
            {
                log.Error("user reset", ex);
            }
        }

        /// <summary>
        ///  Change language
        /// </summary>
        private void ChangeLanguage(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Only the user's pick: a language set from a grid also moves this bound combo.
                if (_initializing || !((ComboBox)sender).IsKeyboardFocusWithin) return;

                // change localization file
                Localization.Load(GazeSettings.Global.DefaultLanguage);

                // default voices for the new language
                GazeSettings.Global.Voice = GazeSpeech.FindDefaultVoice(GazeSettings.Global.DefaultLanguage);
                GazeSettings.Global.SystemVoice = GazeSpeech.FindSystemVoice(GazeSettings.Global.DefaultLanguage);
                // An empty voice means none was found for the language. The user is warned, but
                // the keyboard and context are still switched.
                if (GazeSettings.Global.Voice == "")
                {
                    MessageBoxResult result = MessageBox.Show(Localization.Strings.WarningNoVoice, Localization.Strings.Warning, MessageBoxButton.OK);
                }

                // default keyboard for the new language
                GazeSettings.Global.KeyboardId = GazeLanguages.DefaultKeyboardId(GazeSettings.Global.DefaultLanguage);
                GazeContext.UpdateLanguage();
            }
            catch (Exception ex)
            {
                log.Error("change language", ex);
            }
        }

        /// <summary>
        ///  Change cursor for test
        /// </summary>
        private void ChangeCursor(object sender, SelectionChangedEventArgs e)
        {
            if (_initializing) return;

            ChangeCursor();
            ChangeCursor();     // second time
        }

        /// <summary>
        ///  Change cursor for test
        /// </summary>
        private void ChangeCursor(object sender, RoutedEventArgs e)
        {
            if (_initializing) return;

            ChangeCursor();
            ChangeCursor();     // second time
        }

        /// <summary>
        ///  Change cursor for test
        /// </summary>
        private void ChangeCursor()
        {
            try
            {
                // Half of the 220x250 preview grids, so the cursor sits in their center.
                var center = new Point2D(110, 125);

                _cursor1.SetPointer();
                // The two previews differ only in the value passed to Draw: 0.4 here and 0.8 for
                // the second.
                _cursor1.Draw(0.4);
                _cursor1.SetPosition(center);

                _cursor2.SetPointer();
                _cursor2.Draw(0.8);
                _cursor2.SetPosition(center);
            }
            catch (Exception ex)
            {
                log.Error("change cursor", ex);
            }
        }

        /// <summary>
        ///  Change tracker
        /// </summary>
        private void ChangeTracker(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_initializing) return;

                // The current tracker is closed before restarting with the selected tracking
                // system.
                GazeTracker.Close();
                GazeTracker.Restart();
            }
            catch (Exception ex)
            {
                log.Error("change tracker", ex);
            }
        }

        /// <summary>
        ///  Change voice
        /// </summary>
        private void ChangeVoice(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_initializing) return;

                GazeSpeech.SetVoice(GazeSettings.Global.DefaultLanguage);
            }
            catch (Exception ex)
            {
                log.Error("change voice", ex);
            }
        }

        /// <summary>
        ///  Change theme
        /// </summary>
        private void ChangeTheme(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_initializing) return;

                GazeThemes.LoadTheme();
            }
            catch (Exception ex)
            {
                log.Error("change theme", ex);
            }
        }

        /// <summary>
        ///  Check email for warnings
        /// </summary>
        private void CheckEmail(object sender, RoutedEventArgs e)
        {
            try
            {
                var err = Mail.CheckEmail();
                // An empty string means the check found nothing. Any other text is the message
                // shown.
                if (err != "")
                {
                    MessageBoxResult result = MessageBox.Show(err, Localization.Strings.Error, MessageBoxButton.OK);
                }
                else
                {
                    MessageBoxResult result = MessageBox.Show(Localization.Strings.CheckEmailOk, "", MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                log.Error("check email", ex);
            }
        }
        /// <summary>
        ///  Edit the current quiz questions
        /// </summary>
        private void EditQuiz(object sender, RoutedEventArgs e)
        {
            try
            {
                 // leaves through the save path, so the quiz editor returns to the main window
                 SaveToMain(sender, e);
                 Navigation.SwitchToQuiz();
            }
            catch (Exception ex)
            {
                log.Error("edit quiz", ex);
            }
        }

        /// <summary>
        ///  Show a dictionary of language and different keyboards
        /// </summary>
        private void EditDictionary(object sender, RoutedEventArgs e)
        {
            try
            {
                DictionaryUI ui = new DictionaryUI();
                ui.Owner = this;
                ui.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error("EditDictionary", ex);
            }
        }

        /// <summary>
        ///  Work folder switch button
        /// </summary>
        private void StorageFolder(object sender, RoutedEventArgs e)
        {
            try
            {
                // The same button toggles: a shared configuration is cancelled, otherwise a folder
                // is picked to share it.
                if (GazeConfig.MyConfig.IsShared)
                    GazeConfig.CancelShare();
                else
                {
                    // WPF on .NET 4.5 has no folder picker, so the Windows Forms dialog is used.
                    System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
                    System.Windows.Forms.DialogResult result = folderBrowserDialog.ShowDialog();

                    // Cancelling the dialog leaves the configuration where it is.
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // select folder where other apps wish to share data for AAC
                        string folder = folderBrowserDialog.SelectedPath;

                        // move configuration elsewhere
                        GazeConfig.CreateShare(folder);  
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("StorageFolderMove", ex);
            }
        }

    }
}
