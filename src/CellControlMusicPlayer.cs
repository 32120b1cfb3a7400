/*
 * Plays the current music track from Media in a grid cell and shows a music image while it plays.
 * Media holds the track position: Previous and Next move it and start MP3Player on the new track,
 * and Stop closes the player. In edit mode only a placeholder label is shown and nothing plays.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    public class CellControlMusicPlayer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            
        private Image _image;
            
        public CellControlMusicPlayer(System.Windows.Controls.Grid g, ScreenArea area, Boolean editMode) : base(g, area)
        {
            try
            {
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeMusicPlayer);
                    Container.Children.Add(boxEmpty);
                }
                else
                {
                    // With no current track the cell stays empty and nothing starts; the return
                    // still runs inside the try block.
                    if (Media.GetMusic() == "") return;
                    _image = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageMusic);
                    Container.Children.Add(_image);
                    // Playback starts only after the image has been added to the cell.
                    MP3Player.Play(Media.GetMusic());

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
                Media.PreviousMusic();
                // An empty name leaves the current music playing.
                if (Media.GetMusic() != "")
                    MP3Player.Play(Media.GetMusic());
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
                // Media moves its own position first, and GetMusic then reports the track at that
                // new position.
                Media.NextMusic();
                if (Media.GetMusic() != "")
                    MP3Player.Play(Media.GetMusic());
            }
            catch (Exception ex)
            {
                log.Error("next", ex);
            }
        }

        /// <summary>
        /// Stops and closes the music that MP3Player is playing.
        /// </summary>
        public void Stop()
        {
            try
            {
                MP3Player.Close();
            }
            catch (Exception ex)
            {
                log.Error("stop", ex);
            }
        }
    }
}
