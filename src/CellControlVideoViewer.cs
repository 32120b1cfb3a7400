/*
 * Plays the current video from Media in a MediaElement inside the cell. Previous and Next move
 * Media's video position and swap the element's Source when the new path is not empty; Stop halts
 * playback. In edit mode, or when no video is current, no MediaElement is created.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    public class CellControlVideoViewer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private MediaElement _media;
            
        public CellControlVideoViewer(System.Windows.Controls.Grid g, ScreenArea area, Boolean editMode) : base(g, area)
        {
            try
            {
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeVideoViewer);
                    Container.Children.Add(boxEmpty);
                }
                else
                {
                    // With no current video the cell stays empty; the return still runs inside the
                    // try block.
                    if (Media.GetVideo() == "") return;
                    _media = CellDisplayParts.Media(area);
                    _media.Source = new Uri(Media.GetVideo());
                    // Manual LoadedBehavior lets the Play and Stop calls control the element. Play
                    // is called before the element is added to Container.
                    _media.LoadedBehavior = MediaState.Manual;
                    _media.Play();

                    Container.Children.Add(_media);
                }
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
        }

        public override void Previous()
        {
            try
            {
                Media.PreviousVideo();
                // An empty path keeps the current source.
                if (Media.GetVideo() != "")
                    _media.Source = new Uri(Media.GetVideo()); 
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
                Media.NextVideo();
                if (Media.GetVideo() != "")
                    _media.Source = new Uri(Media.GetVideo()); 
            }
            catch (Exception ex)
            {
                log.Error("next", ex);
            }
        }

        public void Stop()
        {
            try
            {
                _media.Stop();
            }
            catch (Exception ex)
            {
                log.Error("stop", ex);
            }
        }
    }
}
