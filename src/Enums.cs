/*
 * Declares the shared enumerations of the GazeSpeaker namespace and a small struct that pairs a
 * name with an image string. The enums cover how the gaze cursor shows activation progress, the
 * kinds of grid cell, grid layout modes and sources, input and selection modes, quiz sources, slot
 * kinds and voice sources. Every enum member has an explicit number, so reordering members leaves
 * their integer values unchanged.
 */
namespace GazeSpeaker
{
    public enum ActivationEffect
    {
        CursorSize = 0,
        CursorOpacity = 1,
        CursorGauge = 2,
        CursorClock = 3
    }

    /// <summary>
    /// Each grid cell carries one of these types. The main window builds a one-cell grid of type
    /// EyeTracker to show a tracker preview.
    /// </summary>
    public enum CellType
    {
        Text = 0,
        Sentence = 1,
        Icon = 2,
        Picture = 3,
        Button = 4,
        Switch = 5,
        StandardKey = 6,
        Key = 7,
        WriterViewer = 8,
        Tip = 9,
        Pattern = 10,
        ClearPattern = 11,
        ClearLast = 12,
        ClearAll = 13,
        HtmlViewer = 14,
        PDFViewer = 15,
        MusicPlayer = 16,
        VideoViewer = 17,
        PictureViewer = 18,
        Empty = 19,
        Return = 20,
        Home = 21,
        Exit = 22,
        EyeTracker = 23,
        Keyboard = 24,
        Contact = 25,
        MyEmails = 26,
        MailViewer = 27,
        MailAction = 28,
        MailToViewer = 29,
        MapViewer = 30,
        ZoomViewer = 31,
        VScrollViewer = 32,
        HScrollViewer = 33,
        Youtube = 34,
        Clock = 35,
        Calendar = 36,
        FileExplorer = 37,
        NoteExplorer = 38,
        NoteViewer = 39,
        NoteAction = 40,
        QuizExplorer = 41,
        Quiz = 42,
        QuizQuestion = 43,
        QuizImage = 44,
        QuizScore = 45,
        QuizAnswer = 46,
        QuizNext = 47,
        Folder = 48,
        SMOOV = 49
    }

    public struct ComboImage
    {
        private string Name;
        private string Image;
    }

    public enum GridMode
    {
        Automatic = 0,
        FixedAuto = 1,
        FixedManual = 2
    }

    public enum GridType
    {
        Global = 0,
        System = 1,
        User = 2
    }

    public enum InputMode
    {
        MouseClick = 0,
        MouseDwell = 1,
        EyeTracking = 2
    }

    public enum InputSelectionMode
    {
        Dwell = 0,
        Click = 1,
        Blink = 2
    }

    /// <summary>
    /// Uses the same member names and numbers as GridType.
    /// </summary>
    public enum QuizType
    {
        Global = 0,
        System = 1,
        User = 2
    }

    /// <summary>
    /// Has no access modifier, so it is internal and visible only inside this assembly.
    /// </summary>
    enum SlotType
    {
        Letter = 0,
        Word = 1,
        StandardKey = 2
    }

    public enum VoiceType
    {
        System = 0,
        MS = 1
    }
}
