/*
 * Keeps the program's grids and its word-completion list in memory and moves them to and from
 * disk. WordList merges a per-user tab-separated word file with a per-language word file into one
 * list that FindWords searches by prefix. GridModel reads grid XML files from the user, global and
 * per-language system folders into the shared Grids list, where the first grid seen with a given
 * id wins. UpdateLists then prunes non-user grids shadowed by a user grid and rebuilds the
 * Keyboards and StartupGrids views. SaveXML writes grids back, using the CheckCellType predicates
 * to choose which cell attributes each type keeps, and LoadXML fills in defaults for anything left
 * out. Methods that touch files catch and log their own exceptions, so callers get empty, false or
 * null results instead.
 */
namespace GazeSpeaker
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;

    using log4net;

    /// <summary>
    /// Holds two lists. LocalDictionary has the user's own entries, which SaveLocal writes back.
    /// _Dictionary is the merged list FindWords searches, built by Load as the local entries
    /// followed by the language file's entries.
    /// </summary>
    public static class WordList
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static List<DictionaryEntry> _Dictionary = new List<DictionaryEntry>();
        /// <summary>
        /// Language whose word file is currently in _Dictionary; while it matches DefaultLanguage,
        /// Load does nothing. An empty value forces the next Load to rebuild.
        /// </summary>
        private static string _loadedLanguage = "";

        /// <summary>
        /// Only SaveLocal writes this list to disk, and changes to it reach FindWords only once
        /// SaveLocal reloads.
        /// </summary>
        public static List<DictionaryEntry> LocalDictionary = new List<DictionaryEntry>();

        /// <summary>
        /// Rebuilds LocalDictionary from the user's file and appends the same entries to
        /// _Dictionary without clearing it. Load therefore clears _Dictionary first and calls this
        /// before reading the language file. That order puts local entries ahead of language
        /// entries, and FindWords returns the earliest matches.
        /// </summary>
        public static void LoadLocal()
        {
            try
            {
                LocalDictionary.Clear();
                Load(LocalFileName(), ref LocalDictionary);
                Load(LocalFileName(), ref _Dictionary);
            }
            catch (Exception e) { log.Error("load local", e); }
        }

        /// <summary>
        /// Writes one line per entry as search term, tab, text, which is the format Load(filename,
        /// dict) parses back. A field containing a tab would read back split differently. The file
        /// is overwritten, and the using block closes it before Load reads it again.
        /// </summary>
        public static void SaveLocal()
        {
            try
            {
                using (StreamWriter w = new StreamWriter(LocalFileName()))
                {
                    foreach (DictionaryEntry e in LocalDictionary)
                        w.WriteLine(e.SearchTerm + "\t" + e.Text);
                }
                // Forgets the loaded language so Load reads the saved words back in at once.
                _loadedLanguage = "";
                Load();
            }
            catch (Exception e) { log.Error("save local", e); }
        }
        /// <summary>
        /// The file name is appended straight onto DirectoryUserData with no separator added here.
        /// </summary>
        private static string LocalFileName()
        {
            return Utilities.DirectoryUserData + "LocalDirectory.txt";
        }

        /// <summary>
        /// Rebuilds _Dictionary only when DefaultLanguage differs from the cached language. It
        /// clears the list, adds the local entries, then reads languages/words/&lt;language&gt;.txt
        /// relative to the working directory; for example, language "fr" gives
        /// languages/words/fr.txt.
        /// </summary>
        public static void Load()
        {
            try
            {
                if (_loadedLanguage == GazeSettings.Global.DefaultLanguage) return;
                _Dictionary.Clear();
                LoadLocal();
                // A false result (missing file or read error) leaves _loadedLanguage unchanged.
                // The next call then rebuilds again, and meanwhile only the local entries are
                // searchable.
                if (Load("languages/words/" + GazeSettings.Global.DefaultLanguage + ".txt", ref _Dictionary))
                {
                    _loadedLanguage = GazeSettings.Global.DefaultLanguage;
                }
            }
            catch (Exception e) { log.Error("load", e); }
        }

        /// <summary>
        /// Appends entries from a UTF-8 file to dict without clearing it. A line needs at least one
        /// tab: the first field becomes SearchTerm, the second becomes Text, and later fields are
        /// dropped. Lines shorter than two characters or without a tab are skipped. For example,
        /// "bjr&lt;tab&gt;bonjour" gives SearchTerm "bjr" and Text "bonjour". Returns false when
        /// the file is absent or reading fails.
        /// </summary>
        public static bool Load(string filename, ref List<DictionaryEntry> dict)
        {
            try
            {
                if (!File.Exists(filename)) return false;
                string[] lines = File.ReadAllLines(filename, System.Text.Encoding.UTF8);
                foreach (string line in lines)
                {
                    if (line.Length > 1)
                    {
                        string[] parts = line.Split('\t');
                        if (parts.Length > 1)
                        {
                            DictionaryEntry entry = new DictionaryEntry();
                            entry.SearchTerm = parts[0];
                            entry.Text = parts[1];
                            dict.Add(entry);
                        }
                    }
                }
                return true;
            }
            catch (Exception e) { log.Error("load", e); return false; }
        }

        /// <summary>
        /// Returns up to n distinct Text values in dictionary order. An empty pattern accepts every
        /// entry. Otherwise an entry matches when its SearchTerm or its Text starts with the
        /// pattern, compared after ToLower on both sides. Example: with pattern "Bo" and entry
        /// ("bjr", "bonjour"), the term prefix "bj" fails, the text prefix "bo" equals "bo", and
        /// "bonjour" is added. A null pattern throws inside the try and yields an empty list.
        /// </summary>
        public static List<string> FindWords(string pattern, int n)
        {
            List<string> result = new List<string>();
            try
            {
                int patternLength = pattern.Length;
                foreach (DictionaryEntry entry in _Dictionary)
                {
                    if (patternLength == 0 && !result.Contains(entry.Text)) result.Add(entry.Text);
                    else
                    {
                        // done is set only when the SearchTerm test added the word, so otherwise
                        // the Text test runs. Both tests skip words already in result.
                        bool done = false;
                        // The length checks keep Substring from throwing when a term or text is
                        // shorter than the pattern.
                        if (entry.SearchTerm.Length >= patternLength)
                        {
                            if (entry.SearchTerm.Substring(0, patternLength).ToLower() == pattern.ToLower())
                            {
                                if (!result.Contains(entry.Text))
                                {
                                    result.Add(entry.Text);
                                    done = true;
                                }
                            }
                        }
                        if (!done && entry.Text.Length >= patternLength)
                        {
                            if (entry.Text.Substring(0, patternLength).ToLower() == pattern.ToLower())
                            {
                                if (!result.Contains(entry.Text))
                                    result.Add(entry.Text);
                            }
                        }
                    }
                    // The limit is checked after each entry, so the scan stops as soon as n words
                    // are collected.
                    if (result.Count() >= n) return result;
                }
            }
            catch (Exception e) { log.Error("find words", e); }
            return result;
        }
    }

    /// <summary>
    /// Per-cell-type rules: which types are selectable, which count as intelligent, and which cell
    /// attributes mean something for a type. SaveXML writes an attribute only when the matching
    /// ...Allowed predicate is true, so an attribute set on a type outside that list is dropped on
    /// save. Each call builds its list anew.
    /// </summary>
    public static class CheckCellType
    {
        /// <summary>
        /// Four types depend on current state instead of the list. WriterViewer follows
        /// KeyboardSpeakText, QuizAnswer is selectable only while GridQuiz.GetResultMode() is
        /// false, and Return and ClearAll are selectable unless their GazeContext stop flags are
        /// set. Any other type is selectable unless it appears in the deny list.
        /// </summary>
        public static bool IsSelectionable(CellType t)
        {
            List<CellType> NonAllowedsTypes = new List<CellType> { CellType.NoteViewer, CellType.MailViewer, CellType.MailToViewer, CellType.HtmlViewer, CellType.PDFViewer, CellType.MusicPlayer, CellType.MapViewer, CellType.ZoomViewer, CellType.VScrollViewer, CellType.HScrollViewer, CellType.VideoViewer, CellType.PictureViewer, CellType.Empty, CellType.EyeTracker, CellType.Youtube, CellType.QuizQuestion, CellType.QuizImage, CellType.QuizScore, CellType.SMOOV };
            if (t == CellType.WriterViewer) return GazeSettings.Global.KeyboardSpeakText;
            else if (t == CellType.QuizAnswer) return !GridQuiz.GetResultMode();
            else if (t == CellType.Return) return !GazeContext.stopReturn;
            else if (t == CellType.ClearAll) return !GazeContext.stopClearAll;
            else return !NonAllowedsTypes.Contains(t);
        }
        /// <summary>
        /// Deny list: any type not listed counts as intelligent. Unlike IsSelectionable, this has
        /// no state-dependent cases. It also rejects WriterViewer, Clock and Calendar, while it
        /// accepts NoteViewer, MailViewer and MailToViewer.
        /// </summary>
        public static bool IsIntelligent(CellType t)
        {
            List<CellType> NonAllowedsTypes = new List<CellType> { CellType.WriterViewer, CellType.HtmlViewer, CellType.PDFViewer, CellType.MapViewer, CellType.MusicPlayer, CellType.ZoomViewer, CellType.VScrollViewer, CellType.HScrollViewer, CellType.VideoViewer, CellType.PictureViewer, CellType.Empty, CellType.EyeTracker, CellType.Youtube, CellType.Clock, CellType.Calendar, CellType.QuizQuestion, CellType.QuizImage, CellType.QuizScore, CellType.SMOOV };
            return !NonAllowedsTypes.Contains(t);
        }
        public static bool FrameAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Text, CellType.Sentence, CellType.Icon, CellType.Picture, CellType.Button, CellType.Switch, CellType.Clock, CellType.SMOOV };
            return AllowedsTypes.Contains(t);
        }
        /// <summary>
        /// Also gates the Speak attribute in SaveXML.
        /// </summary>
        public static bool TextAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Text, CellType.Sentence, CellType.Icon, CellType.Picture, CellType.Key, CellType.StandardKey };
            return AllowedsTypes.Contains(t);
        }

        public static bool ShortcutAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Text, CellType.Icon, CellType.Picture, CellType.Key, CellType.StandardKey, CellType.Tip, CellType.Pattern, CellType.ClearPattern, CellType.ClearLast, CellType.ClearAll };
            return AllowedsTypes.Contains(t);
        }

        public static bool IconAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Icon, CellType.Picture, CellType.Switch, CellType.Button };
            return AllowedsTypes.Contains(t);
        }

        public static bool ReturnAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Text, CellType.Sentence, CellType.Icon, CellType.Picture, CellType.Button, CellType.Key, CellType.StandardKey, CellType.Switch, CellType.Button };
            return AllowedsTypes.Contains(t);
        }

        /// <summary>
        /// Same set of types as NoGazeAllowed.
        /// </summary>
        public static bool InstantAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Text, CellType.Sentence, CellType.Icon, CellType.Picture, CellType.Switch, CellType.Button, CellType.Key, CellType.StandardKey, CellType.Return, CellType.Home, CellType.Exit };
            return AllowedsTypes.Contains(t);
        }

        public static bool NoGazeAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Text, CellType.Sentence, CellType.Icon, CellType.Picture, CellType.Switch, CellType.Button, CellType.Key, CellType.StandardKey, CellType.Return, CellType.Home, CellType.Exit };
            return AllowedsTypes.Contains(t);
        }

        public static bool ActionAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Text, CellType.Sentence, CellType.Icon, CellType.Picture, CellType.Switch, CellType.Button, CellType.StandardKey, CellType.NoteAction, CellType.MailAction };
            return AllowedsTypes.Contains(t);
        }

        /// <summary>
        /// ActionAllowed's list without NoteAction and MailAction, so those two types save an
        /// Action but never an ActionValue.
        /// </summary>
        public static bool ActionValueAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Text, CellType.Sentence, CellType.Icon, CellType.Picture, CellType.Switch, CellType.Button, CellType.StandardKey };
            return AllowedsTypes.Contains(t);
        }

        /// <summary>
        /// MailAction is the only type here outside the ordinary content and key types.
        /// </summary>
        public static bool CallGridAllowed(CellType t)
        {
            List<CellType> AllowedsTypes = new List<CellType> { CellType.Text, CellType.Sentence, CellType.Icon, CellType.Picture, CellType.Switch, CellType.Button, CellType.StandardKey, CellType.MailAction };
            return AllowedsTypes.Contains(t);
        }
    }

    /// <summary>
    /// One cell of a grid as read from or written to XML. Lines and Columns are its span, kept at 1
    /// or more by CheckCellData. Line and Column are its position and are saved only for
    /// FixedManual grids. After loading, Speak equals Text unless a Speak attribute followed the
    /// Text attribute.
    /// </summary>
    public class GridCell
    {
        public CellType Type;
        public int Columns = 1;
        public int Lines = 1;
        public int Column = 1;
        public int Line = 1;
        public string Frame = "";
        public string Text = "";
        public string Speak = "";
        public string Icon = "";
        public string Shortcut = "";
        public string CallGrid = "";
        public string Action = "";
        public string ActionValue = "";
        public bool Return = false;
        public bool Instant = false;
        public bool NoGaze = false;
    }

    /// <summary>
    /// Owns the shared grid list. Grids holds every loaded grid. StartupGrids and Keyboards are
    /// filtered lists that stay stale, for example after LoadXML or Delete, until UpdateLists
    /// rebuilds them.
    /// </summary>
    public static class GridModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static List<Grid> Grids { get; set; }
        public static List<Grid> StartupGrids { get; set; }
        public static List<Grid> Keyboards;

        static GridModel()
        {
            Grids = new List<Grid>();
            StartupGrids = new List<Grid>();
            Keyboards = new List<Grid>();
        }

        /// <summary>
        /// Only this loader clears Grids, so calling it first lets user grids claim their ids.
        /// LoadGlobalGrids and LoadSystemGrids then add theirs, and LoadXML drops any grid whose id
        /// is already present.
        /// </summary>
        public static void LoadUserGrids()
        {
            try
            {
                Grids.Clear();
                if (Directory.Exists(Utilities.DirectoryGridsUser))
                {
                    // Only *.xml files directly inside the folder are read, and each file name
                    // becomes that grid's id.
                    foreach (string f in Directory.GetFiles(Utilities.DirectoryGridsUser, "*.xml"))
                        LoadXML(f, GridType.User);
                }
            }
            catch (Exception e) { log.Error("load user grids", e); }
        }

        /// <summary>
        /// Adds global grids without clearing anything. A file whose name matches an id already
        /// loaded is ignored.
        /// </summary>
        public static void LoadGlobalGrids()
        {
            try
            {
                if (Directory.Exists(Utilities.DirectoryGridsGlobal))
                {
                    foreach (string f in Directory.GetFiles(Utilities.DirectoryGridsGlobal, "*.xml"))
                        LoadXML(f, GridType.Global);
                }
            }
            catch (Exception e) { log.Error("load keyboards", e); }
        }

        /// <summary>
        /// Drops the system grids already in Grids, then loads only those of the current language,
        /// so calling this after a language change replaces them. Removal goes through a separate
        /// list because Grids cannot be changed while it is being enumerated.
        /// </summary>
        public static void LoadSystemGrids()
        {
            try
            {
                List<Grid> systemGrids = new List<Grid>();
                foreach (Grid g in Grids) if (g.Type == GridType.System) systemGrids.Add(g);
                foreach (Grid g in systemGrids) Grids.Remove(g);
                systemGrids.Clear();
                // If the current language has no folder, the system grids stay removed.
                if (!Directory.Exists(Utilities.DirectoryGridsSystem + GazeLanguages.CurrentLanguage() + "/")) return;
                foreach (string f in Directory.GetFiles(Utilities.DirectoryGridsSystem + GazeLanguages.CurrentLanguage() + "/", "*.xml"))
                    LoadXML(f, GridType.System);
            }
            catch (Exception e) { log.Error("load system", e); }
        }

        /// <summary>
        /// Must run after loading. UpdateDupplicates comes first so the two views never keep a grid
        /// it removes.
        /// </summary>
        public static void UpdateLists()
        {
            UpdateDupplicates();
            UpdateKeyboardGrids();
            UpdateStartupGrids();
        }

        public static void Reload()
        {
            LoadUserGrids();
            LoadGlobalGrids();
            LoadSystemGrids();
            UpdateLists();
        }

        /// <summary>
        /// Removes each non-user grid whose id equals a user grid's id, so a user copy shadows a
        /// global or system one. The loops walk the two snapshot lists and remove from Grids, which
        /// is not being enumerated.
        /// </summary>
        private static void UpdateDupplicates()
        {
            try
            {
                List<Grid> otherGrids = new List<Grid>();
                List<Grid> userGrids = new List<Grid>();
                foreach (Grid G in Grids)
                {
                    if (G.Type != GridType.User) otherGrids.Add(G);
                    else
                        userGrids.Add(G);
                }
                foreach (Grid userGrid in userGrids)
                {
                    foreach (Grid otherGrid in otherGrids) if (userGrid.Id == otherGrid.Id) Grids.Remove(otherGrid);
                }
            }
            catch (Exception e) { log.Error("update startups", e); }
        }

        private static void UpdateKeyboardGrids()
        {
            try
            {
                Keyboards.Clear();
                foreach (Grid G in Grids)
                    if (G.IsKeyboard) Keyboards.Add(G);
            }
            catch (Exception e) { log.Error("update keyboards", e); }
        }

        private static void UpdateStartupGrids()
        {
            try
            {
                StartupGrids.Clear();
                foreach (Grid G in Grids)
                    if (G.IsStartUp) StartupGrids.Add(G);
            }
            catch (Exception e) { log.Error("update startups", e); }
        }

        /// <summary>
        /// Streams one grid file. A Grid element starts a new grid whose Id is the file name
        /// without extension; for example, ABC-0001.xml gives ABC-0001. Each Cell element is added
        /// to the most recent grid. The closing Grid tag finishes the grid with the given type.
        /// Each attribute is parsed inside its own try, so a bad value keeps the field's default
        /// and the rest still loads. Grids finished before an exception stay in Grids.
        /// </summary>
        public static void LoadXML(string location, GridType type)
        {
            XmlTextReader reader = null;
            try
            {
                Grid G = new Grid();
                GridCell C = new GridCell();
                XmlDocument doc = new XmlDocument();
                reader = new XmlTextReader(location);
                // DTDs are skipped and no external resources are resolved while reading.
                reader.DtdProcessing = DtdProcessing.Ignore;
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (reader.Name == "Grid")
                            {
                                G = new Grid();
                                G.Id = Path.GetFileNameWithoutExtension(location);
                                while (reader.MoveToNextAttribute())
                                {
                                    try
                                    {
                                        switch (reader.Name)
                                        {
                                            case "Name": G.Name = reader.Value; break;
                                            case "Comment": G.Comment = reader.Value; break;
                                            case "Path": G.Path = reader.Value; break;
                                            case "Language": G.Language = reader.Value; break;
                                            case "Mode": G.Mode = (GridMode)Enum.Parse(typeof(GridMode), reader.Value); break;
                                            case "Lines": G.Lines = Utilities.IntParse(reader.Value); break;
                                            case "Columns": G.Columns = Utilities.IntParse(reader.Value); break;
                                            case "IsStartUp": G.IsStartUp = Utilities.BoolParse(reader.Value); break;
                                            case "IsKeyboard": G.IsKeyboard = Utilities.BoolParse(reader.Value); break;
                                            case "Override": G.Override = Utilities.BoolParse(reader.Value); break;
                                            default: log.Error("unexpected tag in load grid xml" + reader.Name); break;
                                        }
                                    }
                                    catch { }
                                }
                            }
                            else if (reader.Name == "Comment")
                            {
                                try
                                {
                                    // Reads the text of a Comment child element; a Comment
                                    // attribute on Grid is accepted too.
                                    G.Comment = reader.ReadElementContentAsString();
                                }
                                catch { }
                            }
                            else if (reader.Name == "Cell")
                            {
                                C = new GridCell();
                                while (reader.MoveToNextAttribute())
                                {
                                    try
                                    {
                                        switch (reader.Name)
                                        {
                                            // A Folder type is read as Icon.
                                            case "Type": C.Type = (CellType)Enum.Parse(typeof(CellType), reader.Value);
                                                if (C.Type == CellType.Folder) C.Type = CellType.Icon; break;
                                            // Text also fills Speak. A Speak attribute overrides
                                            // it only if it comes after Text, which is the order
                                            // SaveXML writes them in.
                                            case "Text": C.Text = reader.Value; C.Speak = reader.Value; break;
                                            case "Speak": C.Speak = reader.Value; break;
                                            case "Icon": C.Icon = reader.Value; break;
                                            case "Shortcut": C.Shortcut = reader.Value; break;
                                            case "Frame": C.Frame = reader.Value; break;
                                            case "Lines": C.Lines = Utilities.IntParse(reader.Value); break;
                                            case "Columns": C.Columns = Utilities.IntParse(reader.Value); break;
                                            case "Line": C.Line = Utilities.IntParse(reader.Value); break;
                                            case "Column": C.Column = Utilities.IntParse(reader.Value); break;
                                            case "Action": C.Action = ConvertLegacy(reader.Value); break;
                                            case "ActionValue": C.ActionValue = reader.Value; break;
                                            case "NoGaze": C.NoGaze = Utilities.BoolParse(reader.Value); break;
                                            case "Return": C.Return = Utilities.BoolParse(reader.Value); break;
                                            case "Instant": C.Instant = Utilities.BoolParse(reader.Value); break;
                                            case "CallGrid": C.CallGrid = reader.Value; break;
                                            default: log.Error("unexpected tag in load cell xml" + reader.Name); break;
                                        }
                                    }
                                    catch { }
                                }
                                // Spans below 1 become 1 before the cell is added.
                                CheckCellData(C);
                                G.Cells.Add(C);
                            }
                            break;

                        case XmlNodeType.EndElement:
                            // A self-closing Grid element reports no end element, so a grid is
                            // added only at an explicit closing tag. SaveXML always writes a Cells
                            // child, which ensures one.
                            if (reader.Name == "Grid")
                            {
                                CheckGridData(G);
                                G.Type = type;
                                // A grid whose id is already in Grids is dropped, so the folder
                                // loaded first wins.
                                bool found = false;
                                foreach (Grid g in Grids)
                                {
                                    if (g.Id == G.Id) { found = true; break; }
                                }
                                if (!found)
                                    Grids.Add(G);
                            }
                            break;
                    }
                }
            }
            catch (Exception e) { log.Error("load xml", e); }
            finally { if (reader != null) reader.Close(); }
        }

        /// <summary>
        /// Maps viewer-specific action names onto shared generic ones; for example, MailNext,
        /// NextVideo and HScrollNext all become Next. Names not listed come back unchanged.
        /// </summary>
        private static string ConvertLegacy(string action)
        {
            try
            {
                switch (action)
                {
                    case "VScrollBegin": return "First";
                    case "VScrollUp": return "Previous";
                    case "VScrollDown": return "Next";
                    case "PreviousVideo": return "Previous";
                    case "NextVideo": return "Next";
                    case "PreviousImage": return "Previous";
                    case "NextImage": return "Next";
                    case "PreviousMusic": return "Previous";
                    case "NextMusic": return "Next";
                    case "MapZoomMore": return "ZoomMore";
                    case "MapZoomLess": return "ZoomLess";
                    case "MailReset": return "First";
                    case "MailPrec": return "Previous";
                    case "MailNext": return "Next";
                    case "SizeIncrease": return "ZoomMore";
                    case "SizeDecrease": return "ZoomLess";
                    case "HScrollBegin": return "First";
                    case "HScrollPrevious": return "Previous";
                    case "HScrollNext": return "Next";
                }
            }
            catch (Exception e) { log.Error("convert legacy", e); }
            return action;
        }

        /// <summary>
        /// Runs at each closing Grid tag in LoadXML. An empty Name becomes "new".
        /// </summary>
        public static void CheckGridData(Grid G)
        {
            try
            {
                if (G.Name == "") G.Name = "new";
                // Automatic grids are left as they are: GridMap sizes them, and SaveXML does not
                // write Lines or Columns for them.
                if (G.Mode != GridMode.Automatic && G.Lines < 1) G.Lines = 1;
                if (G.Mode != GridMode.Automatic && G.Columns < 1) G.Columns = 1;
            }
            catch (Exception e) { log.Error("check grid size", e); }
        }

        /// <summary>
        /// Applies to every cell, whatever the grid mode. Line and Column are not checked.
        /// </summary>
        public static void CheckCellData(GridCell C)
        {
            if (C.Lines < 1) C.Lines = 1;
            if (C.Columns < 1) C.Columns = 1;
        }

        /// <summary>
        /// Saves each grid in Grids to the folder for its type. A grid whose Type is none of User,
        /// Global or System is not written.
        /// </summary>
        public static void SaveXML()
        {
            try
            {
                foreach (Grid G in Grids)
                {
                    SaveXML(G);
                }
            }
            catch (Exception e) { log.Error("save xml 1", e); }
        }

        /// <summary>
        /// System grids go into the current language's folder, the same one LoadSystemGrids reads.
        /// </summary>
        public static void SaveXML(Grid G)
        {
            try
            {
                if (G.Type == GridType.User) SaveXML(G, Utilities.DirectoryGridsUser);
                else if (G.Type == GridType.Global) SaveXML(G, Utilities.DirectoryGridsGlobal);
                else if (G.Type == GridType.System) SaveXML(G, Utilities.DirectoryGridsSystem + GazeLanguages.CurrentLanguage() + "/");
            }
            catch (Exception e) { log.Error("save xml 2", e); }
        }

        /// <summary>
        /// Overwrites the grid's file. Grid values are written as attributes, leaving out empty
        /// strings and false flags. Cell attributes are written only when the cell type allows them
        /// and they differ from LoadXML's defaults, so anything left out reads back as that
        /// default.
        /// </summary>
        public static void SaveXML(Grid G, string location)
        {
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                // location is joined to the file name by plain concatenation, so it has to end
                // with a separator.
                using (XmlWriter writer = XmlWriter.Create(location + G.Id + ".xml", settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteComment("File generated by GazeSpeaker");
                    writer.WriteStartElement("Grid");
                    writer.WriteAttributeString("Name", G.Name);
                    writer.WriteAttributeString("Mode", G.Mode.ToString());
                    if (G.Path.Length > 0) writer.WriteAttributeString("Path", G.Path);
                    if (G.Language.Length > 0) writer.WriteAttributeString("Language", G.Language);
                    if (G.Mode != GridMode.Automatic)
                    {
                        writer.WriteAttributeString("Lines", G.Lines.ToString());
                        writer.WriteAttributeString("Columns", G.Columns.ToString());
                    }
                    if (G.IsStartUp) writer.WriteAttributeString("IsStartUp", G.IsStartUp.ToString());
                    if (G.IsKeyboard) writer.WriteAttributeString("IsKeyboard", G.IsKeyboard.ToString());
                    if (G.Override) writer.WriteAttributeString("Override", G.Override.ToString());
                    // The comment goes into a child element, which LoadXML's Comment branch reads
                    // back.
                    if (G.Comment.Length > 0) writer.WriteElementString("Comment", G.Comment);
                    // LoadXML ignores the Cells wrapper and picks up each Cell inside it.
                    writer.WriteStartElement("Cells");
                    foreach (GridCell C in G.Cells)
                    {
                        writer.WriteStartElement("Cell");
                        writer.WriteAttributeString("Type", C.Type.ToString());
                        if (CheckCellType.TextAllowed(C.Type)) writer.WriteAttributeString("Text", C.Text);
                        // Speak is left out when it equals Text, because LoadXML copies Text into
                        // Speak. Text is written first so that a following Speak overrides it on
                        // load.
                        if (CheckCellType.TextAllowed(C.Type) && C.Text != C.Speak) writer.WriteAttributeString("Speak", C.Speak);
                        if (CheckCellType.IconAllowed(C.Type) && C.Icon.Length > 0) writer.WriteAttributeString("Icon", C.Icon);
                        if (CheckCellType.ShortcutAllowed(C.Type) && C.Shortcut.Length > 0) writer.WriteAttributeString("Shortcut", C.Shortcut);
                        if (CheckCellType.FrameAllowed(C.Type) && C.Frame.Length > 0) writer.WriteAttributeString("Frame", C.Frame);
                        // Spans of 1 are left out because LoadXML defaults them to 1.
                        if (C.Lines != 1) writer.WriteAttributeString("Lines", C.Lines.ToString());
                        if (C.Columns != 1) writer.WriteAttributeString("Columns", C.Columns.ToString());
                        if (G.Mode == GridMode.FixedManual)
                        {
                            writer.WriteAttributeString("Line", C.Line.ToString());
                            writer.WriteAttributeString("Column", C.Column.ToString());
                        }
                        if (CheckCellType.ActionAllowed(C.Type) && C.Action.Length > 0) writer.WriteAttributeString("Action", C.Action);
                        if (CheckCellType.ActionValueAllowed(C.Type) && C.ActionValue.Length > 0) writer.WriteAttributeString("ActionValue", C.ActionValue);
                        if (CheckCellType.NoGazeAllowed(C.Type) && C.NoGaze) writer.WriteAttributeString("NoGaze", C.NoGaze.ToString());
                        if (CheckCellType.ReturnAllowed(C.Type) && C.Return) writer.WriteAttributeString("Return", C.Return.ToString());
                        if (CheckCellType.InstantAllowed(C.Type) && C.Instant) writer.WriteAttributeString("Instant", C.Instant.ToString());
                        if (CheckCellType.CallGridAllowed(C.Type) && C.CallGrid.Length > 0) writer.WriteAttributeString("CallGrid", C.CallGrid);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                }
            }
            catch (Exception e) { log.Error("save xml 3", e); }
        }

        /// <summary>
        /// Only user grids have their file deleted. Global and system grids leave the in-memory
        /// list but stay on disk, so the next Reload brings them back. The grid is removed from
        /// Grids even if the file delete throws, and StartupGrids and Keyboards keep it until
        /// UpdateLists runs.
        /// </summary>
        public static void Delete(Grid G)
        {
            try
            {
                if (G.Type == GridType.User) File.Delete(Utilities.DirectoryGridsUser + G.Id + ".xml");
            }
            catch (Exception e) { log.Error("Delete", e); }
            Grids.Remove(G);
        }

        /// <summary>
        /// Returns null when the list is empty or no grid has that id.
        /// </summary>
        public static Grid Find(string id)
        {
            try
            {
                if (Grids.Count < 1) return null;
                return Grids.Find(x => x.Id == id);
            }
            catch (Exception e) { log.Error("find", e); return null; }
        }

        /// <summary>
        /// For an unknown id, Grids.Find returns null and the Name access throws. The catch then
        /// logs it and returns an empty string.
        /// </summary>
        public static string FindName(string id)
        {
            try
            {
                if (Grids == null) return "";
                if (Grids.Count < 1) return "";
                return Grids.Find(x => x.Id == id).Name;
            }
            catch (Exception e) { log.Error("find name", e); return ""; }
        }

        /// <summary>
        /// With no StartGridId set, the first grid in the list is returned, which after Reload is a
        /// user grid if any were loaded. A set id that matches nothing gives null.
        /// </summary>
        public static Grid FirstGrid()
        {
            try
            {
                if (Grids == null) return null;
                if (Grids.Count < 1) return null;
                if (GazeSettings.User.StartGridId == "") return Grids[0];
                return Grids.Find(x => x.Id == GazeSettings.User.StartGridId);
            }
            catch (Exception e) { log.Error("first grid", e); return null; }
        }

        /// <summary>
        /// Makes the same choice as FirstGrid, but returns an empty string wherever FirstGrid
        /// returns null, except when Grids itself is null.
        /// </summary>
        public static string FirstGridId()
        {
            try
            {
                if (Grids == null) return null;
                if (Grids.Count < 1) return "";
                if (GazeSettings.User.StartGridId == "") return Grids[0].Id;
                else
                {
                    Grid G = Grids.Find(x => x.Id == GazeSettings.User.StartGridId);
                    if (G != null) return G.Id;
                    return "";
                }
            }
            catch (Exception e) { log.Error("first grid id", e); return ""; }
        }

        /// <summary>
        /// Out-of-range indexes fall back to the first grid; for example, index 5 with three grids
        /// returns Grids[0]. An empty list gives null.
        /// </summary>
        public static Grid GridFromIndex(int i)
        {
            try
            {
                if (i >= 0 && i < Grids.Count) return Grids[i];
                if (Grids.Count > 0) return Grids[0];
                return null;
            }
            catch (Exception e) { log.Error("grid from index", e); return null; }
        }

        /// <summary>
        /// Increments and saves the counter before building the id, so the new counter value is
        /// stored before the id is used. The counter is padded to at least four digits: counter 7
        /// gives &lt;key&gt;-0007, and 12345 gives &lt;key&gt;-12345.
        /// </summary>
        public static string GenerateGridId()
        {
            try
            {
                GazeSettings.Global.GridIdCounter++;
                GazeSettings.Global.Save();
                return GazeSettings.Global.GridIdMasterKey + "-" + GazeSettings.Global.GridIdCounter.ToString("0000");
            }
            catch (Exception e) { log.Error("generate grid id", e); return ""; }
        }

        /// <summary>
        /// Copies G1's settings into G2 and gives G2 new GridCell copies of G1's cells, so later
        /// edits to one grid's cells do not reach the other. G2 keeps its own Name, Id, Type and
        /// Override, and the copies are appended after any cells G2 already has.
        /// </summary>
        public static void GridCopy(Grid G1, Grid G2)
        {
            try
            {
                G2.Comment = G1.Comment;
                G2.Language = G1.Language;
                G2.Path = G1.Path;
                G2.Mode = G1.Mode;
                G2.Lines = G1.Lines;
                G2.Columns = G1.Columns;
                G2.IsStartUp = G1.IsStartUp;
                G2.IsKeyboard = G1.IsKeyboard;
                foreach (GridCell C1 in G1.Cells)
                {
                    GridCell C2 = new GridCell();
                    GridCellCopy(C1, C2);
                    G2.Cells.Add(C2);
                }
            }
            catch (Exception e) { log.Error("grid copy", e); }
        }

        /// <summary>
        /// Copies each GridCell field into an existing cell.
        /// </summary>
        public static void GridCellCopy(GridCell C1, GridCell C2)
        {
            try
            {
                C2.Type = C1.Type;
                C2.Text = C1.Text;
                C2.Speak = C1.Speak;
                C2.Icon = C1.Icon;
                C2.Shortcut = C1.Shortcut;
                C2.Lines = C1.Lines;
                C2.Columns = C1.Columns;
                C2.Line = C1.Line;
                C2.Column = C1.Column;
                C2.Frame = C1.Frame;
                C2.CallGrid = C1.CallGrid;
                C2.Action = C1.Action;
                C2.ActionValue = C1.ActionValue;
                C2.Return = C1.Return;
                C2.Instant = C1.Instant;
                C2.NoGaze = C1.NoGaze;
            }
            catch (Exception e) { log.Error("cell copy", e); }
        }

        /// <summary>
        /// Uses the same fallback as GridFromIndex: an index out of range gives the first cell, and
        /// a grid with no cells gives null.
        /// </summary>
        public static GridCell CellFromIndex(Grid G, int i)
        {
            try
            {
                if (i >= 0 & i < G.Cells.Count) return G.Cells[i];
                if (G.Cells.Count > 0) return G.Cells[0];
                return null;
            }
            catch (Exception e) { log.Error("cell from index", e); return null; }
        }
    }
}
