/*
 * Hosts the full-screen grid that GridTracking drives. The constructor registers the window with
 * Navigation, sizes the click zone to the primary screen, hands the focus rectangle and grid
 * controls to GridTracking and restarts it. After that, the buttons, mouse clicks on the click
 * zone and key presses are forwarded to GridTracking. The ribbon handlers only show or hide the
 * button ribbon through GazeContext.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Threading;
using System.Speech.Synthesis;
using GazeSpeaker;
using System.Reflection;

using log4net;

namespace GazeSpeaker
{
    // Interaction logic for GridUI.xaml
    public partial class GridUI : Window
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public GridUI()
        {
            try
            {
                InitializeComponent();
                Navigation.main = this;
                ClickZone.Width = System.Windows.SystemParameters.PrimaryScreenWidth;
                ClickZone.Height = System.Windows.SystemParameters.PrimaryScreenHeight;
                // Centers the message with its top-left margin: on a 1920 by 1080 screen a 400 by
                // 100 message gets margins of 760 and 490.
                EscapeMessage.Margin = new Thickness((System.Windows.SystemParameters.PrimaryScreenWidth - EscapeMessage.Width) / 2,
                    (System.Windows.SystemParameters.PrimaryScreenHeight - EscapeMessage.Height) / 2, 0, 0);
                // GridTracking gets the focus rectangle and the grid controls before the Restart
                // call below.
                GridTracking.Initialize(FocusRectangle, gd, gdZ, gdC);
                // Clicks anywhere in the screen-sized zone reach GridTracking through MouseClick.
                ClickZone.MouseDown += MouseClick;
                if (GazeReplay.IsReplayMode())
                    GridTracking.Restart();
                else
                    GridTracking.Restart();
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
        }
        private void BtnExit(object sender, EventArgs e)
        {
            try
            {
                GridTracking.CallExit();
            }
            catch (Exception ex)
            {
                log.Error("btn exit", ex);
            }
        }
        private void BtnHome(object sender, EventArgs e)
        {
            try
            {
                GridTracking.CallHome();
            }
            catch (Exception ex)
            {
                log.Error("btn home", ex);
            }
        }
        private void BtnReturn(object sender, EventArgs e)
        {
            try
            {
                GridTracking.CallReturn();
            }
            catch (Exception ex)
            {
                log.Error("btn return", ex);
            }
        }
        private void RibonOn(object sender, RoutedEventArgs e)
        {
            // Opacity 1 shows the ribbon and 0 hides it; the value is set on GazeContext.Loading
            // rather than directly on a control here.
            GazeContext.Loading.ButtonRibbonOpacity = 1;
        }
        private void RibonOff(object sender, RoutedEventArgs e)
        {
            GazeContext.Loading.ButtonRibbonOpacity = 0;
        }
        private void MouseClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                GridTracking.MouseClick();
            }
            catch (Exception ex)
            {
                log.Error("mouse click", ex);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // Passes the key's enum name, such as Escape or A, so GridTracking matches keys by
                // text.
                GridTracking.KeyPressed(e.Key.ToString());
            }
            catch (Exception ex)
            {
                log.Error("mouse down", ex);
            }
        }
    }
}
