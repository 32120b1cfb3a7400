/*
 * Shows the current Media image in a scroll viewer, enlarged by a ScaleTransform that starts at
 * twice the cell size. Gaze inside the cell moves the transform's centre every 50 ms in
 * eye-tracking mode, so panning shifts which part of the scaled image is in view; ZoomMore and
 * ZoomLess change only the scale. First, Previous, Next and Last move Media's image cursor and
 * reload the image source, keeping scale and centre. Clear stops the timer.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;

namespace GazeSpeaker
{


  public class CellControlZoomViewer : CellControl
  {

    private ScrollViewer _scroll;
    private Image _image;

    private ScreenArea _area;


    private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    #region Constructors and destructors

    private DispatcherTimer timer = new DispatcherTimer();

    /// <summary>
    /// One scale for both axes, kept between 1 and 20 by the zoom methods.
    /// </summary>
    private double _zoomFactor = 2;
    /// <summary>
    /// The image holds this single transform and every method changes it in place, so the view
    /// updates without reassigning it.
    /// </summary>
    private ScaleTransform _zoomViewerScale = new ScaleTransform();


    public CellControlZoomViewer(System.Windows.Controls.Grid g, ScreenArea area, bool editMode)
      : base(g, area)
    {

      try
      {
        if (editMode)
        {
          Label label = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeZoomViewer);
          Container.Children.Add(label);
          return;
        }

        _area = area;

        _scroll = CellDisplayParts.ScrollViewer(area);
        Container.Children.Add(_scroll);

        // With no current image the viewer stays empty and _image stays null, while the timer is
        // still started.
        if (Media.GetImage() != "")
        {
          _image = new Image();
          _image.RenderTransform = _zoomViewerScale;
          _scroll.Content = _image;
          // The image is laid out at cell size and only the render transform enlarges it; a render
          // transform does not affect layout, so the scroll viewer's content stays exactly the
          // cell's size.
          _image.Height = _area.H;
          _image.Width = _area.W;

          _image.Source = new BitmapImage(new Uri(Media.GetImage()));
          _zoomViewerScale.ScaleX = _zoomFactor;
          _zoomViewerScale.ScaleY = _zoomFactor;
          // Centre 0,0 scales from the top-left corner, so the first view shows the image's
          // top-left part.
          _zoomViewerScale.CenterX = 0;
          _zoomViewerScale.CenterY = 0;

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

        int panX = 0; int panY = 0;


        double maxCenterY = 0; double maxCenterX = 0;

        // These are the limits for the transform centre: at any scale the view stays on the
        // image while the centre lies within the cell. Example: at W 400, CenterX can run from 0
        // to 400.
        maxCenterY = _area.H;
        maxCenterX = _area.W;

        // With H 400 and the gaze 380 px down, (380-260)/20 = 6, so panY = 6.
        if (pos.Y - _area.Y < _area.H * 0.35) panY = -(int)((_area.H * 0.35 - (pos.Y - _area.Y)) / (_area.H * 0.05));
        else if (pos.Y - _area.Y > _area.H * 0.65) panY = (int)((pos.Y - _area.Y - _area.H * 0.65) / (_area.H * 0.05));

        if (pos.X - _area.X < _area.W * 0.35) panX = -(int)((_area.W * 0.35 - (pos.X - _area.X)) / (_area.W * 0.05));
        else if (pos.X - _area.X > _area.W * 0.65) panX = (int)((pos.X - _area.X - _area.W * 0.65) / (_area.W * 0.05));

        if (panX != 0 || panY != 0)
        {
          // Each step times the user's zoom speed moves the centre; a larger centre shows a part
          // further right or down, e.g. at scale 2 and W 400, CenterX 400 shows image x 200..400.
          _zoomViewerScale.CenterX = Math.Min(maxCenterX, Math.Max(0, _zoomViewerScale.CenterX + panX * GazeSettings.User.ScrollingSpeedZoom));
          _zoomViewerScale.CenterY = Math.Min(maxCenterY, Math.Max(0, _zoomViewerScale.CenterY + panY * GazeSettings.User.ScrollingSpeedZoom));
        }

      }
      catch (Exception err)
      {
        log.Error("scroll",err);
      }

    }


    public override void ZoomMore()
    {
      try
      {
       // Each step multiplies by 1.5, capped at 20: 2, 3, 4.5, 6.75.
       _zoomFactor = Math.Min(20,_zoomFactor*1.5);
       _zoomViewerScale.ScaleX = _zoomFactor;
       _zoomViewerScale.ScaleY = _zoomFactor;
      }
      catch (Exception e)
      {
        log.Error("zoom+",e);
      }
    }

    public override void ZoomLess()
    {
      try
      {
        // Divides by 1.5 down to 1, e.g. 2 gives 1.33 and then 1; at 1 the image shows at cell
        // size.
        _zoomFactor = Math.Max(1, _zoomFactor/1.5);
        _zoomViewerScale.ScaleX = _zoomFactor;
        _zoomViewerScale.ScaleY = _zoomFactor;
      }
      catch (Exception e)
      {
        log.Error("zoom-",e);
      }
    }



    /// <summary>
    /// Needs _image from the constructor; the source is replaced only when Media reports a current
    /// image after the move.
    /// </summary>
    public override void First()
    {
      try
      {
        Media.FirstImage();
        if (Media.GetImage() != "") _image.Source = new BitmapImage(new Uri(Media.GetImage()));
      }
      catch (Exception e)
      {
        log.Error("first", e);
      }
    }

    public override void Previous()
    {
      try
      {
        Media.PreviousImage();
        if (Media.GetImage() != "") _image.Source = new BitmapImage(new Uri(Media.GetImage()));
      }
      catch (Exception e)
      {
        log.Error("previous", e);
      }
    }

    public override void Next()
    {
      try
      {
        Media.NextImage();
        if (Media.GetImage() != "") _image.Source = new BitmapImage(new Uri(Media.GetImage()));
      }
      catch (Exception e)
      {
        log.Error("next", e);
      }
    }

    public override void Last()
    {
      try
      {
        Media.LastImage();
        if (Media.GetImage() != "") _image.Source = new BitmapImage(new Uri(Media.GetImage()));
      }
      catch (Exception e)
      {
        log.Error("last",e);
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
        log.Error("clear", e);
      }
    }


    #endregion
  }
}
