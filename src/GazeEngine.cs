/*
 * Runs the gaze-driven grid interface: it keeps a stack of grid ids whose top is the grid on
 * screen, asks a GridMap to lay that grid out over the primary screen, and turns each selected
 * cell into speech, writer text, navigation, mail, quiz, media or note actions. InitEngine must
 * run first, because it supplies the exit timer, builds the map and empties the stack. SetEngine
 * then pushes the user's start grid and RefreshEngine draws it. Mail actions span two selections
 * and share the remembered contact mode and follow-up grid. GridMapCell ties one placed cell to
 * its screen area, control and shown text.
 */
using NCalc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows;
using System.Windows.Threading;

namespace GazeSpeaker
{
    /// <summary>
    /// Static controller; each public entry point catches and logs its own exceptions instead of
    /// passing them to the caller.
    /// </summary>
    static class GridEngine
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Grid ids in navigation order. First() reads the top because a Stack enumerates from the
        /// top, so the top is the shown grid. The bottom entry is the start grid: Home pops down to
        /// it, and Return at that depth exits instead.
        /// </summary>
        static Stack<String> CallStack = new Stack<string>();
        /// <summary>
        /// Layout of the grid drawn last. Hit tests, cell lookups and media calls all read it, so
        /// they refer to whatever the latest GenerateMap produced.
        /// </summary>
        static GridMap _map = new GridMap();
        /// <summary>
        /// Compared with each grid about to be shown, so the grid name is logged only when the
        /// displayed grid changes and not on every redraw.
        /// </summary>
        static Grid _lastgrid = new Grid();

        /// <summary>
        /// Timer handed in by the caller; this class only stops it, in CallExit.
        /// </summary>
        private static DispatcherTimer timer;
        /// <summary>
        /// Single-shot timer that moves the quiz on after an answer has been shown; its handler
        /// stops it on every tick.
        /// </summary>
        private static DispatcherTimer timer_quiz;

        /// <summary>
        /// Prepares the engine for a WPF grid but draws nothing. The stack is left empty, so
        /// DisplayMap shows nothing until SetEngine pushes a start grid.
        /// </summary>
        public static void InitEngine(System.Windows.Controls.Grid g, DispatcherTimer t)
        {
            try
            {
                timer = t;
                // The timer is created once and reused by later calls. Otherwise each InitEngine
                // would subscribe TimerQuizHandler again and one tick would advance the quiz
                // several times.
                if (timer_quiz == null)
                {
                    timer_quiz = new DispatcherTimer();
                    timer_quiz.Tick += new EventHandler(TimerQuizHandler);
                }
                _map = new GridMap();
                _map.Initialize(g,false);
                CallStack.Clear();
            }
            catch (Exception ex)
            {
                log.Error("init engine", ex);
            }
        }

        /// <summary>
        /// Clears the writer text and resets navigation to the user's start grid alone.
        /// RefreshEngine or a later navigation call does the drawing.
        /// </summary>
        public static void SetEngine()
        {
            try
            {
                CallStack.Clear();
                GridWriter.ClearAll();
                CallStack.Push(GazeSettings.User.StartGridId);
            }
            catch (Exception ex)
            {
                log.Error("start engine", ex);
            }
        }

        /// <summary>
        /// Redraws the current top grid without touching the stack, for example after outside state
        /// such as settings or language has changed.
        /// </summary>
        public static void RefreshEngine()
        {
            try
            {
                DisplayMap();
            }
            catch (Exception ex)
            {
                log.Error("refresh engine", ex);
            }
        }

        /// <summary>
        /// Goes back one grid level. Media is stopped before the pop so content of the grid being
        /// left does not keep playing. At the start grid, where only one entry remains, the engine
        /// is left through CallExit.
        /// </summary>
        public static void CallReturn()
        {
            try
            {
                if (CallStack.Count() > 1)
                {
                    if (_map != null) _map.StopMedia();
                    CallStack.Pop();
                    DisplayMap();
                }
                else CallExit();
            }
            catch (Exception ex)
            {
                log.Error("call return", ex);
            }
        }

        /// <summary>
        /// Pops every entry above the bottom one. For a stack of start, A, B it pops twice and
        /// shows the start grid. On an empty stack nothing is popped and DisplayMap draws nothing.
        /// </summary>
        public static void CallHome()
        {
            try
            {
                if (_map != null) _map.StopMedia();

                while (CallStack.Count() > 1)
                    CallStack.Pop();
                DisplayMap();
            }
            catch (Exception ex)
            {
                log.Error("call home", ex);
            }
        }

        /// <summary>
        /// Opens the grid registered under the name "MailBox" on top of the current one; if no such
        /// grid exists the stack and screen are unchanged.
        /// </summary>
        public static void CallEmails()
        {
            try
            {
                Grid g = GridModel.Find("MailBox");
                if (g != null)
                {
                    CallStack.Push(g.Id);
                    DisplayMap();
                }
            }
            catch (Exception ex)
            {
                log.Error("call emails", ex);
            }
        }

        /// <summary>
        /// Leaves the grid screen: it stops media and the caller's timer, saves predictions, then
        /// returns either to replay (after restoring replay state) or to the main screen (after
        /// restoring the language). If any step throws, the rest are skipped and the error is
        /// logged.
        /// </summary>
        public static void CallExit()
        {
            try
            {
                if (_map != null) _map.StopMedia();
                timer.Stop();
                // The session's learnt words are saved before the user or language can change.
                Predictive.Save();
                if (GazeReplay.IsReplayMode())
                {
                    GazeReplay.Restore();
                    Navigation.ReturnToReplay();
                }
                else
                {
                    GazeContext.RestoreLanguage();
                    Navigation.ReturnToMain();
                }
            }
            catch (Exception ex)
            {
                log.Error("call exit", ex);
            }
        }

        /// <summary>
        /// Lays out the top grid over the whole primary screen. It stops the quiz timer on every
        /// redraw, so any navigation cancels a pending quiz advance.
        /// </summary>
        private static void DisplayMap()
        {
            try
            {
                ScreenArea area = new ScreenArea(0, 0, (int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight);
                
                if (timer_quiz != null) 
                    timer_quiz.Stop();

                // An empty stack (after InitEngine, before SetEngine) or an id GridModel cannot
                // find returns early. _map then keeps its previous layout.
                if (CallStack.Count < 1) return;

                Grid g = GridModel.Find(CallStack.First());
                if (g == null) return;
                _map.GenerateMap(area, GridModel.Find(CallStack.First()), 0);
                // Logging happens after the map is generated, and only when the grid differs from
                // the one last logged.
                if (_lastgrid != g)
                {
                    GazeLog.Write(Localization.Strings.LogGrid, g.Name);
                    _lastgrid = g;
                }
            }
            catch (Exception ex)
            {
                if( log != null ) log.Error("display map", ex);
            }
        }

        /// <summary>
        /// Handles the selection of cell id in the current map in three phases. Text-bearing cells
        /// speak and write first, then a switch on cell type runs, and finally the cell's Action
        /// and its CallGrid or Return flag are applied. An id not in the map still returns true;
        /// false is returned only when an exception reaches the outer catch.
        /// </summary>
        public static bool CallEngine(int id)
        {
            try
            {
                GridMapCell gmap = _map.FindGridMap(id);

                if (gmap == null)
                    return true;

                if( CheckCellType.TextAllowed(gmap.Cell.Type))
                {
                    // A labelled cell with nothing to say (empty Speak) writes, speaks, logs and
                    // redraws nothing before its action.
                    if (gmap.Text.Length > 0 && gmap.Cell.Speak.Length > 0)
                    {
                        // Speaking
                        if( gmap.Cell.Speak.Length>0 )
                        {
                            // For keys the key itself is spoken before any sentence; for other
                            // cells the sentence comes first. In both cases LastSentence reads the
                            // writer before this cell's text is added further down, and
                            // isEndSentence tests the cell's Text, not its Speak.
                            if (gmap.Cell.Type == CellType.Key || gmap.Cell.Type == CellType.StandardKey)
                            {
                            
                                if (GazeSettings.Global.KeyboardSpeakKeys) 
                                        GazeSpeech.Speak(gmap.Cell.Speak);
                                if( GazeSettings.Global.KeyboardSpeakSentences && GridWriter.isEndSentence(gmap.Cell.Text) )
                                    GazeSpeech.Speak(GridWriter.LastSentence());
                            }
                            else{
                                if( GazeSettings.Global.KeyboardSpeakSentences && GridWriter.isEndSentence(gmap.Cell.Text) )
                                    GazeSpeech.Speak(GridWriter.LastSentence());

                                GazeSpeech.Speak(gmap.Cell.Speak);
                            }
                        }

                        // Add text in Writer
                        String text = gmap.Cell.Speak;
                        // The Speak value, not the displayed label, is logged and written. Key
                        // cells add it as a letter, StandardKey cells through AddStandardKey, and
                        // every other text-allowed type as a word.
                        GazeLog.Write(Localization.Strings.LogWord, text);
                        if (gmap.Cell.Type == CellType.Key)
                            GridWriter.AddLetter(text);
                        else if (gmap.Cell.Type == CellType.StandardKey)
                            GridWriter.AddStandardKey(text);
                        else
                            GridWriter.AddWord(text);

                        // Refreshing automatic phrase completion
                        DisplayMap();
                    }
                }

                // Call Grid after addtext
                String call = gmap.Cell.CallGrid;

                // Cases that return true skip the Action and the CallGrid/Return handling below;
                // cases that break fall through to them. The call value read just above is ignored
                // by early-returning types, except MailAction, which hands it on.
                switch (gmap.Cell.Type)
                {
                    case CellType.Tip:
                    case CellType.Pattern:
                        // Tip and Pattern cells speak and submit their label Text, not Speak; an
                        // empty label does nothing here.
                        if (gmap.Cell.Text.Length > 0)
                        {
                            GazeLog.Write(Localization.Strings.LogKeyboard, gmap.Cell.Text);
                            string sLanguage = GridModel.Find(CallStack.First()).Language;
                            GazeSpeech.Speak(gmap.Cell.Text);
                            GridWriter.ClickTip(gmap.Cell.Text);
                            DisplayMap();
                        }
                        break;

                    // Navigation cells return at once, so an Action or CallGrid set on them never
                    // runs.
                    case CellType.Exit :
                        CallExit();
                        return true;
       
                    case CellType.Return:
                        CallReturn();
                        return true;
       
                    case CellType.Home:
                        CallHome();
                        return true;

                    case CellType.QuizNext :
                        // Past the last question the quiz grid is left, as the quiz timer does.
                        if (!GridQuiz.NextQuestion()) { CallReturn(); return true; }
                        GazeSpeech.Flush();
                        DisplayMap();
                        return true;

                    case CellType.MyEmails:
                        CallEmails();
                        return true;

                    // Each clear operation redraws so that completion cells reflect the shortened
                    // writer text.
                    case CellType.ClearPattern:
                        GridWriter.ClearPattern();
                        DisplayMap();
                        return true;

                    case CellType.ClearLast:
                        GridWriter.ClearLast();
                        DisplayMap();
                        return true;

                    case CellType.ClearAll:
                        // While GazeContext.stopClearAll is set, the cell is swallowed: nothing is
                        // cleared, yet the call still counts as handled.
                        if( !GazeContext.stopClearAll )
                        {
                            GridWriter.ClearAll();
                            DisplayMap();
                        }
                        return true;
                    
                    case CellType.Keyboard:
                        // The keyboard grid configured in global settings is pushed on top. The
                        // case breaks rather than returns, so a CallGrid on this cell would push a
                        // further grid above the keyboard.
                        Grid g = GridModel.Find(GazeSettings.Global.KeyboardId);
                        if (g != null)
                        {
                            CallStack.Push(g.Id);
                            DisplayMap();
                        }
                        break;


                    // For mail cells, CallGrid is not pushed by the generic code. It is passed on
                    // as the grid to show after a contact is chosen, or directly for replies.
                    case CellType.MailAction:
                        SetActionBeforeContact(call, gmap.Cell.Action);
                        return true;
  
                    case CellType.Contact:
                        // The page arrows carry ContactPrevious/ContactNext and run as actions.
                        if (gmap.Cell.Action.Length > 0) break;
                        // ActionValue holds the chosen contact, which the remembered mail mode
                        // consumes.
                        SetActionAfterContact(gmap.Cell.ActionValue);
                        return true;
                        
                    // Records the answer and enters result mode, which makes answer cells
                    // unselectable through IsSelectionable. It then speaks and redraws. The timer
                    // is started only after DisplayMap because DisplayMap stops it. With QuizSpeed
                    // 4 and five questions, indexes 0 to 3 wait 4 seconds and index 4 waits 12
                    // seconds before the handler leaves the quiz.
                    case CellType.QuizAnswer:
                        GridQuiz.SetAnswerQuiz(gmap.Cell.ActionValue);
                        GridQuiz.SetResultMode(true);
                        GazeSpeech.Speak(gmap.Cell.Text);
                        DisplayMap();
                        if (GridQuiz.GetQuestionIndex() < GridQuiz.GetQuestionCount() - 1)
                            timer_quiz.Interval = new TimeSpan(0, 0, 0, (int)GazeSettings.User.QuizSpeed);
                        else
                            timer_quiz.Interval = new TimeSpan(0, 0, 0, 3 * (int)GazeSettings.User.QuizSpeed);
                        timer_quiz.Start();
                        return true;

                    // Toggles the switch cell under this id; the Action and CallGrid checks below
                    // still run.
                    case CellType.Switch:
                        _map.ToggleSwitch(id);
                        break;
                    
                    // Reads the whole writer text aloud.
                    case CellType.WriterViewer:
                        GazeSpeech.Speak(GridWriter.TextWriter());
                        break;

                    case CellType.Clock:
                        GazeSpeech.TellTime();
                        break;
                    case CellType.Calendar:
                        GazeSpeech.TellDate();
                        break;
                    
                }
                // Reached by every type that did not return early, including text cells after
                // their speech and writing.
                if (gmap.Cell.Action.Length > 0)
                {
                    ActivateAction(gmap.Cell.Action, gmap.Cell.ActionValue, gmap.Cell);
                }

                // A named grid is pushed on top. Otherwise the Return flag pops one level, but
                // never the last entry. This differs from CallReturn, which exits at the start
                // grid.
                if (call.Length > 0)
                {
                    CallGrid(call);
                }
                else if (gmap.Cell.Return)
                {
                    _map.StopMedia();
                    if (CallStack.Count() > 1)
                        CallStack.Pop();
                    DisplayMap();
                }

                return true;
            }
            catch (Exception ex)
            {
                log.Error("engine",ex);
                return false;
            }
        }

        /// <summary>
        /// Shared between the two halves of a mail action: the first selection stores the mode and
        /// follow-up grid while the contacts grid is shown, the second reads them when a contact is
        /// picked. An empty mode makes a contact selection do nothing.
        /// </summary>
        private static string _actionContact = "";
        private static string _gridAfterContact = "";

        /// <summary>
        /// Fires once per start because it stops itself. It advances if the current question is not
        /// the last; otherwise it leaves the quiz grid. With five questions, index 3 moves to the
        /// next question and index 4 calls CallReturn.
        /// </summary>
        private static void TimerQuizHandler(object sender, EventArgs e)
        {
            try
            {
                timer_quiz.Stop();
                if (GridQuiz.GetQuestionIndex() < GridQuiz.GetQuestionCount() - 1)
                {
                    GridQuiz.NextQuestion();
                    DisplayMap();
                }
                else CallReturn();
            }
            catch (Exception ex)
            {
                log.Error("timer quiz", ex);
            }
        }

        /// <summary>
        /// Prepares a mail operation. New, share and transfer remember a follow-up grid and open
        /// the grid named "contacts". Share keeps the writer text and is stored as MailNew, so the
        /// contact pick behaves as for a new mail. Reply and reply-all clear the remembered state
        /// and go straight to the given grid. Add-to and add-CC open contacts with no follow-up
        /// grid. Send mails and drops one level.
        /// </summary>
        private static void SetActionBeforeContact(string callgrid, string action)
        {
            try
            {
                switch (action)
                {
                    case "MailAddContact":
                        Mail.AddContact();
                        break;
                    case "MailNew":
                        GridWriter.ClearAll();
                        Mail.SetNew();
                        _actionContact = action;
                        _gridAfterContact = callgrid;
                        CallGrid("contacts");
                        break;
                    case "MailShare":
                        Mail.SetNew();
                        _actionContact = "MailNew";
                        _gridAfterContact = callgrid;
                        CallGrid("contacts");
                        break;
                    case "MailReply":
                        GridWriter.ClearAll();
                        Mail.SetReply();
                        _gridAfterContact = "";
                        _actionContact = "";
                        CallGrid(callgrid);
                        break;
                    case "MailReplyAll":
                        GridWriter.ClearAll();
                        Mail.SetReplyAll();
                        _gridAfterContact = "";
                        _actionContact = "";
                        CallGrid(callgrid);
                        break;
                    case "MailTransfer":
                        GridWriter.ClearAll();
                        Mail.SetTransfer();
                        _actionContact = action;
                        _gridAfterContact = callgrid;
                        CallGrid("contacts");
                        break;
                    case "MailAddTo":
                        _gridAfterContact = "";
                        _actionContact = action;
                        CallGrid("contacts");
                        break;
                    case "MailAddCC":
                        _gridAfterContact = "";
                        _actionContact = action;
                        CallGrid("contacts");
                        break;
                    case "MailSend":
                        Mail.SendMail();
                        CallStack.Pop();
                        DisplayMap();
                        break;
                   }
            }
            catch (Exception ex)
            {
                log.Error("SetActionBeforeContact", ex);
            }
        }

        /// <summary>
        /// Applies a picked contact according to the remembered mode. New and transfer replace the
        /// contacts grid with the follow-up grid through SwapGrid, so returning from it skips the
        /// contacts grid. Add-to and add-CC pop back to the grid below. The mode is not cleared, so
        /// further contact picks repeat it.
        /// </summary>
        private static void SetActionAfterContact(string contact)
        {
            try
            {
                switch (_actionContact)
                {
                    case "MailNew":
                        Mail.AddTo(contact);
                        SwapGrid(_gridAfterContact);
                        break;
                    case "MailTransfer":
                        Mail.AddTo(contact);
                        SwapGrid(_gridAfterContact);
                        break;
                    case "MailAddTo":
                        Mail.AddTo(contact);
                        CallStack.Pop();
                        DisplayMap();
                        break;
                    case "MailAddCC":
                        Mail.AddCC(contact);
                        CallStack.Pop();
                        DisplayMap();
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("SetActionAfterContact", ex);
            }
        }

        /// <summary>
        /// Pushes the grid found by name and redraws it; an empty or unknown name leaves the stack
        /// and screen unchanged.
        /// </summary>
        private static void CallGrid(string grid)
        {
            try
            {
                if (grid.Length < 1) return;
                Grid g = GridModel.Find(grid);
                if (g != null)
                {
                    CallStack.Push(g.Id);
                    DisplayMap();
                }
            }
            catch (Exception ex)
            {
                log.Error("CallGrid", ex);
            }
        }

        /// <summary>
        /// Replaces the top entry instead of stacking on it. An empty or unknown name changes
        /// nothing, so the current grid stays shown.
        /// </summary>
        private static void SwapGrid(string grid)
        {
            try
            {
                if (grid.Length < 1) return;
                Grid g = GridModel.Find(grid);
                if (g != null)
                {
                    CallStack.Pop();
                    CallStack.Push(g.Id);
                    DisplayMap();
                }
            }
            catch (Exception ex)
            {
                log.Error("SwapGrid", ex);
            }
        }

        /// <summary>
        /// Dispatches a cell's action name. Actions that change writer text or a paged list redraw
        /// afterwards; media, map and device actions leave redrawing to their own code.
        /// Unrecognised names fall to the default case and are spoken aloud.
        /// </summary>
        private static void ActivateAction(String action, String ActionValue, GridCell cell)
        {
            try
            {
                if (action.Length < 1) return;
                switch (action)
                {
                    case "Backspace":
                        break;
                    case "ClearAll":
                        GridWriter.ClearAll();
                        DisplayMap();
                        break;
                    // The sentence is spoken before the newline is appended, while LastSentence
                    // still ends with it.
                    case "NewLine":
                        if (GazeSettings.Global.KeyboardSpeakSentences)
                            GazeSpeech.Speak(GridWriter.LastSentence());
                        GridWriter.AddLetter(Environment.NewLine);
                        DisplayMap();
                        break;
                    case "MidiNote":
                        MidiPlayer.Note(ActionValue);
                        break;
                    case "MidiInstr":
                        MidiPlayer.Instr(ActionValue);
                        break;
                    case "MidiStop":
                        MidiPlayer.Stop();
                        break;

                    case "SetFile":
                        Media.SetFile(ActionValue);
                        break;

                    case "SetURL":
                        Media.SetURL(ActionValue);
                        break;

                    case "SetNote":
                        GazeNotes.SetNote(ActionValue);
                        break;

                    case "NoteNew":
                        GazeNotes.Add();
                        break;

                    case "NoteSave":
                        GazeNotes.Save(GridWriter.TextWriter());
                        break;

                    case "NoteExit":
                        GazeNotes.Save(GridWriter.TextWriter());
                        CallReturn();
                       break;

                    // Appends the weekday name and the current date and time, both formatted for
                    // the global default language and framed by newlines, as separate words.
                    case "NoteAddDate":
                        GridWriter.AddWord(Environment.NewLine);
                        GridWriter.AddWord(new System.Globalization.CultureInfo(GazeSettings.Global.DefaultLanguage).DateTimeFormat.GetDayName(DateTime.Now.DayOfWeek));
                        GridWriter.AddWord(DateTime.Now.ToString(new System.Globalization.CultureInfo(GazeSettings.Global.DefaultLanguage)));
                        GridWriter.AddWord(Environment.NewLine);
                        DisplayMap();
                        break;

                    case "NoteDelete":
                        GazeNotes.Delete();
                        CallReturn();
                        break;

                    // Predictions are saved before the language switch, in the same way as on
                    // exit.
                    case "ChangeLanguage":
                        Predictive.Save();
                        GazeContext.ChangeLanguage(ActionValue);
                        break;

                    case "GoogleSearch":
                        Media.SetGoogleSearch(ActionValue);
                        break;

                    case "Wikipedia":
                        Media.SetWikipedia(ActionValue);
                        break;

                    case "Amazon":
                        Media.SetAmazon(ActionValue);
                        break;

                    case "BrowserBack":
                        _map.BrowserBack();
                        break;

                    case "SetMediaDir":
                        Media.SetMediaDir(ActionValue);
                        break;

                    case "SpeedFlipAlbum":
                        Media.SetSpeedFlipAlbum(Utilities.IntParse(ActionValue));
                        break;

                    case "MapChangeType":
                        _map.MapChangeType();
                        break;

                    case "MapSetLocation":
                        Media.SetMapLocation(ActionValue);
                        break;

                    case "MapLocationTextWriter":
                        Media.SetMapLocation(GridWriter.TextWriter());
                        break;

                    case "HtmlSwitch":
                        _map.HtmlSwitch();
                        break;

                    //maps
                    case "First": 
                        _map.First();                  
                        break;
                    case "Previous" :
                        _map.Previous();
                        break;
                    case "Next" :
                        _map.Next();
                        break;
                    case "Last" :
                        _map.Last();
                        break;
                    case "ZoomMore" :
                        _map.ZoomMore();
                        break;
                    case "ZoomLess" :
                        _map.ZoomLess();
                        break;
                    case "YouTubePause" :
                        break;
                    
                   case "DefineQuiz" :
                        GridQuiz.DefineQuiz(ActionValue);
                        break;
                       
                    //Explorer
                   case "SetDirectory":
                        Media.SetDirectory(ActionValue);
                        DisplayMap();
                        break;
                   
                    case "ExplorerFile" :
                        Media.ExplorerFile(ActionValue);
                        break;
                   
                    case "FileUp":
                        Media.FileUp();
                        DisplayMap();
                        break;
                   
                    case "FilePrevious":
                        Media.FilePreviousPage();
                        DisplayMap();
                        break;

                    case "FileNext":
                        Media.FileNextPage();
                        DisplayMap();
                        break;

                    case "NotePrevious":
                        GazeNotes.PreviousPage();
                        DisplayMap();
                        break;

                    case "NoteNext":
                        GazeNotes.NextPage();
                        DisplayMap();
                        break;

                    case "ContactPrevious":
                        GazeContacts.PreviousPage();
                        DisplayMap();
                        break;

                    case "ContactNext":
                        GazeContacts.NextPage();
                        DisplayMap();
                        break;

                    case "SetQuiz":
                       GridQuiz.DefineQuiz(ActionValue);
                        break;
                       
                    case "QuizExplorerPrevious":
                        GridQuiz.PreviousPage();
                        DisplayMap();
                        break;

                    case "QuizExplorerNext":
                        GridQuiz.NextPage();
                        DisplayMap();
                        break;

                   // Treats the writer's last line as an NCalc expression and appends the result
                   // prefixed with "=" plus a newline, then speaks it. The line "2+3*4" produces
                   // "=14". Any parse or evaluation failure is caught right here, so the localized
                   // error text is appended instead and the outer catch is not reached.
                   case "Evaluate":
                        String lastline= GridWriter.LastLine();
                        try
                        {
                            NCalc.Expression e = new NCalc.Expression(lastline);
                            lastline = "=" + e.Evaluate().ToString();
                        }
                        catch
                        {
                            lastline = Localization.Strings.InvalidExpression;
                        }
                        GridWriter.AddWord(lastline);
                        GridWriter.AddWord(Environment.NewLine);
                        GazeSpeech.Speak(lastline);
                        DisplayMap();
                        break;
                       

                    case "SerialSend" :
                        Serial.Send(ActionValue);
                        break;
                       
                    case "OpenText" :
                        GazeInterface.OpenText(ActionValue);
                        break;
                       
                    case "RunExe":
                        GazeInterface.RunExe(ActionValue);
                        break;
                      

                    // Any unrecognised action name is spoken as it stands.
                    default:
                        GazeSpeech.Speak(action);
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error("action",ex);
            }
        }
        
        /// <summary>
        /// Returns the map's cell index for a screen point, using the latest layout.
        /// </summary>
        public static int InMap(Point2D P)
        {
            return _map.InMap(P);
        }

        /// <summary>
        /// Asks the map which cell index a key name maps to.
        /// </summary>
        public static int KeyPressed(string key)
        {
            return _map.KeyPressed(key);
        }

        /// <summary>
        /// Reads the type of a cell in the current layout by index.
        /// </summary>
        public static CellType GetCellType(int index)
        {
            return _map.FindGridMap(index).Cell.Type;
        }

        public static Boolean GetHtmlSwitch()
        {
            return _map.GetHtmlSwitch();		
        }

        public static Boolean IsInIndex(int index, Point2D P)
        {
            return _map.IsInIndex(index, P);
        }

        public static int BlockInterval()
        {
            return _map.BlockInterval();
        }

        public static bool IsNoGaze( int index )
        {
            return _map.IsNoGaze(index);
        }

        public static bool IsInstant( int index )
        {
 		    return _map.IsInstant(index);
        }

        /// <summary>
        /// Answer cells are refused while GridQuiz reports result mode, so one answer cannot be
        /// given twice for the same question. An index not in the map also gives false.
        /// </summary>
        public static bool IsSelectionable(int index)
        {
            try
            {
                GridMapCell gmap = _map.FindGridMap(index);
                if (gmap == null)
                    return false;

                if (gmap.Cell.Type == CellType.QuizAnswer && GridQuiz.GetResultMode())
                    return false;

                return CheckCellType.IsSelectionable(gmap.Cell.Type);
            }
            catch (Exception ex)
            {
                log.Error("is selectionable", ex);
                return false;
            }
         }

        /// <summary>
        /// False for an index not in the current layout; otherwise the decision comes from
        /// CheckCellType for the cell's type.
        /// </summary>
        public static bool IsIntelligent(int index)
        {
            try
            {
                GridMapCell gmap = _map.FindGridMap(index);
                if (gmap == null)
                    return false;

                return CheckCellType.IsIntelligent(gmap.Cell.Type);
            }
            catch (Exception ex)
            {
                log.Error("is intelligent", ex);
                return false;
            }
        }

        /// <summary>
        /// Screen rectangle of a cell, taken from the latest layout.
        /// </summary>
        public static ScreenArea AreaAtIndex( int index )
        {
            return _map.AreaAtIndex(index);
 		}

        public static Point2D GetCenterCell(int index)
        {
            return _map.GetCenterCell(index);
        }

        public static int GetMinRange(int index)
        {
            return _map.GetMinRange(index);
        }

        public static GridMapCell FindGridMap(int index)
        {
            return _map.FindGridMap(index);
        }
    }

    /// <summary>
    /// One cell as placed on screen: its line and column, screen area, model cell, WPF control and
    /// shown text. CallEngine tests Text for emptiness but writes and speaks the model cell's
    /// Speak.
    /// </summary>
    public class GridMapCell
    {
        public int Line { get; set; }
        public int Col { get; set; }
        public ScreenArea Area { get; set; }
        public GridCell Cell { get; set; }
        public CellControl Control { get; set; }
        public String Text { get; set; }
    }

}
