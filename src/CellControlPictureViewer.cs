/*
 * Displays the current picture from Media, scaled uniformly to the cell, and can flip through the
 * album on a timer. Media owns the picture position: the navigation overrides and the timer move
 * it, then load the new path into the same Image. An empty path leaves the shown picture
 * unchanged. The slideshow runs only when the user's flip speed is above zero and Media is not in
 * explorer mode; it stops itself at the first empty path, and Clear also stops it.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Media;
using log4net;

namespace GazeSpeaker
{
    public class CellControlPictureViewer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        private Image _image;
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        public CellControlPictureViewer(System.Windows.Controls.Grid g, ScreenArea area, Boolean editMode) : base(g, area)
        {
            try
            {
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypePictureViewer);
                    Container.Children.Add(boxEmpty);
                }
                else
                {
                    // With no current picture, neither the Image nor the timer is created.
                    if (Media.GetImage() != "")
                    {
                        _image = CellDisplayParts.Image(Media.GetImage(), false);
                        _image.HorizontalAlignment = HorizontalAlignment.Center;
                        _image.VerticalAlignment = VerticalAlignment.Center;
                        // Uniform stretch in both directions scales the picture up or down to fit
                        // the cell and keeps its aspect ratio.
                        _image.Stretch = Stretch.Uniform;
                        _image.StretchDirection = StretchDirection.Both;
                        Container.Children.Add(_image);

                        if (GazeSettings.User.SpeedFlipAlbum > 0 && !Media.ExplorerMode())
                        {
                            // The start test reads GazeSettings.User.SpeedFlipAlbum, but the
                            // interval comes from Media.GetSpeedFlipAlbum, in whole seconds.
                            timer.Interval = new TimeSpan(0, 0, 0, Media.GetSpeedFlipAlbum());
                            timer.Tick += new EventHandler(TimerHandler);
                            timer.Start();
                        }
                     }
                }
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
        }

        private void TimerHandler(object sender, EventArgs e)
        {
            try
            {
                // Advances first and then checks; the first empty path ends the slideshow instead
                // of wrapping here.
                Media.NextImage();
                if (Media.GetImage() != "")
                    _image.Source = new BitmapImage(new Uri(Media.GetImage()));
                else
                    timer.Stop();
            }
            catch (Exception ex)
            {
                log.Error("timer", ex);
            }
        }

        public override void First()
        {
            try
            {
                Media.FirstImage();
                if (Media.GetImage() != "")
                    _image.Source = new BitmapImage(new Uri(Media.GetImage()));
            }
            catch (Exception ex)
            {
                log.Error("first", ex);
            }
        }

        public override void Previous()
        {
            try
            {
                Media.PreviousImage();
                 if (Media.GetImage() != "")
                    _image.Source = new BitmapImage(new Uri(Media.GetImage()));
           }
            catch (Exception ex)
            {
                log.Error("previous", ex);
            }
        }

        public override void Next()
        {
            try
            {
                Media.NextImage();
                if (Media.GetImage() != "")
                    _image.Source = new BitmapImage(new Uri(Media.GetImage()));
            }
            catch (Exception ex)
            {
                log.Error("next", ex);
            }
        }

        public override void Last()
        {
            try
            {
                Media.LastImage();
                if (Media.GetImage() != "")
                    _image.Source = new BitmapImage(new Uri(Media.GetImage()));
            }
            catch (Exception ex)
            {
                log.Error("last", ex);
            }
        }

        public override void Clear()
        {
            try
            {
                // Stopping first keeps later ticks from swapping pictures after the base has
                // cleared the cell.
                timer.Stop();
                base.Clear();
            }
            catch (Exception ex)
            {
                log.Error("clear", ex);
            }
        }
    }
}
