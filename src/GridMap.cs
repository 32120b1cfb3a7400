/*
 * Turns a grid model into a board of placed cell controls and then answers questions about that
 * board. GenerateMap clears the previous board and, in automatic mode, sizes the grid from the
 * cells' spans. It then places each cell into a free slot, computes a pixel rectangle for every
 * placed cell and builds its control on the WPF Grid given to Initialize. The Map list is the
 * shared state: hit tests, shortcut lookups, geometry queries and the broadcast commands for zoom,
 * paging, media and dragging all work by index into it. Initialize must run before GenerateMap so
 * controls have a parent, and the geometry methods depend on the values FillMap stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace GazeSpeaker
{
    public class GridMap
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Width of the target area divided by a 1920-pixel reference; FillMap uses it to scale the
        /// gap between blocks.
        /// </summary>
        private double AreaRatio;
        /// <summary>
        /// Gap in pixels between neighbouring blocks, 20 for an area 1920 pixels wide.
        /// </summary>
        private int Interval;
        /// <summary>
        /// Side of one square grid unit in pixels; the same value is used horizontally and
        /// vertically.
        /// </summary>
        private int BlocSize;
        /// <summary>
        /// Placed cells in placement order. Every index-based method below indexes this list, not
        /// the model's cell list, because cells that found no slot are left out of it.
        /// </summary>
        private List<GridMapCell> Map = new List<GridMapCell>();
        /// <summary>
        /// Area and grid size kept from the last FillMap so that MapArea, ColumnPosition and
        /// LinePosition can recompute the same offsets later.
        /// </summary>
        private ScreenArea _area;
        private int _lines;
        private int _columns;

        /// <summary>
        /// Folder of the current grid, passed to the controls that load icons or pictures.
        /// </summary>
        private string GridPath = "";
        private int iLanguage = 0;
        private System.Windows.Controls.Grid _gd;

        /// <summary>
        /// Stores the WPF Grid that every control built by FillControl is placed on, and the edit
        /// flag passed to many of those controls; call this before GenerateMap.
        /// </summary>
        public void Initialize(System.Windows.Controls.Grid gd, bool editMode = false)
        {
            _gd = gd;
            _editMode = editMode;
        }

        /// <summary>
        /// Shared cursors passed by ref to the tip, explorer and quiz-answer controls, so a value
        /// one constructor changes is the value the next such cell receives; Reset puts them back
        /// to 0, 0 and 1.
        /// </summary>
        private int _tip = 0;
        private int _file = 0;
        private string _url = "";
        private string _dir = "";
        private bool _editMode = false;
        /// <summary>
        /// Totals per kind, counted by FillMap before any control is built so each explorer,
        /// contact, quiz or tip control gets the number of cells of its kind; FileExplorer and
        /// NoteExplorer cells add to the same total.
        /// </summary>
        private int _fileCount = 0;
        private int _contactCount = 0;
        private int _quizCount = 0;
        private int _tipsCount = 0;
        private int _quiz = 1;
        /// <summary>
        /// Flag flipped by HtmlSwitch and read by GetHtmlSwitch; it starts true.
        /// </summary>
        private bool _HtmlSwitch = true;
        /// <summary>
        /// GENERATION FROM MODEL
        /// </summary>
        public void GenerateMap(ScreenArea A, Grid G, int languageId = 0)
        {
            try
            {
                // "*" means the grid follows the language id the caller passes; any other value is
                // looked up by name.
                if (G.Language == "*") iLanguage = languageId; else iLanguage = GazeLanguages.LanguageId(G.Language);
                // Reset runs before Map.Clear so the previous board's controls can still be
                // reached and cleared; it also rewinds the shared cursors.
                Reset();
                Map.Clear();

                // Only automatic grids are resized; manual grids keep the Lines and Columns stored
                // in the model.
                if (G.Mode == GridMode.Automatic) CalculateGridSize(G);
                // Placement must come before FillMap, which needs each cell's Col and Line to
                // compute its rectangle.
                PositionMap(G);
                FillMap(A, G);
            } catch (Exception f)
            {
                // Any failure is logged and swallowed, so Map may be only partly built afterwards.
                log.Error("generate map", f);
            }
        }

        // Change grid dimensions for automatic (ignored in manual)
        private void CalculateGridSize(Grid G)
        {
            try
            {
                if (G == null) return;

                // Width over height of the primary screen, so the computed grid takes roughly the
                // screen's shape.
                double screenRatio = System.Windows.SystemParameters.PrimaryScreenWidth / System.Windows.SystemParameters.PrimaryScreenHeight;
                // A single cell sets the grid to exactly its own span.
                if (G.Cells.Count == 1)
                {
                    G.Lines = G.Cells[0].Lines;
                    G.Columns = G.Cells[0].Columns;
                    return;
                }
                int total = 0;
                // Sum of grid units all cells need; if it is below 1, the model's size is left
                // unchanged.
                foreach (GridCell Cell in G.Cells) total += Cell.Lines * Cell.Columns;
                if (total < 1) return;
                int l = (int)Math.Round(Math.Sqrt(total / screenRatio));
                int c = (int)(l * screenRatio);
                bool addLine = true;
                // Grows the grid alternately, columns first, until it holds total units. Example
                // on a 1920x1080 screen with total 10: l = round(sqrt(10/1.78)) = 2 and c =
                // (int)(2*1.78) = 3; 6 < 10 makes c 4, 8 < 10 makes l 3, and 12 >= 10 stops at 3
                // lines by 4 columns.
                while (l * c < total) { if (addLine) c++; else l++; addLine = !addLine; }
                // At least one line and one column is kept even when rounding gives zero.
                G.Lines = Math.Max(1, l); G.Columns = Math.Max(1, c);

            }
            catch (Exception f) { log.Error("Grid Size", f); }
        }

        private void PositionMap(Grid G)
        {
            try
            {
                if (G == null) return;
                if (G.Cells.Count < 1) return;

                // Occupancy table indexed [column, line] from zero, while IsFree and MarkOccupied
                // take one-based line and column numbers.
                bool[,] Position = new bool[G.Columns, G.Lines];
                for (int i = 0; i < G.Columns; i++) for (int j = 0; j < G.Lines; j++) Position[i, j] = false;

                int index = -1;
                foreach (GridCell Cell in G.Cells)
                {
                    index++;

                    int col = -1, line = -1;
                    bool positionned = false;
                    // In fixed manual mode a cell first tries the one-based Line and Column stored
                    // on it; the check only covers the part of its span inside the grid.
                    if (G.Mode == GridMode.FixedManual)
                    {
                        positionned = IsFree(Cell.Line, Cell.Column, Cell.Lines, Cell.Columns, G.Lines, G.Columns, Position);
                        if (positionned)
                        {
                            // A stored value of 0 is treated like 1 when converted to the
                            // zero-based Col and Line kept in the map.
                            col = Math.Max(0, Cell.Column - 1);
                            line = Math.Max(0, Cell.Line - 1);
                            MarkOccupied(line + 1, col + 1, Cell.Lines, Cell.Columns, G.Lines, G.Columns, ref Position);
                        }
                    }
                    // Otherwise, or if the stored slot is taken, the grid is scanned line by line
                    // from left to right, and the cell takes the first slot where its whole span
                    // fits and is free.
                    if (!positionned)
                    {
                        for (int l = 0; l < G.Lines; l++)
                        {
                            for (int c = 0; c < G.Columns; c++)
                            {
                                // Skips start points where the span would run past the right or
                                // bottom edge; for example, a 2-column cell in a 4-column grid can
                                // only start at c = 0, 1 or 2.
                                if ((c + Cell.Columns - 1 < G.Columns) && (l + Cell.Lines - 1 < G.Lines))
                                {
                                    positionned = IsFree(l + 1, c + 1, Cell.Lines, Cell.Columns, G.Lines, G.Columns, Position);
                                    if (positionned)
                                    {
                                        col = c; line = l;
                                        MarkOccupied(line + 1, col + 1, Cell.Lines, Cell.Columns, G.Lines, G.Columns, ref Position);
                                        // A fixed manual cell that had to move gets its new
                                        // one-based position written back into the model.
                                        if (G.Mode == GridMode.FixedManual) { Cell.Column = Math.Min(G.Columns, col + 1); Cell.Line = Math.Min(G.Lines, line + 1); }
                                        break;
                                    }
                                }
                            }
                            // The inner break only leaves the column loop, so this ends the line
                            // loop as well.
                            if (positionned) { break; }
                        }
                    }
                    // Cells that found no free slot are not added, so the board can hold fewer
                    // cells than the model.
                    if (positionned)
                    {
                        GridMapCell m = new GridMapCell();
                        m.Col = col;
                        m.Line = line;
                        m.Cell = Cell;
                        m.Text = Cell.Text;
                        Map.Add(m);
                    }
                }
            }
            catch (Exception f)
            {
                log.Error("Positionning", f);
            }
        }
        private bool IsFree(int line, int col, int lines, int columns, int maxLines, int maxColumns, bool[,] positionGrid)
        {
            for (int c = Math.Max(1, col); c < Math.Min(maxColumns + 1, col + columns); c++)
            {
                for (int l = Math.Max(1, line); l < Math.Min(maxLines + 1, line + lines); l++)
                {
                    if (positionGrid[c - 1, l - 1]) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Marks the same one-based span as taken, clipped at the right and bottom edges; unlike
        /// IsFree, the start is not clamped, so callers pass a line and col of at least 1.
        /// </summary>
        private void MarkOccupied(int line, int col, int lines, int columns, int maxLines, int maxColumns, ref bool[,] positionGrid)
        {
            for (int c = col; c < Math.Min(maxColumns + 1, col + columns); c++)
            {
                for (int l = line; l < Math.Min(maxLines + 1, line + lines); l++) positionGrid[c - 1, l - 1] = true;
            }
        }

        private void FillMap(ScreenArea A, Grid G)
        {
            try
            {
                if (G == null) return;
                GridPath = G.Path;
                // Scales the gap so it is 20 pixels for a 1920-wide area; an area 960 wide gets
                // 10.
                AreaRatio = A.W / 1920.0;
                Interval = (int)(20 * AreaRatio);
                // Blocks are square: the side is the smaller of the per-line and per-column share,
                // minus the gap. Example: a 1920x1080 area with 3 lines, 4 columns and Interval 20
                // gives min(360 - 20, 480 - 20) = 340.
                BlocSize = Math.Min(A.H / G.Lines - Interval, A.W / G.Columns - Interval);
                _area = A;
                _lines = G.Lines;
                _columns = G.Columns;
                _tip = 0;
                _fileCount = 0;
                _contactCount = 0;
                _quizCount = 0;
                _tipsCount = 0;
                // Counts are taken over the whole Map first so each control is built knowing the
                // final total of its kind.
                foreach (GridMapCell m in Map) { if (m.Cell.Type == CellType.FileExplorer || m.Cell.Type == CellType.NoteExplorer) _fileCount++; if (m.Cell.Type == CellType.Contact) _contactCount++; if (m.Cell.Type == CellType.QuizExplorer) _quizCount++; if (m.Cell.Type == CellType.Tip) _tipsCount++; }
                int index = -1;
                foreach (GridMapCell m in Map)
                {
                    // These offsets centre the grid in the area: oL is horizontal and oC vertical,
                    // both taken from A's width and height only, not its X or Y. Continuing the
                    // example: oL = 10 + (1920 - 360*4)/2 = 250 and oC = 10 + (1080 - 360*3)/2 =
                    // 10.
                    int oL = Interval / 2 + (A.W - (BlocSize + Interval) * G.Columns) / 2;
                    int oC = Interval / 2 + (A.H - (BlocSize + Interval) * G.Lines) / 2;
                    m.Area = new ScreenArea(oL + m.Col * (BlocSize + Interval),
                                            oC + m.Line * (BlocSize + Interval),
                                            (BlocSize + Interval) * m.Cell.Columns - Interval,
                                            (BlocSize + Interval) * m.Cell.Lines - Interval);
                    index++;
                    // Controls are built in Map order, which is the order in which they see and
                    // change the shared ref cursors.
                    FillControl(m);
                }
            }
            catch (Exception f) { log.Error("fill map", f); }
        }

        /// <summary>
        /// Builds the control matching the cell's type on the Grid from Initialize and stores it on
        /// the cell; an area 1 pixel wide or 2 pixels high, or smaller, gets no control.
        /// </summary>
        public void FillControl(GridMapCell m)
        {
            try
            {
                if (m.Area.W <= 1 || m.Area.H <= 2) // safety check
                    return;
                switch (m.Cell.Type)
                {
                    case CellType.Icon:
                        // An icon is told it links to another grid whenever CallGrid is not empty.
                        bool gotoGrid = m.Cell.CallGrid != "";
                        m.Control = new CellControlIcon(_gd, m.Area, m.Cell.Text, m.Cell.Icon, GridPath, m.Cell.Frame, gotoGrid);
                        break;
                    case CellType.Picture:
                        m.Control = new CellControlPicture(_gd, m.Area, m.Cell.Text, m.Cell.Icon, GridPath, m.Cell.Frame);
                        break;
                    case CellType.Text:
                        m.Control = new CellControlText(_gd, m.Area, m.Cell.Text, m.Cell.Frame);
                        break;
                    case CellType.Sentence:
                        m.Control = new CellControlSentence(_gd, m.Area, m.Cell.Text, m.Cell.Frame);
                        break;
                    case CellType.Button:
                        m.Control = new CellControlButton(_gd, m.Area, m.Cell.Icon, GridPath, m.Cell.Frame);
                        break;
                    case CellType.Switch:
                        m.Control = new CellControlSwitch(_gd, m.Area, m.Cell.Icon, GridPath, m.Cell.Frame);
                        break;
                    case CellType.Return:
                        // The system cells use theme images and localized captions; of their two
                        // flags, only Return sets the first and only ClearAll sets the second.
                        m.Control = new CellControlSystem(_gd, m.Area, GazeThemes.Theme.ImageBack, Localization.Strings.CellReturnText, true, false);
                        break;
                    case CellType.Home:
                        m.Control = new CellControlSystem(_gd, m.Area, GazeThemes.Theme.ImageHome, Localization.Strings.CellHomeText, false, false);
                        break;
                    case CellType.Exit:
                        m.Control = new CellControlSystem(_gd, m.Area, GazeThemes.Theme.ImageExit, Localization.Strings.CellExitText, false, false);
                        break;
                    case CellType.Keyboard:
                        m.Control = new CellControlSystem(_gd, m.Area, GazeThemes.Theme.ImageKeyboard, Localization.Strings.CellKeyboardText, false, false);
                        break;
                    case CellType.ClearPattern:
                        m.Control = new CellControlSystem(_gd, m.Area, GazeThemes.Theme.ImageErase, Localization.Strings.CellClearFilterText, false, false);
                        break;
                    case CellType.ClearLast:
                        m.Control = new CellControlSystem(_gd, m.Area, GazeThemes.Theme.ImageClearLast, Localization.Strings.CellClearLastText, false, false);
                        break;
                    case CellType.ClearAll:
                        m.Control = new CellControlSystem(_gd, m.Area, GazeThemes.Theme.ImageClearAll, Localization.Strings.CellClearAllText, false, true);
                        break;
                    case CellType.Clock:
                        m.Control = new CellControlClock(_gd, m.Area,m.Cell.Frame);
                        break;
                    case CellType.Calendar:
                        m.Control = new CellControlCalendar(_gd, m.Area, m.Cell.Frame);
                        break;
                    case CellType.EyeTracker:
                        m.Control = new CellControlEyeTracker(_gd, m.Area);
                        break;
                    case CellType.MyEmails:
                        m.Control = new CellControlMyEmails(_gd, m.Area);
                        break;
                    case CellType.StandardKey:
                        m.Control = new CellControlStandardKey(_gd, m.Area, m.Cell.Text, m.Cell.Shortcut);
                        break;
                    case CellType.Key:
                        m.Control = new CellControlKey(_gd, m.Area, m.Cell.Text, m.Cell.Shortcut);
                        break;
                    case CellType.WriterViewer:
                        m.Control = new CellControlWriterViewer(_gd, m.Area);
                        break;
                    case CellType.Tip:
                        // Text is passed by ref together with the shared _tip cursor, so the
                        // control can change the model cell's text.
                        m.Control = new CellControlTip(_gd, m.Area, ref m.Cell.Text, ref _tip, m.Cell.Shortcut, _tipsCount);
                        break;
                    case CellType.Pattern:
                        m.Control = new CellControlPattern(_gd, m.Area, ref m.Cell.Text, m.Cell.Shortcut);
                        break;
                    case CellType.SMOOV:
                        m.Control = new CellControlSmoov(_gd, m.Area);
                        break;
                    case CellType.FileExplorer:
                        // Explorer, contact and quiz-explorer controls all share the one _file
                        // cursor and receive NoGaze, CallGrid, Action and ActionValue by ref, so
                        // they can change these fields on the model cell.
                        m.Control = new CellControlFileExplorer(_gd, m.Area, _editMode, ref _file, ref m.Cell.NoGaze, ref m.Cell.CallGrid, ref m.Cell.Action, ref m.Cell.ActionValue, _fileCount);
                        break;
                    case CellType.Contact:
                        m.Control = new CellControlContact(_gd, m.Area, _editMode, ref _file, ref m.Cell.NoGaze, ref m.Cell.CallGrid, ref m.Cell.Action, ref m.Cell.ActionValue, _contactCount);
                        break;
                    case CellType.NoteExplorer:
                        m.Control = new CellControlNoteExplorer(_gd, m.Area, _editMode, ref _file, ref m.Cell.NoGaze, ref m.Cell.CallGrid, ref m.Cell.Action, ref m.Cell.ActionValue, _fileCount);
                        break;
                    case CellType.NoteViewer:
                        m.Control = new CellControlNoteViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.NoteAction:
                        m.Control = new CellControlNoteAction(_gd, m.Area, m.Cell.Action, ref m.Cell.CallGrid);
                        break;
                    case CellType.MailViewer:
                        m.Control = new CellControlMailViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.MailAction:
                        m.Control = new CellControlMailAction(_gd, m.Area, m.Cell.Action);
                        break;
                    case CellType.MailToViewer:
                        m.Control = new CellControlMailToViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.HtmlViewer:
                        m.Control = new CellControlHtmlViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.PDFViewer:
                        m.Control = new CellControlPDFViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.MusicPlayer:
                        m.Control = new CellControlMusicPlayer(_gd, m.Area, _editMode);
                        break;
                    case CellType.VideoViewer:
                        m.Control = new CellControlVideoViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.PictureViewer:
                        m.Control = new CellControlPictureViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.MapViewer:
                        m.Control = new CellControlMapViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.ZoomViewer:
                        m.Control = new CellControlZoomViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.VScrollViewer:
                        m.Control = new CellControlVScrollViewer(_gd, m.Area, _editMode);
                        break;
                    case CellType.HScrollViewer:
                        m.Control = new CellControlHScrollViewer(_gd, m.Area, _editMode);
                        break;
                    // Youtube cells, like any type without a case here, keep a null Control; the
                    // broadcast methods below skip such cells.
                    case CellType.Youtube:
                        break;
                    case CellType.Empty:
                        m.Control = new CellControlEmpty(_gd, m.Area, _editMode);
                        break;
                    case CellType.QuizExplorer:
                        m.Control = new CellControlQuizExplorer(_gd, m.Area, _editMode, ref _file, ref m.Cell.NoGaze, ref m.Cell.CallGrid, ref m.Cell.Action, ref m.Cell.ActionValue, _quizCount);
                        break;
                    case CellType.QuizQuestion:
                        m.Control = new CellControlQuizQuestion(_gd, m.Area, _editMode);
                        break;
                    case CellType.QuizImage:
                        m.Control = new CellControlQuizImage(_gd, m.Area, _editMode);
                        break;
                    case CellType.QuizScore:
                        m.Control = new CellControlQuizScore(_gd, m.Area);
                        break;
                    case CellType.QuizAnswer:
                        // Answer cells share the _quiz cursor, which Reset sets back to 1.
                        m.Control = new CellControlQuizAnswer(_gd, m.Area, ref m.Cell.Text, ref m.Cell.ActionValue, ref _quiz, _editMode);
                        break;
                    case CellType.QuizNext:
                        m.Control = new CellControlQuizNext(_gd, m.Area, _editMode);
                        break;
                }

            }
            catch (Exception f) { log.Error("control", f); }
        }

        /// <summary>
        /// RESET MAP FOR NEW USE
        /// </summary>
        public void Reset()
        {
            try
            {
                // The cursors go back to their start values so a new board starts from the same
                // state; then each existing control is cleared, while emptying Map is left to the
                // caller.
                _quiz = 1;
                _tip = 0;
                _file = 0;
                foreach (GridMapCell m in Map)
                    if (m.Control != null)
                        m.Control.Clear();
            }
            catch (Exception f) { log.Error("reset", f); }
        }

        /// <summary>
        /// TEST FUNCTIONS
        /// </summary>
        public int InMap(Point2D P)
        {
            try
            {
                // Returns the index of the first cell whose area contains P, or -1 when no cell
                // does or the scan throws.
                int r = 0;
                foreach (GridMapCell m in Map)
                {
                    if (m.Area.IsIn(P)) return r;
                    r++;
                }
            }
            catch (Exception f) { log.Error("in map", f); }
            return -1;
        }
        public int KeyPressed(string key)
        {
            try
            {
                // Same scan on the Shortcut string; when two cells share a shortcut, the earlier
                // one in Map wins.
                int r = 0;
                foreach (GridMapCell m in Map)
                {
                    if (m.Cell.Shortcut == key) return r;
                    r++;
                }
            }
            catch (Exception f) { log.Error("key pressed", f); }

            return -1;
        }

        /// <summary>
        /// MAP GEOMETRY
        /// </summary>
        public ScreenArea MapArea()
        {
            // Uses the same centring as FillMap with the stored area and grid size, giving the
            // rectangle from the first block's outer edge to the last one's, without an outer gap;
            // in the example it is 250, 10, 1420, 1060.
            int oL = Interval / 2 + (_area.W - (BlocSize + Interval) * _columns) / 2;
            int oC = Interval / 2 + (_area.H - (BlocSize + Interval) * _lines) / 2;
            return new ScreenArea(oL,
                                  oC,
                                  (BlocSize + Interval) * _columns - Interval,
                                  (BlocSize + Interval) * _lines - Interval);
        }
        /// <summary>
        /// Returns null for an index outside Map, as AreaAtIndex does; the other index lookups
        /// return 0, false or an unfilled Point2D instead.
        /// </summary>
        public GridMapCell FindGridMap(int index)
        {
            if (index >= 0 & index < Map.Count())
                return Map[index];
            return null;
        }
        public Point2D GetCenterCell(int index)
        {
            Point2D C = new Point2D();
            if (index >= 0 && index < Map.Count)
            {
                C.X = Map[index].Area.X + Map[index].Area.W / 2;
                C.Y = Map[index].Area.Y + Map[index].Area.H / 2;
            }
            return C;
        }

        /// <summary>
        /// Smaller side of the cell's area, for example 340 for the 700x340 cell.
        /// </summary>
        public int GetMinRange(int index)
        {
            if (index >= 0 && index < Map.Count) return Math.Min(Map[index].Area.W, Map[index].Area.H);
            else return 0;
        }

        public bool IsInIndex(int index, Point2D P)
        {
            if (index >= 0 & index < Map.Count())
                return Map[index].Area.IsIn(P);
            return false;
        }

        public int BlockInterval()
        {
            return Interval;
        }
        public bool IsNoGaze(int index)
        {
            if (index >= 0 & index < Map.Count())
                return Map[index].Cell.NoGaze;
            return false;
        }
        public bool IsInstant(int index)
        {
            if (index >= 0 & index < Map.Count())
                return Map[index].Cell.Instant;
            return false;
        }
        public ScreenArea AreaAtIndex(int index)
        {
            if (index >= 0 & index < Map.Count())
                return Map[index].Area;
            return null;
        }

        public void SetURL(string url)
        {
            _url = url;
        }
        public void SetMediaDir(string dir)
        {
            _dir = dir;
        }

        public void ToggleSwitch(int index)
        {
            // The match is on the exact type name, so only a CellControlSwitch is toggled. index must
            // be a valid Map index, because it is not range-checked here.
            if (Map[index].Control.GetType().Name == "CellControlSwitch")
            {
                CellControlSwitch s = (CellControlSwitch)Map[index].Control;
                s.ToggleSwitch();
            }
        }

        public void HtmlSwitch()
        {
            _HtmlSwitch = !_HtmlSwitch;
        }
        
        public bool GetHtmlSwitch()
        {
            return _HtmlSwitch;
        }

        /// <summary>
        /// Every HTML viewer on the board goes back; controls are matched by exact type name, as in
        /// the other targeted commands below.
        /// </summary>
        public void BrowserBack()
        {
            foreach (GridMapCell m in Map)
            {
                if (m.Control != null && m.Control.GetType().Name == "CellControlHtmlViewer")
                {
                    CellControlHtmlViewer viewer = (CellControlHtmlViewer)m.Control;
                    viewer.BrowserBack();
                }
            }
        }

        public void ZoomMore()
        {
            try
            {
                // Every cell's control receives the command; cells without a control are skipped.
                // The loop sits inside the try, so an exception from one control skips the
                // remaining cells.
                foreach (GridMapCell m in Map)
                {
                    if (m.Control != null) m.Control.ZoomMore();
                }
            }
            catch (Exception f) { log.Error("zoom more", f); }
        }

        /// <summary>
        /// Same broadcast pattern as ZoomMore; First, Previous, Next and Last follow it as well.
        /// </summary>
        public void ZoomLess()
        {
            try
            {
                foreach (GridMapCell m in Map)
                {
                    if (m.Control != null) m.Control.ZoomLess();
                }
            }
            catch (Exception f) { log.Error("zoom less", f); }
        }

        public void First()
        {
            try
            {
                foreach (GridMapCell m in Map)
                {
                    if (m.Control != null) m.Control.First();
                }
            }
            catch (Exception f) { log.Error("first", f); }
        }

        public void Previous()
        {
            try
            {
                foreach (GridMapCell m in Map)
                {
                    if (m.Control != null) m.Control.Previous();
                }
            }
            catch (Exception f) { log.Error("previous", f); }
        }

        public void Next()
        {
            try
            {
                foreach (GridMapCell m in Map)
                {
                    if (m.Control != null) m.Control.Next();
                }
            }
            catch (Exception f) { log.Error("next", f); }
        }

        public void Last()
        {
            try
            {
                foreach (GridMapCell m in Map)
                {
                    if (m.Control != null) m.Control.Last();
                }
            }
            catch (Exception f) { log.Error("last", f); }
        }

        public void MapChangeType()
        {
            foreach (GridMapCell m in Map)
            {
                if (m.Control != null && m.Control.GetType().Name == "CellControlMapViewer")
                {
                    CellControlMapViewer viewer = (CellControlMapViewer)m.Control;
                    viewer.MapChangeType();
                }
            }
        }

        public void MailRefresh()
        {
            foreach (GridMapCell m in Map)
            {
                if (m.Control != null && m.Control.GetType().Name == "CellControlMailViewer")
                {
                    CellControlMailViewer viewer = (CellControlMailViewer)m.Control;
                    viewer.MailRefresh();
                }
            }
        }

        public void StopMedia()
        {
            // MIDI playback stops whether or not the board holds a video or music cell.
            MidiPlayer.Stop();
            // Both type names are checked on every cell, so each video viewer and each music
            // player on the board is stopped.
            foreach (GridMapCell m in Map)
            {
                if (m.Control == null) continue;
                if (m.Control.GetType().Name == "CellControlVideoViewer")
                {
                    CellControlVideoViewer viewer = (CellControlVideoViewer)m.Control;
                    viewer.Stop();
                }
                if (m.Control.GetType().Name == "CellControlMusicPlayer")
                {
                    CellControlMusicPlayer player = (CellControlMusicPlayer)m.Control;
                    player.Stop();
                }
            }
        }

        /// <summary>
        /// Stacking value passed by ref to each drag start, so a control can read and raise the
        /// single value shared across drags.
        /// </summary>
        int Zindex = 10000;

        /// <summary>
        /// Cell of the current drag; ContinueDrag and AbandonDrag use it, so they must follow
        /// InitiateDrag.
        /// </summary>
        GridMapCell m_Dragged;

        public void InitiateDrag(GridMapCell m)
        { 
            if (m.Control != null)
                m.Control.InitiateDrag(m, ref Zindex);
            // The cell is remembered even when it has no control, and the later drag calls then do
            // nothing.
            m_Dragged = m;
            
        }

        public void ContinueDrag(Vector diff)
        {
            if (m_Dragged.Control != null)
            m_Dragged.Control.ContinueDrag(diff);

        }

        public void AbandonDrag() 
        {
            if (m_Dragged.Control != null)
            m_Dragged.Control.AbandonDrag(); 

        }

        /// <summary>
        /// A drop only ends the drag through AbandonDrag; m, start and end are not used.
        /// </summary>
        public void  ExecuteDrop(GridMapCell m, Point start, Point end )
        {
            AbandonDrag();
        }


        /// <summary>
        /// Converts an X coordinate to a one-based column using the FillMap offset. Example: X 700
        /// gives 1 + (700 - 250)/360, truncated to 2.
        /// </summary>
        public int ColumnPosition(Point2D M)
        {
            int oL = Interval / 2 + (_area.W - (BlocSize + Interval) * _columns) / 2;
            return (int)(1 + (M.X - oL) / (BlocSize + Interval));
        }

        public int BlockSize()
        {
            return BlocSize;
        }

        /// <summary>
        /// Same conversion for Y and lines; the local named oL holds the vertical offset here.
        /// Example: Y 400 gives 1 + (400 - 10)/360, truncated to 2.
        /// </summary>
        public int LinePosition(Point2D M)
        {
            int oL = Interval / 2 + (_area.H - (BlocSize + Interval) * _lines) / 2;
            return (int)(1 + (M.Y - oL) / (BlocSize + Interval));
        }
    }
}
