/*
 * Runs first-time setup. The constructor fills the global settings with English defaults and loads
 * the theme, culture, strings, system grids, quiz and user settings. It gives the new user the
 * global counter value as Id and the default name. Language and theme choices made in the window
 * reload the matching resources, Abort quits the process, and Continue saves both settings and
 * relaunches the program so it starts with them.
 */
using GazeSpeaker;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Interaction logic for initui.xaml
    /// </summary>
    public partial class InitUI : Window
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private bool _initializing = false;
        public InitUI()
        {
            try
            {
                // While this flag is set the selection handlers return at once, so selection
                // changes raised while the XAML loads in InitializeComponent reload nothing; if an
                // earlier step throws, the flag stays set and the handlers remain inert.
                _initializing = true;
                string lang = "en";
                GazeSettings.Global.DefaultLanguage = lang;
                GazeSettings.Global.Voice = GazeSpeech.FindDefaultVoice(lang);
                GazeSettings.Global.SystemVoice = GazeSpeech.FindSystemVoice(lang);
                GazeSettings.Global.Theme = "0-default";
                GazeSettings.Global.KeyboardId = GazeLanguages.DefaultKeyboardId(GazeSettings.Global.DefaultLanguage);
                GazeThemes.LoadTheme();
                GazeLanguages.SetCulture();
                Localization.Load(lang);
                GridModel.LoadSystemGrids();
                GridQuiz.Load();
                // User settings are loaded after the grids and strings, and the Id and name set
                // next overwrite those two fields.
                GazeSettings.LoadUser();
                GazeSettings.User.Id = GazeSettings.Global.UserCounter;
                GazeSettings.User.Name = Localization.Strings.DefaultUserName;
                InitializeComponent();
                _initializing = false;
            }
            catch (Exception ex)
            {
                log.Error("main", ex);
            }
        }

        private void ChangeLanguage(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_initializing)
                    return;
                // Reads the language from the global settings, which this handler does not set
                // itself.
                Localization.Load(GazeSettings.Global.DefaultLanguage);
                GazeSettings.Global.Voice = GazeSpeech.FindDefaultVoice(GazeSettings.Global.DefaultLanguage);
                GazeSettings.Global.SystemVoice = GazeSpeech.FindSystemVoice(GazeSettings.Global.DefaultLanguage);
                // An empty voice only triggers a warning; the keyboard and context are still
                // updated afterwards.
                if (GazeSettings.Global.Voice == "")
                {
                    MessageBoxResult ans = MessageBox.Show(Localization.Strings.WarningNoVoice,
                                                           Localization.Strings.Warning, MessageBoxButton.OK);
                }
                GazeSettings.Global.KeyboardId = GazeLanguages.DefaultKeyboardId(GazeSettings.Global.DefaultLanguage);
                GazeContext.UpdateLanguage();
            }
            catch (Exception ex)
            {
                log.Error("change language", ex);
            }
        }
        private void ChangeTheme(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_initializing)
                    return;
                GazeThemes.LoadTheme();
            }
            catch (Exception ex)
            {
                log.Error("change theme", ex);
            }
        }
        private void ActionAbort(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ends the process at once with exit code 110, without saving any settings.
                Environment.Exit(110);
            }
            catch (Exception ex)
            {
                log.Error("abort", ex);
            }
        }
        private void ActionContinue(object sender, RoutedEventArgs e)
        {
            try
            {
                GazeSettings.User.Save("");
                GazeSettings.Global.Save();
                // Both settings are saved before shutdown, and the Exit handler stops the speaking
                // thread, so this process ends, and starts the same executable again.
                Application.Current.Exit += delegate { GazeSpeech.Close(); Process.Start(Application.ResourceAssembly.Location); };
                // Shutdown raises Application.Exit, so the handler registered just above must be
                // attached before this call.
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                log.Error("action continue", ex);
            }
        }
    }
}
