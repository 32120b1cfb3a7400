using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// One slot of the paged contact list, showing the contact's photo and name. Selecting it
    /// hands its Id (actionValue) to the pending mail action (GridEngine.SetActionAfterContact).
    /// Callers build the cells in order and pass the same rank variable, which this advances.
    /// </summary>
    public class CellControlContact : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// rank, noGaze, callGrid, action and actionValue are outputs the caller reads after
        /// construction. In edit mode they are left untouched.
        /// </summary>
        public CellControlContact(System.Windows.Controls.Grid g, ScreenArea area, bool editMode, ref int rank, ref bool noGaze, ref string callGrid, ref string action, ref string actionValue, int count) : base(g, area)
        {
            try
            {
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeContact);
                    Container.Children.Add(boxEmpty);
                    return;
                }

                noGaze = false;
                callGrid = "";
                action = "";
                actionValue = "";
                // Two of the count cells are reserved for the previous and next arrows.
                GazeContacts.SetSize(count - 2);

                // When a previous page exists, slot 0 holds its arrow, so contact indexes are
                // shifted down by one.
                int previous = GazeContacts.IsPreviousPage() ? 1 : 0;

                if (rank == 0 && GazeContacts.IsPreviousPage())
                {
                    action = "ContactPrevious";
                    Container.Children.Add(CellDisplayParts.Frame(area, GazeThemes.Theme.ImagePrevious));
                }
                else if (rank == count - 1 && GazeContacts.IsNextPage())
                {
                    action = "ContactNext";
                    Container.Children.Add(CellDisplayParts.Frame(area, GazeThemes.Theme.ImageNext));
                }
                else if (!GazeContacts.EndList(rank - previous))
                {
                    Contact contact = GazeContacts.GetContact(rank - previous);
                    if (contact != null)
                    {
                        actionValue = contact.Id;
                        Container.Children.Add(CellDisplayParts.Frame(area, contact.PhotoImage));

                        TextBlock name = CellDisplayParts.Text(area, contact.Name, 0.5);
                        name.VerticalAlignment = VerticalAlignment.Bottom;
                        name.Foreground = GazeThemes.Theme.CellTypeTextMask;
                        TextBlock mask = CellDisplayParts.TextMask(area, name);
                        mask.VerticalAlignment = VerticalAlignment.Bottom;
                        // The mask is added first so the name draws over it.
                        Container.Children.Add(mask);
                        Container.Children.Add(name);
                    }
                }
                else
                    noGaze = true;
                rank = rank + 1;
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
        }
    }
}
