/*
 * Hosts the start screen. The constructor loads configuration, themes, voices and grids. When no
 * settings exist it opens the first-run setup window; otherwise it loads the current user's
 * settings, language and data, builds the XAML controls and shows an eye tracker preview. Buttons
 * cycle through users and through the grid that sessions start on, saving each choice, while the
 * other buttons hand control to Navigation, which shows another screen and hides this one. Start
 * opens a new session on the grid screen, an optional asynchronous check may open the update
 * screen, and Exit ends the process from a timer tick.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;
using log4net.Repository.Hierarchy;
using System.Windows.Input;


namespace GazeSpeaker
{
    #region MAIN WINDOW
   
    public partial class MainWindow : Window
    {
        #region ATTRIBUTES

        /// <summary>
        /// Each event handler in this class catches its exceptions, directly or through the method
        /// it calls, and logs them here instead of letting them reach WPF.
        /// </summary>
        private readonly log4net.ILog  log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Renders the eye tracker preview into the gd element; see DisplayEyeTracker.
        /// </summary>
        private         GridMap         _map = new GridMap();

        #region CALL GRIDS

        private List<string> CallGrids      = new List<string>();
        private List<string> CallGridIds    = new List<string>();

        #endregion

        /// <summary>
        /// Static, so one timer is shared; only Exit sets it up and starts it, and ClosingHandler
        /// stops it.
        /// </summary>
        private static DispatcherTimer timer = new DispatcherTimer();

        #endregion
        #region MAIN WINDOW

        /// <summary>
        /// InitializeComponent must run before StartUpGrid is touched, because controls named in
        /// XAML are null until it has run. On first run InitializeComponent is never called in this
        /// window. Any exception is logged, and the window stays in whatever state startup had
        /// reached.
        /// </summary>
        public MainWindow()
        {
            try 
            { 
                log4net.Config.XmlConfigurator.Configure();
                log.Info("starting");

                GazeConfig.Load();
                GazeThemes.LoadAll();

                GazeSpeech.LoadVoices();

                GridModel.LoadUserGrids();
                GridModel.LoadGlobalGrids();

                // First run: there are no saved settings, so the setup window replaces this one
                // and the rest of initialization is skipped.
                if (!GazeSettings.Exists())
                {
                    InitUI uiInit = new InitUI();
                    uiInit.Show();
                    Application.Current.MainWindow.Hide();
                }
                else
                {
                    GazeSettings.Global.Load();
                    GazeThemes.LoadTheme();
                    GazeLanguages.SetCulture();

                    Localization.Load(GazeLanguages.CurrentLanguage());
                    GazeLanguages.LoadEditLanguages();

                    GridModel.LoadSystemGrids();
                    GridModel.UpdateLists();

                    if (VersionUpdates.ToggleFeatureQuiz)
                        GridQuiz.Load();

                    GazeSettings.LoadUser();

                    GazeIntelligent.Load();
                    GazeContacts.Load();

                    InitializeComponent();
                    StartUpGrid.Content = GazeSettings.User.StartGridName;
                    CheckUpdates();

                    DisplayEyeTracker();

                    // Auto-start enters the session at once, but only after the start screen and
                    // the tracker preview are fully built.
                    if (GazeSettings.User.StartGridAutomatic)
                        Start();
                }
            }
            catch(Exception e)
            {
                log.Error("main",e);
            }
        }

        /// <summary>
        /// Builds a throwaway grid in Automatic mode that holds a single EyeTracker cell. The map,
        /// bound to gd, then lays it out in a 400 by 400 area at the origin.
        /// </summary>
        void DisplayEyeTracker()
        {
            try
            {
                _map.Initialize(gd, false);

                Grid grid = new Grid();
                grid.Mode = GridMode.Automatic;

                GridCell eyetracker = new GridCell();
                eyetracker.Type = CellType.EyeTracker;
                grid.Cells.Add(eyetracker);

                ScreenArea area = new ScreenArea(0, 0, 400, 400);
                _map.GenerateMap( area, grid, 0);
            }
            catch (Exception e)
            {
                log.Error("eye tracker", e);
            }
        }

        #endregion
        #region USER

        /// <summary>
        /// UserUp and UserDn differ only in which GazeSettings step they call; both then save and
        /// apply the newly selected user.
        /// </summary>
        private void UserUp(object sender, RoutedEventArgs e)
        {
            try
            {
                GazeSettings.UserUp();
                UpdateUser();
            }
            catch (Exception ex)
            {
                log.Error("user up", ex);
            }
        }

        private void UserDn(object sender, RoutedEventArgs e)
        {
            try
            { 
                GazeSettings.UserDn();
                UpdateUser();
            }
            catch (Exception ex)
            {
                log.Error("user down", ex);
            }
        }

        /// <summary>
        /// Copies the current user's Id into global settings and saves them, so the choice is kept.
        /// It then refreshes the start grid label and reloads GazeTrackerCalibration,
        /// GazeIntelligent and localization for that user. It has no try of its own, so its callers
        /// catch.
        /// </summary>
        private void UpdateUser()
        {
            GazeSettings.Global.UserId = GazeSettings.User.Id;
            GazeSettings.Global.Save();
            StartUpGrid.Content = GazeSettings.User.StartGridName;

            GazeTrackerCalibration.Load();
            GazeIntelligent.Load();

            Localization.Load(GazeLanguages.CurrentLanguage());
        }

        #endregion
        #region GRID

        private void GridUp(object sender, RoutedEventArgs e)
        {
            MoveGrid(-1);
        }

        private void GridDn(object sender, RoutedEventArgs e)
        {
            MoveGrid(1);
        }

        /// <summary>
        /// Finds where the user's start grid sits in GridModel.Grids, steps by dir with
        /// wrap-around, and saves the result as the new start grid. A dir of 1 steps forward and
        /// anything else steps back. With StartUpGridsOnly it keeps stepping until it lands on a
        /// grid marked IsStartUp; the loop allows Count+1 steps, enough to visit every grid.
        /// </summary>
        private void MoveGrid(int dir)
        {
            try 
            {
                // Stays -1 when the saved start grid id is not in the list. The first step then
                // lands on the first grid going forward, or on the last grid going backward.
                int      intIndex = -1;
                int      intCount = 0;

                foreach (var g in GridModel.Grids)
                {
                    if (g.Id == GazeSettings.User.StartGridId)
                    {
                        intIndex = intCount;
                        break;
                    }
                    intCount++;
                }

                if(dir == 1)
                {
                    // Example with 3 grids and the start grid at index 2: 2 is not below 2, so
                    // stepping forward wraps the index to 0.
                    for(intCount = 0; intCount <= GridModel.Grids.Count(); intCount++)
                    {
                        if (intIndex > -1 && intIndex < GridModel.Grids.Count() - 1)
                            intIndex++;
                        else
                            intIndex = 0;

                        if(GazeSettings.User.StartUpGridsOnly)
                        {
                            if (GridModel.Grids[intIndex].IsStartUp)
                                break;
                        }
                        else
                            break;
                    }
                }
                else
                {
                    for (intCount = 0; intCount <= GridModel.Grids.Count(); intCount++)
                    {
                        // Index 0 and the not-found value -1 both wrap to the last grid; with 3
                        // grids, stepping back from 0 gives 2.
                        if (intIndex > -1 && intIndex > 0)
                            intIndex--;
                        else
                            intIndex = GridModel.Grids.Count() - 1;

                        if (GazeSettings.User.StartUpGridsOnly)
                        {
                            if (GridModel.Grids[intIndex].IsStartUp)
                                break;
                        }
                        else
                            break;
                    }
                }
        
                // Reached with a false result only when the list is empty, and then the selection
                // stays unchanged.
                if (intIndex >= 0 && intIndex < GridModel.Grids.Count() )
                {
                    StartUpGrid.Content = GridModel.Grids[intIndex].Name;
                    GazeSettings.User.StartGridId = GridModel.Grids[intIndex].Id;
                    GazeSettings.User.Save(""); 
                }
            }
            catch (Exception e)
            {
                log.Error("move grid", e);
            }
        }

        #endregion
        #region ACTIONS

        private void Start(object sender, RoutedEventArgs e)
        {
            try
            {
                Start();
            }
            catch (Exception ex)
            {
                log.Error("start 1", ex);
            }
        }

        /// <summary>
        /// Increments the session counter and saves it before it starts new replay and log
        /// sessions, loads context and resets the writer. It then shows the grid screen.
        /// </summary>
        private void Start()
        {
            try
            {
                GazeSettings.Global.SessionId++;
                GazeSettings.Global.Save();

                GazeReplay.NewSession();
                GazeLog.NewSession();
                GazeContext.Load();
                GridWriter.Reset();

                Navigation.SwitchToGrid();
            }
            catch(Exception e)
            {
                log.Error("start", e);
            }
        }

        private void Calibration(object sender, RoutedEventArgs e)
        {
            try
            {
                Navigation.SwitchToCalibration();
            }
            catch (Exception ex)
            {
                log.Error("calibration", ex);
            }
        }

        private void Replay(object sender, RoutedEventArgs e)
        {
            try
            { 
                Predictive.Save();
                Navigation.SwitchToReplay();
            }
            catch (Exception ex)
            {
                log.Error("replay", ex);
            }
        }

        private void Training(object sender, RoutedEventArgs e)
        {
            try
            {
                Navigation.SwitchToTraining();
            }
            catch (Exception ex)
            {
                log.Error("training", ex);
            }
        }

        private void Settings(object sender, RoutedEventArgs e)
        {
            try
            {
                Navigation.SwitchToSettings();
            }
            catch (Exception ex)
            {
                log.Error("settings", ex);
            }
        }

        private void Contacts(object sender, RoutedEventArgs e)
        {
            try
            {
                Navigation.SwitchToContacts();
            }
            catch (Exception ex)
            {
                log.Error("contacts", ex);
            }
        }

        private void GridEditor(object sender, RoutedEventArgs e)
        {
            try
            {
                Navigation.SwitchToGridEditor();                
            }
            catch (Exception ex)
            {
                log.Error("grid editor", ex);
            }
        }


        #endregion

        #region UPDATES

        /// <summary>
        /// Does nothing when automatic updates are off. The download is asynchronous, so the
        /// constructor carries on and ReadCompleted runs later. A failure to start the request is
        /// logged here, while download errors arrive in ReadCompleted.
        /// </summary>
        public void CheckUpdates()
        {
            if (!GazeSettings.Global.AutoUpdate)
                return;

            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                client.OpenReadCompleted += new System.Net.OpenReadCompletedEventHandler(ReadCompleted);
                client.OpenReadAsync(new Uri("http://www.updateserver.example/updates/version.xml"));
            }
            catch (Exception e)
            {
                log.Error("check updates", e);
            }

        }

        /// <summary>
        /// Error is checked before Result, because reading Result of a failed operation throws. The
        /// update screen opens only when VersionUpdates.Read returns true for the downloaded
        /// stream.
        /// </summary>
        private void ReadCompleted(Object sender, System.Net.OpenReadCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                    return;

                if (e.Result == null)
                    return;

                if (VersionUpdates.Read(e.Result))
                {
                    Navigation.SwitchToUpdate();
                }
            }
            catch (Exception err)
            {
                log.Error("read completed", err);
            }
        }

        #endregion
        #region EXIT

        /// <summary>
        /// Shows the closing message and arms the shared timer for 200 ms. It then closes the
        /// tracker and saves predictive data synchronously, so the tick handler can run on the UI
        /// thread only after this handler returns.
        /// </summary>
        private void Exit(object sender, RoutedEventArgs e)
        {
            try
            {
                ClosingMessage.Visibility = Visibility.Visible;
                ClosingMessage.Text = Localization.Strings.ClosingMessage;

                timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                timer.Tick += new EventHandler(ClosingHandler);
                timer.Start();

                GazeTracker.Close();
                Predictive.Save();
            }
            catch (Exception ex)
            {
                log.Error("exit", ex);
            }
        }

        /// <summary>
        /// Closes speech, stops the timer and calls Environment.Exit, which ends the process at
        /// once without the normal WPF shutdown sequence.
        /// </summary>
        void ClosingHandler(object sender, EventArgs e)
        {
            try
            {
                GazeSpeech.Close();
                timer.Stop();
                Environment.Exit(110);
            }
            catch (Exception ex)
            {
                log.Error("closing handler", ex);
            }
        }
        #endregion

        /// <summary>
        /// Forwards the name of each pressed key to GridTracking, for example "A" for Key.A.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                GridTracking.KeyPressed(e.Key.ToString());
            }
            catch (Exception ex)
            {
                log.Error("mouse down",ex);
            }
        }       
        #endregion

    }
}
