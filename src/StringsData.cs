/*
 * Supplies the program's display texts in one language at a time, taken from a tab-separated table
 * built into the application. Load scans that table when the language changes, keeps only the rows
 * whose second column equals the requested language, and stores their key and text pairs in Dict.
 * The text properties are read-only getters that pass a string key, written the same as the
 * property name, to FindDictionary, which returns the text or an empty string. After each load,
 * Load raises PropertyChanged with an empty name so data bindings read the properties again. Until
 * a load has filled Dict, the properties read as empty strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System.Windows.Resources;

namespace GazeSpeaker
{

    /// <summary>
    /// One instance holds the texts of one language in Dict and exposes them as read-only
    /// properties for binding. It implements INotifyPropertyChanged only to tell bindings that the
    /// language changed, and no property raises a notice of its own. Two instances keep separate
    /// Dicts, so a Load on one leaves the texts of the other as they were.
    /// </summary>
    public class StringsData : INotifyPropertyChanged
    {
        /// <summary>
        /// Logger for this class. In a field initializer the current method is the constructor, so
        /// DeclaringType resolves to StringsData and log entries carry that logger name.
        /// FindDictionary and Load write their errors here instead of throwing them to callers.
        /// </summary>
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        //
        // Notify when changes
        //
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. In this class only Load calls it, and always
        /// with an empty name. Because it is protected, a derived class can also raise it for one
        /// named property.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied into a local first. A subscriber removed between the null
            // check and the call then cannot leave a null reference to invoke, and the local keeps
            // the subscriber list as it was at the moment of the copy.
            PropertyChangedEventHandler handler = PropertyChanged;
            // With no subscribers the event field is null and nothing is raised, so Load behaves
            // the same whether or not anything is bound to this object.
            if (handler != null)
            {
                // The sender is this instance and the argument carries the name unchanged. An
                // empty name therefore reaches WPF as the signal to refresh every property, which
                // is the signal Load relies on.
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
 
        //
        //description of each attribute
        //
        public string Warning { get { return FindDictionary("Warning"); } }
        /// <summary>
        /// The getter stores no text. Each read calls FindDictionary with the literal key, so the
        /// value follows whatever language was last loaded into Dict. The literal is the only link
        /// to the table's first column: changing it without changing the table row makes the text
        /// read as empty and logs an error.
        /// </summary>
        public string Error { get { return FindDictionary("Error"); } }
        public string FatalError { get { return FindDictionary("FatalError"); } }
        public string FatalErrorRestart { get { return FindDictionary("FatalErrorRestart"); } }
        public string ErrorDirectoryNotFound { get { return FindDictionary("ErrorDirectoryNotFound"); } }
        public string ErrorNoThemeFound { get { return FindDictionary("ErrorNoThemeFound"); } }
        public string ErrorSystemVoice { get { return FindDictionary("ErrorSystemVoice"); } }
        public string ErrorMicrosoftVoice { get { return FindDictionary("ErrorMicrosoftVoice"); } }
        public string ErrorTrackerInit { get { return FindDictionary("ErrorTrackerInit"); } }
        /// <summary>
        /// A property read is one dictionary lookup with no caching. A binding that reads
        /// ToolTipButtonHome again after the empty-name notice from Load gets the new language, and
        /// no event for this single property is needed.
        /// </summary>
        public string ToolTipButtonHome { get {return FindDictionary("ToolTipButtonHome"); } }
        /// <summary>
        /// ToggleOn and ToggleOff are separate rows. If the loaded language lacks one of them, only
        /// that one reads as an empty string and is logged, while the other still shows its text.
        /// </summary>
        public string ToggleOn { get { return FindDictionary("ToggleOn"); } }
        public string ToggleOff { get { return FindDictionary("ToggleOff"); } }
        /// <summary>
        /// The text is returned exactly as the third column holds it. Nothing here trims it,
        /// formats it or fills placeholders, so any markers inside the table text reach the caller
        /// unchanged.
        /// </summary>
        public string InvalidExpression { get { return FindDictionary("InvalidExpression"); } }
        public string ToolTipCalibrationExit { get { return FindDictionary("ToolTipCalibrationExit"); } }
        public string ToolTipCalibrationIntelligent { get { return FindDictionary("ToolTipCalibrationIntelligent"); } }
        public string ToolTipCalibrationPrecision { get { return FindDictionary("ToolTipCalibrationPrecision"); } }
        public string ToolTipCalibrationReset { get { return FindDictionary("ToolTipCalibrationReset"); } }
        public string ToolTipCalibrationResetIntelligent { get { return FindDictionary("ToolTipCalibrationResetIntelligent"); } }
        public string ToolTipCalibrationSelectAnimation { get { return FindDictionary("ToolTipCalibrationSelectAnimation"); } }
        public string ToolTipCalibrationSelectBall { get { return FindDictionary("ToolTipCalibrationSelectBall"); } }
        public string ToolTipCalibrationSelectVideo { get { return FindDictionary("ToolTipCalibrationSelectVideo"); } }
        public string ToolTipCalibrationStartStop { get { return FindDictionary("ToolTipCalibrationStartStop"); } }
        /// <summary>
        /// There is no setter, so the text changes only through a Load with another language. An
        /// assignment to this property from code does not compile.
        /// </summary>
        public string ErrorCalibrationInactive { get { return FindDictionary("ErrorCalibrationInactive"); } }
        public string CalibrationResults { get { return FindDictionary("CalibrationResults"); } }
        public string DoubleCalibration { get { return FindDictionary("DoubleCalibration"); } }
        public string DoubleCalibrationNo { get { return FindDictionary("DoubleCalibrationNo"); } }
        public string DoubleCalibrationYes { get { return FindDictionary("DoubleCalibrationYes"); } }
        /// <summary>
        /// Example: with a table row whose columns are CalibrationNbPoints, en and Points,
        /// Load("en") stores Points under this key and the getter returns Points. After a Load of a
        /// language that has rows but none keyed CalibrationNbPoints, the getter returns an empty
        /// string and logs string not found:CalibrationNbPoints.
        /// </summary>
        public string CalibrationNbPoints { get { return FindDictionary("CalibrationNbPoints"); } }
        public string CalibrationLegend { get { return FindDictionary("CalibrationLegend"); } }
        public string CalibrationLegendLeft { get { return FindDictionary("CalibrationLegendLeft"); } }
        public string CalibrationLegendRight { get { return FindDictionary("CalibrationLegendRight"); } }

        //contact 
        public string ContactTitle { get { return FindDictionary("ContactTitle"); } }
        /// <summary>
        /// The contact, quiz, cell and settings groups all share the one Dict, and keys carry no
        /// group prefix beyond their own text. Two getters with the same key literal would
        /// therefore return the same text.
        /// </summary>
        public string ContactTab { get { return FindDictionary("ContactTab"); } }
        public string ContactId { get { return FindDictionary("ContactId"); } }
        public string ContactName { get { return FindDictionary("ContactName"); } }
        public string ContactNameToolTip { get { return FindDictionary("ContactNameToolTip"); } }
        public string ContactPhoto { get { return FindDictionary("ContactPhoto"); } }
        public string ContactPhotoToolTip { get { return FindDictionary("ContactPhotoToolTip"); } }

        public string ContactPhotoSelect { get { return FindDictionary("ContactPhotoSelect"); } }
        public string ContactPhotoSelectToolTip { get { return FindDictionary("ContactPhotoSelectToolTip"); } }

        public string ContactEmail { get { return FindDictionary("ContactEmail"); } }
        public string ContactEmailToolTip { get { return FindDictionary("ContactEmailToolTip"); } }
        public string ContactList { get { return FindDictionary("ContactList"); } }

        public string ContactExitToolTip { get { return FindDictionary("ContactExitToolTip"); } }

        public string ContactAddToolTip { get { return FindDictionary("ContactAddToolTip"); } }
        public string ContactDeleteToolTip { get { return FindDictionary("ContactDeleteToolTip"); } }
        /// <summary>
        /// A text is fixed once Load has read the table. The table is a resource built into the
        /// application and is read only when the language changes, so its rows cannot be edited
        /// while the program runs.
        /// </summary>
        public string WarningContactDelete { get { return FindDictionary("WarningContactDelete"); } }

        //Quiz
        public string QuizUITitle { get { return FindDictionary("QuizUITitle"); } }
        /// <summary>
        /// The getter cannot tell a key that has no row from a row whose text column is empty. A
        /// row with the columns QuizTabList, en and nothing after the second tab still has three
        /// columns and stores an empty text. Both cases give an empty string, but only the absent
        /// key is logged.
        /// </summary>
        public string QuizTabList { get { return FindDictionary("QuizTabList"); } }
        public string QuizTab { get { return FindDictionary("QuizTab"); } }
        public string QuizId { get { return FindDictionary("QuizId"); } }
        public string QuizTitle { get { return FindDictionary("QuizTitle"); } }
        public string QuizTitleToolTip { get { return FindDictionary("QuizTitleToolTip"); } }

        public string QuizCategory { get { return FindDictionary("QuizCategory"); } }
        public string QuizCategoryToolTip { get { return FindDictionary("QuizCategoryToolTip"); } }
        public string QuizMedia { get { return FindDictionary("QuizMedia"); } }
        public string QuizMediaToolTip { get { return FindDictionary("QuizMediaToolTip"); } }

        public string QuizMediaCreateToolTip { get { return FindDictionary("QuizMediaCreateToolTip"); } }
        /// <summary>
        /// QuizIcon and QuizIconSelect are distinct keys. A row for one does not serve the other,
        /// even though one name begins with the other.
        /// </summary>
        public string QuizIcon { get { return FindDictionary("QuizIcon"); } }
        public string QuizIconToolTip { get { return FindDictionary("QuizIconToolTip"); } }
        public string QuizDescription { get { return FindDictionary("QuizDescription"); } }
        public string QuizDescriptionToolTip { get { return FindDictionary("QuizDescriptionToolTip"); } }
        public string QuizAuthor { get { return FindDictionary("QuizAuthor"); } }
        public string QuizAuthorToolTip { get { return FindDictionary("QuizAuthorToolTip"); } }

        public string QuizIconSelect { get { return FindDictionary("QuizIconSelect"); } }
        public string QuizIconSelectToolTip { get { return FindDictionary("QuizIconSelectToolTip"); } }
        public string QuizQuestionsTab { get { return FindDictionary("QuizQuestionsTab"); } }
        public string QuizQuestionTab { get { return FindDictionary("QuizQuestionTab"); } }
        public string QuizQuestion { get { return FindDictionary("QuizQuestion"); } }
        public string QuizQuestionToolTip { get { return FindDictionary("QuizQuestionToolTip"); } }

        public string QuizQuestionImage { get { return FindDictionary("QuizQuestionImage"); } }
        public string QuizQuestionImageToolTip { get { return FindDictionary("QuizQuestionImageToolTip"); } }
        public string QuizAnswer1 { get { return FindDictionary("QuizAnswer1"); } }
        public string QuizAnswer1ToolTip { get { return FindDictionary("QuizAnswer1ToolTip"); } }

        public string QuizAnswer2 { get { return FindDictionary("QuizAnswer2"); } }
        /// <summary>
        /// The key is the whole combined string, exactly as the property name stands. The table
        /// needs a row with that full key, and a row keyed only QuizAnswer1 or only QuizAnswer2
        /// does not serve this getter.
        /// </summary>
        public string QuizAnswer2QuizAnswer1 { get { return FindDictionary("QuizAnswer2QuizAnswer1"); } }
        public string QuizAnswer3 { get { return FindDictionary("QuizAnswer3"); } }
        public string QuizAnswer3QuizAnswer1 { get { return FindDictionary("QuizAnswer3QuizAnswer1"); } }
        public string QuizAnswer4 { get { return FindDictionary("QuizAnswer4"); } }
        public string QuizAnswer4QuizAnswer1 { get { return FindDictionary("QuizAnswer4QuizAnswer1"); } }

        public string QuizCorrectAnswer { get { return FindDictionary("QuizCorrectAnswer"); } }
        public string QuizCorrectAnswerToolTip { get { return FindDictionary("QuizCorrectAnswerToolTip"); } }
        public string QuizAddQuestion { get { return FindDictionary("QuizAddQuestion"); } }
        public string QuizCopyQuestion { get { return FindDictionary("QuizCopyQuestion"); } }
        public string QuizDeleteQuestion { get { return FindDictionary("QuizDeleteQuestion"); } }
        public string WarningQuizQuestionDelete { get { return FindDictionary("WarningQuizQuestionDelete"); } }
        public string QuizExitToolTip { get { return FindDictionary("QuizExitToolTip"); } }
        public string QuizAddToolTip { get { return FindDictionary("QuizAddToolTip"); } }
        public string QuizCopyToolTip { get { return FindDictionary("QuizCopyToolTip"); } }
        public string QuizDeleteToolTip { get { return FindDictionary("QuizDeleteToolTip"); } }
        public string WarningQuizDelete { get { return FindDictionary("WarningQuizDelete"); } }

        //cells
        public string Cell { get { return FindDictionary("Cell"); } }
        /// <summary>
        /// The cell type texts are display strings that change with the loaded language. A value
        /// read here equals a copy stored earlier only while the same language is still loaded.
        /// </summary>
        public string CellTypeButton { get { return FindDictionary("CellTypeButton"); } }
        public string CellTypeCalendar { get { return FindDictionary("CellTypeCalendar"); } }
        public string CellTypeClearAll { get { return FindDictionary("CellTypeClearAll"); } }
        public string CellTypeClearLast { get { return FindDictionary("CellTypeClearLast"); } }
        public string CellTypeClearPattern { get { return FindDictionary("CellTypeClearPattern"); } }
        public string CellTypeClock { get { return FindDictionary("CellTypeClock"); } }
        /// <summary>
        /// The key contains the word Empty, but the result is the table text for that key. An empty
        /// string comes back only when the row is absent, its text column is blank, or no language
        /// has been loaded.
        /// </summary>
        public string CellTypeEmpty { get { return FindDictionary("CellTypeEmpty"); } }
        public string CellTypeExit { get { return FindDictionary("CellTypeExit"); } }
        public string CellTypeEyeTracker { get { return FindDictionary("CellTypeEyeTracker"); } }
        public string CellTypeFolder { get { return FindDictionary("CellTypeFolder"); } }
        public string CellTypeHome { get { return FindDictionary("CellTypeHome"); } }
        public string CellTypeHScrollViewer { get { return FindDictionary("CellTypeHScrollViewer"); } }
        public string CellTypeHtmlViewer { get { return FindDictionary("CellTypeHtmlViewer"); } }
        /// <summary>
        /// Capital letters inside the key count. A row keyed CellTypePdfViewer would not serve this
        /// getter, which asks for CellTypePDFViewer.
        /// </summary>
        public string CellTypePDFViewer { get { return FindDictionary("CellTypePDFViewer"); } }
        public string CellTypeIcon { get { return FindDictionary("CellTypeIcon"); } }
        public string CellTypeStandardKey { get { return FindDictionary("CellTypeStandardKey"); } }
        public string CellTypeKey { get { return FindDictionary("CellTypeKey"); } }
        public string CellTypeKeyboard { get { return FindDictionary("CellTypeKeyboard"); } }
        public string CellTypeContact { get { return FindDictionary("CellTypeContact"); } }
        public string CellTypeNoteExplorer { get { return FindDictionary("CellTypeNoteExplorer"); } }
        public string CellTypeNoteViewer { get { return FindDictionary("CellTypeNoteViewer"); } }
        public string CellTypeNoteAction { get { return FindDictionary("CellTypeNoteAction"); } }
        public string CellTypeMyEmails { get { return FindDictionary("CellTypeMyEmails"); } }
        public string CellTypeMailViewer { get { return FindDictionary("CellTypeMailViewer"); } }
        public string CellTypeMailAction { get { return FindDictionary("CellTypeMailAction"); } }
        public string CellTypeMailToViewer { get { return FindDictionary("CellTypeMailToViewer"); } }
        public string CellTypeMapViewer { get { return FindDictionary("CellTypeMapViewer"); } }
        public string CellTypePattern { get { return FindDictionary("CellTypePattern"); } }
        public string CellTypePicture { get { return FindDictionary("CellTypePicture"); } }
        public string CellTypePictureViewer { get { return FindDictionary("CellTypePictureViewer"); } }
        public string CellTypeReturn { get { return FindDictionary("CellTypeReturn"); } }
        public string CellTypeSentence { get { return FindDictionary("CellTypeSentence"); } }
        public string CellTypeSwitch { get { return FindDictionary("CellTypeSwitch"); } }
        public string CellTypeText { get { return FindDictionary("CellTypeText"); } }

        public string CellTypeTip { get { return FindDictionary("CellTypeTip"); } }
        public string CellTypeVideoViewer { get { return FindDictionary("CellTypeVideoViewer"); } }
        public string CellTypeMusicPlayer { get { return FindDictionary("CellTypeMusicPlayer"); } }
        public string CellTypeVScrollViewer { get { return FindDictionary("CellTypeVScrollViewer"); } }
        public string CellTypeWriterViewer { get { return FindDictionary("CellTypeWriterViewer"); } }
        public string CellTypeFileExplorer { get { return FindDictionary("CellTypeFileExplorer"); } }
        public string CellTypeYouTube { get { return FindDictionary("CellTypeYouTube"); } }
        public string CellTypeZoomViewer { get { return FindDictionary("CellTypeZoomViewer"); } }
        public string CellTypeQuizExplorer { get { return FindDictionary("CellTypeQuizExplorer"); } }
        public string CellTypeQuiz { get { return FindDictionary("CellTypeQuiz"); } }
        public string CellTypeQuizQuestion { get { return FindDictionary("CellTypeQuizQuestion"); } }
        public string CellTypeQuizImage { get { return FindDictionary("CellTypeQuizImage"); } }
        public string CellTypeQuizScore { get { return FindDictionary("CellTypeQuizScore"); } }
        public string CellTypeQuizAnswer { get { return FindDictionary("CellTypeQuizAnswer"); } }
        public string CellTypeQuizNext { get { return FindDictionary("CellTypeQuizNext"); } }

        //actions        
        public string ActionAmazon { get { return FindDictionary("ActionAmazon"); } }
        /// <summary>
        /// Only the third column of a matching row reaches this getter. Any columns the table adds
        /// after the text are dropped at load time and never returned.
        /// </summary>
        public string ActionBackspace { get { return FindDictionary("ActionBackspace"); } }
        public string ActionBrowserBack { get { return FindDictionary("ActionBrowserBack"); } }
        public string ActionChangeLanguage { get { return FindDictionary("ActionChangeLanguage"); } }
        public string ActionClearAll { get { return FindDictionary("ActionClearAll"); } }
        public string ActionClearButLast { get { return FindDictionary("ActionClearButLast"); } }
        public string ActionGoogleSearch { get { return FindDictionary("ActionGoogleSearch"); } }
        public string ActionHtmlClickScroll { get { return FindDictionary("ActionHtmlClickScroll"); } }
        public string ActionMailTo { get { return FindDictionary("ActionMailTo"); } }
        public string ActionMapChangeType { get { return FindDictionary("ActionMapChangeType"); } }
        public string ActionMapCurrentLocation { get { return FindDictionary("ActionMapCurrentLocation"); } }
        public string ActionMapLocationTextWriter { get { return FindDictionary("ActionMapLocationTextWriter"); } }
        public string ActionMapSetLocation { get { return FindDictionary("ActionMapSetLocation"); } }
        public string ActionMidiInstr { get { return FindDictionary("ActionMidiInstr"); } }
        public string ActionMidiNote { get { return FindDictionary("ActionMidiNote"); } }
        /// <summary>
        /// Returns table text like its neighbours; the key's name does not make the result null.
        /// The getter returns a string in every case.
        /// </summary>
        public string ActionNull { get { return FindDictionary("ActionNull"); } }
        public string ActionMailSend { get { return FindDictionary("ActionMailSend"); } }
        public string ActionMailNew { get { return FindDictionary("ActionMailNew"); } }
        public string ActionMailShare { get { return FindDictionary("ActionMailShare"); } }
        public string ActionMailReply { get { return FindDictionary("ActionMailReply"); } }
        public string ActionMailReplyAll { get { return FindDictionary("ActionMailReplyAll"); } }
        public string ActionMailTransfer { get { return FindDictionary("ActionMailTransfer"); } }
        public string ActionMailAddContact { get { return FindDictionary("ActionMailAddContact"); } }
        public string ActionMailAddTo { get { return FindDictionary("ActionMailAddTo"); } }
        public string ActionMailAddCC { get { return FindDictionary("ActionMailAddCC"); } }
        /// <summary>
        /// Laid out without the spaces used elsewhere, but it is the same single lookup, with the
        /// key ActionSendMail.
        /// </summary>
        public string ActionSendMail {get{ return FindDictionary("ActionSendMail");}}
        public string ActionSendReply {get{return FindDictionary("ActionSendReply");}}
        public string ActionSendTransfer { get{ return FindDictionary("ActionSendTransfer"); }}

        public string ActionNoteNew { get { return FindDictionary("ActionNoteNew"); } }
        public string ActionNoteDelete { get { return FindDictionary("ActionNoteDelete"); } }
        public string ActionNoteSave { get { return FindDictionary("ActionNoteSave"); } }
        public string ActionNoteExit { get { return FindDictionary("ActionNoteExit"); } }
        public string ActionNoteAddDate { get { return FindDictionary("ActionNoteAddDate"); } }
        public string ActionNewLine { get { return FindDictionary("ActionNewLine"); } }
        public string ActionSetFile { get { return FindDictionary("ActionSetFile"); } }
        public string ActionSetMediaDir { get { return FindDictionary("ActionSetMediaDir"); } }
        public string ActionSetURL { get { return FindDictionary("ActionSetURL"); } }
        public string ActionWikipedia { get { return FindDictionary("ActionWikipedia"); } }
        public string ActionEvaluate { get { return FindDictionary("ActionEvaluate"); } }

        public string ActionYouTubePause { get { return FindDictionary("ActionYouTubePause"); } }

        public string ActionZoomLess { get { return FindDictionary("ActionZoomLess"); } }
        public string ActionZoomMore { get { return FindDictionary("ActionZoomMore"); } }

        public string ActionFirst { get { return FindDictionary("ActionFirst"); } }
        public string ActionPrevious { get { return FindDictionary("ActionPrevious"); } }
        public string ActionNext { get { return FindDictionary("ActionNext"); } }
        public string ActionLast { get { return FindDictionary("ActionLast"); } }

        public string ActionSetQuiz { get { return FindDictionary("ActionSetQuiz"); } }

        public string ActionSetSpeedFlipAlbum { get { return FindDictionary("ActionSetSpeedFlipAlbum"); } }
        public string ActionSetSpeedQuiz { get { return FindDictionary("ActionSetSpeedQuiz"); } }
        public string ActionSerialSend { get { return FindDictionary("ActionSerialSend"); } }
        public string ActionOpenText { get { return FindDictionary("ActionOpenText"); } }
        public string ActionRunExe { get { return FindDictionary("ActionRunExe"); } }

        //grid & cell editor
        public string CellAction { get { return FindDictionary("CellAction"); } }
        /// <summary>
        /// Label and tooltip texts come from separate keys with different prefixes. A table that
        /// has CellAction but lacks ToolTipGridEditorCellAction shows the label with an empty
        /// tooltip and writes an error to the log.
        /// </summary>
        public string ToolTipGridEditorCellAction { get { return FindDictionary("ToolTipGridEditorCellAction"); } }
        public string CellActionValue { get { return FindDictionary("CellActionValue"); } }
        public string ToolTipGridEditorCellActionValue { get { return FindDictionary("ToolTipGridEditorCellActionValue"); } }
        public string ToolTipGridEditorCellAdd { get { return FindDictionary("ToolTipGridEditorCellAdd"); } }
        public string CellCallGrid { get { return FindDictionary("CellCallGrid"); } }
        public string ToolTipGridEditorCellCallGrid { get { return FindDictionary("ToolTipGridEditorCellCallGrid"); } }
        public string CellColumn { get { return FindDictionary("CellColumn"); } }
        public string ToolTipGridEditorCellColumn { get { return FindDictionary("ToolTipGridEditorCellColumn"); } }
        public string CellColumns { get { return FindDictionary("CellColumns"); } }
        public string ToolTipGridEditorCellColumns { get { return FindDictionary("ToolTipGridEditorCellColumns"); } }
        public string ToolTipGridEditorCellCopy { get { return FindDictionary("ToolTipGridEditorCellCopy"); } }
        public string ToolTipGridEditorCellDelete { get { return FindDictionary("ToolTipGridEditorCellDelete"); } }
        public string CellFrame { get { return FindDictionary("CellFrame"); } }
        public string ToolTipGridEditorCellFrame { get { return FindDictionary("ToolTipGridEditorCellFrame"); } }
        public string CellIcon { get { return FindDictionary("CellIcon"); } }
        public string ToolTipGridEditorCellIcon { get { return FindDictionary("ToolTipGridEditorCellIcon"); } }
        public string ToolTipGridEditorCellIconAdd { get { return FindDictionary("ToolTipGridEditorCellIconAdd"); } }
        public string CellShortcut { get { return FindDictionary("CellShortcut"); } }
        public string ToolTipGridEditorCellShortcut{ get { return FindDictionary("ToolTipGridEditorCellShortcut"); } }
        public string CellInstant { get { return FindDictionary("CellInstant"); } }
        public string ToolTipGridEditorCellInstant { get { return FindDictionary("ToolTipGridEditorCellInstant"); } }
        public string CellLine { get { return FindDictionary("CellLine"); } }
        public string ToolTipGridEditorCellLine { get { return FindDictionary("ToolTipGridEditorCellLine"); } }
        public string CellLines { get { return FindDictionary("CellLines"); } }
        public string ToolTipGridEditorCellLines { get { return FindDictionary("ToolTipGridEditorCellLines"); } }
        public string CellNoGaze { get { return FindDictionary("CellNoGaze"); } }
        public string ToolTipGridEditorCellNoGaze { get { return FindDictionary("ToolTipGridEditorCellNoGaze"); } }
        public string CellPosition { get { return FindDictionary("CellPosition"); } }
        public string CellReturn { get { return FindDictionary("CellReturn"); } }
        public string ToolTipGridEditorCellReturn { get { return FindDictionary("ToolTipGridEditorCellReturn"); } }
        public string CellSize { get { return FindDictionary("CellSize"); } }
        public string CellSpeak { get { return FindDictionary("CellSpeak"); } }
        public string ToolTipGridEditorCellSpeak { get { return FindDictionary("ToolTipGridEditorCellSpeak"); } }
        public string CellText { get { return FindDictionary("CellText"); } }
        public string ToolTipGridEditorCellText { get { return FindDictionary("ToolTipGridEditorCellText"); } }
        public string CellType { get { return FindDictionary("CellType"); } }
        public string ToolTipGridEditorCellType { get { return FindDictionary("ToolTipGridEditorCellType"); } }

        public string DefaultFrame { get { return FindDictionary("DefaultFrame"); } }
        public string DefaultLanguage { get { return FindDictionary("DefaultLanguage"); } }

        /// <summary>
        /// The value is table text for the current language. It can differ between languages and is
        /// an empty string before the first load. Nothing here checks it against the file system.
        /// </summary>
        public string DefaultPath { get { return FindDictionary("DefaultPath"); } }
        public string ToolTipGridEditorExit { get { return FindDictionary("ToolTipGridEditorExit"); } }
        public string Grid { get { return FindDictionary("Grid"); } }
        public string GridWarningMessage { get { return FindDictionary("GridWarningMessage"); } }

        public string GridModeAutomatic { get { return FindDictionary("GridModeAutomatic"); } }
        public string GridModeFixedAuto { get { return FindDictionary("GridModeFixedAuto"); } }
        public string GridModeFixedManual { get { return FindDictionary("GridModeFixedManual"); } }

        public string ToolTipGridEditorGridAdd {get {return FindDictionary("ToolTipGridEditorGridAdd");}}
        public string ToolTipGridEditorGridBox { get { return FindDictionary("ToolTipGridEditorGridBox"); } }
        public string GridColumns { get { return FindDictionary("GridColumns"); } }
        public string ToolTipGridEditorGridColumns { get { return FindDictionary("ToolTipGridEditorGridColumns"); } }
        public string GridComment { get { return FindDictionary("GridComment"); } }
        public string ToolTipGridEditorGridComment { get { return FindDictionary("ToolTipGridEditorGridComment"); } }
        public string ToolTipGridEditorGridCopy { get { return FindDictionary("ToolTipGridEditorGridCopy"); } }
        public string ToolTipGridEditorGridDelete { get { return FindDictionary("ToolTipGridEditorGridDelete"); } }
        public string GridId { get { return FindDictionary("GridId"); } }
        public string ToolTipGridEditorGridId { get { return FindDictionary("ToolTipGridEditorGridId"); } }

        public string GridLanguage { get { return FindDictionary("GridLanguage"); } }
        public string ToolTipGridEditorGridLanguage { get { return FindDictionary("ToolTipGridEditorGridLanguage"); } }
        public string GridLines { get { return FindDictionary("GridLines"); } }
        public string ToolTipGridEditorGridLines { get { return FindDictionary("ToolTipGridEditorGridLines"); } }
        public string GridMode { get { return FindDictionary("GridMode"); } }
        public string ToolTipGridEditorGridMode { get { return FindDictionary("ToolTipGridEditorGridMode"); } }

        /// <summary>
        /// Each read is fresh. Text already copied from this property into another object keeps the
        /// language it was read in, because Load tells only PropertyChanged subscribers to read
        /// again.
        /// </summary>
        public string NewGridName { get { return FindDictionary("NewGridName"); } }
        public string GridName { get { return FindDictionary("GridName"); } }
        public string ToolTipGridEditorGridName { get { return FindDictionary("ToolTipGridEditorGridName"); } }
        public string GridType { get { return FindDictionary("GridType"); } }
        public string ToolTipGridEditorGridType { get { return FindDictionary("ToolTipGridEditorGridType"); } }
        /// <summary>
        /// These return text only. Nothing in this class holds or converts the grid type values the
        /// texts describe.
        /// </summary>
        public string GridTypeGlobal { get { return FindDictionary("GridTypeGlobal"); } }
        public string GridTypeSystem { get { return FindDictionary("GridTypeSystem"); } }
        public string GridTypeUser { get { return FindDictionary("GridTypeUser"); } }
        public string GridOverrideComment { get { return FindDictionary("GridOverrideComment"); } }
        public string GridPath { get { return FindDictionary("GridPath"); } }
        public string ToolTipGridEditorGridPath { get { return FindDictionary("ToolTipGridEditorGridPath"); } }
        public string ToolTipGridEditorGridPathCreate { get { return FindDictionary("ToolTipGridEditorGridPathCreate"); } }
        public string GridPathCreateTitle { get { return FindDictionary("GridPathCreateTitle"); } }
        public string GridPathCreate { get { return FindDictionary("GridPathCreate"); } }
        public string GridPathCreateToolTip { get { return FindDictionary("GridPathCreateToolTip"); } }
        public string GridPathCreateConfirm { get { return FindDictionary("GridPathCreateConfirm"); } }
        public string GridPathCreateCancel { get { return FindDictionary("GridPathCreateCancel"); } }
        public string GridPathCreateOk { get { return FindDictionary("GridPathCreateOk"); } }
        public string GridPathCreateExists { get { return FindDictionary("GridPathCreateExists"); } }
        public string GridPathCreateError { get { return FindDictionary("GridPathCreateError"); } }

        public string GridBox { get { return FindDictionary("GridBox"); } }
        public string GridOverride { get { return FindDictionary("GridOverride"); } }
        public string ToolTipGridOverride { get { return FindDictionary("ToolTipGridOverride"); } }
        public string GridSize { get { return FindDictionary("GridSize"); } }
        public string GridKeyboard { get { return FindDictionary("GridKeyboard"); } }
        public string ToolTipGridEditorGridKeyboard { get { return FindDictionary("ToolTipGridEditorGridKeyboard"); } }
        public string GridStartUp { get { return FindDictionary("GridStartUp"); } }
        public string ToolTipGridEditorGridStartUp { get { return FindDictionary("ToolTipGridEditorGridStartUp"); } }
        public string ToolTipGridEditorLanguage { get { return FindDictionary("ToolTipGridEditorLanguage"); } }
        public string WarningCellDelete { get { return FindDictionary("WarningCellDelete"); } }
        public string WarningGridDelete { get { return FindDictionary("WarningGridDelete"); } }

        //Keyboard & cell types
        public string CellBox { get { return FindDictionary("CellBox"); } }
        public string CellClearAllText { get { return FindDictionary("CellClearAllText"); } }
        public string CellClearFilterText { get { return FindDictionary("CellClearFilterText"); } }
        public string CellClearLastText { get { return FindDictionary("CellClearLastText"); } }
        public string CellExitText { get { return FindDictionary("CellExitText"); } }
        public string CellHomeText { get { return FindDictionary("CellHomeText"); } }
        public string CellKeyboardText { get { return FindDictionary("CellKeyboardText"); } }
        public string CellReturnText { get { return FindDictionary("CellReturnText"); } }
        public string CellMyEmailsText {get{ return FindDictionary("CellMyEmailsText");}}
        public string CellMyEmailsUnreadText{get { return FindDictionary("CellMyEmailsUnreadText"); }}
        public string CellMyEmailsNew { get { return FindDictionary("CellMyEmailsNew"); } }
        public string CellMyEmailsNewMessage { get { return FindDictionary("CellMyEmailsNewMessage"); } }

        public string MessageTrackerTooFar { get { return FindDictionary("MessageTrackerTooFar"); } }
        public string MessageTrackerTooNear { get { return FindDictionary("MessageTrackerTooNear"); } }

       
        public string TrackingEyeLeft { get { return FindDictionary("TrackingEyeLeft"); } }
        public string TrackingEyeRight { get { return FindDictionary("TrackingEyeRight"); } }
        public string TrackingEyeBoth { get { return FindDictionary("TrackingEyeBoth"); } }
        public string TrackingEyeNo { get { return FindDictionary("TrackingEyeNo"); } }

        //MyEmail
        public string MailLabelDate { get { return FindDictionary("MailLabelDate"); } }
        public string MailLabelFrom { get { return FindDictionary("MailLabelFrom"); } }
        public string MailLabelSubject { get { return FindDictionary("MailLabelSubject"); } }
        public string MailLabelTo { get { return FindDictionary("MailLabelTo"); } }
        public string MailLabelCC { get { return FindDictionary("MailLabelCC"); } }
        public string ErrorMailServer { get { return FindDictionary("ErrorMailServer"); } }
        public string MsgMailSending { get { return FindDictionary("MsgMailSending"); } }
        public string MsgMailSent { get { return FindDictionary("MsgMailSent"); } }
        public string MsgMailSendError { get { return FindDictionary("MsgMailSendError"); } }

        //Contact
        public string MsgContactExists { get { return FindDictionary("MsgContactExists"); } }
        public string MsgContactCreated { get { return FindDictionary("MsgContactCreated"); } }

        //Quiz
        public string QuizGoodAnswer { get { return FindDictionary("QuizGoodAnswer"); } }
        public string QuizBadAnswer { get { return FindDictionary("QuizBadAnswer"); } }
        public string QuizTheAnswer { get { return FindDictionary("QuizTheAnswer"); } }
        public string QuizCompleted { get { return FindDictionary("QuizCompleted"); } }

        //navigator
        public string MessageEscape { get { return FindDictionary("MessageEscape"); } }
        public string MessageLoading { get { return FindDictionary("MessageLoading"); } }

        //Home
        public string ButtonCalibration { get { return FindDictionary("ButtonCalibration"); } }
        public string ButtonExit { get { return FindDictionary("ButtonExit"); } }
        public string ToolTipButtonExit { get { return FindDictionary("ToolTipButtonExit"); } }
        public string ToolTipButtonGridEditor { get { return FindDictionary("ToolTipButtonGridEditor"); } }
        public string ButtonGridManager { get { return FindDictionary("ButtonGridManager"); } }


        public string ButtonReplay { get { return FindDictionary("ButtonReplay"); } }
        public string ToolTipButtonReplay { get { return FindDictionary("ToolTipButtonReplay"); } }
        public string ButtonSettings { get { return FindDictionary("ButtonSettings"); } }
        public string ToolTipButtonSettings { get { return FindDictionary("ToolTipButtonSettings"); } }
        public string ButtonStart { get { return FindDictionary("ButtonStart"); } }
        public string ToolTipButtonStart { get { return FindDictionary("ToolTipButtonStart"); } }
        public string ButtonTraining { get { return FindDictionary("ButtonTraining"); } }
        public string ToolTipButtonTraining { get { return FindDictionary("ToolTipButtonTraining"); } }
        public string ButtonContact { get { return FindDictionary("ButtonContact"); } }
        public string ToolTipButtonContact { get { return FindDictionary("ToolTipButtonContact"); } }
        public string StartupTitle { get { return FindDictionary("StartupTitle"); } }
        /// <summary>
        /// Returns the row keyed Version for the loaded language. No number is taken from the
        /// assembly, so the shown text is whatever the table holds for that key.
        /// </summary>
        public string Version { get { return FindDictionary("Version"); } }
       
        //loginWindows
        public string ClosingMessage { get { return FindDictionary("ClosingMessage"); } }

        //LoginFolderCreation
        public string ButtonAbort { get { return FindDictionary("ButtonAbort"); } }
        public string ButtonSave { get { return FindDictionary("ButtonSave"); } }
        public string InitialComment { get { return FindDictionary("InitialComment"); } }
        public string InitialSubTitle { get { return FindDictionary("InitialSubTitle"); } }
        public string InitialTitle { get { return FindDictionary("InitialTitle"); } }

        //Replay
        public string ToolTipReplayExit { get { return FindDictionary("ToolTipReplayExit"); } }
        public string ToolTipReplayStart { get { return FindDictionary("ToolTipReplayStart"); } }
        public string ReplayAction { get { return FindDictionary("ReplayAction"); } }
        public string ReplayActionContent { get { return FindDictionary("ReplayActionContent"); } }
        public string ReplayActionDate { get { return FindDictionary("ReplayActionDate"); } }
        public string LogGrid { get { return FindDictionary("LogGrid"); } }
        public string LogKeyboard { get { return FindDictionary("LogKeyboard"); } }
        public string LogSession { get { return FindDictionary("LogSession"); } }
        public string LogWord { get { return FindDictionary("LogWord"); } }
        public string ReplayComments { get { return FindDictionary("ReplayComments"); } }
        public string ReplayLog { get { return FindDictionary("ReplayLog"); } }
        public string ReplaySessionDate { get { return FindDictionary("ReplaySessionDate"); } }
        public string ReplaySessions { get { return FindDictionary("ReplaySessions"); } }
        public string ReplaySettingName { get { return FindDictionary("ReplaySettingName"); } }
        public string ReplaySettings { get { return FindDictionary("ReplaySettings"); } }
        public string ReplaySettingValue { get { return FindDictionary("ReplaySettingValue"); } }
        public string ReplayTitle { get { return FindDictionary("ReplayTitle"); } }
        public string ReplayUserName { get { return FindDictionary("ReplayUserName"); } }

        //Settings
        public string ActivationEffectCursorClock { get { return FindDictionary("ActivationEffectCursorClock"); } }
        public string ActivationEffectCursorGauge { get { return FindDictionary("ActivationEffectCursorGauge"); } }
        public string ActivationEffectCursorOpacity { get { return FindDictionary("ActivationEffectCursorOpacity"); } }
        public string ActivationEffectCursorSize { get { return FindDictionary("ActivationEffectCursorSize"); } }
        public string ActivationEffect { get { return FindDictionary("ActivationEffect"); } }
        public string ToolTipActivationEffect { get { return FindDictionary("ToolTipActivationEffect"); } }
        public string SettingsTabItemGlobal { get { return FindDictionary("SettingsTabItemGlobal"); } }
        public string SettingsTabItemUser { get { return FindDictionary("SettingsTabItemUser"); } }

        //pointer
        public string SettingsTabPointer { get { return FindDictionary("SettingsTabPointer"); } }
        public string ColorBlue { get { return FindDictionary("ColorBlue"); } }
        public string ColorRed { get { return FindDictionary("ColorRed"); } }
        public string ColorYellow { get { return FindDictionary("ColorYellow"); } }
        public string ColorOrange { get { return FindDictionary("ColorOrange"); } }
        public string ColorGreen { get { return FindDictionary("ColorGreen"); } }
        public string ColorWhite { get { return FindDictionary("ColorWhite"); } }
        public string ColorBlack { get { return FindDictionary("ColorBlack"); } }
        public string ColorPointer { get { return FindDictionary("ColorPointer"); } }
        public string ToolTipColorPointer { get { return FindDictionary("ToolTipColorPointer"); } }
        public string ColorProgress { get { return FindDictionary("ColorProgress"); } }
        public string ToolTipColorProgress { get { return FindDictionary("ToolTipColorProgress"); } }
        public string PointerSizeRatio { get { return FindDictionary("PointerSizeRatio"); } }
        public string ToolTipPointerSizeRatio { get { return FindDictionary("ToolTipPointerSizeRatio"); } }
        public string PointerOpacity { get { return FindDictionary("PointerOpacity"); } }
        public string ToolTipPointerOpacity { get { return FindDictionary("ToolTipPointerOpacity"); } }
        public string AutoCalibration { get { return FindDictionary("AutoCalibration"); } }
        public string ToolTipAutoCalibration { get { return FindDictionary("ToolTipAutoCalibration"); } }
        public string AutoCenter { get { return FindDictionary("AutoCenter"); } }
        public string ToolTipAutoCenter { get { return FindDictionary("ToolTipAutoCenter"); } }

        public string ButtonResetDefault { get { return FindDictionary("ButtonResetDefault"); } }
        public string ToolTipButtonCalibration { get { return FindDictionary("ToolTipButtonCalibration"); } }
        public string ToolTipButtonSettingsDefault { get { return FindDictionary("ToolTipButtonSettingsDefault"); } }


        public string CalibrationDeviationX { get { return FindDictionary("CalibrationDeviationX"); } }
        public string ToolTipCalibrationDeviationX { get { return FindDictionary("ToolTipCalibrationDeviationX"); } }
        public string CalibrationDeviationY { get { return FindDictionary("CalibrationDeviationY"); } }
        public string ToolTipCalibrationDeviationY { get { return FindDictionary("ToolTipCalibrationDeviationY"); } }
        public string CalibrationPoints { get { return FindDictionary("CalibrationPoints"); } }
        public string CalibrationPrecision { get { return FindDictionary("CalibrationPrecision"); } }
        public string CalibrationTimingDecrease { get { return FindDictionary("CalibrationTimingDecrease"); } }
        public string ToolTipCalibrationTimingDecrease { get { return FindDictionary("ToolTipCalibrationTimingDecrease"); } }
        public string CalibrationTimingMove { get { return FindDictionary("CalibrationTimingMove"); } }
        public string ToolTipCalibrationTimingMove { get { return FindDictionary("ToolTipCalibrationTimingMove"); } }
        public string ToolTipCalibrationTogglePoints { get { return FindDictionary("ToolTipCalibrationTogglePoints"); } }
        public string ToolTipDefaultLanguage { get { return FindDictionary("ToolTipDefaultLanguage"); } }
        public string MethodAlternatingEyes { get { return FindDictionary("MethodAlternatingEyes"); } }
        public string MethodBothEyes { get { return FindDictionary("MethodBothEyes"); } }
        public string MethodLeftEye { get { return FindDictionary("MethodLeftEye"); } }
        public string MethodRightEye { get { return FindDictionary("MethodRightEye"); } }
        public string AlternatingEyeSpeed { get { return FindDictionary("AlternatingEyeSpeed"); } }
        public string ToolTipAlternatingEyeSpeed { get { return FindDictionary("ToolTipAlternatingEyeSpeed"); } }
        public string SystemITU { get { return FindDictionary("SystemITU"); } }
        public string SystemTET { get { return FindDictionary("SystemTET"); } }
        public string SystemTobii { get { return FindDictionary("SystemTobii"); } }
        public string SystemMyGaze { get { return FindDictionary("SystemMyGaze"); } }
        public string SystemGeneric { get { return FindDictionary("SystemGeneric"); } }
        public string InputModeEyeTrackingClick { get { return FindDictionary("InputModeEyeTrackingClick"); } }
        public string InputModeEyeTracking { get { return FindDictionary("InputModeEyeTracking"); } }
        public string InputModeMouseClick { get { return FindDictionary("InputModeMouseClick"); } }
        public string InputModeMouseDwell { get { return FindDictionary("InputModeMouseDwell"); } }
        public string InputMode { get { return FindDictionary("InputMode"); } }
        public string ToolTipInputMode { get { return FindDictionary("ToolTipInputMode"); } }
        public string InputSelectionMode { get { return FindDictionary("InputSelectionMode"); } }
        public string ToolTipInputSelectionMode { get { return FindDictionary("ToolTipInputSelectionMode"); } }
        public string InputSelectionModeDwell { get { return FindDictionary("InputSelectionModeDwell"); } }
        public string InputSelectionModeClick { get { return FindDictionary("InputSelectionModeClick"); } }
        public string InputSelectionModeBlink { get { return FindDictionary("InputSelectionModeBlink"); } }
        public string InputBeep { get { return FindDictionary("InputBeep"); } }
        public string ToolTipInputBeep { get { return FindDictionary("ToolTipInputBeep"); } }
        public string StorageFolderTab { get { return FindDictionary("StorageFolderTab"); } }
        public string StorageIsShared { get { return FindDictionary("StorageIsShared"); } }
        public string StorageFolder { get { return FindDictionary("StorageFolder"); } }
        public string StorageFolderToolTip { get { return FindDictionary("StorageFolderToolTip"); } }
        public string StorageFolderCreate { get { return FindDictionary("StorageFolderCreate"); } }
        public string StorageFolderCreateToolTip { get { return FindDictionary("StorageFolderCreateToolTip"); } }
        public string StorageFolderCancel { get { return FindDictionary("StorageFolderCancel"); } }
        public string StorageFolderCancelToolTip { get { return FindDictionary("StorageFolderCancelToolTip"); } }
        public string KeyboardGrid { get { return FindDictionary("KeyboardGrid"); } }
        public string KeyboardGridToolTip { get { return FindDictionary("KeyboardGridToolTip"); } }
        public string KeyboardSpeakKeys { get { return FindDictionary("KeyboardSpeakKeys"); } }
        public string KeyboardSpeakKeysToolTip { get { return FindDictionary("KeyboardSpeakKeysToolTip"); } }
        public string KeyboardSpeakAll { get { return FindDictionary("KeyboardSpeakAll"); } }
        public string KeyboardSpeakAllToolTip { get { return FindDictionary("KeyboardSpeakAllToolTip"); } }
        public string KeyboardSpeakSentences { get { return FindDictionary("KeyboardSpeakSentences"); } }
        public string KeyboardSpeakSentencesToolTip { get { return FindDictionary("KeyboardSpeakSentencesToolTip"); } }
        public string KeyboardTips { get { return FindDictionary("KeyboardTips"); } }
        public string KeyboardTipsToolTip { get { return FindDictionary("KeyboardTipsToolTip"); } }
        public string KeyboardTipsLeft { get { return FindDictionary("KeyboardTipsLeft"); } }
        public string KeyboardTipsRight { get { return FindDictionary("KeyboardTipsRight"); } }
        public string ClosedDictionary { get { return FindDictionary("ClosedDictionary"); } }
        public string ClosedDictionaryToolTip { get { return FindDictionary("ClosedDictionaryToolTip"); } }
        public string MyDictionary { get { return FindDictionary("MyDictionary"); } }
        public string MyDictionaryToolTip { get { return FindDictionary("MyDictionaryToolTip"); } }
        public string MyDictionaryText { get { return FindDictionary("MyDictionaryText"); } }
        public string MyDictionaryTextToolTip { get { return FindDictionary("MyDictionaryTextToolTip"); } }
        public string MyDictionarySearch { get { return FindDictionary("MyDictionarySearch"); } }
        public string MyDictionarySearchToolTip { get { return FindDictionary("MyDictionarySearchToolTip"); } }

        

        /// <summary>
        /// Only the table text keyed MailPassword comes back. This class reads and stores no mail
        /// settings.
        /// </summary>
        public string MailPassword { get { return FindDictionary("MailPassword"); } }
        public string ToolTipMailPassword { get { return FindDictionary("ToolTipMailPassword"); } }
        public string MailPort { get { return FindDictionary("MailPort"); } }
        public string ToolTipMailPort { get { return FindDictionary("ToolTipMailPort"); } }
        public string MailPortSmtp { get { return FindDictionary("MailPortSmtp"); } }
        public string ToolTipMailPortSmtp { get { return FindDictionary("ToolTipMailPortSmtp"); } }
        public string MailServerPop { get { return FindDictionary("MailServerPop"); } }
        public string ToolTipMailServerPop { get { return FindDictionary("ToolTipMailServerPop"); } }
        public string MailServerSmtp { get { return FindDictionary("MailServerSmtp"); } }
        public string ToolTipMailServerSmtp { get { return FindDictionary("ToolTipMailServerSmtp"); } }

        public string MailFrequency { get { return FindDictionary("MailFrequency"); } }
        public string ToolTipMailFrequency { get { return FindDictionary("ToolTipMailFrequency"); } }
        public string MailReadMax { get { return FindDictionary("MailReadMax"); } }
        public string ToolTipMailReadMax { get { return FindDictionary("ToolTipMailReadMax"); } }
        public string MailSSL { get { return FindDictionary("MailSSL"); } }
        public string ToolTipMailSSL { get { return FindDictionary("ToolTipMailSSL"); } }
       
        public string MailSSLSmtp { get { return FindDictionary("MailSSLSmtp"); } }
        public string ToolTipMailSSLSmtp { get { return FindDictionary("ToolTipMailSSLSmtp"); } }
        public string MailSubject { get { return FindDictionary("MailSubject"); } }
        public string ToolTipMailSubject { get { return FindDictionary("ToolTipMailSubject"); } }
        public string MailUserAddress { get { return FindDictionary("MailUserAddress");}}
        public string ToolTipMailUserAddress{get{ return FindDictionary("ToolTipMailUserAddress");}}
        public string MailUserAddressName{get { return FindDictionary("MailUserAddressName"); }}
        public string ToolTipMailUserAddressName { get { return FindDictionary("ToolTipMailUserAddressName"); } }
        public string MailUsername { get { return FindDictionary("MailUsername"); } }
        public string ToolTipMailUserName { get { return FindDictionary("ToolTipMailUserName"); } }
        
        public string CheckEmail { get { return FindDictionary("CheckEmail"); } }
        public string CheckEmailToolTip { get { return FindDictionary("CheckEmailToolTip"); } }
        public string CheckEmailOk { get { return FindDictionary("CheckEmailOk"); } }
        public string ErrorCheckEmailServer { get { return FindDictionary("ErrorCheckEmailServer"); } }
        public string ErrorCheckEmailServerSMTP { get { return FindDictionary("ErrorCheckEmailServerSMTP"); } }
        public string ErrorCheckEmailUser { get { return FindDictionary("ErrorCheckEmailUser"); } }
        public string DictionaryClose { get { return FindDictionary("DictionaryClose"); } }
        public string DictionaryCloseToolTip { get { return FindDictionary("DictionaryCloseToolTip"); } }

        //Size
        public string SettingsTabTextRatio { get { return FindDictionary("SettingsTabTextRatio"); } }
        public string SettingsSizeText { get { return FindDictionary("SettingsSizeText"); } }
        public string SettingsSizeTextToolTip { get { return FindDictionary("SettingsSizeTextToolTip"); } }

        public string SettingsSizeKeys { get { return FindDictionary("SettingsSizeKeys"); } }
        public string SettingsSizeKeysToolTip { get { return FindDictionary("SettingsSizeKeysToolTip"); } }
        public string SettingsSizeWriter { get { return FindDictionary("SettingsSizeWriter"); } }
        public string SettingsSizeWriterToolTip { get { return FindDictionary("SettingsSizeWriterToolTip"); } }

        //scrolling speed
        public string ScrollingSpeedHtml { get { return FindDictionary("ScrollingSpeedHtml"); } }
        public string ToolTipScrollingSpeedHtml { get { return FindDictionary("ToolTipScrollingSpeedHtml"); } }
        public string ScrollingSpeedMaps { get { return FindDictionary("ScrollingSpeedMaps"); } }
        public string ToolTipScrollingSpeedMaps { get { return FindDictionary("ToolTipScrollingSpeedMaps"); } }
        public string ScrollingSpeedVertical { get { return FindDictionary("ScrollingSpeedVertical"); } }
        public string ToolTipScrollingSpeedVertical { get { return FindDictionary("ToolTipScrollingSpeedVertical"); } }
        public string ScrollingSpeedHorizontal { get { return FindDictionary("ScrollingSpeedHorizontal"); } }
        public string ToolTipScrollingSpeedHorizontal { get { return FindDictionary("ToolTipScrollingSpeedHorizontal"); } }
        public string ScrollingSpeedZoom { get { return FindDictionary("ScrollingSpeedZoom"); } }
        public string ToolTipScrollingSpeedZoom { get { return FindDictionary("ToolTipScrollingSpeedZoom"); } }
        public string ToolTipSettingsAdd { get { return FindDictionary("ToolTipSettingsAdd"); } }
        public string SettingsAutoUpdate { get { return FindDictionary("SettingsAutoUpdate"); } }
        public string ToolTipSettingsAutoUpdate { get { return FindDictionary("ToolTipSettingsAutoUpdate"); } }
        public string BlinkingSpeedMin { get { return FindDictionary("BlinkingSpeedMin"); } }
        public string ToolTipBlinkingSpeedMin { get { return FindDictionary("ToolTipBlinkingSpeedMin"); } }
        public string BlinkingSpeedMax { get { return FindDictionary("BlinkingSpeedMax"); } }
        public string ToolTipBlinkingSpeedMax { get { return FindDictionary("ToolTipBlinkingSpeedMax"); } }
        public string TrackingSmoothing { get { return FindDictionary("TrackingSmoothing"); } }
        public string ToolTipTrackingSmoothing { get { return FindDictionary("ToolTipTrackingSmoothing"); } }

        public string SettingsTabQuiz { get { return FindDictionary("SettingsTabQuiz"); } }
        public string SettingsQuizSpeed { get { return FindDictionary("SettingsQuizSpeed"); } }
        public string SettingsQuizSpeedToolTip { get { return FindDictionary("SettingsQuizSpeedToolTip"); } }
        public string SettingsQuizRandom { get { return FindDictionary("SettingsQuizRandom"); } }
        public string SettingsQuizRandomToolTip { get { return FindDictionary("SettingsQuizRandomToolTip"); } }
        public string SettingsQuizNumber { get { return FindDictionary("SettingsQuizNumber"); } }
        public string SettingsQuizNumberToolTip { get { return FindDictionary("SettingsQuizNumberToolTip"); } }

        /// <summary>
        /// Keys are not checked against the table when the program starts. A key without a row
        /// shows up only when its getter is first read after a load, and then only as an error line
        /// in the log.
        /// </summary>
        public string ToolTipSettingsButtonCancel { get { return FindDictionary("ToolTipSettingsButtonCancel"); } }
        public string ToolTipSettingsButtonDefault { get { return FindDictionary("ToolTipSettingsButtonDefault"); } }
        public string ToolTipSettingsButtonSave { get { return FindDictionary("ToolTipSettingsButtonSave"); } }
        public string ToolTipSettingsDelete { get { return FindDictionary("ToolTipSettingsDelete"); } }
        public string ToolTipSettingsExit { get { return FindDictionary("ToolTipSettingsExit"); } }
        public string SettingsKeyboard { get { return FindDictionary("SettingsKeyboard"); } }
        public string SettingsLanguage { get { return FindDictionary("SettingsLanguage"); } }
        public string ToolTipSettingsLanguage { get { return FindDictionary("ToolTipSettingsLanguage"); } }
        public string ToolTipSettingsMoveDown { get { return FindDictionary("ToolTipSettingsMoveDown"); } }
        public string ToolTipSettingsMoveUp { get { return FindDictionary("ToolTipSettingsMoveUp"); } }
        public string ToolTipSettingsReset { get { return FindDictionary("ToolTipSettingsReset"); } }
        public string SettingsSpeedFlipAlbum { get { return FindDictionary("SettingsSpeedFlipAlbum"); } }
        public string ToolTipSettingsSpeedFlipAlbum { get { return FindDictionary("ToolTipSettingsSpeedFlipAlbum"); } }
        public string SettingsSpeedQuiz { get { return FindDictionary("SettingsSpeedQuiz"); } }
        public string ToolTipSettingsSpeedQuiz { get { return FindDictionary("ToolTipSettingsSpeedQuiz"); } }
        public string SettingsSystemVoice { get { return FindDictionary("SettingsSystemVoice"); } }
        public string ToolTipSettingsSystemVoice { get { return FindDictionary("ToolTipSettingsSystemVoice"); } }
        public string SettingsTabCalibration { get { return FindDictionary("SettingsTabCalibration"); } }
        public string SettingsTabKeyboard { get { return FindDictionary("SettingsTabKeyboard"); } }
        public string SettingsTabEmail { get { return FindDictionary("SettingsTabEmail"); } }
        public string SettingsTabEyeTracking { get { return FindDictionary("SettingsTabEyeTracking"); } }
        public string SettingsTabGeneral { get { return FindDictionary("SettingsTabGeneral"); } }
        public string SettingsTabGlobal { get { return FindDictionary("SettingsTabGlobal"); } }
        public string SettingsTabCursor { get { return FindDictionary("SettingsTabCursor"); } }
        public string SettingsTabScrollingSpeed { get { return FindDictionary("SettingsTabScrollingSpeed"); } }
        public string SettingsTheme { get { return FindDictionary("SettingsTheme"); } }
        public string ToolTipSettingsTheme { get { return FindDictionary("ToolTipSettingsTheme"); } }
        public string SettingsVoice { get { return FindDictionary("SettingsVoice"); } }
        public string ToolTipSettingsVoice { get { return FindDictionary("ToolTipSettingsVoice"); } }
        public string StartupGrid { get { return FindDictionary("StartupGrid"); } }
        public string StartUpGridsOnly { get { return FindDictionary("StartUpGridsOnly"); } }
        public string ToolTipStartUpGridsOnly { get { return FindDictionary("ToolTipStartUpGridsOnly"); } }
        public string StartGridAutomatic { get { return FindDictionary("StartGridAutomatic"); } }
        public string StartGridAutomaticToolTip { get { return FindDictionary("StartGridAutomaticToolTip"); } }
        public string TimingClick { get { return FindDictionary("TimingClick"); } }
        public string ToolTipTimingClick { get { return FindDictionary("ToolTipTimingClick"); } }
        public string TimingInactivate { get { return FindDictionary("TimingInactivate"); } }
        public string TimingLost { get { return FindDictionary("TimingLost"); } }
        public string ToolTipTimingLost { get { return FindDictionary("ToolTipTimingLost"); } }
        public string TimingStart { get { return FindDictionary("TimingStart"); } }
        public string ToolTipTimingStart { get { return FindDictionary("ToolTipTimingStart"); } }
        public string TimingWait { get { return FindDictionary("TimingWait"); } }
        public string ToolTipTimingWait { get { return FindDictionary("ToolTipTimingWait"); } }
        public string TrackingEyeMethod { get { return FindDictionary("TrackingEyeMethod"); } }
        public string TrackingSystem { get { return FindDictionary("TrackingSystem"); } }
        /// <summary>
        /// Unit texts are returned bare. The getter formats no number and adds no spacing, so
        /// joining a value to its unit is left to whoever reads the property.
        /// </summary>
        public string UnitMilliSeconds { get { return FindDictionary("UnitMilliSeconds"); } }
        public string UnitPixels { get { return FindDictionary("UnitPixels"); } }
        public string UnitRatio { get { return FindDictionary("UnitRatio"); } }
        public string UnitMinutes { get { return FindDictionary("UnitMinutes"); } }
        public string UnitSeconds { get { return FindDictionary("UnitSeconds"); } }

        //User
        public string UserId { get { return FindDictionary("UserId"); } }
        public string UserName { get { return FindDictionary("UserName"); } }
        public string DefaultUserName { get { return FindDictionary("DefaultUserName"); } }
        public string ToolTipUserName { get { return FindDictionary("ToolTipUserName"); } }
        public string WarningUserDelete { get { return FindDictionary("WarningUserDelete"); } }
        public string WarningNoVoice { get { return FindDictionary("WarningNoVoice"); } }

        public string SettingsTitle { get { return FindDictionary("SettingsTitle"); } }

        public string ToolTipTrackingEyeMethod { get { return FindDictionary("ToolTipTrackingEyeMethod"); } }
        public string ToolTipTrackingSystem { get { return FindDictionary("ToolTipTrackingSystem"); } }
       
        //training
        public string ToolTipTrainingExit { get { return FindDictionary("ToolTipTrainingExit"); } }
        /// <summary>
        /// The order of these properties has no effect, because lookups are by key. The order of
        /// rows in the table does not matter either, except that a repeated key stops the load
        /// partway.
        /// </summary>
        public string ToolTipTrainingToggleBubbles { get { return FindDictionary("ToolTipTrainingToggleBubbles"); } }
        public string ToolTipTrainingToggleColors { get { return FindDictionary("ToolTipTrainingToggleColors"); } }
        public string ToolTipTrainingToggleEffect { get {return FindDictionary("ToolTipTrainingToggleEffect"); } }
        public string ToolTipTrainingToggleEye { get { return FindDictionary("ToolTipTrainingToggleEye"); } }

        public string ToolTipTrainingToggleGrid { get { return FindDictionary("ToolTipTrainingToggleGrid"); } }
        public string ToolTipTrainingToggleHeatMap { get {return FindDictionary("ToolTipTrainingToggleHeatMap"); } }

        public string ToolTipTrainingToggleImageSet { get { return FindDictionary("ToolTipTrainingToggleImageSet"); } }
        public string ToolTipTrainingToggleObject { get {return FindDictionary("ToolTipTrainingToggleObject"); } }

        public string ToolTipTrainingToggleVideo { get { return FindDictionary("ToolTipTrainingToggleVideo"); } }

        //UpdateVersion
        public string UpdateVersionTitle  { get { return FindDictionary("UpdateVersionTitle"); } }     
        /// <summary>
        /// The update texts are table labels like the rest. The getter returns no version data.
        /// </summary>
        public string UpdateVersionId { get { return FindDictionary("UpdateVersionId"); } }
        public string UpdateVersionDate { get { return FindDictionary("UpdateVersionDate"); } }
        public string UpdateVersionFile { get { return FindDictionary("UpdateVersionFile"); } }
        public string UpdateVersionComment { get { return FindDictionary("UpdateVersionComment"); } }
        public string UpdateVersionNew { get { return FindDictionary("UpdateVersionNew"); } }
        public string UpdateVersionConfirmInstall { get { return FindDictionary("UpdateVersionConfirmInstall"); } }
        public string UpdateVersionConfirm { get { return FindDictionary("UpdateVersionConfirm"); } }
        /// <summary>
        /// A new text follows the same one-line form: a getter that passes its key to
        /// FindDictionary, plus a row for that key in every language of the table. For a language
        /// without the row, the property reads as an empty string and each read is logged.
        /// </summary>
        public string UpdateVersionCancel { get { return FindDictionary("UpdateVersionCancel"); } }

        //function to extract data in one dictionary per language including many dictionaries
        Dictionary<string, string> Dict = new Dictionary<string, string>();//Dict per language
        /// <summary>
        /// Returns the text for key in the loaded language, or an empty string. The lookup is tried
        /// only when Dict holds an entry. With an empty Dict every key reads as blank
        /// and nothing is logged. That covers the time before the first Load and a load that found
        /// no rows for the language.
        /// </summary>
        private string FindDictionary(string key)
        {
            if (Dict.Count > 0)
            {
                try
                {
                    // The indexer throws KeyNotFoundException when the key is absent. Example:
                    // Dict holds only Warning; a read of Error makes this call throw, the catch
                    // logs string not found:Error, and the getter gets an empty string. Keys
                    // compare with the default ordinal, case-sensitive comparer.
                    return Dict[key];
                }
                catch
                {
                    // The catch is bare, so any exception from the lookup ends here. The message
                    // is logged on every read, not once per key: three bindings reading the same
                    // absent key after a load produce three identical log lines.
                    log.Error("string not found:" + key);
                    // An empty string rather than null lets bound text show blank instead of
                    // causing a binding error. FindDictionary never returns null, since the split
                    // columns stored in Dict are never null either.
                    return "";
                }
            }
            else return "";
        }
        /// <summary>
        /// _loadedLanguage starts as an empty string, so Load("") returns at once: Dict stays as it
        /// is, nothing is read and no notice is raised. Load(null) passes the comparison, matches
        /// no rows, and records null.
        /// </summary>
        string _loadedLanguage = ""; //current loaded language. Needed to not reload the same 
        /// <summary>
        /// Replaces Dict with the texts of one language and tells bindings to read them again. The
        /// steps run in this order: compare with the last language, clear Dict, scan the resource
        /// table, close the reader, raise the notice, record the language. Errors while reading are
        /// logged and not thrown, so a caller can tell a failed load only by empty texts.
        /// </summary>
        public void Load(string language)
        {
            // Declared before the try so the finally block can close it. It stays null when the
            // failure comes before the reader is made.
            StreamReader stSource = null;
            try
            {
                // Same language as the last call: Dict and the screens already match it, so
                // nothing is reread and no notice is raised. _loadedLanguage is set even after a
                // failed read, so calling again with that language does not read the table again.
                if (_loadedLanguage == language) return; //already loaded
                // Cleared before reading. Without this, texts of the previous language would
                // remain, and the first key shared by both languages would make Dict.Add throw.
                // From here until the scan ends, getters see an empty or partly filled Dict.
                Dict.Clear(); //start loading 

                StreamResourceInfo ri;
                // The pack URI names resources.txt in the Resources folder built into the
                // application, not a file beside the program. One table holds all languages, and
                // it is read from the start on each change of language.
                ri = Application.GetResourceStream(new System.Uri(@"pack://application:,,,/Resources/" + "resources.txt"));
                // StreamReader decodes the stream as UTF-8 unless a byte order mark names another
                // encoding. The table must be saved in a matching encoding for accented texts to
                // come out right.
                stSource = new StreamReader(ri.Stream);
                // Peek returns -1 at the end of the stream, which ends the loop. It consumes no
                // character, so ReadLine below still gets the whole next line.
                while (stSource.Peek() > 0)
                {
                    // ReadLine strips the line ending, both carriage return with line feed and a
                    // lone line feed, so the third column never ends with a line break.
                    string sLine = stSource.ReadLine();
                    // Blank lines are skipped before splitting. A line of spaces is not blank and
                    // goes on to the split, where it yields one column and is dropped at the
                    // length check.
                    if (sLine.Length > 0)//if not empty line
                    {
                        // Columns are key, language and text. Example: a line holding ButtonExit,
                        // a tab, en, a tab and Exit gives col = [ButtonExit, en, Exit]. A tab
                        // inside the text splits it further, and only the part before that tab
                        // becomes the text.
                        string[] col = sLine.Split('\t');//first substring is key, second is language
                        // At least three columns are required. Rows with one or two are dropped
                        // without a log entry, and columns after the third are ignored.
                        if (col.Length > 2)
                        {
                            // Exact, case-sensitive comparison: rows marked EN do not load for
                            // Load("en"). Rows of other languages are skipped, and there is no
                            // fallback. A key with no row in the requested language reads as empty
                            // even when another language has it.
                            if (col[1] == language)
                            {
                                // Key and text are stored as read, with no trimming, so a trailing
                                // space in the key column makes a key no getter asks for. A key
                                // repeated within one language makes Add throw ArgumentException.
                                // The catch below logs it, the rest of the table is not read, and
                                // Dict keeps only the rows added before the repeat.
                                Dict.Add(col[0], col[2]);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The exception text and the requested language are logged, and the exception goes
                // no further. Load then goes on to raise the notice and record the language, so
                // the screens show whatever Dict holds at that point.
                log.Error(ex + " in loading: " + language);
            }
            finally
            {
                // Runs on success and failure alike, so the resource stream is released even when
                // a row throws.
                if (stSource != null) stSource.Close();
            }
            // An empty property name makes WPF read every bound property of this object again, so
            // all screens switch language from a single notice. It is raised before
            // _loadedLanguage is updated. The getters read only Dict, so bindings see the new
            // texts either way.
            OnPropertyChanged("");
            // Recorded after the notice. While the notice runs, _loadedLanguage still holds the
            // previous value, so a handler that calls Load with the new language from inside the
            // notice would clear Dict and read the table again.
            _loadedLanguage = language;
        }
    }
}
