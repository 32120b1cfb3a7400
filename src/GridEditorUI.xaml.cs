/*
 * Backs a WPF editor window for grids held in GridModel.Grids: a list of all grids, a grid panel
 * and a cell panel whose combo boxes are filled from the image, frame and grid folders, and two
 * live previews, one of the whole grid and one of the selected cell. The display methods push
 * CurrentGrid and CurrentCell into the controls while the Initialization flag is raised. The
 * change handlers write control values back into the model and set _update, but they ignore
 * changes made while that flag is up. SaveGrid writes the current grid to XML only when _update is
 * set, and DisplayGrid, DisplayCell, Exit and the add, copy and dialog handlers call it first.
 * Mouse handlers on the grid preview let a cell be dragged to swap positions or reorder the cell
 * list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using log4net;

namespace GazeSpeaker
{
    public partial class GridEditorUI
    {
        //********************************************************************
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Grid being edited: every Grid handler writes into it and SaveGrid saves it, so it must
        /// change only after SaveGrid has run for the grid shown before.
        /// </summary>
        private Grid CurrentGrid;
        /// <summary>
        /// Cell shown in the cell panel; the Cell handlers and drag and drop act on it, and
        /// DisplayGrid sets it to null for a grid with no cells.
        /// </summary>
        private GridCell CurrentCell;
        /// <summary>
        /// Index the user last picked in ListGrids, stored by GridSelectionChanged.
        /// </summary>
        private int SelectedIndex = 0;
        /// <summary>
        /// Action names for the CellAction combo box. The code maps combo index straight to array
        /// index, reading Actions[CellAction.SelectedIndex] and showing a cell with FindIndex, so
        /// entry 0, the empty string, stands for no action.
        /// </summary>
        private string[] Actions = new string[] { 
            "",
            "ClearAll", "ClearButLast", "Backspace", 
            "MidiNote", "MidiInstr", "MailNew", "MailShare", "MailReply", "MailReplyAll", "MailTransfer",
            "MailAddContact", "MailAddTo", "MailAddCC", "MailSend", 
            "SetFile", "SetURL", "SetMediaDir", "ChangeLanguage", 
            "SpeedFlipAlbum", "MapChangeType", "MapSetLocation", "MapLocationTextWriter",
            "HtmlSwitch", "ZoomMore", "ZoomLess", "First", "Previous", "Next", "Last",
            "BrowserBack", "GoogleSearch", "Wikipedia", "Amazon", "Evaluate", 
            "SerialSend", "NoteNew", "NoteDelete", "NoteSave", "NoteExit",
            "NoteAddDate", "NewLine", "OpenText", "RunExe", "DefineQuiz", "SpeedQuiz", "YouTubePause"
        };
        /// <summary>
        /// Frame file names, parallel to the CellFrame items; index 0 is the empty name used for
        /// the default frame.
        /// </summary>
        private List<string> Frames = new List<string>();
        /// <summary>
        /// Image subfolders relative to the image roots, lowercase with a trailing backslash,
        /// parallel to the GridPath items.
        /// </summary>
        private List<string> Paths = new List<string>();
        /// <summary>
        /// Icon file names for the current path, parallel to the CellIcon items, with the empty
        /// name for no icon at index 0.
        /// </summary>
        private List<string> Icons = new List<string>();
        /// <summary>
        /// Grid names shown in CellCallGrid; CallGridIds holds the id at the same index, so a
        /// selected name maps to the id stored in the cell.
        /// </summary>
        private List<string> CallGrids = new List<string>();
        /// <summary>
        /// Index 0 holds the empty id paired with the null-action label in CallGrids.
        /// </summary>
        private List<string> CallGridIds = new List<string>();
        /// <summary>
        /// Raised while code fills controls; every change handler returns at once while it is true,
        /// so programmatic selections and text changes are neither written back nor marked as
        /// edits. It starts true so the loading done by the constructor passes unnoticed.
        /// </summary>
        bool Initialization = true;
        /// <summary>
        /// Path of the last icon list built by LoadListIcons; starting at "." makes the first call
        /// with any other path build the list.
        /// </summary>
        string LastPathIcons = ".";
        /// <summary>
        /// Set when the current grid has unsaved edits; SaveGrid writes only when it is set and
        /// clears it after a successful write.
        /// </summary>
        private bool _update = false;
        /// <summary>
        /// Drawing and hit-test map of the full grid preview in GridZone, rebuilt by
        /// DisplayGridSimulation.
        /// </summary>
        GridMap _map = new GridMap();
        /// <summary>
        /// Map for the single-cell preview in CellDisplaySimulation.
        /// </summary>
        GridMap _mapCellSimulation = new GridMap();
        /// <summary>
        /// One-cell grid that holds only the current cell for the cell preview.
        /// </summary>
        Grid GCellSimulation = new Grid();

        #region MOUSE MANAGEMENT

        /// <summary>
        /// Converted position of the press on a cell; drag distance and the dragged cell are both
        /// measured from it.
        /// </summary>
        Point2D StartPoint = new Point2D();
        /// <summary>
        /// Vector from the press point to half a block inside the pressed cell's corner; MouseUp
        /// adds it to the release point to find the drop target.
        /// </summary>
        Vector Offset = new Vector();
        /// <summary>
        /// True once a move past the threshold has started a drag, until release or leaving the
        /// click zone.
        /// </summary>
        bool DragInitiated = false;

        #endregion
        
        //********************************************************************
        public GridEditorUI()
        {
            try
            {
                // Keeps the handlers quiet while InitializeComponent and the list loading raise
                // selection and text events; the first DisplayGrid lowers the flag when it
                // finishes.
                Initialization = true;
                InitializeComponent();
                // Both maps need the named panels that InitializeComponent creates, so they are
                // bound after it.
                _map.Initialize(GridZone, true);
                _mapCellSimulation.Initialize(CellDisplaySimulation, true);
                // The cell preview lays out its single cell automatically, whatever mode the
                // edited grid uses.
                GCellSimulation.Mode = GazeSpeaker.GridMode.Automatic;
                #region MOUSE MANAGEMENT
                // Drag handling listens on ClickZone, which DisplayGridSimulation sizes to the
                // same area as the grid preview.
                ClickZone.MouseDown += new MouseButtonEventHandler(MouseDown);
                ClickZone.MouseMove += new MouseEventHandler(MouseMove);
                ClickZone.MouseUp += new MouseButtonEventHandler(MouseUp);
                ClickZone.MouseLeave += new MouseEventHandler(MouseLeave);
                #endregion
                // The combo lists are filled before any grid is shown, because DisplayGrid and
                // DisplayCell select items by looking up indices in Paths, Icons, Frames and
                // CallGridIds.
                LoadComboBoxes();
                // Lists every grid and shows the first one.
                DisplayListGrids();
                
            }
            catch (Exception e) { log.Error("main", e); }
        }

        //********************************************************************
        private void LoadComboBoxes()
        {
            try
            {
                LoadListFrames();
                LoadListPaths();
                // The empty path loads icons from the image roots themselves; DisplayGrid reloads
                // the list with the grid's own path.
                LoadListIcons("");
                LoadListCallGrids();
                LoadLines();
                LoadColumns();
            }
            catch (Exception e) { log.Error("load comboboxes", e); }
        }
        //********************************************************************
        private void LoadListPaths()
        {
            try
            {
                // Paths and the GridPath items are cleared together so their indices stay aligned
                // when the list is rebuilt after a folder is created.
                Paths.Clear();
                GridPath.Items.Clear();
                GridPath.ItemContainerStyle = (Style)FindResource("ComboBoxItem");
                string root = Utilities.DirectoryImages;
                // Every subfolder at any depth under the system image root, kept as the part after
                // the root, lowercased, with a backslash added so it can be appended to either
                // root.
                foreach (string p in Directory.GetDirectories(root, "*.*", System.IO.SearchOption.AllDirectories))
                    Paths.Add(p.Substring(root.Length, p.Length - root.Length).ToLower() + "\\");
                // User folders come after the system ones and are skipped when already listed;
                // lowercasing makes that match ignore case.
                root = Utilities.DirectoryUserImages;
                foreach (string p in Directory.GetDirectories(root, "*.*", System.IO.SearchOption.AllDirectories))
                {
                    string s = p.Substring(root.Length, p.Length - root.Length).ToLower() + "\\";
                    if (!Paths.Contains(s)) Paths.Add(s);
                }
                // Item i of GridPath shows Paths[i], which GridUpdatePath relies on when it reads
                // the selection back.
                foreach (string s in Paths)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Style = (Style)FindResource("ComboBoxItem");
                    item.Content = s;
                    GridPath.Items.Add(item);
                }
            }
            catch (Exception e) { log.Error("load list paths", e); }
        }
        //********************************************************************
        private void LoadListFrames()
        {
            try
            {
                Frames.Clear();
                CellFrame.Items.Clear();
                CellFrame.ItemContainerStyle = (Style)FindResource("ComboBoxItem");
                // Entry 0 is the empty name, shown with the default frame label and stored as an
                // empty Frame.
                Frames.Add("");
                string root = Utilities.DirectoryFrames;
                // A missing or unreadable frame folder leaves only the default entry.
                try
                {
                    foreach (string f in Directory.GetFiles(root, "*.*"))
                        Frames.Add(f.Substring(root.Length, f.Length - root.Length));
                }
                catch { }
                foreach (string s in Frames)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Style = (Style)FindResource("ComboBoxItem");
                    // Named frames show up to their first dot, so border.png is listed as border,
                    // while Frames keeps the full file name for storage.
                    if (s == "") item.Content = Localization.Strings.DefaultFrame;
                    else item.Content = s.Substring(0, s.IndexOf('.'));
                    CellFrame.Items.Add(item);
                }
            }
            catch (Exception e) { log.Error("load list frames", e); }
        }
        //********************************************************************
        private void LoadListIcons(string path, bool refresh=false)
        {
            try
            {
                // Skips rebuilding when the same path is asked for again, unless refresh forces it
                // after an import.
                if (path == LastPathIcons && !refresh) return;
                // The value "default path", in any case, maps to the default folder.
                if (path.ToLower() == "default path") path = "default/";
                LastPathIcons = path;
                Icons.Clear();
                CellIcon.Items.Clear();
                CellIcon.ItemContainerStyle = (Style)FindResource("ComboBoxItem");
                // Index 0 is the no-icon entry; after sorting the empty string still comes first,
                // since it orders before any other string.
                Icons.Add("");
                //******************
                string root = Utilities.DirectoryUserImages+path;
                // User images are read first; a missing folder is ignored.
                try
                {
                    foreach (string f in Directory.GetFiles(root, "*.jpg"))
                        Icons.Add(f.Substring(root.Length, f.Length - root.Length).ToLower());
                    foreach (string f in Directory.GetFiles(root, "*.png"))
                        Icons.Add(f.Substring(root.Length, f.Length - root.Length).ToLower());
                    foreach (string f in Directory.GetFiles(root, "*.gif"))
                        Icons.Add(f.Substring(root.Length, f.Length - root.Length).ToLower());
                }
                catch { }
                //******************
                root = Utilities.DirectoryImages + path;
                // System images go to a separate list and join only if no user image has the same
                // lowercased name, so a user file hides a system file of that name.
                List<string> images = new List<string>();
                try
                {
                    foreach (string f in Directory.GetFiles(root, "*.jpg"))
                        images.Add(f.Substring(root.Length, f.Length - root.Length).ToLower());
                    foreach (string f in Directory.GetFiles(root, "*.png"))
                        images.Add(f.Substring(root.Length, f.Length - root.Length).ToLower());
                    foreach (string f in Directory.GetFiles(root, "*.gif"))
                        images.Add(f.Substring(root.Length, f.Length - root.Length).ToLower());
                }
                catch { }
                foreach (string s in images)
                    if (!Icons.Contains(s)) Icons.Add(s);
                // Sorting interleaves both sources by name; CellUpdateIcon and DisplayCell index
                // into this sorted order.
                Icons.Sort();
                //******************
                foreach (string s in Icons)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Style = (Style)FindResource("ComboBoxItem");
                    // Create Stack Panel
                    StackPanel sp = new StackPanel();
                    sp.Style = (Style)FindResource("ComboBoxItemStackPanel");
                    Image img = new Image();
                    img.Style = (Style)FindResource("ComboBoxItemImage");
                    // The blank entry gets no picture and no label; other entries load the file
                    // that Utilities.FindImage resolves for the path and name.
                    if (s != "") img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(Utilities.FindImage(path, s)));
                    Label lb = new Label();
                    lb.Style = (Style)FindResource("ComboBoxItemLabel");
                    // The label drops everything from the first dot, so cat.png shows as cat.
                    if (s != "") lb.Content = s.Substring(0, s.IndexOf('.'));
                    sp.Children.Add(img);
                    sp.Children.Add(lb);
                    item.Content = sp;
                    CellIcon.Items.Add(item);
                }
            }
            catch (Exception e) { log.Error("load list icons", e); }
        }
        //********************************************************************
        private void LoadListCallGrids()
        {
            try
            {
                CallGridIds.Clear();
                CallGrids.Clear();
                CellCallGrid.Items.Clear();
                CellCallGrid.ItemContainerStyle = (Style)FindResource("ComboBoxItem");
                // Index 0 pairs the null-action label with an empty id, so choosing it clears the
                // cell's call target.
                CallGrids.Add(Localization.Strings.ActionNull);
                CallGridIds.Add("");
                // Ids and names are added in GridModel.Grids order, keeping both lists aligned
                // with each other and with the combo items.
                foreach (Grid g in GridModel.Grids)
                {
                    CallGridIds.Add(g.Id);
                    CallGrids.Add(g.Name);
                }
                foreach (string s in CallGrids)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Style = (Style)FindResource("ComboBoxItem");
                    item.Content = s;
                    CellCallGrid.Items.Add(item);
                }

            }
            catch (Exception e) { log.Error("load list call grids", e); }
        }
        //********************************************************************
        private void LoadLines()
        {
            try
            {
                // Values 1 to 20 go into all three line combos at indices 0 to 19, the same bound
                // RangeLines uses, so a count n is item n-1. Items are appended without clearing,
                // and the only caller is the constructor's LoadComboBoxes.
                for (int i = 1; i <= 20; i++)
                {
                    ComboBoxItem item1 = new ComboBoxItem();
                    item1.Content = i.ToString();
                    GridLines.Items.Add(item1);
                    ComboBoxItem item2 = new ComboBoxItem();
                    item2.Content = i.ToString();
                    CellLines.Items.Add(item2);
                    ComboBoxItem item3 = new ComboBoxItem();
                    item3.Content = i.ToString();
                    CellLine.Items.Add(item3);
                }
            }
            catch (Exception e) { log.Error("load lines", e); }
        }
        //********************************************************************
        private void LoadColumns()
        {
            try
            {
                // Values 1 to 30, matching RangeColumns; column count n is item n-1.
                for (int i = 1; i <= 30; i++)
                {
                    ComboBoxItem item1 = new ComboBoxItem();
                    item1.Content = i.ToString();
                    GridColumns.Items.Add(item1);
                    ComboBoxItem item2 = new ComboBoxItem();
                    item2.Content = i.ToString();
                    CellColumns.Items.Add(item2);
                    ComboBoxItem item3 = new ComboBoxItem();
                    item3.Content = i.ToString();
                    CellColumn.Items.Add(item3);
                }
            }
            catch (Exception e) { log.Error("load columns", e); }
        }
        //********************************************************************
        private void DisplayListGrids(int index = 0, bool refresh = true)
        {
            try
            {
                // Rebuilds the name list from GridModel.Grids, so list index i is grid i.
                ListGrids.Items.Clear();
                foreach (Grid G in GridModel.Grids)
                {
                    ListGrids.Items.Add(G.Name);
                }
                // Once Initialization is false, this selection goes through GridSelectionChanged,
                // which saves and displays that grid.
                ListGrids.SelectedIndex = index;
                // With index 0 and refresh set, the first grid is also displayed directly.
                if (index == 0&refresh) DisplayGrid(GridModel.Grids[0]);            
            }
            catch (Exception e) { log.Error("display list grids", e); }
        }
        //********************************************************************
        private void SetIndexListGrids(Grid g)
        {
            try
            {
                int i = 0;
                // Finds g by reference and selects the same position in ListGrids, which matches
                // because DisplayListGrids built the list in GridModel.Grids order; the selection
                // is left unchanged if g is not found.
                foreach (Grid G in GridModel.Grids)
                {
                    if (g == G)
                    {
                        ListGrids.SelectedIndex = i;
                        ListGrids.ScrollIntoView(ListGrids.SelectedItem);
                        return;
                    }
                    i++;
                }                
            }
            catch (Exception e) { log.Error("set index list grids", e); }
        }
        //********************************************************************
        private void DisplayGrid(Grid G)
        {
            try
            {
                if (G == null) return;
                #region SAVE
                // Pending edits belong to the grid shown so far, so they are saved before
                // CurrentGrid is replaced.
                SaveGrid();
                #endregion
                Initialization = true;
                CurrentGrid = G;
                GridName.Text = G.Name;
                GridId.Text = G.Id;
                // Non-admin users may view system and global grids but not edit them: the warning
                // shows and the three edit blocks are disabled. The same test guards MouseMove,
                // GridDelete and SaveGrid.
                if (!GazeSettings.Global.IsAdmin && CurrentGrid.Type != GazeSpeaker.GridType.User)
                {
                    GridWarningMessage.Visibility = System.Windows.Visibility.Visible;
                    BlockGrid1.IsEnabled = false;
                    BlockGrid2.IsEnabled = false;
                    BlockCell.IsEnabled = false;
                }
                else
                {
                    GridWarningMessage.Visibility = System.Windows.Visibility.Collapsed;
                    BlockGrid1.IsEnabled = true;
                    BlockGrid2.IsEnabled = true;
                    BlockCell.IsEnabled = true;
                }
                // Global and System have their own labels; any other type shows as a user grid.
                if (G.Type==GazeSpeaker.GridType.Global) GridType.Text = Localization.Strings.GridTypeGlobal;
                else if (G.Type==GazeSpeaker.GridType.System) GridType.Text = Localization.Strings.GridTypeSystem;
                else GridType.Text = Localization.Strings.GridTypeUser;
                GridComment.Text = G.Comment;
                // The mode combo's item index is taken as the GridMode value.
                GridMode.SelectedIndex = (int)G.Mode;
                GridLanguage.SelectedIndex = GazeLanguages.FindEditLanguageId(G.Language);
                GridStartUp.IsChecked = G.IsStartUp;
                GridKeyboard.IsChecked = G.IsKeyboard;
                GridOverride.IsChecked = G.Override;
                // A path missing from the list gives -1 and falls back to the first folder.
                GridPath.SelectedIndex = Paths.IndexOf(G.Path);
                if (GridPath.SelectedIndex < 1) GridPath.SelectedIndex = 0;
                // Icons are reloaded for this grid's path before DisplayCell, which looks up the
                // cell's icon in them.
                LoadListIcons(G.Path);
                // Automatic grids have no line and column counts to edit; for the others,
                // out-of-range counts show as 1 through RangeLines and RangeColumns.
                if (G.Mode!=GazeSpeaker.GridMode.Automatic)
                {
                    GridLines.SelectedIndex = RangeLines(G.Lines)-1;
                    GridColumns.SelectedIndex = RangeColumns(G.Columns)-1;
                    GridDimensions.Visibility = System.Windows.Visibility.Visible;
                }
                else GridDimensions.Visibility = System.Windows.Visibility.Collapsed;
                // The grid preview is drawn before a cell is chosen; DisplayCell then draws the
                // cell preview.
                DisplayGridSimulation();
                // A grid without cells leaves no current cell, so no edit reaches a cell of the
                // grid shown before.
                if (G.Cells.Count() > 0) DisplayCell(G.Cells[0]); else CurrentCell = null;
                // DisplayCell has already lowered the flag when it ran; this lowers it when the
                // grid has no cells.
                Initialization = false;
            }
            catch (Exception e) { log.Error("display grid", e); }
        }
        //********************************************************************
        private void DisplayCell(GridCell E)
        {
            try
            {
                if (E == null) return;
                #region SAVE
                // Writes edits pending from before the switch; the grid stays the same, so this
                // saves the current grid.
                SaveGrid();
                #endregion
                Initialization = true;
                CurrentCell = E;
                // index counts the rows used so far in the panel's layout grid: each shown block
                // takes the next row and hidden blocks collapse without using one, so the visible
                // blocks stack with no gaps. Outside FixedManual mode, with frames not allowed for
                // the type, the text block lands in row 2, right under type and size.
                int index = 0;
                // The type combo index is the CellType value; the type and size rows are always
                // shown.
                CellType.SelectedIndex = (int)E.Type;
                BlockCellType.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                index++;
                CellLines.SelectedIndex = RangeLines(E.Lines)-1;
                CellColumns.SelectedIndex = RangeColumns(E.Columns)-1;
                BlockCellSize.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                index++;
                // Only FixedManual grids place cells at an explicit line and column.
                if (CurrentGrid.Mode == GazeSpeaker.GridMode.FixedManual)
                {
                    CellLine.SelectedIndex = RangeLines(E.Line)-1;
                    CellColumn.SelectedIndex = RangeColumns(E.Column)-1;
                    BlockCellPosition.SetValue(System.Windows.Controls.Grid.RowProperty, index);
                    index++;
                    BlockCellPosition.Visibility = System.Windows.Visibility.Visible;
                }
                else BlockCellPosition.Visibility = System.Windows.Visibility.Collapsed;
                if (CheckCellType.FrameAllowed(E.Type))
                {
                    // A frame not in Frames gives -1, leaving the combo with no selection.
                    CellFrame.SelectedIndex = Frames.IndexOf(E.Frame);
                    BlockCellFrame.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                    index++;
                    BlockCellFrame.Visibility = System.Windows.Visibility.Visible;
                }
                else BlockCellFrame.Visibility = System.Windows.Visibility.Collapsed;
                if (CheckCellType.TextAllowed(E.Type))
                {
                    BlockCellText.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                    index++;
                    BlockCellText.Visibility = System.Windows.Visibility.Visible;
                    CellText.Text = E.Text;
                }
                else BlockCellText.Visibility = System.Windows.Visibility.Collapsed;
                // Speak is offered under the same condition as Text.
                if (CheckCellType.TextAllowed(E.Type))
                {
                    BlockCellSpeak.SetValue(System.Windows.Controls.Grid.RowProperty, index);
                    index++;
                    BlockCellSpeak.Visibility = System.Windows.Visibility.Visible; 
                    CellSpeak.Text = E.Speak;
                }
                else BlockCellSpeak.Visibility = System.Windows.Visibility.Collapsed;
                if (CheckCellType.IconAllowed(E.Type))
                {
                    // An unknown or empty icon falls back to the no-icon item at index 0.
                    CellIcon.SelectedIndex = Icons.IndexOf(E.Icon);
                    if (CellIcon.SelectedIndex < 1) CellIcon.SelectedIndex = 0;
                    BlockCellIcon.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                    index++;
                    BlockCellIcon.Visibility = System.Windows.Visibility.Visible;
                    // The add-icon button row always follows the icon row.
                    BlockCellIconAdd.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                    index++;
                    BlockCellIconAdd.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    BlockCellIcon.Visibility = System.Windows.Visibility.Collapsed;
                    BlockCellIconAdd.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (CheckCellType.ShortcutAllowed(E.Type))
                {
                    BlockCellShortcut.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                    index++;
                    BlockCellShortcut.Visibility = System.Windows.Visibility.Visible;
                    CellShortcut.Text = E.Shortcut;
                }
                else BlockCellShortcut.Visibility = System.Windows.Visibility.Collapsed;
                if (CheckCellType.NoGazeAllowed(E.Type))
                {
                    BlockCellNoGaze.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                    index++;
                    // The box shows the opposite of NoGaze: it is checked when NoGaze is false,
                    // and CellUpdateNoGaze inverts it back.
                    CellNoGaze.IsChecked = !E.NoGaze;
                    BlockCellNoGaze.Visibility = System.Windows.Visibility.Visible;
                }
                else BlockCellNoGaze.Visibility = System.Windows.Visibility.Collapsed;
                if (CheckCellType.ReturnAllowed(E.Type))
                {
                    BlockCellReturn.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                    index++;
                    CellReturn.IsChecked = E.Return;
                    BlockCellReturn.Visibility = System.Windows.Visibility.Visible;
                }
                else BlockCellReturn.Visibility = System.Windows.Visibility.Collapsed;
                if (CheckCellType.InstantAllowed(E.Type))
                {
                    BlockCellInstant.SetValue(System.Windows.Controls.Grid.RowProperty, index);
                    index++;
                    CellInstant.IsChecked = E.Instant;
                    BlockCellInstant.Visibility = System.Windows.Visibility.Visible;
                }
                else BlockCellInstant.Visibility = System.Windows.Visibility.Collapsed;
                if (CheckCellType.CallGridAllowed(E.Type))
                {
                    // An id missing from CallGridIds gives -1, which leaves no selection.
                    try { CellCallGrid.SelectedIndex = CallGridIds.IndexOf(E.CallGrid); }
                    catch { CellCallGrid.SelectedIndex = 0; }
                    BlockCellCallGrid.SetValue(System.Windows.Controls.Grid.RowProperty, index);
                    index++;
                    BlockCellCallGrid.Visibility = System.Windows.Visibility.Visible;
                }
                else BlockCellCallGrid.Visibility = System.Windows.Visibility.Collapsed;
                if (CheckCellType.ActionAllowed(E.Type))
                {
                    BlockCellAction.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                    index++;
                    // FindIndex gives -1 for an action not in Actions, leaving the combo
                    // unselected.
                    CellAction.SelectedIndex = Array.FindIndex(Actions, row => row == E.Action);
                    BlockCellAction.Visibility = System.Windows.Visibility.Visible;
                }
                else BlockCellAction.Visibility = System.Windows.Visibility.Collapsed;
                if (CheckCellType.ActionValueAllowed(E.Type))
                {
                    BlockCellActionValue.SetValue(System.Windows.Controls.Grid.RowProperty, index); 
                    index++;
                    CellActionValue.Text = E.ActionValue;
                    BlockCellActionValue.Visibility = System.Windows.Visibility.Visible;
                }
                else BlockCellActionValue.Visibility = System.Windows.Visibility.Collapsed;
                DisplayCellSimulation();
                Initialization = false;
            }
            catch (Exception e) { log.Error("display cell", e); }
        }
        //********************************************************************
        private void DisplayCellSimulation()
        {
            try
            {
                // Nothing to draw while no cell is selected.
                if (CurrentCell == null) return;
                // The one-cell grid takes the edited grid's path and type so the cell's icon
                // resolves as it does in the full grid; its list is cleared first so it holds only
                // the current cell.
                GCellSimulation.Path = CurrentGrid.Path;
                GCellSimulation.Type = CurrentGrid.Type;
                GCellSimulation.Cells.Clear();
                GCellSimulation.Cells.Add(CurrentCell);
                // Drawn in a 300 by 300 area.
                _mapCellSimulation.GenerateMap(new ScreenArea(0, 0, 300, 300), GCellSimulation, 0);
            }
            catch (Exception e) { log.Error("cell simulation", e); }
        }
        //********************************************************************
        private void DisplayGridSimulation()
        {
            try
            {
                // The preview, the click zone over it and the frame all get the same 1100 by 618
                // size, so clicks on ClickZone line up with the map, which is regenerated for
                // CurrentGrid in that same area.
                double W = 1100, H = 618;
                GridSimulation.Width = W;
                GridSimulation.Height = H;
                ClickZone.Width = W;
                ClickZone.Height = H;
                Frame.Width = W;
                Frame.Height = H;
                _map.GenerateMap(new ScreenArea(0, 0, (int)W, (int)H), CurrentGrid,0);
            }
            catch (Exception e) { log.Error("grid simulation", e); }
        }

        //********************************************************************
        // EVENTS
        //********************************************************************
        private void GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Selections made by code while the flag is up are ignored.
                if (Initialization) return;
                #region SAVE
                // Saving here and again inside DisplayGrid is harmless: the first call clears
                // _update, so the second finds nothing pending.
                SaveGrid();
                #endregion
                SelectedIndex = ListGrids.SelectedIndex;
                DisplayGrid(GridModel.GridFromIndex(ListGrids.SelectedIndex));
            }
            catch (Exception err) { log.Error("selection changed", err); }
        }
        //********************************************************************
        private void GridUpdateName(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // The name goes into the model first; the flag is then raised while the list item
                // is replaced, so any selection change the replacement causes is ignored, and the
                // old index is selected again.
                CurrentGrid.Name = GridName.Text;
                Initialization = true;
                int index = ListGrids.SelectedIndex;
                ListGrids.Items[ListGrids.SelectedIndex] = CurrentGrid.Name;
                ListGrids.SelectedIndex = index;
                // The call-grid list shows grid names, so it is rebuilt to carry the new one.
                LoadListCallGrids();
                Initialization = false;
                _update = true;
            }
            catch (Exception err) { log.Error("grid update name", err); }
        }
        //********************************************************************
        private void GridUpdateComment(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentGrid.Comment = GridComment.Text;
                _update = true;
            }
            catch (Exception err) { log.Error("grid update comment", err); }
        }
        //********************************************************************
        private void GridUpdateStartUp(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentGrid.IsStartUp = (bool)GridStartUp.IsChecked;
                _update = true;
            }
            catch (Exception err) { log.Error("grid update startup", err); }
        }
        //********************************************************************
        private void GridUpdateKeyboard(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentGrid.IsKeyboard = (bool)GridKeyboard.IsChecked;
                _update = true;
            }
            catch (Exception err) { log.Error("grid update keyboard", err); }
        }
        //********************************************************************
        private void GridUpdatePath(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Paths[i] is the value for GridPath item i.
                CurrentGrid.Path = Paths[GridPath.SelectedIndex];
                // Reloading icons clears and refills CellIcon; the raised flag stops
                // CellUpdateIcon from storing that as a new icon choice.
                Initialization = true;
                LoadListIcons(CurrentGrid.Path);
                // Both previews are redrawn, since icons resolve against the grid's path.
                DisplayCellSimulation();
                DisplayGridSimulation();
                Initialization = false;
                _update = true;
            }
            catch (Exception err) { log.Error("grid update path", err); }
        }
        //********************************************************************
        private void GridUpdateMode(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // The combo index is cast straight to GridMode.
                CurrentGrid.Mode = (GridMode)GridMode.SelectedIndex;
                if (CurrentGrid.Mode == GazeSpeaker.GridMode.Automatic)
                {
                    GridDimensions.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    GridDimensions.Visibility = System.Windows.Visibility.Visible;
                    // A non-automatic grid needs at least one line and one column, so a count
                    // below 1 is raised to 1 in the model and in the combo text.
                    if (CurrentGrid.Lines < 1)
                    {
                        CurrentGrid.Lines = 1;
                        GridLines.Text = "1";
                    }
                    if (CurrentGrid.Columns < 1)
                    {
                        CurrentGrid.Columns = 1;
                        GridColumns.Text = "1";
                    }
                }
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("grid update mode", err); }
        }
        //********************************************************************
        private void GridUpdateLines(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Item index 0 to 19 stands for 1 to 20 lines, so index 4 stores 5.
                CurrentGrid.Lines = GridLines.SelectedIndex + 1;
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("grid update lines", err); }
        }
        //********************************************************************
        private void GridUpdateColumns(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Index 0 to 29 stands for 1 to 30 columns.
                CurrentGrid.Columns = GridColumns.SelectedIndex + 1;
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("grid update columns", err); }
        }
        //********************************************************************
        private void GridUpdateLanguage(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // GazeLanguages.EditLanguage turns the combo index into the stored language;
                // DisplayGrid maps it back with FindEditLanguageId.
                CurrentGrid.Language = GazeLanguages.EditLanguage(GridLanguage.SelectedIndex);
                _update = true;
            }
            catch (Exception err) { log.Error("grid update language", err); }
        }
        //********************************************************************
        private void CellUpdateType(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // A new type changes which blocks apply, so DisplayCell rebuilds the panel. It
                // raises and lowers the flag itself, and its SaveGrid call writes only edits
                // pending from earlier, since _update is set after it.
                CurrentCell.Type = (CellType)CellType.SelectedIndex;
                DisplayCell(CurrentCell);
                DisplayCellSimulation();
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("cell update type", err); }
        }
        //********************************************************************
        private void CellUpdateFrame(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Frames[i] matches CellFrame item i; index 0 stores the empty default frame.
                CurrentCell.Frame = Frames[CellFrame.SelectedIndex];
                DisplayCellSimulation();
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("cell update frame", err); }
        }
        //********************************************************************
        private void CellUpdateText(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Checked before the new text is stored: while Speak still equals the old Text,
                // the Speak box follows the new text. With Text and Speak both "hello", typing
                // "hello there" also fills the Speak box with "hello there"; once Speak differs,
                // it is left alone.
                if (CurrentCell.Text == CurrentCell.Speak) CellSpeak.Text = CellText.Text;
                CurrentCell.Text = CellText.Text;
                DisplayCellSimulation();
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("cell update text", err); }
        }
        //********************************************************************
        private void CellUpdateSpeak(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentCell.Speak = CellSpeak.Text;
                _update = true;
            }
            catch (Exception err) { log.Error("cell update speak", err); }
        }
        //********************************************************************
        private void CellUpdateShortcut(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentCell.Shortcut = CellShortcut.Text;
                _update = true;
            }
            catch (Exception err) { log.Error("cell update shortcut", err); }
        }
        //********************************************************************
        private void CellUpdateIcon(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Icons[i] matches CellIcon item i; index 0 stores the empty name for no icon.
                CurrentCell.Icon=Icons[CellIcon.SelectedIndex];
                DisplayCellSimulation();
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("cell update icon", err); }
        }
        //********************************************************************
        private void CellUpdateLines(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Index n stores n+1, as with grid lines.
                CurrentCell.Lines = CellLines.SelectedIndex + 1;
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("cell update lines", err); }
        }
        //********************************************************************
        private void CellUpdateColumns(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentCell.Columns = CellColumns.SelectedIndex + 1;
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("cell update columns", err); }
        }
        //********************************************************************
        private void CellUpdateLine(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Explicit position used by FixedManual grids; index n is line n+1.
                CurrentCell.Line = CellLine.SelectedIndex + 1;
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("cell update line", err); }
        }
        //********************************************************************
        private void CellUpdateColumn(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentCell.Column = CellColumn.SelectedIndex + 1;
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("cell update column", err); }
        }
        //********************************************************************
        private void CellUpdateCallGrid(object sender, RoutedEventArgs e)
        {
            try
            {
                // LoadListCallGrids clears the combo's items, which leaves SelectedIndex at -1;
                // that value is skipped rather than used as a list index.
                if (Initialization || CellCallGrid.SelectedIndex < 0) return;
                // The cell stores the grid id, not the name, so renaming the target grid leaves
                // the link intact.
                CurrentCell.CallGrid = CallGridIds[CellCallGrid.SelectedIndex];
                _update = true;
            }
            catch (Exception err) { log.Error("cell update call grid", err); }
        }
        //********************************************************************
        private void CellUpdateReturn(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentCell.Return = (bool)CellReturn.IsChecked;
                _update = true;
            }
            catch (Exception err) { log.Error("cell update  return", err); }
        }
        //********************************************************************
        private void CellUpdateInstant(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentCell.Instant = (bool)CellInstant.IsChecked;
                _update = true;
            }
            catch (Exception err) { log.Error("cell update instant", err); }
        }
        //********************************************************************
        private void CellUpdateNoGaze(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Inverted: a checked box stores NoGaze as false.
                CurrentCell.NoGaze = !(bool)CellNoGaze.IsChecked;
                _update = true;
            }
            catch (Exception err) { log.Error("cell update no gaze", err); }
        }
        //********************************************************************
        private void CellUpdateAction(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                // Actions[i] matches CellAction item i; index 0 stores the empty action.
                CurrentCell.Action = Actions[CellAction.SelectedIndex];
                DisplayGridSimulation();
                _update = true;
            }
            catch (Exception err) { log.Error("cell update action", err); }
        }
        //********************************************************************
        private void CellUpdateActionValue(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Initialization) return;
                CurrentCell.ActionValue = CellActionValue.Text;
                _update = true;
            }
            catch (Exception err) { log.Error("cell update action value", err); }
        }
        //********************************************************************
        private void GridAdd(object sender, RoutedEventArgs e)
        {
            try
            {
                #region SAVE
                // Pending edits on the grid shown so far are written before the new grid becomes
                // current.
                SaveGrid();
                #endregion
                Grid G = new Grid();
                // New grids are user grids with a fresh id, a default name ending in that id, and
                // the default image folder.
                G.Id = GridModel.GenerateGridId();
                G.Name = Localization.Strings.NewGridName + " " + G.Id;
                G.Type=GazeSpeaker.GridType.User;
                G.Path = "default\\";
                // The name is appended and selected, then DisplayListGrids rebuilds the list from
                // the model, selecting and showing the first grid, before SetIndexListGrids moves
                // the selection to the new one.
                ListGrids.Items.Add(G.Name);
                ListGrids.SelectedIndex = ListGrids.Items.Count - 1;
                GridModel.Grids.Add(G);
                DisplayListGrids(0,true);
                SetIndexListGrids(G);
                // The new grid also becomes available as a call target.
                LoadListCallGrids();
                DisplayGrid(G);
                // Set after DisplayGrid, so it marks the new grid, which the next SaveGrid writes
                // for the first time.
                _update = true;
            }
            catch (Exception err) { log.Error("grid add", err); }
        }
        //********************************************************************
        private void GridCopy(object sender, RoutedEventArgs e)
        {
            try
            {
                #region SAVE
                SaveGrid();
                #endregion
                Grid G = new Grid();
                // The copy always becomes a user grid.
                GridModel.GridCopy(CurrentGrid, G);
                G.Type = GazeSpeaker.GridType.User;
                // Copying a system or global grid keeps its id and sets Override with a standard
                // comment, giving a user-owned version under the same id; copying a user grid gets
                // a new id and default name.
                if (CurrentGrid.Type != GazeSpeaker.GridType.User)
                {
                    G.Id = CurrentGrid.Id;
                    G.Name = CurrentGrid.Name + "(2)";
                    G.Override = true;
                    G.Comment = Localization.Strings.GridOverrideComment;
                }
                else
                {
                    G.Id = GridModel.GenerateGridId();
                    G.Name = Localization.Strings.NewGridName + " " + G.Id;
                }                
                ListGrids.Items.Add(G.Name);
                ListGrids.SelectedIndex = ListGrids.Items.Count - 1;
                GridModel.Grids.Add(G);
                // Model lists are refreshed after the add, before the name list and the call-grid
                // list are rebuilt.
                GridModel.UpdateLists();
                DisplayListGrids(0, true);
                SetIndexListGrids(G);
                LoadListCallGrids();
                DisplayGrid(G);
                _update = true;
            }
            catch (Exception err) { log.Error("grid copy", err); }
        }
        //********************************************************************
        private void GridDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                // Non-admin users cannot delete system or global grids; the handler returns
                // without asking.
                if (!GazeSettings.Global.IsAdmin && CurrentGrid.Type != GazeSpeaker.GridType.User) return;
                // Asks for confirmation, naming the grid; only OK deletes.
                MessageBoxResult result = MessageBox.Show(Localization.Strings.WarningGridDelete + " " + CurrentGrid.Name,
                                                          Localization.Strings.Warning, 
                                                          MessageBoxButton.OKCancel);
                #region DELETE
                if (result == MessageBoxResult.OK)
                {
                    GridModel.Delete(CurrentGrid);
                    // Pending edits die with the grid, so the next SaveGrid does not write it again.
                    _update = false;
                    // The model is reloaded and both lists rebuilt; DisplayListGrids with its
                    // defaults then selects and shows the first grid.
                    GridModel.Reload();
                    LoadListCallGrids();
                    DisplayListGrids();
                }
                #endregion
            }
            catch (Exception err) { log.Error("grid delete", err); }
        }
        //********************************************************************
        private void GridCreatePath(object sender, RoutedEventArgs e)
        {
            try
            {
                #region SAVE
                SaveGrid();
                #endregion
                // Opens the folder dialog on the user image root and waits until it closes, then
                // rebuilds Paths so a new folder can be chosen.
                GridPathUI gridpath = new GridPathUI(Utilities.DirectoryUserImages);
                gridpath.Owner = this;
                gridpath.ShowDialog();
                LoadListPaths();
                // Restores the current grid's path in the combo, falling back to the first folder.
                GridPath.SelectedIndex = Paths.IndexOf(CurrentGrid.Path);
                if (GridPath.SelectedIndex < 1) GridPath.SelectedIndex = 0;
            }
            catch (Exception err) { log.Error("GridCreatePath", err); }
        }
        //********************************************************************
        private void CellAdd(object sender, RoutedEventArgs e)
        {
            try
            {
                // New cells start as text cells at the end of the cell list.
                GridCell E = new GridCell();
                E.Type = GazeSpeaker.CellType.Text;
                CurrentGrid.Cells.Add(E);
                DisplayGridSimulation();
                DisplayCell(E);
                // The added cell is written at once rather than at the next switch or exit.
                _update = true;
                SaveGrid();
            }
            catch (Exception err) { log.Error("cell add", err); }
        }
        //********************************************************************
        private void CellCopy(object sender, RoutedEventArgs e)
        {
            try
            {
                GridCell E = new GridCell();
                // The copy goes to the end of the list, not next to its source, and is then
                // selected.
                GridModel.GridCellCopy(CurrentCell, E);
                CurrentGrid.Cells.Add(E);
                DisplayGridSimulation();
                DisplayCell(E);
                _update = true;
                SaveGrid();
            }
            catch (Exception err) { log.Error("cell copy", err); }
        }
        //********************************************************************
        private void IconAdd(object sender, RoutedEventArgs e)
        {
            try
            {
                #region SAVE
                SaveGrid();
                #endregion
                // Imports into the user image folder for this grid's path.
                ImageImport.Get(Utilities.DirectoryUserImages + CurrentGrid.Path);
                // refresh forces a rebuild even though the path has not changed, so the new file
                // appears.
                LoadListIcons(CurrentGrid.Path,true);
                // Selects the cell's icon again by name, since the rebuilt list may have shifted
                // indices.
                CellIcon.SelectedIndex = Icons.IndexOf(CurrentCell.Icon);
                if (CellIcon.SelectedIndex < 1) CellIcon.SelectedIndex = 0;
            }
            catch (Exception err) { log.Error("Icon Add", err); }
        }
        //********************************************************************
        private void CellDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                // The confirmation names the cell's type.
                MessageBoxResult result = MessageBox.Show(Localization.Strings.WarningCellDelete + " " + CurrentCell.Type.ToString(),
                                                          Localization.Strings.Warning, 
                                                          MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    CurrentGrid.Cells.Remove(CurrentCell);
                    DisplayGridSimulation();
                    // After removal, the first remaining cell, if any, is shown.
                    if (CurrentGrid.Cells.Count > 0) DisplayCell(CurrentGrid.Cells[0]);
                    _update = true;
                    SaveGrid();
                }
            }
            catch (Exception err) { log.Error("cell delete", err); }
        }
        //********************************************************************
        private int RangeLines(int i)
        {
            // Counts outside 1 to 20 show as 1: 0 and 25 both return 1, while 7 returns 7. Callers
            // subtract 1 to get a combo index.
            if (i < 1 || i > 20) return 1;
            else return i;
        }
        //********************************************************************
        private int RangeColumns(int i)
        {
            // Same rule with 30 as the upper bound: 31 returns 1.
            if (i < 1 || i > 30) return 1;
            else return i;
        }

        #region MOUSE MANAGEMENT

        //********************************************************************
        void MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                // The position from ScreenPositionning is converted to preview coordinates before
                // hit-testing.
                Point2D M = ScreenPositionning.MousePosition();
                ConvertScreenSize(ref M);
                // InMap gives the index of the cell under the point, negative when there is none.
                int cellIndex = _map.InMap(M);
                if (cellIndex >= 0)
                {
                    GridMapCell GMC = _map.FindGridMap(cellIndex);
                    if (GMC != null)
                    {
                        // A press on a cell selects it in the cell panel.
                        DisplayCell(GMC.Cell);
                    }
                    // Offset runs from the press point to half a block inside the cell's corner at
                    // Area.X, Area.Y; a cell at X 200, a press at 230 and a block of 100 give
                    // Offset.X = 20.
                    StartPoint = M;
                    Offset = new Vector(GMC.Area.X - StartPoint.X + _map.BlockSize() / 2,
                                        GMC.Area.Y - StartPoint.Y + _map.BlockSize() / 2);
                }
            }
            catch (Exception err) { log.Error("mouse down", err); }
        }
        //********************************************************************
        void MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Dragging is refused on grids the user may not edit.
                if (!GazeSettings.Global.IsAdmin && CurrentGrid.Type != GazeSpeaker.GridType.User) return;
                // Window-relative position, converted the same way as the press so the two points
                // can be compared.
                System.Windows.Point WP = e.GetPosition(null);
                Point2D M = new Point2D(WP.X, WP.Y);
                ConvertScreenSize(ref M);
                Vector V = new Vector(M.X - StartPoint.X, M.Y - StartPoint.Y);
                if ((e.LeftButton == MouseButtonState.Pressed))
                {
                    // A drag starts only after the pointer has moved more than 10 converted units
                    // along either axis, so a plain click does not move a cell.
                    if (Math.Abs(V.X) > 10 || Math.Abs(V.Y) > 10)
                    {
                        // The dragged cell is the one under the press point, looked up again on
                        // each move.
                        int cellIndex = _map.InMap(StartPoint);
                        if (cellIndex >= 0)
                        {
                            GridMapCell GMC = _map.FindGridMap(cellIndex);
                            // The first move past the threshold starts the drag on that cell;
                            // later moves pass the full displacement from the press point.
                            if (!DragInitiated)
                            {
                                _map.InitiateDrag(GMC);
                                DragInitiated = true;
                            }
                            else _map.ContinueDrag(V);
                        }
                    }
                }
            }
            catch (Exception err) { log.Error("mouse move", err); }
        }
        //********************************************************************
        void MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                // Without a started drag a release does nothing; the press has already selected
                // the cell.
                if (DragInitiated)
                {
                    System.Windows.Point WP = e.GetPosition(null);
                    Point2D M = new Point2D(WP.X, WP.Y);
                    ConvertScreenSize(ref M);
                    // Adding Offset and 1 moves the release point just inside where the dragged
                    // cell's corner now sits: with Offset.X 20, a release at 530 gives 551, which
                    // is the old corner 200 plus the 300 drag plus half the block plus 1.
                    Point2D MP = new Point2D(M.X + Offset.X + 1, 
                                             M.Y + Offset.Y + 1);
                    int cellIndex = _map.InMap(MP);
                    if (cellIndex >= 0)
                    {
                        GridCell GC = _map.FindGridMap(cellIndex).Cell;
                        // In FixedManual mode, the dragged cell and the cell under the drop swap
                        // lines and columns; dropping a cell on itself changes nothing.
                        if (CurrentGrid.Mode == GazeSpeaker.GridMode.FixedManual)
                        {
                            int targetColumn = GC.Column;
                            int targetLine = GC.Line;
                            GC.Column = CurrentCell.Column;
                            GC.Line = CurrentCell.Line;
                            CurrentCell.Column = targetColumn;
                            CurrentCell.Line = targetLine;
                        }
                        else
                        {
                            // Index de cible:
                            int targetIndex = CurrentGrid.Cells.IndexOf(GC);
                            // Index de la source:
                            int sourceIndex = CurrentGrid.Cells.IndexOf(CurrentCell);
                            // Enlever l'élément:
                            CurrentGrid.Cells.RemoveAt(sourceIndex);
                            // Re-insérer l'élément:
                            CurrentGrid.Cells.Insert(targetIndex, CurrentCell);
                        }
                        // In other modes the list is reordered, with the target index taken before
                        // removal: dragging A onto C in A, B, C, D gives B, C, A, D, and dragging
                        // D onto B gives A, D, B, C.
                        DisplayGridSimulation();
                        _update = true;
                    }
                    else
                    {
                        // A drop outside every cell moves a FixedManual cell to the line and
                        // column under the drop point; in other modes the drag is abandoned and
                        // the order is kept.
                        if (CurrentGrid.Mode == GazeSpeaker.GridMode.FixedManual)
                        {                            

                            CurrentCell.Line = _map.LinePosition(MP);
                            CurrentCell.Column = _map.ColumnPosition(MP);
                            DisplayGridSimulation();
                            _update = true; 
                        }
                        else _map.AbandonDrag();
                    }
                    // Cleared in every outcome, so the next press starts fresh.
                    DragInitiated = false;
                }
            }
            catch (Exception err) { log.Error("mouse up", err); }
        }
        //********************************************************************
        void MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Leaving ClickZone mid-drag cancels it and clears the flag, so the next
                // qualifying move starts a new drag.
                if (DragInitiated)
                {
                    _map.AbandonDrag();
                    DragInitiated = false;
                }
            }
            catch (Exception err) { log.Error("mouse leave", err); }
        }
        //********************************************************************
        private void ConvertScreenSize(ref Point2D M)
        {
            try
            {
                double x = 0, y = 0;
                // Conversion des bords de zone de gaze
                System.Windows.Point point = GridSimulation.TransformToAncestor(this).Transform(new System.Windows.Point(0, 0));
                x = point.X;
                y = point.Y;
                M.X = (M.X - x) * 1920 / Vbx.ActualWidth;
                M.Y = (M.Y - y) * 1080 / Vbx.ActualHeight;
            }
            catch (Exception err) { log.Error("convert screen size", err); }
        }

        #endregion

        //********************************************************************
        private void SaveGrid()
        {
            try
            {
                // Does nothing unless an edit is pending.
                if (_update)
                {
                    // Grids the user may not edit are not written; this return leaves _update set.
                    if (!GazeSettings.Global.IsAdmin && CurrentGrid.Type != GazeSpeaker.GridType.User) return;
                    GridModel.SaveXML(CurrentGrid);
                    // An exception in either call skips the next line, so _update stays set and
                    // the grid is tried again on the next save.
                    GridModel.UpdateLists();
                    _update = false;
                }
            }
            catch (Exception e) { log.Error("save grid", e); }
        }
        //********************************************************************
        private void Exit(object sender, RoutedEventArgs e)
        {
            try
            {
                #region SAVE
                // Pending edits are saved before switching to the main screen.
                SaveGrid();
                #endregion
                Navigation.SwitchToMain(this);
            }
            catch (Exception err) { log.Error("exit", err); }
        }
    }
}
