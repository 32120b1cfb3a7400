/*
 * Fills one cell of a note-list grid. Cells are built in turn and share a ref rank counter that
 * each non-edit build advances by one. From rank and count, a cell becomes a Previous button, a
 * Next button, a note tile or an empty cell marked noGaze. It reports its choice through the ref
 * outputs action, actionValue and callGrid. A note tile shows the note text, its date formatted in
 * the default language, and a mask behind the date.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    public class CellControlNoteExplorer : CellControl
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Copy of the incoming rank, taken before the finally block advances the caller's counter.
        /// </summary>
        private int _rank;
        private TextBlock _text;
        private TextBlock _textDate;
        private TextBlock _mask;
        private Image _image;
        private Image _pin;

        private Border _border;
        private Image _frame;

        public CellControlNoteExplorer(System.Windows.Controls.Grid g, ScreenArea area, Boolean editMode, ref int rank, ref Boolean noGaze, ref String callGrid, ref String action, ref String actionValue, int count) : base(g, area)
        {
            try
            {
                _rank = rank;
                if (editMode)
                {
                    Label boxEmpty = CellDisplayParts.EmptyBox(area, Localization.Strings.CellTypeNoteExplorer);
                    Container.Children.Add(boxEmpty);
                }
                else
                {
                    // Outputs are reset so a cell that ends up showing nothing reports no action;
                    // noGaze becomes true only when the list has run past its end.
                    noGaze = false;
                    callGrid = "";
                    action = "";
                    actionValue = "";
                    // Two of the count cells are kept for the paging buttons, so count - 2 is
                    // passed to GazeNotes.SetSize.
                    GazeNotes.SetSize(count-2);

                    // When a previous page exists, rank 0 holds the Previous button and note
                    // indexes shift down by one. With count 6 and a previous page, rank 0 is
                    // Previous, ranks 1 to 4 read notes 0 to 3, and rank 5 is Next if a next page
                    // exists.
                    var previous = 0;
                    if (GazeNotes.IsPreviousPage()) previous = 1;

                    if (_rank==0 && GazeNotes.IsPreviousPage())
                    {
                        action = "NotePrevious";
                        _image = CellDisplayParts.Frame(area, GazeThemes.Theme.ImagePrevious);
                        Container.Children.Add(_image);
                    }
                    else if (_rank==count-1 && GazeNotes.IsNextPage())
                    {
                        action = "NoteNext";
                        _image = CellDisplayParts.Frame(area, GazeThemes.Theme.ImageNext);
                        Container.Children.Add(_image);
                    }
                    else if (!GazeNotes.EndList(rank-previous))
                    {
                        // A null note leaves the cell blank, with an empty action and noGaze
                        // false.
                        GazeNote note = GazeNotes.GetNote(rank-previous);
                        if (note != null)
                        {
                            // Choosing the tile selects the note by its Id and opens the note
                            // viewer grid.
                            action = "SetNote";
                            actionValue = note.Id;
                            callGrid = "noteViewer";

                            _border = CellDisplayParts.Border(area, GazeThemes.Theme.CellTypeNote);
                            _border.CornerRadius = new CornerRadius(2);
                            Container.Children.Add(_border);
                            _frame = CellDisplayParts.Image("note.png", true);
                            Container.Children.Add(_frame);

                            _text = CellDisplayParts.Text(area, note.Text, 0.5);
                            _text.VerticalAlignment = VerticalAlignment.Top;
                            _text.TextAlignment = TextAlignment.Left;
                            // The 25% bottom padding leaves room for the date line along the
                            // bottom.
                            _text.Padding = new Thickness(area.W*0.1, area.H*0.1, area.W*0.1, area.H*0.25);
                            Container.Children.Add(_text);

                            _textDate = CellDisplayParts.Text(area, note.Date.ToString(new CultureInfo(GazeSettings.Global.DefaultLanguage)), 0.5);
                            _textDate.VerticalAlignment = VerticalAlignment.Bottom;
                            _textDate.Foreground = GazeThemes.Theme.CellTypeTextMask;

                            // The mask is added before the date text, so the date is drawn over
                            // it.
                            _mask = CellDisplayParts.TextMask(area, _textDate);
                            _mask.VerticalAlignment = VerticalAlignment.Bottom;
                            _mask.Opacity = 1;


                            Container.Children.Add(_mask);
                            Container.Children.Add(_textDate);

                            _pin = CellDisplayParts.Image("pin.png", true);
                            _pin.HorizontalAlignment = HorizontalAlignment.Center;
                            _pin.Width = area.W * 0.1;
                            _pin.Height = _pin.Width;
                        }
                    }
                    else
                        noGaze = true;
                }
            }
            catch (Exception ex)
            {
                log.Error("init", ex);
            }
            finally
            {
                // Advanced in every non-edit outcome, an error included, so the next cell reads
                // the following slot.
                if (!editMode) rank = rank + 1;
            }
        }
    }
}
