/*
 * Runs a gaze-tracker calibration screen. A target image or video travels through a fixed set of
 * screen points; at each point it shrinks, pauses while gaze samples are taken, and grows again. A
 * DispatcherTimer drives a state machine (Decrease, Sampling, Increase, Move) through
 * TimerHandler. The shared Chrono clock times each phase, and iCalibrationPoint and iSampling
 * index the shared measure arrays. CheckMeasureQuality accepts or retakes each point's samples,
 * and after the last point the per-point averages go to GazeTrackerCalibration. The calibrated
 * samples are then drawn as dots and saved per user to a text file that LoadDisplayMeasures
 * reloads later, while buttons pick the target style, its file and the point count.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using log4net;


namespace GazeSpeaker
{
    public partial class CalibrationUI : Window
    {
        /// <summary>
        /// Logger named after the declaring type; every method's catch block reports here instead
        /// of letting exceptions reach WPF.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so it is shared by all instances of the window; a new timer is assigned on each
        /// calibration start, and it stays null until the first start.
        /// </summary>
        private static DispatcherTimer timer;
        /// <summary>
        /// One row per calibration point holding (x, y) as fractions of the screen; the row order
        /// is the order the target visits the points.
        /// </summary>
        private double[,] CalibrationPoint;
        /// <summary>
        /// Index of the point currently shown; it only advances in StepIncrease, and StepMove
        /// relies on it being at least 1.
        /// </summary>
        private int iCalibrationPoint;
        /// <summary>
        /// Count of samples already taken for the current point, from 0 up to CalibrationSampling.
        /// </summary>
        private int iSampling;

        /// <summary>
        /// Raw gaze readings, CalibrationSampling rows per point; the row for sample s of point p
        /// is s + p·20.
        /// </summary>
        private double[,] MeasuresLeft;
        /// <summary>
        /// One row per point: target x and y in pixels, then the mean raw x and y. Only rows of
        /// accepted points are filled.
        /// </summary>
        private double[,] SampleMatrixLeft;
        private double[,] MeasuresRight;
        private double[,] SampleMatrixRight;

        /// <summary>
        /// Primary screen size in pixels, used to scale the fractional points.
        /// </summary>
        private int xMax;
        private int yMax;
        /// <summary>
        /// Restarted at phase changes; each step reads its elapsed milliseconds to size or place
        /// the target.
        /// </summary>
        private Stopwatch Chrono = new Stopwatch();

        private double[,] resultsLeft = new double[K_Results, 7];
        private double[,] resultsRight = new double[K_Results, 7];
        /// <summary>
        /// Also used as the timer interval in milliseconds, so ticks are 10 ms apart.
        /// </summary>
        private const int K_Results = 10;
        private const int K_Measures = 260;

        private Brush ColorLeft = Brushes.Red;
        private Brush ColorRight = Brushes.Green;
        /// <summary>
        /// Transparent fill for reference-point ellipses, unlike the red left-eye and green
        /// right-eye result dots.
        /// </summary>
        private Brush ColorTarget = Brushes.Transparent;


        /// <summary>
        /// Values 0, 1 and 2 are compared with the int stored in
        /// GazeSettings.User.CalibrationStyle.
        /// </summary>
        enum CalibrationStyle { Ball, Animation, Video };

        private int CalibrationMaxSize;
        private int CalibrationMinSize;

        /// <summary>
        /// Phases of one calibration run; Stopped is the only state in which TimerHandler does
        /// nothing.
        /// </summary>
        enum CalibrationStep { Stopped, Decrease, Sampling, Increase, Move };
        private CalibrationStep CurrentStep = CalibrationStep.Stopped;
        /// <summary>
        /// Samples taken per point, one per timer tick.
        /// </summary>
        private const int CalibrationSampling = 20;

        /// <summary>
        /// Full file paths from Directory.GetFiles, or empty when a directory can't be read;
        /// indexed by GazeSettings.User.CalibrationObject.
        /// </summary>
        private string[] Balls;
        private string[] Animations;
        private string[] Videos;

        //  ----------------------------------------------------
        public CalibrationUI()
        {
            try
            {
                InitializeComponent();

                xMax = (int)SystemParameters.PrimaryScreenWidth;
                yMax = (int)SystemParameters.PrimaryScreenHeight;

                // Both branches hide the two adaptive buttons. With auto calibration the canvas
                // shows GazeIntelligent's recent collections; otherwise it shows the last saved
                // calibration run.
                if (GazeSettings.User.AutoCalibration)
                {
                    ButtonIntelligent.Visibility = Visibility.Hidden;
                    ButtonResetIntelligent.Visibility = Visibility.Hidden;
                    CanvasCalibration.Children.Clear();
                    ShowCollection(GazeIntelligent.GetCollectionLeft(), ColorLeft, true);
                    ShowCollection(GazeIntelligent.GetCollectionRight(), ColorRight, false);
                }
                else
                {
                    ButtonIntelligent.Visibility = Visibility.Hidden;
                    ButtonResetIntelligent.Visibility = Visibility.Hidden;
                    ShowCalibration();
                }

                // Runs after the canvas is drawn and only fills the media lists and the style
                // button, so a failure there leaves the canvas as it is.
                InitializeMedia();

            }
            catch (Exception ex) { log.Error("main", ex); }
        }

        /// <summary>
        /// Each directory is read in its own try block, so one missing folder yields an empty list
        /// without losing the others.
        /// </summary>
        public void InitializeMedia()
        {
            try
            {
                try 
                {
                    Animations = Directory.GetFiles(Utilities.DirectoryObjects, "*.*");
                }
                catch
                {
                    Animations = new string[0];
                }

                try 
                {
                    Balls = Directory.GetFiles(Utilities.DirectoryBalls, "*.*");
                }
                catch
                {
                    Balls = new string[0];
                }

                try 
                {
                    Videos = Directory.GetFiles(Utilities.DirectoryVideos, "*.*");
                }
                catch
                {
                    Videos = new string[0];
                }



                // Any stored style other than Ball (0) or Animation (1) falls through to the video
                // button.
                if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Ball)
                    DisplayBallButton();
                else if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Animation)
                    DisplayAnimationButton();
                else
                    DisplayVideoButton();
            }
            catch (Exception ex) { log.Error("initialize media", ex); }
        }

        //  -------------------------------------------

        /// <summary>
        /// démarre une calibration
        /// </summary>
        private void StartCalibration()
        {
            try
            {
                // Nothing starts without an active tracker: the error is shown through
                // ErrorMessages and the state stays Stopped.
                if (!GazeTracker.GazeTrackingActivated())
                {
                    ErrorMessages.Error(Localization.Strings.ErrorCalibrationInactive, "");
                    return;
                }
                // A video style with no video to play does not start.
                if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Video && GazeSettings.User.CalibrationObject >= Videos.Count()) return;

                // The ribbon is faded out during the run; StepIncrease at the end, or RibonOn,
                // sets it back to 1.
                Ribbon.Opacity = 0f;
                CalibrationResults.Visibility = Visibility.Hidden;
                InitializeCalibration();
                // Chrono must be restarted just before entering Decrease, because StepDecrease
                // sizes the target from its elapsed time.
                Chrono.Restart();
                CurrentStep = CalibrationStep.Decrease;

                // A fresh timer goes into the static field that StepIncrease, StartStop and
                // StopWindow stop. Each 10 ms tick advances the state machine by one step.
                timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, K_Results);
                timer.Tick += new EventHandler(TimerHandler);
                timer.Start();
            }
            catch (Exception ex) { log.Error("start calibration", ex); }
        }
        
               
        /// <summary>
        /// gestionnaire du timer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerHandler(object sender, EventArgs e)
        {
            try
            {
                // Dispatches on the current phase; ticks arriving while Stopped match no branch
                // and are ignored.
                if (CurrentStep == CalibrationStep.Decrease) StepDecrease();
                else if (CurrentStep == CalibrationStep.Sampling) StepSampling();
                else if (CurrentStep == CalibrationStep.Increase) StepIncrease();
                else if (CurrentStep == CalibrationStep.Move) StepMove();
            }
            catch (Exception ex) { log.Error("timer handler", ex); }
        }
        /// <summary>
        /// initialise une calibration
        /// </summary>
        private void InitializeCalibration()
        {
            try
            {
                iCalibrationPoint = 0;
                GenerateCalibrationPoints(GazeSettings.User.CalibrationPoints);
                // Rows are sized from CalibrationPoints, e.g. 9 points give 180 measure rows and 9
                // sample-matrix rows.
                MeasuresLeft = new double[GazeSettings.User.CalibrationPoints * CalibrationSampling, 2];
                MeasuresRight = new double[GazeSettings.User.CalibrationPoints * CalibrationSampling, 2];
                SampleMatrixLeft = new double[GazeSettings.User.CalibrationPoints, 4];
                SampleMatrixRight = new double[GazeSettings.User.CalibrationPoints, 4];

                if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Video)
                {
                    // StartCalibration already checked this index against the Videos list before
                    // calling here.
                    VideoTarget.Source = new Uri(Videos[GazeSettings.User.CalibrationObject]);
                    // TimeSpan(0, 0, 0, 200) is days, hours, minutes, seconds, so playback starts
                    // 200 seconds past the current position.
                    VideoTarget.Position += new TimeSpan(0, 0, 0, 200);
                    VideoTarget.LoadedBehavior = MediaState.Manual;
                    VideoTarget.Play();
                    // The video target ranges from 20% of the screen width down to a quarter of
                    // that, e.g. 384 to 96 px on a 1920-px screen; images use 5%, i.e. 96 to 24
                    // px.
                    CalibrationMaxSize = (int)(0.2 * SystemParameters.PrimaryScreenWidth);
                    CalibrationMinSize = CalibrationMaxSize / 4;
                    VideoTarget.Visibility = Visibility.Visible;
                    ImageTarget.Visibility = Visibility.Hidden;
                }
                else
                {
                    // Images reuse the icon currently shown on the selected style button.
                    if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Ball)
                        ImageTarget.Source = IconBall.Source;
                    else
                        ImageTarget.Source = IconAnimation.Source;
                    CalibrationMaxSize = (int)(0.05 * SystemParameters.PrimaryScreenWidth);
                    CalibrationMinSize = CalibrationMaxSize / 4;
                    VideoTarget.Visibility = Visibility.Hidden;
                    ImageTarget.Visibility = Visibility.Visible;
                }

                // Starts at full size on the first point, the size StepDecrease shrinks from.
                CalibrationTarget.Width = CalibrationMaxSize;
                CalibrationTarget.Height = CalibrationTarget.Width;
                CalibrationTarget.Margin = ScreenPositionning.PositionObject(
                    (int)(CalibrationPoint[iCalibrationPoint, 0] * xMax),
                    (int)(CalibrationPoint[iCalibrationPoint, 1] * yMax),
                    CalibrationTarget.Width);
                CalibrationTarget.Visibility = Visibility.Visible;
                // Removes the dots of any previous result before the new run.
                CanvasCalibration.Children.Clear();

                GazeIntelligent.Reset();
            }
            catch (Exception ex) { log.Error("initialize calibration", ex); }

        }
        /// <summary>
        /// génère la liste des points de calibration
        /// </summary>
        private void GenerateCalibrationPoints(int n)
        {
            try
            {
                // Counts 1, 2, 5, 9 and 15 have their own tables; any other n gets the 25-point
                // grid, which matches the values TogglePoints cycles through. StepMove animates
                // between consecutive rows, so changing the row order changes the path.
                if (n == 1)
                    CalibrationPoint = new double[1, 2] { { 0.5, 0.5 } };
                else if (n == 2)
                    CalibrationPoint = new double[2, 2] { 
                { 0.25, 0.5 }, 
                { 0.75, 0.5 } };
                else if (n == 5)
                    CalibrationPoint = new double[5, 2] { 
                { 0.5, 0.5 }, 
                { 0.85, 0.15 }, 
                { 0.15, 0.15 }, 
                { 0.15, 0.85 }, 
                { 0.85, 0.85 } };
                else if (n == 9)
                    CalibrationPoint = new double[9, 2] { 
                { 0.50, 0.50 },
                { 0.90, 0.50 }, { 0.90, 0.10 }, { 0.50, 0.10 }, 
                { 0.10, 0.10 }, 
                { 0.10, 0.50 }, { 0.10, 0.90 }, { 0.50, 0.90 }, 
                { 0.90, 0.90 } };
                else if (n == 15)
                    CalibrationPoint = new double[15, 2] { 
                { 0.50, 0.50 },
                { 0.90, 0.50 }, { 0.90, 0.10 }, { 0.50, 0.10 }, 
                { 0.10, 0.10 }, 
                { 0.10, 0.50 }, { 0.10, 0.90 }, { 0.50, 0.90 }, 
                { 0.90, 0.90 },
                { 0.70, 0.70 }, { 0.50, 0.70 }, { 0.30, 0.70 }, 
                { 0.30, 0.30 }, { 0.50, 0.30 }, { 0.70, 0.30 } };
                else
                    CalibrationPoint = new double[25, 2] { 
                { 0.50, 0.50 },
                { 0.90, 0.50 }, { 0.90, 0.30 }, { 0.90, 0.10 },
                { 0.70, 0.10 }, { 0.50, 0.10 }, { 0.30, 0.10 }, 
                { 0.10, 0.10 },
                { 0.10, 0.30 }, { 0.10, 0.50 }, { 0.10, 0.70 }, 
                { 0.10, 0.90 },
                { 0.30, 0.90 }, { 0.50, 0.90 }, { 0.70, 0.90 },             
                { 0.90, 0.90 },
                { 0.90, 0.70 }, { 0.70, 0.50 }, { 0.70, 0.30 }, 
                { 0.50, 0.30 }, { 0.30, 0.30 }, { 0.30, 0.50 }, 
                { 0.30, 0.70 }, { 0.50, 0.70 }, { 0.70, 0.70 } };
            }
            catch (Exception ex) { log.Error("generate calibration points", ex); }
        }
        /// <summary>
        /// première étape d'une calibration : rétrécissement avant la mesure
        /// </summary>
        private void StepDecrease()
        {
            try
            {
                long chrono = Chrono.ElapsedMilliseconds;
                if (chrono < GazeSettings.User.CalibrationTimingDecrease)
                {
                    // Width falls linearly from max to min over CalibrationTimingDecrease ms. With
                    // max 96, min 24, timing 1000 and 500 ms elapsed it is 96 − 72·500/1000 = 60;
                    // the product is a long, so the division is integral.
                    CalibrationTarget.Width = CalibrationMaxSize
                        - ((CalibrationMaxSize - CalibrationMinSize) * chrono) / GazeSettings.User.CalibrationTimingDecrease;
                    CalibrationTarget.Height = CalibrationTarget.Width;
                    // The target is repositioned on every tick because PositionObject takes the
                    // current width.
                    CalibrationTarget.Margin = ScreenPositionning.PositionObject(
                    (int)(CalibrationPoint[iCalibrationPoint, 0] * xMax),
                    (int)(CalibrationPoint[iCalibrationPoint, 1] * yMax),
                    CalibrationTarget.Width);
                }
                else
                {
                    // Restarting here means the Increase that follows sampling counts from the
                    // start of sampling. Resetting iSampling makes a retried point overwrite its
                    // own rows.
                    Chrono.Restart();
                    CurrentStep = CalibrationStep.Sampling;
                    iSampling = 0;
                }
            }
            catch (Exception ex) { log.Error("step decrease", ex); }
        }
        /// <summary>
        /// deuxième étape d'une calibration : les mesures
        /// </summary>
        private void StepSampling()
        {
            try
            {
                // One reading per tick, so 20 readings span about 20 ticks. Point 2, sample 5 goes
                // to row 5 + 2·20 = 45.
                if (iSampling < CalibrationSampling)
                {
                    GazeMeasure combineEyeRaw = new GazeMeasure();

                    combineEyeRaw = GazeTracker.GetGazeRawMeasure();

                    MeasuresLeft[iSampling + iCalibrationPoint * CalibrationSampling, 0] = combineEyeRaw.Gaze.Left.X;
                    MeasuresLeft[iSampling + iCalibrationPoint * CalibrationSampling, 1] = combineEyeRaw.Gaze.Left.Y;

                    MeasuresRight[iSampling + iCalibrationPoint * CalibrationSampling, 0] = combineEyeRaw.Gaze.Right.X;
                    MeasuresRight[iSampling + iCalibrationPoint * CalibrationSampling, 1] = combineEyeRaw.Gaze.Right.Y;

                    iSampling++;
                }
                else
                {
                    // Chrono is not restarted here. After a rejected point, Decrease resumes with
                    // the time elapsed since sampling began, so the target jumps to the size
                    // matching that time and shrinks again before resampling.
                    if (CheckMeasureQuality())
                        CurrentStep = CalibrationStep.Increase;
                    else
                        CurrentStep = CalibrationStep.Decrease;
                }
            }
            catch (Exception ex) { log.Error("step smapling", ex); }
        }
        /// <summary>
        /// troisième étape d'une calibration : agrandissement après la mesure
        /// </summary>
        private void StepIncrease()
        {
            try
            {
                long chrono = Chrono.ElapsedMilliseconds;
                // Growth reuses CalibrationTimingDecrease. Because the clock has run since
                // sampling began, part of that time is already spent when growth starts.
                if (chrono < GazeSettings.User.CalibrationTimingDecrease)
                {
                    CalibrationTarget.Width = CalibrationMinSize
                        + ((CalibrationMaxSize - CalibrationMinSize) * chrono) / GazeSettings.User.CalibrationTimingDecrease;
                    CalibrationTarget.Height = CalibrationTarget.Width;
                    CalibrationTarget.Margin = ScreenPositionning.PositionObject(
                    (int)(CalibrationPoint[iCalibrationPoint, 0] * xMax),
                    (int)(CalibrationPoint[iCalibrationPoint, 1] * yMax),
                    CalibrationTarget.Width);
                }
                else if (iCalibrationPoint < GazeSettings.User.CalibrationPoints - 1)
                {
                    iCalibrationPoint++;
                    Chrono.Restart();
                    CurrentStep = CalibrationStep.Move;
                }
                else
                {
                    // Last point: stop ticking first, then restore the ribbon and hide the target.
                    timer.Stop();
                    Ribbon.Opacity = 1f;
                    CurrentStep = CalibrationStep.Stopped;
                    if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Video) VideoTarget.Stop();
                    CalibrationTarget.Visibility = Visibility.Hidden;

                    // Only the per-point averages go to the calibration; the 20 raw samples per
                    // point are kept for drawing and saving.
                    GazeTrackerCalibration.Calibration(SampleMatrixLeft, SampleMatrixRight);
                    DisplayMeasures();
                }
            }
            catch (Exception ex) { log.Error("step increase", ex); }
        }




        private void StepMove()
        {
            try
            {
                long chrono = Chrono.ElapsedMilliseconds;
                if (chrono < GazeSettings.User.CalibrationTimingMove)
                {
                    // Linear interpolation from the previous point to the current one. From (0.5,
                    // 0.5) to (0.9, 0.5) on a 1920-px width, with timing 1000 and 250 ms elapsed,
                    // x = 1920·(0.5 + 0.4·250/1000) = 1152.
                    int x = (int)(xMax * (CalibrationPoint[iCalibrationPoint - 1, 0]
                        + (CalibrationPoint[iCalibrationPoint, 0] - CalibrationPoint[iCalibrationPoint - 1, 0])
                        * chrono / GazeSettings.User.CalibrationTimingMove));
                    int y = (int)(yMax * (CalibrationPoint[iCalibrationPoint - 1, 1]
                        + (CalibrationPoint[iCalibrationPoint, 1] - CalibrationPoint[iCalibrationPoint - 1, 1])
                        * chrono / GazeSettings.User.CalibrationTimingMove));

                    CalibrationTarget.Margin = ScreenPositionning.PositionObject(x, y, CalibrationTarget.Width);
                }
                else
                {
                    // The size left by Increase is the maximum, so Decrease starts at full size
                    // with a fresh clock.
                    Chrono.Restart();
                    CurrentStep = CalibrationStep.Decrease;
                }
            }
            catch (Exception ex) { log.Error("step move", ex); }
        }
        
        /// <summary>
        /// affichage des mesures après fin d'une calibration
        /// </summary>
        private void DisplayMeasures()
        {
            try
            {
                // Each raw sample is mapped through the new calibration, giving one red left dot
                // and one green right dot.
                for (int i = 0; i < GazeSettings.User.CalibrationPoints * CalibrationSampling; i++)
                {
                    AddEllipse(
                        "ResultCalibration",
                        ColorLeft,
                        GazeTracker.GazePointCalibratedLeft(MeasuresLeft[i, 0], MeasuresLeft[i, 1]));
                    AddEllipse(
                        "ResultCalibration",
                        ColorRight,
                        GazeTracker.GazePointCalibratedRight(MeasuresRight[i, 0], MeasuresRight[i, 1]));
                }
                // Reference points are the target pixels stored in columns 0–1 of
                // SampleMatrixLeft.
                for (int i = 0; i < GazeSettings.User.CalibrationPoints; i++)
                    AddEllipse("RefPointCalibration", ColorTarget, (int)SampleMatrixLeft[i, 0], (int)SampleMatrixLeft[i, 1]);

                // Saving and showing the results happen only after drawing;
                // GazeSettings.User.Refresh is called last, once the new calibration exists.
                SaveMeasures();
                CalibrationResults.Visibility = Visibility.Visible;
                GazeSettings.User.Refresh();
            }
            catch (Exception ex) { log.Error("display measures", ex); }
        }
        
        private void AddEllipse(string style, Brush color, Point2D M, int size = 0)
        {
            // Forwards the point's coordinates to the double overload.
            AddEllipse(style, color, M.X, M.Y, size);
        }

        private void AddEllipse(string style, Brush color, double x, double y, int size = 0)
        {
            try
            {
                Ellipse ellipse = new Ellipse();

                // FindResource throws when the style key is missing; the catch below logs it and
                // nothing is added.
                ellipse.Style = (Style)FindResource(style);

                // A size of 0 keeps the width the style sets; any other size overrides both width
                // and height.
                if (size == 0)
                    size = (int)ellipse.Width;
                else
                {
                    ellipse.Width = size;
                    ellipse.Height = size;
                }

                //  positionnement de l'ellipse
                ellipse.Margin = ScreenPositionning.PositionObject(x, y, ellipse.Width);

                //  couleur de l'ellipse
                ellipse.Fill = color;

                //  affichage de l'ellipse
                CanvasCalibration.Children.Add(ellipse);
            }
            catch (Exception ex) { log.Error("add ellipse", ex); }
        }
        /// <summary>
        /// ajoute un ligne
        /// </summary>
        /// <param name="style"></param>
        /// <param name="color"></param>
        /// <param name="M1"></param>
        /// <param name="M2"></param>
        private void AddLine(string style, Brush color, Point2D M1, Point2D M2)
        {
            try
            {
                Line line = new Line();
                line.Style = (Style)FindResource(style);

                // Endpoints are used directly as canvas coordinates, unlike ellipses, which are
                // placed through ScreenPositionning.
                line.X1 = M1.X;
                line.X2 = M2.X;
                line.Y1 = M1.Y;
                line.Y2 = M2.Y;
                line.Stroke = color;

                CanvasCalibration.Children.Add(line);
            }
            catch (Exception ex) { log.Error("add line", ex); }
        }
        private bool CheckMeasureQuality()
        {
            // Starts false, so an exception during the sums returns false and the point is taken
            // again.
            bool res = false;
            try
            {
                double xLeft = 0;
                double yLeft = 0;
                double xRight = 0;
                double yRight = 0;

                double xLeft2 = 0;
                double yLeft2 = 0;
                double xRight2 = 0;
                double yRight2 = 0;

                double Vx2Left;
                double Vy2Left;
                double Vx2Right;
                double Vy2Right;

                double DevxLeft;
                double DevyLeft;
                double DevxRight;
                double DevyRight;

                // Sums and sums of squares over the current point's 20 rows, for each eye and
                // axis.
                for (int i = 0; i < CalibrationSampling; i++)
                {
                    xLeft += MeasuresLeft[i + iCalibrationPoint * CalibrationSampling, 0];
                    yLeft += MeasuresLeft[i + iCalibrationPoint * CalibrationSampling, 1];

                    xLeft2 += MeasuresLeft[i + iCalibrationPoint * CalibrationSampling, 0] * MeasuresLeft[i + iCalibrationPoint * CalibrationSampling, 0];
                    yLeft2 += MeasuresLeft[i + iCalibrationPoint * CalibrationSampling, 1] * MeasuresLeft[i + iCalibrationPoint * CalibrationSampling, 1];

                    xRight += MeasuresRight[i + iCalibrationPoint * CalibrationSampling, 0];
                    yRight += MeasuresRight[i + iCalibrationPoint * CalibrationSampling, 1];

                    xRight2 += MeasuresRight[i + iCalibrationPoint * CalibrationSampling, 0] * MeasuresRight[i + iCalibrationPoint * CalibrationSampling, 0];
                    yRight2 += MeasuresRight[i + iCalibrationPoint * CalibrationSampling, 1] * MeasuresRight[i + iCalibrationPoint * CalibrationSampling, 1];
                }

                xLeft /= CalibrationSampling;
                yLeft /= CalibrationSampling;
                xRight /= CalibrationSampling;
                yRight /= CalibrationSampling;

                // Population variance as E[x²] − mean². With x alternating 100 and 104: mean 102,
                // sum of squares 208160, 208160/20 − 102² = 10408 − 10404 = 4.
                Vx2Left = (xLeft2 - xLeft * xLeft * CalibrationSampling) / CalibrationSampling;
                Vy2Left = (yLeft2 - yLeft * yLeft * CalibrationSampling) / CalibrationSampling;
                Vx2Right = (xRight2 - xRight * xRight * CalibrationSampling) / CalibrationSampling;
                Vy2Right = (yRight2 - yRight * yRight * CalibrationSampling) / CalibrationSampling;

                // Distance in pixels between each mean and the target's pixel position.
                DevxLeft = Math.Abs(xLeft - CalibrationPoint[iCalibrationPoint, 0] * xMax);
                DevyLeft = Math.Abs(yLeft - CalibrationPoint[iCalibrationPoint, 1] * yMax);
                DevxRight = Math.Abs(xRight - CalibrationPoint[iCalibrationPoint, 0] * xMax);
                DevyRight = Math.Abs(yRight - CalibrationPoint[iCalibrationPoint, 1] * yMax);

                // Accepted by default; each tracked eye can only reject.
                res = true;

                // The right eye is judged only for Right or Both. It fails if the spread √(Vx+Vy)
                // exceeds CalibrationPrecision, if either mean misses the target by more than
                // CalibrationDeviationX/Y, or if the spread is exactly 0, i.e. all 20 readings
                // were identical.
                if (GazeSettings.User.TrackingEyeMethod == (int)GazeTracker.TrackingMethod.Right ||
                    GazeSettings.User.TrackingEyeMethod == (int)GazeTracker.TrackingMethod.Both)
                {
                    if (Math.Sqrt(Vx2Right + Vy2Right) > GazeSettings.User.CalibrationPrecision)
                        res = false;
                    else if ((DevxRight > GazeSettings.User.CalibrationDeviationX) |
                        (DevyRight > GazeSettings.User.CalibrationDeviationY))
                        res = false;
                    else if (Math.Sqrt(Vx2Right + Vy2Right) == 0)
                        res = false;
                }

                // Same three tests for the left eye, applied for Left or Both.
                if (GazeSettings.User.TrackingEyeMethod == (int)GazeTracker.TrackingMethod.Left ||
                    GazeSettings.User.TrackingEyeMethod == (int)GazeTracker.TrackingMethod.Both)
                {
                    if (Math.Sqrt(Vx2Left + Vy2Left) > GazeSettings.User.CalibrationPrecision)
                        res = false;
                    else if ((DevxLeft > GazeSettings.User.CalibrationDeviationX) |
                        (DevyLeft > GazeSettings.User.CalibrationDeviationY))
                        res = false;
                    else if (Math.Sqrt(Vx2Left + Vy2Left) == 0)
                        res = false;
                }

                // Both eyes are stored even when only one was judged, so the two matrices stay
                // aligned row by row.
                if (res)
                {
                    SampleMatrixLeft[iCalibrationPoint, 0] = CalibrationPoint[iCalibrationPoint, 0] * xMax;
                    SampleMatrixLeft[iCalibrationPoint, 1] = CalibrationPoint[iCalibrationPoint, 1] * yMax;

                    SampleMatrixLeft[iCalibrationPoint, 2] = xLeft;
                    SampleMatrixLeft[iCalibrationPoint, 3] = yLeft;

                    SampleMatrixRight[iCalibrationPoint, 0] = CalibrationPoint[iCalibrationPoint, 0] * xMax;
                    SampleMatrixRight[iCalibrationPoint, 1] = CalibrationPoint[iCalibrationPoint, 1] * yMax;

                    SampleMatrixRight[iCalibrationPoint, 2] = xRight;
                    SampleMatrixRight[iCalibrationPoint, 3] = yRight;
                }
            }
            catch (Exception ex) { log.Error("check quality measure", ex); }
            return res;
        }

        private void StartStop(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stopping mid-run leaves partly filled arrays and skips the calibration call; the
                // ribbon stays faded until RibonOn.
                if (CurrentStep == CalibrationStep.Stopped) StartCalibration();
                else
                {
                    timer.Stop();
                    if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Video) VideoTarget.Stop();
                    CalibrationTarget.Visibility = Visibility.Hidden;
                    CurrentStep = CalibrationStep.Stopped;
                }
            }
            catch (Exception ex) { log.Error("start stop", ex); }
        }

        private void ResetIntelligent(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empties the adaptive collections and clears whatever dots were drawn.
                GazeIntelligent.Reset();
                CanvasCalibration.Children.Clear();
            }
            catch (Exception ex) { log.Error("reset intelligent", ex); }
        }

        private void ShowCalibration()
        {
            try
            {
                CanvasCalibration.Children.Clear();
                // Dots are mapped through the current calibration, so they are drawn only when one
                // exists; otherwise the canvas stays empty.
                if (GazeTrackerCalibration.IsCalibrated())
                {
                    LoadDisplayMeasures();
                }
            }
            catch (Exception ex) { log.Error("show calibration", ex); }

        }

        private void ShowIntelligent(object sender, RoutedEventArgs e)
        {
            try
            {
                CanvasCalibration.Children.Clear();
                ShowCollection(GazeIntelligent.GetCollectionLeft(), ColorLeft, true);
                ShowCollection(GazeIntelligent.GetCollectionRight(), ColorRight, false);
            }
            catch (Exception ex) { log.Error("show intelligent", ex); }

        }

        private void ShowCollection(List<GazeCollection> collection, Brush color, bool isLeft)
        {
            try
            {
                // Draws at most the 50 newest entries, newest first; with 120 entries that is
                // indices 119 down to 70. Every entry's target gets a reference ellipse, and only
                // valid entries also get a calibrated dot.
                int K_Max = Math.Min(50, collection.Count);
                for (int i = 0; i < K_Max; i++)
                {
                    GazeCollection measure = collection[collection.Count - i - 1];
                    AddEllipse("RefPointCalibration", ColorTarget, measure.Target);
                    if (measure.Validity)
                    {
                        if (isLeft)
                            AddEllipse("ResultCalibration", color, GazeTrackerCalibration.CalibratedLeft(measure.Sample.RawEye));
                        else
                            AddEllipse("ResultCalibration", color, GazeTrackerCalibration.CalibratedRight(measure.Sample.RawEye));
                    }
                }
            }
            catch (Exception ex) { log.Error("show collection", ex); }
        }



        private void TogglePoints(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cycles 1→2→5→9→15→25→1; any other stored value restarts at 1. The new count is
                // used at the next start.
                if (GazeSettings.User.CalibrationPoints == 1)
                    GazeSettings.User.CalibrationPoints = 2;
                else if (GazeSettings.User.CalibrationPoints == 2)
                    GazeSettings.User.CalibrationPoints = 5;
                else if (GazeSettings.User.CalibrationPoints == 5)
                    GazeSettings.User.CalibrationPoints = 9;
                else if (GazeSettings.User.CalibrationPoints == 9)
                    GazeSettings.User.CalibrationPoints = 15;
                else if (GazeSettings.User.CalibrationPoints == 15)
                    GazeSettings.User.CalibrationPoints = 25;
                else
                    GazeSettings.User.CalibrationPoints = 1;
            }
            catch (Exception ex) { log.Error("toggle points", ex); }

        }

        private void SelectBall(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Ball)
                {
                    // The first click on a style selects it with its first file. Later clicks
                    // cycle through its files and wrap to 0. One CalibrationObject index serves
                    // all three styles.
                    if (GazeSettings.User.CalibrationObject < Balls.Count() - 1)
                        GazeSettings.User.CalibrationObject++;
                    else
                        GazeSettings.User.CalibrationObject = 0;
                }
                else
                {
                    // Switching style resets the index because it is shared by all styles and may
                    // exceed the new style's file list.
                    GazeSettings.User.CalibrationStyle = (int)CalibrationStyle.Ball;
                    GazeSettings.User.CalibrationObject = 0;
                }

                DisplayBallButton();
            }
            catch (Exception ex) { log.Error("select ball", ex); }
        }

        private void DisplayBallButton()
        {
            try
            {
                // With an empty Balls list the index is 0 and this lookup throws; the catch logs
                // it and the selection markers keep their previous state.
                IconBall.Source = new BitmapImage(new Uri(Balls[GazeSettings.User.CalibrationObject]));
                BallSelected.Visibility = Visibility.Visible;
                AnimationSelected.Visibility = Visibility.Hidden;
                VideoSelected.Visibility = Visibility.Hidden;
            }
            catch (Exception ex) { log.Error("display ball button", ex); }
        }

        private void SelectAnimation(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same cycle as SelectBall, over the Animations list.
                if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Animation)
                {
                    if (GazeSettings.User.CalibrationObject < Animations.Count() - 1)
                        GazeSettings.User.CalibrationObject++;
                    else
                        GazeSettings.User.CalibrationObject = 0;
                }
                else
                {
                    GazeSettings.User.CalibrationStyle = (int)CalibrationStyle.Animation;
                    GazeSettings.User.CalibrationObject = 0;
                }

                DisplayAnimationButton();
            }
            catch (Exception ex) { log.Error("select animation", ex); }
        }

        private void DisplayAnimationButton()
        {
            try
            {
                IconAnimation.Source = new BitmapImage(new Uri(Animations[GazeSettings.User.CalibrationObject]));
                BallSelected.Visibility = Visibility.Hidden;
                AnimationSelected.Visibility = Visibility.Visible;
                VideoSelected.Visibility = Visibility.Hidden;
            }
            catch (Exception ex) { log.Error("display animation button", ex); }
        }

        private void SelectVideo(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same cycle as SelectBall, over the Videos list; StartCalibration refuses to
                // start if the index is beyond the list.
                if (GazeSettings.User.CalibrationStyle == (int)CalibrationStyle.Video)
                {
                    if (GazeSettings.User.CalibrationObject < Videos.Count() - 1)
                        GazeSettings.User.CalibrationObject++;
                    else
                        GazeSettings.User.CalibrationObject = 0;
                }
                else
                {
                    GazeSettings.User.CalibrationStyle = (int)CalibrationStyle.Video;
                    GazeSettings.User.CalibrationObject = 0;
                }

                DisplayVideoButton();
            }
            catch (Exception ex) { log.Error("select video", ex); }
        }

        private void DisplayVideoButton()
        {
            try
            {
                // No icon is loaded for videos; only the selection markers change.
                AnimationSelected.Visibility = Visibility.Hidden;
                BallSelected.Visibility = Visibility.Hidden;
                VideoSelected.Visibility = Visibility.Visible;
            }
            catch (Exception ex) { log.Error("display video button", ex); }
        }

        private void StopWindow(object sender, RoutedEventArgs e)
        {
            try
            {
                // The timer is null until the first start, and a failing VideoTarget.Stop is
                // ignored, so the switch back to the main window still happens.
                if (timer != null) timer.Stop();
                try { VideoTarget.Stop(); }
                catch { }
                Navigation.SwitchToMain(this);
            }
            catch (Exception ex) { log.Error("stop window", ex); }
        }

        private void Reset(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears the stored calibration before redrawing; ShowCalibration draws again only
                // if IsCalibrated still reports true.
                GazeTrackerCalibration.Reset();
                GazeSettings.User.Refresh();
                ShowCalibration();
            }
            catch (Exception ex) { log.Error("reset", ex); }
        }

        private void RibonOn(object sender, RoutedEventArgs e)
        {
            // Restores the opacity that StartCalibration set to 0.
            Ribbon.Opacity = 1.0;
        }

        private void SaveMeasures()
        {
            try
            {
                // Overwrites the user's file. The header is "points;rows", e.g. "5;100" for 5
                // points, followed by one "index;leftX;leftY;rightX;rightY" line per sample, each
                // value truncated to int.
                using (StreamWriter writer = new StreamWriter(
                        FileName(),
                        false))
                {
                    writer.WriteLine(
                        GazeSettings.User.CalibrationPoints.ToString() + ";" +
                        MeasuresLeft.GetLength(0).ToString());

                    for (int i = 0; i < MeasuresLeft.GetLength(0); i++)
                        writer.WriteLine(
                            i.ToString() + ";" +
                            ((int)MeasuresLeft[i, 0]).ToString() + ";" +
                            ((int)MeasuresLeft[i, 1]).ToString() + ";" +
                            ((int)MeasuresRight[i, 0]).ToString() + ";" +
                            ((int)MeasuresRight[i, 1]).ToString());
                }
            }
            catch (Exception ex) { log.Error("save measures", ex); }

        }

        private void LoadDisplayMeasures()
        {
            int points = 0;
            int count = 0;
            try
            {
                CanvasCalibration.Children.Clear();

                // Reads what SaveMeasures wrote. The header's point count redraws that layout's
                // reference points, and each later line with at least five fields is mapped
                // through the current calibration. Shorter lines are skipped, and an empty file
                // makes lines[0] throw, which is logged.
                if (File.Exists(FileName()))
                {
                    string[] lines = File.ReadAllLines(FileName());
                    string[] data = lines[0].Split(';');
                    if (data.Count() >= 2)
                    {
                        points = Utilities.IntParse(data[0]);
                        DisplayReferencePoints(points);
                        count = Utilities.IntParse(data[1]);
                    }

                    bool isHeader = true;
                    foreach (string line in lines)
                    {
                        if (!isHeader)
                        {
                            string[] fields = line.Split(';');
                            if (fields.Count() >= 5)
                            {
                                // Values come back as truncated integers, so reloaded dots can
                                // differ slightly from those drawn right after calibration.
                                Point2D measureLeft = new Point2D(Utilities.IntParse(fields[1]), Utilities.IntParse(fields[2]));
                                AddEllipse("ResultCalibration", ColorLeft, GazeTrackerCalibration.CalibratedLeft(measureLeft));
                                Point2D measureRight = new Point2D(Utilities.IntParse(fields[3]), Utilities.IntParse(fields[4]));
                                AddEllipse("ResultCalibration", ColorRight, GazeTrackerCalibration.CalibratedRight(measureRight));
                            }
                        }
                        isHeader = false;
                    }
                }
            }
            catch (Exception ex) { log.Error("load measures", ex); }

        }

        private void DisplayReferencePoints(int n)
        {
            try
            {
                // Replaces the shared CalibrationPoint array with the layout for n;
                // StartCalibration generates it again before a run.
                GenerateCalibrationPoints(n);
                for (int i = 0; i < CalibrationPoint.GetLength(0); i++)
                {
                    AddEllipse("RefPointCalibration", ColorTarget,
                        new Point2D(CalibrationPoint[i, 0] * xMax, CalibrationPoint[i, 1] * yMax));
                }
            }
            catch (Exception ex) { log.Error("DisplayReferencePoints", ex); }
        }

        static private string FileName()
        {
            // One file per user, with the id padded to four digits, e.g. Id 7 gives
            // DirectoryCalibration + "0007-data.txt". The parts are concatenated as they are, so
            // any separator must already be in DirectoryCalibration.
            return Utilities.DirectoryCalibration + GazeSettings.User.Id.ToString("0000") + "-data.txt";
        }
    }
}
