/*
 * Builds the button cell for one mail action. The constructor matches the action name to a
 * localized title and a theme picture, then adds the picture and the title, in that order, to the
 * base class's Container. An action name that no case matches gets only an empty labelled box. Any
 * exception while building is logged and not rethrown, so a failing cell stays partly built rather
 * than stopping the screen.
 */
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Button cell for one mail action (the cases of GridEngine.SetActionBeforeContact), showing
    /// the action's theme picture and localized title.
    /// </summary>
    public class CellControlMailAction : CellControl
    {
        /// <summary>
        /// One logger per instance, named after this class through the declaring type of the
        /// running constructor.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CellControlMailAction(System.Windows.Controls.Grid g, ScreenArea area, string action) : base(g, area)
        {
            try
            {
                string text = "";
                BitmapImage image = null;
                // Names must match exactly, case included; a null or unknown action goes to
                // default.
                switch (action)
                {
                    case "MailNew":
                        text = Localization.Strings.ActionMailNew;
                        image = GazeThemes.Theme.ImageMailNew;
                        break;
                    case "MailShare":
                        // Handled as a new mail that keeps the writer text; there is no own picture.
                        text = Localization.Strings.ActionMailShare;
                        image = GazeThemes.Theme.ImageMailNew;
                        break;
                    case "MailReply":
                        text = Localization.Strings.ActionMailReply;
                        image = GazeThemes.Theme.ImageMailReply;
                        break;
                    case "MailReplyAll":
                        text = Localization.Strings.ActionMailReplyAll;
                        image = GazeThemes.Theme.ImageMailReplyAll;
                        break;
                    case "MailTransfer":
                        text = Localization.Strings.ActionMailTransfer;
                        image = GazeThemes.Theme.ImageMailTransfer;
                        break;
                    case "MailAddContact":
                        text = Localization.Strings.ActionMailAddContact;
                        image = GazeThemes.Theme.ImageMailAddContact;
                        break;
                    case "MailAddTo":
                        text = Localization.Strings.ActionMailAddTo;
                        image = GazeThemes.Theme.ImageMailAddTo;
                        break;
                    case "MailAddCC":
                        text = Localization.Strings.ActionMailAddCC;
                        image = GazeThemes.Theme.ImageMailAddCC;
                        break;
                    case "MailSend":
                        text = Localization.Strings.ActionMailSend;
                        image = GazeThemes.Theme.ImageMailSend;
                        break;
                    default:
                        // The placeholder shows the name of the mail action cell type. Returning
                        // here leaves Container with only this box, so the picture and title steps
                        // below never run with the empty defaults.
                        Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeMailAction);
                        Container.Children.Add(boxEmpty);
                        return;
                }

                // The picture goes in first and the title after it, so the title is drawn over the
                // picture where they overlap.
                Image frame = CellDisplayParts.Frame(area, image);
                Container.Children.Add(frame);

                TextBlock title = CellDisplayParts.Text(area, text, 1);
                title.Foreground = GazeThemes.Theme.CellTitle;
                title.VerticalAlignment = GazeThemes.Theme.ButtonVerticalAlignment;
                Container.Children.Add(title);
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
        }
    }
}
