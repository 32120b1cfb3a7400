/*
 * Turns a stream of gaze or mouse points into cell selections on a grid, using three dispatcher
 * timers that Initialize wires up: a 20 ms Tracker tick (10 ms in replay), a 100 ms StatusHandler
 * tick that moves the shared GazeContext from Loaded to Ready, and a 20 ms click timer that hands
 * the chosen cell index to GridEngine.CallEngine. Each Tracker tick gets a point from the replay
 * log, the eye tracker or the mouse, moves the drawn cursor and records the point for replay. It
 * then advances a five-state machine: Empty finds a cell, PreSelection waits TimingStart,
 * Selection fills the dwell cursor until TimingClick, Lost tolerates short departures up to
 * TimingLost, and Clicked waits TimingWait before looking again. All state is static and shared,
 * Initialize must run before Restart, and nothing is tracked until the context is Ready. HTML and
 * mail viewer cells use a mode where the system cursor follows the gaze and a real left click is
 * sent through user32.
 */
#region Using directives

using log4net;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;

#endregion

namespace GazeSpeaker
{
    /**
     *  GridTracking -- Module de suivi du regard
     */
    public static class GridTracking
    {
        /// <summary>
        /// States of the per-tick selection machine dispatched in Tracker; Empty is 0, so it is
        /// also the default value.
        /// </summary>
        private enum TrackingMode { Empty = 0, PreSelection, Selection, Lost, Clicked };

        // variables locales

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Current state. The TrackingMode handlers and ExecuteClick change it, and ResetTracking
        /// sets it back to Empty.
        /// </summary>
        private static TrackingMode TrackingStep = TrackingMode.Empty;
        /// <summary>
        /// Index of the tracked cell, as returned by GridEngine.InMap or GridEngine.KeyPressed;
        /// ExecuteClick passes it to the click timer through its Tag.
        /// </summary>
        private static int TrackingMapId = 0;
        /// <summary>
        /// Set by TrackingModeEmpty for HtmlViewer or MailViewer cells under eye input. It makes
        /// CheckPosition use a distance test instead of cell bounds and makes ExecuteClick send a
        /// real mouse click.
        /// </summary>
        private static bool IsHtmlMode = false;
        /// <summary>
        /// Main tracking timer whose Tick runs Tracker; it is also handed to GridEngine.InitEngine.
        /// </summary>
        private static DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// One-shot use: ExecuteClick starts it with the cell index in Tag, and ClickHandler stops
        /// it on its first tick that finds the context Ready.
        /// </summary>
        private static DispatcherTimer timerClick = new DispatcherTimer();
        /// <summary>
        /// Runs StatusHandler every 100 ms to drive the loading overlay and the Loaded to Ready
        /// transition.
        /// </summary>
        private static DispatcherTimer timerStatus = new DispatcherTimer();
        /// <summary>
        /// Time spent in the current tracking state, compared with TimingStart, TimingClick and
        /// TimingWait.
        /// </summary>
        private static Stopwatch Chrono = new Stopwatch();
        /// <summary>
        /// Time the point has spent outside the selected cell while in Lost.
        /// </summary>
        private static Stopwatch ChronoLost = new Stopwatch();
        /// <summary>
        /// Time base for replay: its elapsed time is stored with each saved point and is also used
        /// to read points back.
        /// </summary>
        private static Stopwatch ChronoReplay = new Stopwatch();
        /// <summary>
        /// Time since the last reset; StatusHandler uses it to show the initial overlay during the
        /// first 5 seconds of early sessions.
        /// </summary>
        private static Stopwatch ChronoInitial = new Stopwatch();
        /// <summary>
        /// True between ExecuteClick and ClickHandler. While it is set, Tracker still moves the
        /// cursor but skips the state machine, so a cell cannot be clicked again before the engine
        /// handles the first click.
        /// </summary>
        private static bool IsClicking = false;
        private static GazeCursor _cursor = new GazeCursor();
        /// <summary>
        /// Cleared after the first Loaded transition that StatusHandler handles.
        /// </summary>
        private static bool init = true;

        /// <summary>
        /// The mouseeventf leftdown
        /// </summary>
        private const UInt32 MOUSEEVENTF_LEFTDOWN = 0x00000002;
        /// <summary>
        /// The mouseeventf leftup
        /// </summary>
        private const UInt32 MOUSEEVENTF_LEFTUP = 0x00000004;
        /// <summary>
        /// The mouseeventf rightdown
        /// </summary>
        private const UInt32 MOUSEEVENTF_RIGHTDOWN = 0x00000008;
        /// <summary>
        /// The mouseeventf rightup
        /// </summary>
        private const UInt32 MOUSEEVENTF_RIGHTUP = 0x00000010;



        /// <summary>
        /// Sets the cursor position.
        /// </summary>
        /// <param name="X">The x coordinate.</param>
        /// <param name="Y">The y coordinate.</param>
        /// <returns></returns>
        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        private static extern bool SetCursorPos(int X, int Y);


        // surlignement d'une cellule avec le rectangle pointe

        private static Rectangle FocusRectangle;
        private static System.Windows.Controls.Grid _gd;

        /// <summary>
        /// Mouse event original.
        /// </summary>
        /// <param name="dwFlags">The mouse button Down or Up flag.</param>
        /// <param name="dx">Mouse position x value.</param>
        /// <param name="dy">Mouse position y value.</param>
        /// <param name="cButtons">Always set to 0.</param>
        /// <param name="dwExtraInfo">Always set to 0.</param>
        [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern void mouse_event(UInt32 dwFlags, UInt32 dx, UInt32 dy, UInt32 cButtons, UInt32 dwExtraInfo);
        // procedure d'initialisation

        public static void Initialize(Rectangle r, System.Windows.Controls.Grid gd, System.Windows.Controls.Grid gdZ, System.Windows.Controls.Grid gdC)
        {
            // Order matters: the cursor and focus rectangle must be stored before ResetTracking,
            // which redraws the cursor and hides the rectangle. The engine is only set up here if
            // the context is already Loaded or Ready.
            try
            {
                _gd = gd;
                // The cursor starts with empty progress (0) and hidden; StartTracking decides
                // later whether it is shown.
                _cursor.Draw(0);
                _cursor.Visibility(false);
                FocusRectangle = r;
                r.Visibility = Visibility.Hidden;
                // Hands the zone grid and the main timer to the engine before any SetEngine call.
                GridEngine.InitEngine(gdZ, timer);
                _cursor.Define(gdC);
                if (GazeContext.Context == GazeContext.Status.Loaded || GazeContext.Context == GazeContext.Status.Ready) GridEngine.SetEngine();
                ResetTracking();
                // 20 ms ticks give about 50 samples per second; ResetTracking switches to 10 ms in
                // replay.
                timer.Interval = new TimeSpan(0, 0, 0, 0, 20);
                timer.Tick += new EventHandler(Tracker);
                timerStatus.Interval = new TimeSpan(0, 0, 0, 0, 100);
                timerStatus.Tick += new EventHandler(StatusHandler);
                timerClick.Interval = new TimeSpan(0, 0, 0, 0, 20);
                // Handlers are attached here but no timer is started; Restart starts the tracking
                // and status timers.
                timerClick.Tick += new EventHandler(ClickHandler);
                
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, as in every method of this class, so a failure
                // leaves initialization partly done instead of throwing.
                log.Error("initialize", e);
            }
        }

        // relance du tracker

        public static void Restart()
        {
            // Resetting first means the state and all chronometers start from zero when the timers
            // start.
            ResetTracking();
            StartTracking();
        }

        // stop du tracker

        public static void ResetTracking()
        {
            // Returns to Empty and restarts every chronometer except ChronoLost. ChronoReplay
            // restarts too, so replay timestamps count again from zero.
            try
            {
                _cursor.Draw(0);
                FocusRectangle.Visibility = Visibility.Hidden;
                TrackingStep = TrackingMode.Empty;
                TrackingMapId = 0;
                GridEngine.SetEngine();
                Chrono.Restart();
                ChronoInitial.Restart();
                ChronoReplay.Restart();
                // Replay reads points in 10 ms steps, twice the live 20 ms rate.
                if (GazeReplay.IsReplayMode()) timer.Interval = new TimeSpan(0, 0, 0, 0, 10); else timer.Interval = new TimeSpan(0, 0, 0, 0, 20);
                timerStatus.Interval = new TimeSpan(0, 0, 0, 0, 100);
            }
            catch (Exception e)
            {
                log.Error("reset tracking", e);
            }
        }

        // demarrage du tracker

        private static void StartTracking()
        {
            try
            {
                // The drawn cursor is hidden when there is no input, and under eye input in Click
                // mode, where IntelligentTracking moves the system cursor instead. In every other
                // case it is shown.
                if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Empty) _cursor.Visibility(false);
                else if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes &&
                         GazeSettings.Global.InputSelectionMode == GazeSettings.SelectionModes.Click)
                    _cursor.Visibility(false);
                else _cursor.Visibility(true);
                // The tracking timer runs only when an input mode is set, but the status timer
                // always runs, so the overlay and the Ready transition still happen.
                if (GazeSettings.Global.InputMode != GazeSettings.InputModes.Empty) timer.Start();
                timerStatus.Start();
            }
            catch (Exception e)
            {
                log.Error("start tracking", e);
            }
        }

        /// <summary>
        /// Stops the tracking and status ticks and leaves the click timer alone; ClickHandler calls
        /// this when CallEngine returns false.
        /// </summary>
        public static void Stop()
        {
            timer.Stop();
            timerStatus.Stop();
        }
        /// <summary>
        /// Moves the cursor to point.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        public static void MoveCursorToPoint(int x, int y)
        {
            try
            {
                // The boolean result of the user32 call is not checked.
                SetCursorPos(x, y);
            }
            catch (Exception e)
            {
                log.Error("move cursor", e);
            }
        }
        /// <summary>
        /// Intelligents the tracking, Move the mouse cursor, and calibrate the eye cursor if AutoCenter is true.
        /// </summary>
        /// <param name="M">The Mouse position.</param>
        private static void IntelligentTracking(Point2D M)
        {
            try
            {
                // While tracking is paused (toggled with F1 in KeyPressed), neither cursor moves.
                if (GazeContext.stopTracking) return;
                // Tracker keeps the raw point M, records it and passes it to the state machine;
                // only mousePoint may be replaced below.
                Point2D mousePoint = M.Copy();
                // With eye input and AutoCenter, a cell in PreSelection or Selection pins the
                // cursor to that cell's centre, which hides gaze jitter. In other states the
                // cursor follows the raw point.
                if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes && GazeSettings.User.AutoCenter)
                {
                    if (TrackingStep == TrackingMode.Selection) mousePoint = GridEngine.GetCenterCell(TrackingMapId);
                    if (TrackingStep == TrackingMode.PreSelection)
                    {
                        mousePoint = GridEngine.GetCenterCell(TrackingMapId);
                    }
                }
                _cursor.SetPosition(mousePoint);
                // In Click selection mode the system cursor is moved to the same place as the
                // drawn one.
                if (GazeSettings.Global.InputSelectionMode == GazeSettings.SelectionModes.Click)
                    SetCursorPos((int)mousePoint.X, (int)mousePoint.Y);
            }
            catch (Exception e)
            {
                log.Error("intelligent tracking", e);
            }
        }

        // anime le clic

        private static void ClickHandler(object sender, EventArgs e)
        {
            try
            {
                // The pending click waits until the context is Ready; the timer keeps ticking
                // every 20 ms until then.
                if (GazeContext.Context != GazeContext.Status.Ready) return;
                timerClick.Stop();
                // Tag holds the cell index stored by ExecuteClick. A false result from CallEngine
                // stops the tracking and status timers.
                if (!GridEngine.CallEngine((int)timerClick.Tag)) Stop();
                // Tracker runs the state machine again from the next tick. TrackingStep is still
                // Clicked, so TrackingModeClicked waits TimingWait before a new selection.
                IsClicking = false;     // on relance le tracker
            }
            catch (Exception err)
            {
                log.Error("click handler", err);
            }
        }

        // mise a jour du cadre d'etat

        private static void StatusHandler(Object sender, EventArgs e)
        {
            try
            {

                // When SessionId is below 4, the first 5000 ms after a reset show the initial
                // overlay and return early, which also delays the Ready transition. Between 5000
                // and 7000 ms the overlay is hidden on each tick, and after 7000 ms this block
                // does nothing.
                if (GazeSettings.Global.SessionId < 4)
                {
                    if (ChronoInitial.ElapsedMilliseconds < 5000)
                    {
                        GazeContext.Loading.InitialVisibility = Visibility.Visible;
                        GazeContext.Loading.ButtonRibbonOpacity = 1;
                        return;
                    }
                    else if (ChronoInitial.ElapsedMilliseconds < 7000)
                    {
                        GazeContext.Loading.InitialVisibility = Visibility.Hidden;
                        GazeContext.Loading.ButtonRibbonOpacity = 0;
                    }
                }
                // Loading shows the loading message. Loaded hides it, refreshes the engine and
                // moves to Ready. Any other status leaves the overlay as it is.
                if (GazeContext.Context == GazeContext.Status.Loading)
                {
                    GazeContext.Loading.MessageVisibility = Visibility.Visible;
                    GazeContext.Loading.MessageText = Localization.Strings.MessageLoading;
                }
                else if (GazeContext.Context == GazeContext.Status.Loaded)
                {
                    GazeContext.Loading.MessageVisibility = Visibility.Hidden;
                    if (init)
                    {
                        GridEngine.RefreshEngine();
                        init = false;
                    }
                    else
                    {
                        GridEngine.RefreshEngine();
                    }
                    // Ready is the status that lets Tracker, ClickHandler and every Call method
                    // act.
                    GazeContext.Context = GazeContext.Status.Ready;
                }
            }
            catch (Exception err)
            {
                log.Error("status handler", err);
            }
        }

        /// <summary>
        /// Reference point for HTML mode. TrackingModeEmpty sets it when HTML tracking starts, and
        /// CheckPosition moves it whenever the gaze jumps too far.
        /// </summary>
        private static Point2D _trackingPointRef = new Point2D();
        // procedure de suivi d'eye tracking

        private static void Tracker(object sender, EventArgs e)
        {
            try
            {
                // Nothing is tracked until StatusHandler sets the context to Ready.
                if (GazeContext.Context != GazeContext.Status.Ready) return;

                // recuperation du point de suivi

                Point2D M = new Point2D();

                if (GazeReplay.IsReplayMode())
                {
                    string act = "";
                    Point2D leftEye = new Point2D(), rightEye = new Point2D();
                    GazeReplay.GetPoint(ChronoReplay.ElapsedMilliseconds, ref act, ref M, ref leftEye, ref rightEye);
                    if (act == "I") return;
                    if (act == "M")
                    {
                        // A recorded mouse click is replayed by locating the cell and clicking it
                        // directly, which skips the dwell states.
                        TrackingMapId = GridEngine.InMap(M);
                        ExecuteClick();
                        return;
                    }
                    else if (act == "P")
                    {
                        IntelligentTracking(M);
                    }
                    else if (act == "R")
                    {
                        GridEngine.CallReturn();
                        return;
                    }
                    else if (act == "H")
                    {
                        GridEngine.CallHome();
                        return;
                    }
                    else if (act == "E")
                    {
                        GridEngine.CallExit();
                        return;
                    }
                }
                else
                {
                    // With eye input and the tracker off or tracking paused, the cursor is hidden
                    // and the machine returns to Empty. The focus rectangle is hidden when the
                    // state was Selection.
                    if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes &&
                        (!GazeTracker.GazeTrackingActivated() || GazeContext.stopTracking))
                    {
                        _cursor.Visibility(false);
                        if (TrackingStep == TrackingMode.Selection) FocusRectangle.Visibility = Visibility.Hidden;
                        TrackingStep = TrackingMode.Empty;
                        return;
                    }
                    else if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes)
                        M = GazeTracker.GetGazePointCorrected();
                    else
                        M = ScreenPositionning.MousePosition();
                    IntelligentTracking(M);
                    // Shows the drawn cursor again for mouse input, and for eye input outside
                    // Click mode, once tracking resumes after the hide above.
                    if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Mouse) _cursor.Visibility(true);
                    else if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes &&
                             GazeSettings.Global.InputSelectionMode != GazeSettings.SelectionModes.Click) _cursor.Visibility(true);
                    // Live points are stored under action P with the replay time, which is the
                    // form the replay branch above reads back.
                    GazeReplay.SavePoint(ChronoReplay.ElapsedMilliseconds, "P", M);
                }

                // suivi de la position du curseur dans les cellules

                if (IsClicking) return;
                // Reached only when no click is waiting for ClickHandler.
                switch (TrackingStep)
                {
                    case TrackingMode.Empty:
                        TrackingModeEmpty(M);
                        break;
                    case TrackingMode.PreSelection:
                        TrackingModePreSelection(M);
                        break;
                    case TrackingMode.Selection:
                        TrackingModeSelection(M);
                        break;
                    case TrackingMode.Lost:
                        TrackingModeLost(M);
                        break;
                    case TrackingMode.Clicked:
                        TrackingModeClicked(M);
                        break;
                }
            }
            catch (Exception err)
            {
                log.Error("tracker", err);
            }
        }

        // mode 0 tracking : hors actif

        private static void TrackingModeEmpty(Point2D M)
        {
            try
            {
                IsHtmlMode = false;
                // A negative index means the point is on no cell, and the state stays Empty.
                int cellIndex = GridEngine.InMap(M);
                if (cellIndex < 0) return;
                // A selectable cell not marked NoGaze starts pre-selection with a fresh
                // chronometer. The single & evaluates both calls.
                if (!GridEngine.IsNoGaze(cellIndex) & GridEngine.IsSelectionable(cellIndex))
                {
                    TrackingMapId = cellIndex;
                    Chrono.Restart();
                    TrackingStep = TrackingMode.PreSelection;
                }
                else if ((GridEngine.GetCellType(cellIndex) == CellType.HtmlViewer || GridEngine.GetCellType(cellIndex) == CellType.MailViewer) && GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes)
                {
                    // HTML and mail viewer cells with the engine's HTML switch off enter
                    // pre-selection in HTML mode. The current point becomes the reference for
                    // CheckPosition, and the system cursor jumps there.
                    if (!GridEngine.GetHtmlSwitch())
                    {
                        IsHtmlMode = true;
                        TrackingMapId = cellIndex;
                        _trackingPointRef = M;
                        SetCursorPos((int)M.X, (int)M.Y);
                        Chrono.Restart();
                        TrackingStep = TrackingMode.PreSelection;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("case mode empty", e);
            }
        }

        // mode 1 tracking : pre-selection

        private static void TrackingModePreSelection(Point2D M)
        {
            try
            {
                // Leaving the cell, or moving too far in HTML mode, before TimingStart drops back
                // to Empty and hides the rectangle.
                if (!CheckPosition(M))
                {
                    TrackingStep = TrackingMode.Empty;
                    FocusRectangle.Visibility = Visibility.Hidden;
                    return;
                }
                // After TimingStart ms on the same cell, instant cells click at once and the
                // others get the focus rectangle and enter Selection. The chronometer restarts in
                // both cases, so TimingClick and TimingWait count from here.
                if (Chrono.ElapsedMilliseconds > GazeSettings.User.TimingStart)
                {
                    if (GridEngine.IsInstant(TrackingMapId))
                    {
                        ExecuteClick();
                        TrackingStep = TrackingMode.Clicked;
                    }
                    else
                    {
                        if (!IsHtmlMode)
                        {
                            ScreenArea area = GridEngine.AreaAtIndex(TrackingMapId);
                            // The rectangle surrounds the cell with a stroke of half the block
                            // interval. For example, a cell at (100, 50) sized 200 by 120 with an
                            // interval of 10 gives border 5, margin (95, 45) and size 210 by 130.
                            int border = GridEngine.BlockInterval() / 2;
                            FocusRectangle.StrokeThickness = border;
                            FocusRectangle.Margin = new Thickness(area.X - border, area.Y - border, 0, 0);
                            FocusRectangle.Width = area.W + 2 * border;
                            FocusRectangle.Height = area.H + 2 * border;
                            FocusRectangle.Visibility = Visibility.Visible;
                        }
                        TrackingStep = TrackingMode.Selection;
                        // Auto-calibration starts a fresh sample set for this selection.
                        if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes && GazeSettings.User.AutoCalibration) GazeIntelligent.ClearSample();
                    }
                    Chrono.Restart();
                }
            }
            catch (Exception e)
            {
                log.Error("case mode preselection", e);
            }
        }

        // mode 2 tracking : selection (clic)

        private static void TrackingModeSelection(Point2D M)
        {
            try
            {
                // Leaving the cell pauses the dwell chronometer instead of resetting it, so a
                // short glance away resumes from where it stopped.
                if (!CheckPosition(M))
                {
                    // perte de tracking
                    Chrono.Stop();
                    ChronoLost.Restart();
                    TrackingStep = TrackingMode.Lost;
                    return;
                }
                // Each tick spent in the cell adds one calibration sample.
                if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes && GazeSettings.User.AutoCalibration) GazeIntelligent.AddSample();
                // The cursor shows dwell progress as the elapsed fraction of TimingClick. For
                // example, 450 ms of 900 ms draws 0.5, and the value can pass 1 slightly on the
                // tick where the dwell ends.
                if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Mouse ||
                    (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes &&
                     GazeSettings.Global.InputSelectionMode == GazeSettings.SelectionModes.Dwell))
                    _cursor.Draw((double)Chrono.ElapsedMilliseconds / GazeSettings.User.TimingClick);
                // In Blink mode a detected blink clicks at once, whatever the dwell time. The
                // blink flag is reset first, so the same blink is not counted twice.
                if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes &&
                        GazeSettings.Global.InputSelectionMode == GazeSettings.SelectionModes.Blink)
                {
                    if (GazeTracker.IsBlinking())
                    {
                        GazeTracker.ResetBlinking();
                        ExecuteClick();
                    }
                }
                // Once TimingClick has passed, an intelligent cell completes a calibration sample
                // against its centre, and dwell selection (mouse, or eyes in Dwell mode) clicks.
                // In Blink and Click modes the state stays Selection until some other event
                // clicks.
                if (Chrono.ElapsedMilliseconds > GazeSettings.User.TimingClick)
                {
                    if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes && GazeSettings.User.AutoCalibration)
                    {
                        if (GridEngine.IsIntelligent(TrackingMapId)) GazeIntelligent.CompleteSample(GridEngine.GetCenterCell(TrackingMapId), GridEngine.GetMinRange(TrackingMapId));
                    }
                    if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Mouse ||
                    (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes &&
                     GazeSettings.Global.InputSelectionMode == GazeSettings.SelectionModes.Dwell))
                        ExecuteClick();
                }
            }
            catch (Exception e)
            {
                log.Error("case mode selection", e);
            }
        }

        // mode 3 tracking : ignore la perte de tracking

        private static void TrackingModeLost(Point2D M)
        {
            try
            {
                // While the point is off the cell, nothing changes until TimingLost ms have
                // passed. Then the selection is dropped: progress and rectangle are cleared and
                // calibration samples discarded.
                if (!CheckPosition(M))
                {
                    // si la perte est trop longue, reset
                    if (ChronoLost.ElapsedMilliseconds > GazeSettings.User.TimingLost)
                    {
                        ChronoLost.Stop();
                        TrackingStep = TrackingMode.Empty;
                        _cursor.Draw(0);
                        FocusRectangle.Visibility = Visibility.Hidden;
                        if (GazeSettings.Global.InputMode == GazeSettings.InputModes.Eyes && GazeSettings.User.AutoCalibration) GazeIntelligent.ClearSample();
                    }
                    return;
                }
                // retour au tracking normal
                ChronoLost.Stop();
                // Coming back in time resumes the paused dwell chronometer, so the time away does
                // not count toward TimingClick.
                Chrono.Start();
                TrackingStep = TrackingMode.Selection;
            }
            catch (Exception e)
            {
                log.Error("case mode lost", e);
            }
        }

        // mode 4 tracking : clic en cours

        private static void TrackingModeClicked(Point2D M)
        {
            try
            {
                // In HTML mode the position result is ignored, although CheckPosition still runs
                // and moves the system cursor. On the grid, leaving the clicked cell allows a new
                // selection at once.
                if (!CheckPosition(M) && !IsHtmlMode)
                {
                    TrackingStep = TrackingMode.Empty;
                    return;
                }
                // Staying on the cell blocks repeat clicks until TimingWait ms after the click.
                if (Chrono.ElapsedMilliseconds > GazeSettings.User.TimingWait)
                {
                    TrackingStep = TrackingMode.Empty;
                    Chrono.Restart();
                }
            }
            catch (Exception e)
            {
                log.Error("case mode clicked", e);
            }
        }

        // verifie si la position est toujours sur la zone en cours

        private static bool CheckPosition(Point2D M)
        {
            try
            {
                // Grid cells use the engine's bounds test for the tracked index.
                if (!IsHtmlMode) return GridEngine.IsInIndex(TrackingMapId, M);
                SetCursorPos((int)M.X, (int)M.Y);
                // In HTML mode the system cursor follows the point, and the position counts as
                // kept while it stays within 5% of the primary screen width from the reference. On
                // a screen 1920 wide, a move of more than 96 resets the reference and reports a
                // loss.
                if (Point2D.Distance(_trackingPointRef, M) > SystemParameters.PrimaryScreenWidth * 0.05)
                {
                    _trackingPointRef = M;
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                log.Error("check position", e);
                // A failure counts as leaving the cell.
                return false;
            }
        }

        // procedures de gestion evenementielles

        public static void CallReturn()
        {
            try
            {
                // Ignored until Ready; the action is recorded for replay under R before the engine
                // handles it.
                if (GazeContext.Context != GazeContext.Status.Ready) return;
                GazeReplay.SavePoint(ChronoReplay.ElapsedMilliseconds, "R", ScreenPositionning.MousePosition());
                GridEngine.CallReturn();
            }
            catch (Exception e)
            {
                log.Error("call return", e);
            }
        }

        /// <summary>
        /// Same pattern as CallReturn, recorded under H.
        /// </summary>
        public static void CallHome()
        {
            try
            {
                if (GazeContext.Context != GazeContext.Status.Ready) return;
                GazeReplay.SavePoint(ChronoReplay.ElapsedMilliseconds, "H", ScreenPositionning.MousePosition());
                GridEngine.CallHome();
            }
            catch (Exception e)
            {
                log.Error("call home", e);
            }
        }

        /// <summary>
        /// Same pattern, recorded under E; the Escape key in KeyPressed also leads here.
        /// </summary>
        public static void CallExit()
        {
            try
            {
                if (GazeContext.Context != GazeContext.Status.Ready) return;
                GazeReplay.SavePoint(ChronoReplay.ElapsedMilliseconds, "E", ScreenPositionning.MousePosition());
                GridEngine.CallExit();
            }
            catch (Exception e)
            {
                log.Error("call exit", e);
            }
        }

        public static void KeyPressed(string key)
        {
            try
            {
                // Traitement de la présence de l'apprenant
                if (key == "F1") GazeContext.stopTracking = !GazeContext.stopTracking;
                // Traitement d'un retour en cas d'erreur de l'apprenant
                if (key == "F2") GazeContext.stopReturn = !GazeContext.stopReturn;
                // Traitement d'une re-initialisation de l'utilisateur
                if (key == "F3") GazeContext.stopClearAll = !GazeContext.stopClearAll;

                // The function keys toggle their flags even when the context is not Ready. Escape
                // goes through CallExit, which itself requires Ready.
                if (key == "Escape") CallExit();
                if (GazeContext.Context != GazeContext.Status.Ready) return;
                // The engine maps the key to a cell index. A non-negative index is clicked at once
                // and recorded under K with the system cursor position.
                int cellIndex = GridEngine.KeyPressed(key);
                if (cellIndex >= 0)
                {
                    TrackingMapId = cellIndex;
                    ExecuteClick();
                    GazeReplay.SavePoint(ChronoReplay.ElapsedMilliseconds, "K", ScreenPositionning.MousePosition());
                }
            }
            catch (Exception e)
            {
                log.Error("key pressed", e);
            }
        }

        public static void MouseClick()
        {
            try
            {
                if (GazeContext.Context != GazeContext.Status.Ready) return;
                // Clicks the cell under the system cursor when it is selectable, and records the
                // click under M, which the replay branch of Tracker acts on.
                TrackingMapId = GridEngine.InMap(ScreenPositionning.MousePosition());
                if (TrackingMapId >= 0 & GridEngine.IsSelectionable(TrackingMapId))
                {
                    ExecuteClick();

                    GazeReplay.SavePoint(ChronoReplay.ElapsedMilliseconds, "M", ScreenPositionning.MousePosition());
                }
            }
            catch (Exception e)
            {
                log.Error("mouse click", e);
            }
        }
        // lance le clic
        /// <summary>
        /// Executes the click.
        /// </summary>
        private static void ExecuteClick()
        {
            try
            {
                // Every click path ends here. The state becomes Clicked with a fresh chronometer,
                // so TrackingModeClicked enforces TimingWait.
                if (GazeContext.Context != GazeContext.Status.Ready) return;
                // Optional feedback beep at 4500 Hz for 50 ms.
                if (GazeSettings.Global.InputBeep) Console.Beep(4500, 50);
                FocusRectangle.Visibility = Visibility.Hidden;
                _cursor.Draw(0);
                TrackingStep = TrackingMode.Clicked;
                Chrono.Restart();
                // Grid cells are clicked through the click timer: the index travels in Tag, and
                // IsClicking holds the state machine until ClickHandler calls the engine. HTML
                // mode sends a system left click instead, at the cursor position that
                // CheckPosition has moved to the gaze.
                if (!IsHtmlMode)
                {
                    IsClicking = true;
                    timerClick.Tag = TrackingMapId;
                    timerClick.Start();
                }
                else DoMouseClick();
            }
            catch (Exception e)
            {
                log.Error("execute click", e);
            }
        }

        public static void DoMouseClick()
        {
            try
            {
                // Down and up flags go in one call with zero offsets and no move flag, so the
                // click happens where the system cursor already is.
                mouse_event(MOUSEEVENTF_LEFTDOWN | MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
            }
            catch (Exception e)
            {
                log.Error("do mouse click", e);
            }
        }
    }
}
