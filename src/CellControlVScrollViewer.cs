/*
 * Shows the images listed by Media stacked in a vertical scroll viewer fitted to the cell width.
 * The offset is kept in _VScrollPos and moved by gaze panning every 50 ms in eye-tracking mode and
 * by First, Previous and Next, each time clamped between 0 and the current scrollable height.
 * Clear stops the timer. In edit mode only a placeholder is built, leaving the scroll viewer and
 * area unset.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;

namespace GazeSpeaker
{

  public class CellControlVScrollViewer : CellControl
  {

    private ScrollViewer _scroll;
    private StackPanel _panel;
    private ScreenArea _area;

    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    private DispatcherTimer timer = new DispatcherTimer();

    /// <summary>
    /// Offset last requested; every move starts from this value, not from the viewer's own offset.
    /// </summary>
    private double _VScrollPos = 0;
    /// <summary>
    /// Refreshed from ScrollableHeight before each move so the clamp uses the current content
    /// height.
    /// </summary>
    private double _VScrollSize = 0;

    public CellControlVScrollViewer(System.Windows.Controls.Grid g, ScreenArea area, bool editMode)
      : base(g, area)
    {

      try
      {
        if (editMode)
        {
          Label label = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeVScrollViewer);
          Container.Children.Add(label);
          return;
        }

        _area = area;

        _scroll = CellDisplayParts.ScrollViewer(area);
        Container.Children.Add(_scroll);

        _panel = CellDisplayParts.Panel(area);
        _panel.Orientation = Orientation.Vertical;
        _panel.Width = area.W;
        _scroll.Content = _panel;
       

        foreach (string image in Media.GetListImages())
        {
          Image img = new Image();
          img.VerticalAlignment = VerticalAlignment.Top;
          img.HorizontalAlignment = HorizontalAlignment.Left;
          // Each list entry must form a valid absolute Uri; one that throws ends the loop in the
          // catch, so later images are not added and the timer is not started.
          img.Source = new BitmapImage(new Uri(image));
          _panel.Children.Add(img);
        }

        timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
        timer.Tick += TrackerScroll;
        if (GazeSettings.Global.InputMode == (int)InputMode.EyeTracking) timer.Start();

      }
      catch (Exception e)
      {
        log.Error("init", e);
      }


    }

    public void TrackerScroll(object sender, EventArgs e)
    {
      try
      {
        Point2D pos = GazeTracker.GetGazePointCorrected();
        if (pos.X < _area.X || pos.X > _area.X + _area.W ||
          pos.Y < _area.Y || pos.Y > _area.Y + _area.H) return;

        int pan = 0;
       

        _VScrollSize = _scroll.ScrollableHeight;

        // The dead zone here is the middle 30%..70%: with H 500 and the gaze 20 px from the top,
        // (150-20)/25 = 5.2, so pan = -5.
        if (pos.Y - _area.Y < _area.H * 0.3) pan = -(int)((_area.H * 0.3 - (pos.Y - _area.Y)) / (_area.H * 0.05));
        else if (pos.Y - _area.Y > _area.H * 0.7) pan = (int)((pos.Y - _area.Y - _area.H * 0.7) / (_area.H * 0.05));

        if (pan != 0)
        {
          // Steps are scaled by the user's vertical speed and clamped; e.g. at offset 10, pan -5
          // and speed 4, max(0, -10) gives 0.
          _VScrollPos = Math.Min(_VScrollSize, Math.Max(0, _VScrollPos + pan * GazeSettings.User.ScrollingSpeedVertical));
          _scroll.ScrollToVerticalOffset(_VScrollPos);
        }

      }
      catch (Exception err)
      {
        log.Error("scroll",err);
      }

    }



    public override void First()
    {
      try
      {
        _VScrollPos = 0;
        _scroll.ScrollToVerticalOffset(_VScrollPos);
      }
      catch (Exception e)
      {
        log.Error("scroll to start", e);
      }
    }


    /// <summary>
    /// Moves up by one cell height, stopping at 0.
    /// </summary>
    public override void Previous()
    {
      try
      {
        _VScrollSize = _scroll.ScrollableHeight;
        _VScrollPos = Math.Min(_VScrollSize, Math.Max(0, _VScrollPos - _area.H));
        _scroll.ScrollToVerticalOffset(_VScrollPos);
      }
      catch (Exception e)
      {
        log.Error("scroll up", e);
      }
    }

    /// <summary>
    /// Moves down by one cell height; e.g. H 500, offset 800 and scrollable height 1000 give
    /// min(1000, 1300) = 1000.
    /// </summary>
    public override void Next()
    {
      try
      {
        _VScrollSize = _scroll.ScrollableHeight;
        _VScrollPos = Math.Min(_VScrollSize, Math.Max(0, _VScrollPos + _area.H));
        _scroll.ScrollToVerticalOffset(_VScrollPos);
      }
      catch (Exception e)
      {
        log.Error("scroll down",e);
      }
    }

    public override void Clear()
    {
      try
      {
        timer.Stop();
        base.Clear();
      }
      catch (Exception e)
      {
        log.Error("clear",e);
      }
    }

  }

}
