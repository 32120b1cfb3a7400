/*
 * Holds one visual theme for the application (brushes, font settings, alignments, a corner
 * percentage and the folder of the theme's icons), all read from an XML theme file by Load. Load
 * applies the attributes of each Theme element, converting each value through a Utilities parse
 * helper into the matching property. It then builds a vertical gradient window brush from the two
 * window background colors and raises one change notification so bindings re-read everything. Each
 * image property builds a fresh BitmapImage on every read from the themes directory, the Location
 * folder and a fixed file name. The border helpers produce rounded shapes whose radius comes from
 * the Corner percentage, and property setters raise no notification of their own.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using log4net;
using System.Reflection;
using System.Windows.Controls;
namespace GazeSpeaker
{
    // useful codes:
    // statement theme properties
    // load properties
    // helpers bitmaps and brushes
    // Border and Clip
    //   
    public class GazeTheme : INotifyPropertyChanged   // class to manage theme file(look and feel)
    {

        /// <summary>
        /// Logger named after the declaring type, found through reflection on the current method;
        /// FindImage and Load use it to report failures.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // define the brushes from the theme files(*.xml in DirectoryThemes)
        //
        private String _Id;     // file name whithout extension 
        /// <summary>
        /// Comes from the Name attribute of the Theme element, while Id comes from the file name in
        /// Load, so the two can differ.
        /// </summary>
        private String _Name;   // name shown in grid properties editor
        /// <summary>
        /// Read from the Location attribute. FindImage joins it between Utilities.DirectoryThemes
        /// and each image file name with no separator added, so the value must carry whatever
        /// separators the joined path needs. It is null until a theme sets it, and string
        /// concatenation then treats it as empty.
        /// </summary>
        private String _Location; // sub folder which contains the media files(icons)
        //
        private Brush _ControlFocus;
        /// <summary>
        /// WindowBackground1 and WindowBackground2 are the top and bottom colors of the window
        /// gradient. Load and WindowColor1/WindowColor2 read them as SolidColorBrush, so any other
        /// brush kind fails there.
        /// </summary>
        private Brush _WindowBackground1;
        private Brush _WindowBackground2;
        /// <summary>
        /// Starts as an empty gradient so WindowBackGround is never null before Load. Load replaces
        /// it with a new instance rather than editing this one, so code that kept the old reference
        /// keeps the old colors.
        /// </summary>
        private LinearGradientBrush _WindowBackGround=new LinearGradientBrush();
        private FontFamily _FontFamily;
        //
        private Brush _TitleBackground;
        private Brush _TitleForeground;
        /// <summary>
        /// Font sizes are whole numbers from Utilities.IntParse. They stay 0 when a theme omits
        /// them, because int fields default to 0 and Load only assigns attributes that are present.
        /// </summary>
        private int _TitleFontSize;
        private FontWeight _TitleFontWeight;
        private HorizontalAlignment _TitleAlignment;
        //
        private Brush _TabBackground;
        private Brush _TabForeground;
        private int _TabFontSize;
        private FontWeight _TabFontWeight;
        private HorizontalAlignment _TabAlignment;
        //
        private Brush _ButtonBackground;
        private Brush _ButtonForeground;
        private int _ButtonFontSize;
        private FontWeight _ButtonFontWeight;
        private VerticalAlignment _ButtonVerticalAlignment;
        //
        private VerticalAlignment _CellVerticalAlignment;
        private Brush _CellForeground;
        private FontWeight _CellFontWeight;
        private Brush _LabelForeground;
        private int _LabelFontSize;
        //
        private Brush _TextBackground;
        private Brush _TextForeground;
        private Brush _KeyForeground;
        private int _TextFontSize;
        /// <summary>
        /// _TextBorder and _TextBackground back the Border and Background color properties, which
        /// cast them to SolidColorBrush.
        /// </summary>
        private Brush _TextBorder;
        //
        private int _Corner;
        //
        private Brush _CellTypeText;
        /// <summary>
        /// The cell and quiz brushes from here down are plain storage filled by Load from
        /// attributes of the same name; nothing in this class reads them back.
        /// </summary>
        private Brush _CellTitle;
        private Brush _CellTypeTextMask;
        private Brush _CellMask;
        /// <summary>
        /// A double from Utilities.DoubleParse rather than a brush; 0 until a theme supplies it.
        /// </summary>
        private double _CellMaskOpacity;
        private Brush _CellTypeIcon;
        private Brush _CellTypeKey;
        private Brush _CellTypeCalendar;
        private Brush _CellTypeCalendarYear;
        private Brush _CellTypeCalendarText;
        private Brush _CellTypeNote;
        private Brush _CellTypeEyeTrackerInactive;
        private Brush _CellTypeEyeTrackerTooFar;
        private Brush _CellTypeEyeTrackerTooNear;
        private Brush _CellTypeEyeTrackerOk;
        private Brush _CellTypeWriter;
        //
        private Brush _CellQuizQuestion;
        private Brush _CellQuizAnswer1;
        private Brush _CellQuizAnswer2;
        private Brush _CellQuizAnswer3;
        private Brush _CellQuizAnswer4;
        private Brush _CellQuizScore;
        //
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name. The only caller in this class is the end of
        /// Load, so the setters below change values silently.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local means a subscriber removed on another thread between
            // the null check and the call cannot leave the call pointing at null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// Vertical gradient built by Load from WindowBackground1 at the top to WindowBackground2
        /// at the bottom. It is read-only, so it only changes through Load.
        /// </summary>
        public LinearGradientBrush WindowBackGround
        {
            get
            {
                return _WindowBackGround;
            }
        }
        /// <summary>
        /// Casts with as, so if WindowBackground1 is null or not a SolidColorBrush, the .Color
        /// access throws NullReferenceException.
        /// </summary>
        public System.Windows.Media.Color WindowColor1
        {
            get
            {
                return (WindowBackground1 as SolidColorBrush).Color;
            }
        }
        /// <summary>
        /// Same rule as WindowColor1, applied to WindowBackground2. Nothing is cached, so each read
        /// reflects the current brush.
        /// </summary>
        public System.Windows.Media.Color WindowColor2
        {
            get
            {
                return (WindowBackground2 as SolidColorBrush).Color;
            }
        }
        //
        public String Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Load overwrites this with the theme file name without extension before parsing,
                // so a value set here lasts only until the next Load.
                _Id = value;
            }
        }
        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        /// <summary>
        /// Folder fragment placed between the themes directory and each image name. Because images
        /// are not cached, a change takes effect on the next image read, but it raises no
        /// notification.
        /// </summary>
        public String Location
        {
            get
            {
                return _Location;
            }
            set
            {
                _Location = value;
            }
        }
        /// <summary>
        /// Like every plain property here, the setter stores the value without calling
        /// OnPropertyChanged. Bound views see the change only after a later notification, such as
        /// the one Load raises.
        /// </summary>
        public Brush ControlFocus
        {
            get
            {
                return _ControlFocus;
            }
            set
            {
                _ControlFocus = value;
            }
        }
        public Brush WindowBackground1
        {
            get
            {
                return _WindowBackground1;
            }
            set
            {
                _WindowBackground1 = value;
            }
        }
        public Brush WindowBackground2
        {
            get
            {
                return _WindowBackground2;
            }
            set
            {
                _WindowBackground2 = value;
            }
        }
        /// <summary>
        /// Set through Utilities.FontFamilyParse from a font name in the theme; null until a theme
        /// supplies one.
        /// </summary>
        public FontFamily FontFamily
        {
            get
            {
                return _FontFamily;
            }
            set
            {
                _FontFamily = value;
            }
        }
        //
        public Brush TitleBackground
        {
            get
            {
                return _TitleBackground;
            }
            set
            {
                _TitleBackground = value;
            }
        }
        public Brush TitleForeground
        {
            get
            {
                return _TitleForeground;
            }
            set
            {
                _TitleForeground = value;
            }
        }
        public int TitleFontSize
        {
            get
            {
                return _TitleFontSize;
            }
            set
            {
                _TitleFontSize = value;
            }
        }
        public FontWeight TitleFontWeight
        {
            get
            {
                return _TitleFontWeight;
            }
            set
            {
                _TitleFontWeight = value;
            }
        }
        public HorizontalAlignment TitleAlignment
        {
            get
            {
                return _TitleAlignment;
            }
            set
            {
                _TitleAlignment = value;
            }
        }
        public Brush TabBackground
        {
            get
            {
                return _TabBackground;
            }
            set
            {
                _TabBackground = value;
            }
        }
        public Brush TabForeground
        {
            get
            {
                return _TabForeground;
            }
            set
            {
                _TabForeground = value;
            }
        }
        public int TabFontSize
        {
            get
            {
                return _TabFontSize;
            }
            set
            {
                _TabFontSize = value;
            }
        }
        public FontWeight TabFontWeight
        {
            get
            {
                return _TabFontWeight;
            }
            set
            {
                _TabFontWeight = value;
            }
        }
        public HorizontalAlignment TabAlignment
        {
            get
            {
                return _TabAlignment;
            }
            set
            {
                _TabAlignment = value;
            }
        }
        public Brush ButtonBackground
        {
            get
            {
                return _ButtonBackground;
            }
            set
            {
                _ButtonBackground = value;
            }
        }
        public Brush ButtonForeground
        {
            get
            {
                return _ButtonForeground;
            }
            set
            {
                _ButtonForeground = value;
            }
        }
        public int ButtonFontSize
        {
            get
            {
                return _ButtonFontSize;
            }
            set
            {
                _ButtonFontSize = value;
            }
        }
        public FontWeight ButtonFontWeight
        {
            get
            {
                return _ButtonFontWeight;
            }
            set
            {
                _ButtonFontWeight = value;
            }
        }
        /// <summary>
        /// Read from the ButtonVerticalAlignement attribute through
        /// Utilities.VerticalAlignementParse, a different parser from the horizontal one used for
        /// titles and tabs.
        /// </summary>
        public VerticalAlignment ButtonVerticalAlignment
        {
            get
            {
                return _ButtonVerticalAlignment;
            }
            set
            {
                _ButtonVerticalAlignment = value;
            }
        }
        public VerticalAlignment CellVerticalAlignment
        {
            get
            {
                return _CellVerticalAlignment;
            }
            set
            {
                _CellVerticalAlignment = value;
            }
        }
        public Brush CellForeground
        {
            get
            {
                return _CellForeground;
            }
            set
            {
                _CellForeground = value;
            }
        }
        public FontWeight CellFontWeight
        {
            get
            {
                return _CellFontWeight;
            }
            set
            {
                _CellFontWeight = value;
            }
        }
        public Brush LabelForeground
        {
            get
            {
                return _LabelForeground;
            }
            set
            {
                _LabelForeground = value;
            }
        }
        public int LabelFontSize
        {
            get
            {
                return _LabelFontSize;
            }
            set
            {
                _LabelFontSize = value;
            }
        }
        public Brush TextBackground
        {
            get
            {
                return _TextBackground;
            }
            set
            {
                _TextBackground = value;
            }
        }
        public Brush TextForeground
        {
            get
            {
                return _TextForeground;
            }
            set
            {
                _TextForeground = value;
            }
        }
        public Brush KeyForeground
        {
            get
            {
                return _KeyForeground;
            }
            set
            {
                _KeyForeground = value;
            }
        }
        public int TextFontSize
        {
            get
            {
                return _TextFontSize;
            }
            set
            {
                _TextFontSize = value;
            }
        }
        public Brush TextBorder
        {
            get
            {
                return _TextBorder;
            }
            set
            {
                _TextBorder = value;
            }
        }
        /// <summary>
        /// Percentage of the shorter side that Clip uses as corner radius; for example, 20 on a 150
        /// by 150 shape gives a radius of 30. No range check is made here.
        /// </summary>
        public int Corner
        {
            get
            {
                return _Corner;
            }
            set
            {
                _Corner = value;
            }
        }
        public Brush CellTypeText
        {
            get
            {
                return _CellTypeText;
            }
            set
            {
                _CellTypeText = value;
            }
        }
        public Brush CellTitle
        {
            get
            {
                return _CellTitle;
            }
            set
            {
                _CellTitle = value;
            }
        }
        public Brush CellTypeTextMask
        {
            get
            {
                return _CellTypeTextMask;
            }
            set
            {
                _CellTypeTextMask = value;
            }
        }
        /// <summary>
        /// CellMask and CellMaskOpacity are stored separately, and nothing in this class applies
        /// the opacity to the brush.
        /// </summary>
        public Brush CellMask
        {
            get
            {
                return _CellMask;
            }
            set
            {
                _CellMask = value;
            }
        }
        public double CellMaskOpacity
        {
            get
            {
                return _CellMaskOpacity;
            }
            set
            {
                _CellMaskOpacity = value;
            }
        }
        public Brush CellTypeIcon
        {
            get
            {
                return _CellTypeIcon;
            }
            set
            {
                _CellTypeIcon = value;
            }
        }
        public Brush CellTypeKey
        {
            get
            {
                return _CellTypeKey;
            }
            set
            {
                _CellTypeKey = value;
            }
        }
        public Brush CellTypeCalendar
        {
            get
            {
                return _CellTypeCalendar;
            }
            set
            {
                _CellTypeCalendar = value;
            }
        }
        public Brush CellTypeCalendarYear
        {
            get
            {
                return _CellTypeCalendarYear;
            }
            set
            {
                _CellTypeCalendarYear = value;
            }
        }
        public Brush CellTypeCalendarText
        {
            get
            {
                return _CellTypeCalendarText;
            }
            set
            {
                _CellTypeCalendarText = value;
            }
        }
        public Brush CellTypeNote
        {
            get
            {
                return _CellTypeNote;
            }
            set
            {
                _CellTypeNote = value;
            }
        }
        public Brush CellTypeEyeTrackerInactive
        {
            get
            {
                return _CellTypeEyeTrackerInactive;
            }
            set
            {
                _CellTypeEyeTrackerInactive = value;
            }
        }
        public Brush CellTypeEyeTrackerTooFar
        {
            get
            {
                return _CellTypeEyeTrackerTooFar;
            }
            set
            {
                _CellTypeEyeTrackerTooFar = value;
            }
        }
        public Brush CellTypeEyeTrackerTooNear
        {
            get
            {
                return _CellTypeEyeTrackerTooNear;
            }
            set
            {
                _CellTypeEyeTrackerTooNear = value;
            }
        }
        public Brush CellTypeEyeTrackerOk
        {
            get
            {
                return _CellTypeEyeTrackerOk;
            }
            set
            {
                _CellTypeEyeTrackerOk = value;
            }
        }
        public Brush CellTypeWriter
        {
            get
            {
                return _CellTypeWriter;
            }
            set
            {
                _CellTypeWriter = value;
            }
        }
        public Brush CellQuizQuestion
        {
            get
            {
                return _CellQuizQuestion;
            }
            set
            {
                _CellQuizQuestion = value;
            }
        }
        public Brush CellQuizAnswer1
        {
            get
            {
                return _CellQuizAnswer1;
            }
            set
            {
                _CellQuizAnswer1 = value;
            }
        }
        public Brush CellQuizAnswer2
        {
            get
            {
                return _CellQuizAnswer2;
            }
            set
            {
                _CellQuizAnswer2 = value;
            }
        }
        public Brush CellQuizAnswer3
        {
            get
            {
                return _CellQuizAnswer3;
            }
            set
            {
                _CellQuizAnswer3 = value;
            }
        }
        public Brush CellQuizAnswer4
        {
            get
            {
                return _CellQuizAnswer4;
            }
            set
            {
                _CellQuizAnswer4 = value;
            }
        }
        public Brush CellQuizScore
        {
            get
            {
                return _CellQuizScore;
            }
            set
            {
                _CellQuizScore = value;
            }
        }
        /// <summary>
        /// Uses an explicit cast, so it throws InvalidCastException if TextBorder holds another
        /// brush kind and NullReferenceException if it is null. WindowColor1 uses as instead, and
        /// fails only with NullReferenceException.
        /// </summary>
        public System.Windows.Media.Color Border
        {
            get
            {
                return ((SolidColorBrush)_TextBorder).Color;
            }
        }
        /// <summary>
        /// Same cast rule as Border, applied to TextBackground.
        /// </summary>
        public System.Windows.Media.Color Background
        {
            get
            {
                return ((SolidColorBrush)_TextBackground).Color;
            }
        }
        // find the bitmap image sources
        //
        public BitmapImage ImageSample
        {
            get
            {
                // Each image property calls FindImage on every read, so every access builds a new
                // BitmapImage and yields null if that fails. A caller that needs the same instance
                // twice has to keep it.
                return FindImage("sample.png");
            }
        }
        public BitmapImage ImageStart
        {
            get
            {
                return FindImage("start.png");
            }
        }
        public BitmapImage ImageTraining
        {
            get
            {
                return FindImage("training.png");
            }
        }
        public BitmapImage ImageSettings
        {
            get
            {
                return FindImage("settings.png");
            }
        }
        public BitmapImage ImageContacts
        {
            get
            {
                return FindImage("contacts.png");
            }
        }
        public BitmapImage ImageGridEditor
        {
            get
            {
                return FindImage("grideditor.png");
            }
        }
        public BitmapImage ImageCalibration
        {
            get
            {
                return FindImage("calibration.png");
            }
        }
        public BitmapImage ImageReplay
        {
            get
            {
                return FindImage("replay.png");
            }
        }
        public BitmapImage ImageExit
        {
            get
            {
                return FindImage("exit.png");
            }
        }
        public BitmapImage ImageMoveDn
        {
            get
            {
                return FindImage("movedn.png");
            }
        }
        public BitmapImage ImageMoveUp
        {
            get
            {
                return FindImage("moveup.png");
            }
        }
        public BitmapImage ImageBack
        {
            get
            {
                return FindImage("back.png");
            }
        }
        public BitmapImage ImageHome
        {
            get
            {
                return FindImage("home.png");
            }
        }
        public BitmapImage ImageText
        {
            get
            {
                return FindImage("text.png");
            }
        }
        public BitmapImage ImageIcon
        {
            get
            {
                return FindImage("icon.png");
            }
        }
        public BitmapImage ImageCorner
        {
            get
            {
                return FindImage("corner.png");
            }
        }
        public BitmapImage ImageKeyboard
        {
            get
            {
                return FindImage("keyboard.png");
            }
        }
        public BitmapImage ImageClearLast
        {
            get
            {
                return FindImage("clearlast.png");
            }
        }
        public BitmapImage ImageClearAll
        {
            get
            {
                return FindImage("clearall.png");
            }
        }
        public BitmapImage ImageErase
        {
            get
            {
                return FindImage("erase.png");
            }
        }
        /// <summary>
        /// File names are passed exactly as written, mixed case included, and appended straight
        /// after Location.
        /// </summary>
        public BitmapImage ImageMailSend
        {
            get
            {
                return FindImage("MailSend.png");
            }
        }
        public BitmapImage ImageMailReply
        {
            get
            {
                return FindImage("MailReply.png");
            }
        }
        public BitmapImage ImageMailReplyAll
        {
            get
            {
                return FindImage("MailReplyAll.png");
            }
        }
        public BitmapImage ImageMailTransfer
        {
            get
            {
                return FindImage("MailTransfer.png");
            }
        }
        public BitmapImage ImageMailNew
        {
            get
            {
                return FindImage("MailNew.png");
            }
        }
        public BitmapImage ImageMailAddContact
        {
            get
            {
                return FindImage("MailAddContact.png");
            }
        }
        public BitmapImage ImageMailAddTo
        {
            get
            {
                return FindImage("MailAddTo.png");
            }
        }
        public BitmapImage ImageMailAddCC
        {
            get
            {
                return FindImage("MailAddCC.png");
            }
        }
        public BitmapImage ImageNoteNew
        {
            get
            {
                return FindImage("NoteNew.png");
            }
        }
        public BitmapImage ImageNoteDelete
        {
            get
            {
                return FindImage("NoteDelete.png");
            }
        }
        public BitmapImage ImageNoteSave
        {
            get
            {
                return FindImage("NoteSave.png");
            }
        }
        public BitmapImage ImageNoteExit
        {
            get
            {
                return FindImage("NoteExit.png");
            }
        }
        public BitmapImage ImageNoteAddDate
        {
            get
            {
                return FindImage("NoteAddDate.png");
            }
        }
        public BitmapImage ImageContact
        {
            get
            {
                return FindImage("contact.png");
            }
        }
        public BitmapImage ImageNew
        {
            get
            {
                return FindImage("new.png");
            }
        }
        public BitmapImage ImageCopy
        {
            get
            {
                return FindImage("copy.png");
            }
        }
        public BitmapImage ImageDelete
        {
            get
            {
                return FindImage("delete.png");
            }
        }
        public BitmapImage ImageEmpty
        {
            get
            {
                return FindImage("empty.png");
            }
        }
        public BitmapImage ImageReset
        {
            get
            {
                return FindImage("reset.png");
            }
        }
        public BitmapImage ImageKey
        {
            get
            {
                return FindImage("key.png");
            }
        }
        public BitmapImage ImageKeyPattern
        {
            get
            {
                return FindImage("keypattern.png");
            }
        }
        public BitmapImage ImageKeyTip
        {
            get
            {
                return FindImage("keytip.png");
            }
        }
        public BitmapImage ImageBook
        {
            get
            {
                return FindImage("book.png");
            }
        }
        public BitmapImage ImageDirectory
        {
            get
            {
                return FindImage("directory.png");
            }
        }
        public BitmapImage ImageDocument
        {
            get
            {
                return FindImage("document.png");
            }
        }
        public BitmapImage ImageMusic
        {
            get
            {
                return FindImage("music.png");
            }
        }
        public BitmapImage ImageVideo
        {
            get
            {
                return FindImage("video.png");
            }
        }
        public BitmapImage ImageFile
        {
            get
            {
                return FindImage("file.png");
            }
        }
        public BitmapImage ImageFileUp
        {
            get
            {
                return FindImage("fileUp.png");
            }
        }
        public BitmapImage ImageEmails
        {
            get
            {
                return FindImage("emails.png");
            }
        }
        public BitmapImage ImagePrevious
        {
            get
            {
                return FindImage("previous.png");
            }
        }
        public BitmapImage ImageNext
        {
            get
            {
                return FindImage("next.png");
            }
        }
        public BitmapImage ImageLock
        {
            get
            {
                return FindImage("lock.png");
            }
        }
        public BitmapImage ImageQuiz
        {
            get
            {
                return FindImage("quiz.png");
            }
        }
        public BitmapImage ImageQuiz1
        {
            get
            {
                return FindImage("quiz1.png");
            }
        }
        public BitmapImage ImageQuiz2
        {
            get
            {
                return FindImage("quiz2.png");
            }
        }
        public BitmapImage ImageQuiz3
        {
            get
            {
                return FindImage("quiz3.png");
            }
        }
        public BitmapImage ImageQuiz4
        {
            get
            {
                return FindImage("quiz4.png");
            }
        }
        public BitmapImage ImageYes
        {
            get
            {
                return FindImage("yes.png");
            }
        }
        public BitmapImage ImageNo
        {
            get
            {
                return FindImage("no.png");
            }
        }
        // DirectoryThemes + location + file
        //
        private BitmapImage FindImage(String file)
        {
            // Any exception while building the Uri or the image is logged with the file name and
            // turned into a null result, so the image properties return null instead of throwing.
            try
            {
                // The path is plain string concatenation: if DirectoryThemes were C:\Themes\ and
                // Location were Dark\, home.png would resolve to C:\Themes\Dark\home.png. The
                // single-string Uri constructor needs an absolute path, so a relative result
                // throws and is caught below.
                return new BitmapImage(new Uri(Utilities.DirectoryThemes + Location + file));
            }
            catch (Exception e)
            {
                // Logs at error level with the exception attached, then returns null to the image
                // property.
                log.Error("image not found:" + file,e);
                return null;
            }
        }
        //
        // Border and clip 
        //
        // clip as square
        //
        public Border BorderClip
        {
            // A 150 by 150 square shape, built anew on each read because a WPF element can have
            // only one parent.
            get
            {
                return Clip(150,150);
            }
        }
        // clip for VR as square
        public Border BorderClipVR
        {
            get
            {
                // A 70 by 70 square; with Corner at 20 its radius is 70 * 20 / 100.0 = 14.
                return Clip(70,70);
            }
        }
        // clip for rectangular shapes (emails envelop)
        // radius from width and height _Corner %
        public Border Clip(int width,int height)
        {
            // Each call makes a new filled Border of the given size, so each caller can place it
            // in its own visual tree.
            Border border = new Border();
            // Basing the radius on the shorter side keeps one radius for all four corners on
            // rectangles: for 200 by 100 with Corner 25, the radius is 100 * 25 / 100.0 = 25.
            int shorterSide = Math.Min(width, height);
            // Dividing by 100.0 turns the product into a double before the cast, and the cast then
            // truncates toward zero: 70 * 15 / 100.0 = 10.5 becomes 10.
            border.CornerRadius = new CornerRadius((int)(shorterSide * _Corner / 100.0));
            // Fixed opaque black fill that does not depend on any theme brush.
            border.Background= Brushes.Black;
            border.Width = width;
            border.Height = height;
            return border;
        }
        //
        // load theme file (xml format), which contains the definition of brushes and fonts
        //
        public void Load(String location)
        {
            // Declared outside the try so the finally block can close it. It stays null when the
            // file check returns early.
            XmlTextReader reader = null;
            try
            {
                // A missing file returns quietly, with no log entry and no property changed, Id
                // included; the finally block still runs.
                if (!File.Exists(location)) return;
                // Id is set before parsing, so it names this file even when reading fails later.
                Id = Path.GetFileNameWithoutExtension(location);
                //
                reader = new XmlTextReader(location);
                // With no resolver, external resources the file refers to, such as DTDs or
                // entities, are not fetched while reading.
                reader.XmlResolver = null;
                // Walks the whole document. Every element named Theme, at any depth, has its
                // attributes applied, and all other elements are passed over. If several Theme
                // elements appear, later values overwrite earlier ones.
                while (reader.Read())
                {
                    //
                    if (reader.NodeType == XmlNodeType.Element)
                        if (reader.Name == "Theme")
                        {
                            // MoveToNextAttribute visits the element's attributes in document
                            // order and returns false after the last. Names are matched
                            // case-sensitively, and any name not listed below is ignored.
                            while (reader.MoveToNextAttribute())
                                switch (reader.Name)
                                {
                                    // A property whose attribute is absent keeps whatever it held
                                    // before, including a value from an earlier Load of another
                                    // theme.
                                    case "Name":
                                        Name = reader.Value;
                                        break;
                                    // Sets the icon folder used by every image property; images
                                    // read after this point come from the new folder.
                                    case "Location":
                                        Location= reader.Value;
                                        break;
                                    case "ControlFocus":                // gaze focus
                                        // Each brush value goes through Utilities.BrushParse and
                                        // is stored as returned. If any parser throws, the catch
                                        // below logs it, and attributes already applied stay set
                                        // while the rest and the gradient step are skipped.
                                        ControlFocus = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "WindowBackground1":           // window background gradient color # 1 top
                                        // WindowBackground1 and WindowBackground2 need to end up
                                        // as SolidColorBrush instances, because the gradient step
                                        // after the loop reads their Color.
                                        WindowBackground1 = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "WindowBackground2":           // window background gradient color # 2 bottom
                                        WindowBackground2 = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "FontFamily":                  // font name: Arial
                                        // The font name goes through Utilities.FontFamilyParse and
                                        // replaces the whole family at once.
                                        FontFamily = Utilities.FontFamilyParse(reader.Value);
                                        break;
                                    case "TitleBackground":             // title background color
                                        TitleBackground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "TitleForeground":             // title foreground color
                                        TitleForeground = Utilities.BrushParse(reader.Value);
                                        break;
                                    // Sizes go through Utilities.IntParse into int properties, so
                                    // a value like 18 is stored as the whole number 18.
                                    case "TitleFontSize":               // title foreground point size (example: 18)
                                        TitleFontSize = Utilities.IntParse(reader.Value);
                                        break;
                                    case "TitleFontWeight":             // title font weight (ex: bold)
                                        // Utilities.FontWeightParse converts weights such as bold;
                                        // the same parser serves the title, tab, button and cell
                                        // weights.
                                        TitleFontWeight = Utilities.FontWeightParse(reader.Value);
                                        break;
                                    // The attribute key is spelled Alignement, and the same goes
                                    // for TabAlignement and the vertical ones below. A file that
                                    // writes TitleAlignment falls through the switch, and the
                                    // alignment stays unchanged.
                                    case "TitleAlignement":             // title alignement (left,center,right)
                                        TitleAlignment = Utilities.AlignementParse(reader.Value);
                                        break;
                                    case "TabBackground":               // tab background color (grid type for currence)
                                        TabBackground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "TabForeground":               // tab font color
                                        TabForeground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "TabFontSize":                 // tab font size
                                        TabFontSize = Utilities.IntParse(reader.Value);
                                        break;
                                    case "TabFontWeight":               // tab font weight
                                        TabFontWeight = Utilities.FontWeightParse(reader.Value);
                                        break;
                                    case "TabAlignement":               // tab alignement
                                        TabAlignment = Utilities.AlignementParse(reader.Value);
                                        break;
                                    case "ButtonBackground":            // navigation bar button background color
                                        ButtonBackground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "ButtonForeground":            // navigation bar button font color
                                        ButtonForeground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "ButtonFontSize":              // navigation bar button font size
                                        ButtonFontSize = Utilities.IntParse(reader.Value);
                                        break;
                                    case "ButtonFontWeight":            // navigation bar button font weight
                                        ButtonFontWeight = Utilities.FontWeightParse(reader.Value);
                                        break;
                                    case "ButtonVerticalAlignement":    // navigation button vertical alignment
                                        ButtonVerticalAlignment = Utilities.VerticalAlignementParse(reader.Value);
                                        break;
                                    case "CellForeground":              // grid text font color
                                        CellForeground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellFontWeight":              // grid text font weight
                                        CellFontWeight = Utilities.FontWeightParse(reader.Value);
                                        break;
                                    case "CellVerticalAlignement":      // grid element vertical alignemnet (can be overrided by Grid.Options)
                                        CellVerticalAlignment = Utilities.VerticalAlignementParse(reader.Value);
                                        break;
                                    case "LabelForeground":             // label main text font color
                                        LabelForeground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "LabelFontSize":               // label main text font size
                                        LabelFontSize = Utilities.IntParse(reader.Value);
                                        break;
                                    case "TextBackground":              // text background color(text speaking)
                                        TextBackground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "TextForeground":              // text foreground color (text speaking)
                                        TextForeground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "TextBorder":                  // text border color (under the grids)
                                        // For the Border color property to work, TextBorder must
                                        // be a SolidColorBrush; Load does not check this.
                                        TextBorder = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "TextFontSize":                // text font size
                                        TextFontSize = Utilities.IntParse(reader.Value);
                                        break;
                                    // Stored as a whole percent and read by Clip each time a shape
                                    // is built, so shapes made before a reload keep their old
                                    // radius.
                                    case "Corner":                      // shape corner percent
                                        Corner = Utilities.IntParse(reader.Value);
                                        break;
                                    //
                                    case "CellTitle":
                                        CellTitle = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeText":
                                        CellTypeText = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeTextMask":
                                        CellTypeTextMask = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellMask":
                                        CellMask = Utilities.BrushParse(reader.Value);
                                        break;
                                    // The only attribute parsed with Utilities.DoubleParse, since
                                    // opacity is a fraction rather than a whole number.
                                    case "CellMaskOpacity":
                                        CellMaskOpacity = Utilities.DoubleParse(reader.Value);
                                        break;
                                    case "CellTypeIcon":
                                        CellTypeIcon = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeKey":
                                        CellTypeKey = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "KeyForeground":
                                        KeyForeground = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeNote":
                                        CellTypeNote = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeCalendar":
                                        CellTypeCalendar = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeCalendarYear":
                                        CellTypeCalendarYear = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeCalendarText":
                                        CellTypeCalendarText = Utilities.BrushParse(reader.Value);
                                        break;
                                    //
                                    case "CellTypeEyeTrackerInactive":
                                        // The eye tracker brushes are independent values; Load
                                        // does not require any of them to be present.
                                        CellTypeEyeTrackerInactive = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeEyeTrackerTooFar":
                                        CellTypeEyeTrackerTooFar = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeEyeTrackerTooNear":
                                        CellTypeEyeTrackerTooNear = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeEyeTrackerOk":
                                        CellTypeEyeTrackerOk = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellTypeWriter":
                                        CellTypeWriter = Utilities.BrushParse(reader.Value);
                                        break;
                                    //
                                    // quiz
                                    //
                                    case "CellQuizQuestion":
                                        // Quiz brushes are read one per slot, with answers
                                        // numbered 1 to 4. An absent slot keeps its previous
                                        // value.
                                        CellQuizQuestion = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellQuizAnswer1":
                                        CellQuizAnswer1 = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellQuizAnswer2":
                                        CellQuizAnswer2 = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellQuizAnswer3":
                                        CellQuizAnswer3 = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellQuizAnswer4":
                                        CellQuizAnswer4 = Utilities.BrushParse(reader.Value);
                                        break;
                                    case "CellQuizScore":
                                        CellQuizScore = Utilities.BrushParse(reader.Value);
                                        break;
                                }
                        }
                }
                // The gradient is rebuilt as a new brush. StartPoint (0.5, 0) and EndPoint (0.5,
                // 1) are relative to the painted area, so the colors change only vertically. After
                // the stops are added, a single PropertyChanged with an empty name tells WPF
                // bindings that every property may have changed; it is skipped if anything above
                // threw.
                _WindowBackGround = new LinearGradientBrush();
                _WindowBackGround.StartPoint = new System.Windows.Point(0.5, 0);
                _WindowBackGround.EndPoint = new System.Windows.Point(0.5, 1);
                // Both colors are read through as SolidColorBrush. If either window brush is null
                // or another kind, the .Color access throws and the catch logs it. The gradient
                // then stays an empty brush with no stops, and no notification is raised.
                System.Windows.Media.Color color1 = (WindowBackground1 as SolidColorBrush).Color;
                System.Windows.Media.Color color2 = (WindowBackground2 as SolidColorBrush).Color;
                // Offset 0.0 is the top edge and 1.0 the bottom edge, so the blend spans the full
                // height.
                _WindowBackGround.GradientStops.Add(new GradientStop(color1, 0.0));
                _WindowBackGround.GradientStops.Add(new GradientStop(color2, 1.0));
                //
                OnPropertyChanged("");
                //
            }
            catch (Exception e)
            {
                // Any failure during reading, parsing or the gradient step is logged with the file
                // path. Properties already assigned keep their new values, so the theme can end up
                // partly old and partly new.
                log.Error("load " + location,e);
            }
            finally
            {
                // Closes the reader on every exit path, including the early return and an
                // exception. A null reader means it was never opened.
                if (reader != null) reader.Close();
            }
        }
    }
}
