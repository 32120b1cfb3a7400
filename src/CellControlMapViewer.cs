/*
 * Shows a map in a cell by hosting a Windows Forms web browser that loads a local HTML page and
 * drives it through its script functions. Once the page has loaded, it is initialized with the
 * location, zoom and type kept in Media. ZoomMore, ZoomLess and MapChangeType change a value, push
 * it to the page, then store it back in Media. In eye-tracking mode a 50 ms timer feeds gaze
 * positions inside the cell to TrackerScroll, which pans the map. In edit mode only a labelled
 * placeholder is built and the browser stays null, which the zoom, type and pan methods check
 * before use.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32;
namespace GazeSpeaker
{

  public class CellControlMapViewer: CellControl 
  {

    /// <summary>
    /// Cell rectangle in the same coordinates as the corrected gaze point, used to test whether the
    /// gaze is inside the cell and to size the pan bands.
    /// </summary>
    private ScreenArea _area;

    private WindowsFormsHost _host;
    private System.Windows.Forms.WebBrowser _browser;


    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    #region Constructors and destructors

    /// <summary>
    /// Created for every instance but only started in eye-tracking mode; it keeps ticking until
    /// Clear stops it.
    /// </summary>
    private DispatcherTimer timer = new DispatcherTimer();

    public CellControlMapViewer(System.Windows.Controls.Grid g, ScreenArea area, bool editMode)
      : base(g, area)
    {

      try
      {
        _area = area;

        // Edit mode returns after adding the placeholder, so _host, _browser and the timer are
        // never set up.
        if (editMode)
        {
          System.Windows.Controls.Label label = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeMapViewer);
          Container.Children.Add(label);
          return;
        }

        _host = CellDisplayParts.Host();
        Container.Children.Add(_host);

        _browser = CellDisplayParts.Browser(area, _host);
        _browser.ScrollBarsEnabled = false;
        _browser.ScriptErrorsSuppressed = true;

        // The page path is built from the process's current working directory, not the
        // executable's folder.
        Uri uri = new Uri(Directory.GetCurrentDirectory() + "/Html/maps.html");

        _browser.Navigate(uri);
        _browser.DocumentCompleted += this.Browser_DocumentCompleted;

        timer.Interval = new TimeSpan(0, 0, 0, 0, 50);
        timer.Tick += TrackerScroll;
        // In other input modes the timer never starts, so gaze panning is off.
        if (GazeSettings.Global.InputMode == (int)InputMode.EyeTracking) timer.Start();

      }
      catch (Exception e)
      {
        log.Error("init", e);
      }

    }

    /// <summary>
    /// Calls the page's initialize script once the document exists, then unsubscribes so later
    /// DocumentCompleted events do not reinitialize the map. If the script call throws, the handler
    /// stays attached and tries again on the next DocumentCompleted.
    /// </summary>
    private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      try
      {
        _browser.Document.InvokeScript("initialize", new object[] { Media.GetMapLocation(), Media.GetMapZoom(), Media.GetMapType() });
        _browser.DocumentCompleted -= this.Browser_DocumentCompleted;
      }
      catch (Exception err)
      {
        log.Error("document completed", err);
      }
    }


    /// <summary>
    /// Raises the stored zoom by one, up to 21; at 21 nothing happens. The page is updated first,
    /// so if the script call throws, Media keeps the old value.
    /// </summary>
    public override void ZoomMore()
    {

      try
      {
        if (_browser == null) return;

        int zoom = Media.GetMapZoom();
        if (zoom<21)
        {
          zoom++;
          _browser.Document.InvokeScript("setZoom", new object[] { zoom });
          Media.SetMapZoom(zoom);
        }
      }
      catch (Exception e)
      {
        log.Error("zoom +", e);
      }
    }

    /// <summary>
    /// Lowers the zoom by one down to 1, e.g. 5 becomes 4 and 1 stays 1; Media is written only
    /// after the script call returns.
    /// </summary>
    public override void ZoomLess()
    {

      try
      {
        if (_browser == null) return;
        int zoom = Media.GetMapZoom();
        if (zoom > 1)
        {
          zoom--;
          _browser.Document.InvokeScript("setZoom", new object[] { zoom });
          Media.SetMapZoom(zoom);
        }
      }
      catch (Exception e)
      {
        log.Error("zoom-",e);
      }
    }

    /// <summary>
    /// Cycles the map type through 0, 1, 2, 3 and back to 0, e.g. 3 goes to 0, then pushes it to
    /// the page and stores it.
    /// </summary>
    public void MapChangeType()
    {
      try
      {
        if (_browser == null) return;
        int type = Media.GetMapType();
        type++;
        if (type >3) type = 0;
        _browser.Document.InvokeScript("setType", new object[] { type });
        Media.SetMapType(type);
      }
      catch (Exception e)
      {
        log.Error("change type", e);
      }
    }


    /// <summary>
    /// Timer tick handler: returns while the browser or its document body is not ready, and when
    /// the gaze lies outside the cell, so looking elsewhere never pans.
    /// </summary>
    public void TrackerScroll(object sender, EventArgs e)
    {
      try
      {
        if (_browser == null) return;
        if (_browser.Document == null) return;
        if (_browser.Document.Body == null) return;

        Point2D pos = GazeTracker.GetGazePointCorrected();
        if (pos.X < _area.X || pos.X > _area.X + _area.W ||
          pos.Y < _area.Y || pos.Y > _area.Y + _area.H) return;
        // Step counts per axis: negative in the top or left band, positive in the bottom or right
        // band, zero in the middle.
        int panX = 0; int panY = 0;

        int scrollHeight = 0; int scrollWidth = 0;
        scrollHeight = _browser.Document.Body.ScrollRectangle.Height;
        scrollWidth = _browser.Document.Body.ScrollRectangle.Width;

        // The middle 35%..65% of each axis is a dead zone. Beyond it, each further 5% of the cell
        // size adds one step. Example: with H 400 and the gaze 20 px below the top, (140-20)/20 =
        // 6, so panY = -6.
        if (pos.Y - _area.Y < _area.H * 0.35)
        {
          panY = -(int)((_area.H * 0.35 - (pos.Y - _area.Y)) / (_area.H * 0.05));
        }
        else if (pos.Y - _area.Y > _area.H * 0.65)
        {
          panY = (int)((pos.Y - _area.Y - _area.H * 0.65) / (_area.H * 0.05));
        }


        // Same banding horizontally: with W 600 and the gaze 550 px from the left, (550-390)/30 =
        // 5.33, truncated to panX = 5.
        if (pos.X - _area.X < _area.W * 0.35)
        {
          panX = -(int)((_area.W * 0.35 - (pos.X - _area.X)) / (_area.W * 0.05));
        }
        else if (pos.X - _area.X > _area.W * 0.65)
        {
          panX = (int)((pos.X - _area.X - _area.W * 0.65) / (_area.W * 0.05));
        }

        // Each step is multiplied by the user's map scrolling speed before it reaches the page's
        // pan script; no call is made while both counts are zero.
        if (panX != 0 || panY != 0)
          _browser.Document.InvokeScript("pan", new object[] { panX * GazeSettings.User.ScrollingSpeedMaps, panY * GazeSettings.User.ScrollingSpeedMaps });

      }
      catch (Exception err)
      {
        log.Error("scroll",err);
      }

    }

    /// <summary>
    /// Stops the pan timer before the base cleanup so ticks no longer act on this cell.
    /// </summary>
    public override void Clear()
    {
      try
      {
        timer.Stop();
        base.Clear();
      }
      catch (Exception e)
      {
        log.Error("clear", e);
      }
    }

  }
  #endregion
}
