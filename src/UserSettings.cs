/*
 * Holds one user's settings for a gaze-controlled program and stores them as attributes of a
 * single `User` element in an XML file named after the user's numeric id. Every public setter
 * except `Id`'s goes through `OnPropertyChanged`, which sets the shared `updated` dirty flag and
 * tells WPF-style bindings that all properties changed. `Load` fills the properties through those
 * same setters and then clears the flag, so a fresh load does not count as an edit. `Save` with no
 * argument writes only when the flag is set, and clears it after a successful write. `Reset`
 * restores only the timing, tracking, calibration and scrolling group to the constants and
 * literals below.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Automation.Peers;
using System.Windows.Ink;
using System.Xml;

namespace GazeSpeaker
{
    /// <summary>
    /// Notifies through `INotifyPropertyChanged`, so UI bindings see changes made by `Load`,
    /// `Reset` and the settings screens alike.
    /// </summary>
    public class UserSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Logger named after the declaring type, found by reflection at run time; it is used only
        /// to record failures in `Save` and `Load`, and unknown attributes.
        /// </summary>
        readonly log4net.ILog log = log4net.LogManager.GetLogger(
           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // standard values
        private const int timingStart = 200;
        /// <summary>
        /// These constants, together with `timingStart` above, are the single source for both the
        /// field initializers and `Reset`. Changing one here changes the new-user value and the
        /// reset value together.
        /// </summary>
        private const int timingClick = 600;
        private const int timingLost = 200;
        private const int timingWait = 1000;
        private const int timingInactivate = 1000;
        private const int trackingSmoothing = 500;
        private const int calibrationTimingDecrease = 1000;
        private const int calibrationTimingMove = 1000;
        private const int calibrationPrecision = 200;
        private const int calibrationDeviationX = 500;
        private const int calibrationDeviationY = 500;


        // personal values
        private int _Id = 1;
        /// <summary>
        /// The default name comes from the localized resources, so a new user's name depends on the
        /// UI language in force when the object is created.
        /// </summary>
        private string _Name = Localization.Strings.DefaultUserName;
        /// <summary>
        /// Grid id used when nothing has been loaded; `StartGridName` resolves it through
        /// `GridModel.FindName` each time it is read.
        /// </summary>
        private string _StartGridId = "0-Main";
        private bool _StartUpGridsOnly = true;

        /// <summary>
        /// The mail strings start as null and stay null until set or loaded from a file that has
        /// the attribute.
        /// </summary>
        private string _MailServerPop;
        private string _MailServerSmtp;
        /// <summary>
        /// The POP and SMTP ports default separately: 110 for `MailPort`, 587 for `MailPortSmtp`.
        /// </summary>
        private int _MailPort = 110;
        private int _MailPortSmtp = 587;
        private int _MailFrequency = 10;
        private int _MailReadMax = 20;
        private bool _MailSSL = false;
        private bool _MailSSLSmtp = false;
        private string _MailUsername;
        private string _MailPassword;
        private string _MailUserAddress;
        private string _MailUserAddressName;
        private string _MailSubject;

        /// <summary>
        /// Stored as the integer value of the `GazeTracker.TrackingMethod` enum, so it is saved and
        /// loaded as a plain number; callers cast it back.
        /// </summary>
        private int _TrackingEyeMethod = (int)GazeTracker.TrackingMethod.Both;
        private double _AlternatingEyeSpeed = 5;
        /// <summary>
        /// These fields start from the shared constants, and `Reset` assigns the same constants
        /// back.
        /// </summary>
        private int _TrackingSmoothing = trackingSmoothing;
        private int _TimingStart = timingStart;
        private int _TimingClick = timingClick;
        private int _TimingLost = timingLost;
        private int _TimingWait = timingWait;
        private int _TimingInactivate = timingInactivate;
        private bool _AutoCenter = true;

        private int _CalibrationTimingDecrease = calibrationTimingDecrease;
        private int _CalibrationTimingMove = calibrationTimingMove;
        private int _CalibrationPrecision = calibrationPrecision;
        private int _CalibrationDeviationX = calibrationDeviationX;
        private int _CalibrationDeviationY = calibrationDeviationY;
        private bool _AutoCalibration = false;
        /// <summary>
        /// `CalibrationPoints`, the scroll speeds and `_AlternatingEyeSpeed` use literals that
        /// `Reset` repeats. A new default here must also be written into `Reset`, or the two values
        /// will differ.
        /// </summary>
        private int _CalibrationPoints = 5;
        private int _CalibrationStyle = 0;
        private int _CalibrationObject = 0;
        private double _ScrollingSpeedMaps = 1;
        private double _ScrollingSpeedHtml = 1;
        private double _ScrollingSpeedZoom = 1;
        private double _ScrollingSpeedVertical = 1;
        private double _ScrollingSpeedHorizontal = 1;
        /// <summary>
        /// Dirty flag shared by `OnPropertyChanged`, `Refresh`, `IsUpdated`, `Save` and `Load`;
        /// `Save` with no file argument writes nothing while it is false.
        /// </summary>
        private bool updated = false;
        private bool _StartGridAutomatic = false;

        /// <summary>
        /// `BlinkingSpeedMin` and `BlinkingSpeedMax` are set independently; nothing here keeps the
        /// minimum below the maximum.
        /// </summary>
        private int _BlinkingSpeedMin = 500;
        private int _BlinkingSpeedMax = 1000;

        private double _QuizSpeed = 10;
        private bool _QuizRandom = true;
        private int _QuizNumber = 5;

        private double _SpeedFlipAlbum = 5;

        /// <summary>
        /// Leaves every field at its initializer value. Nothing is read from disk until `Load` is
        /// called, and `Id` should be set first, because `FileName` depends on it.
        /// </summary>
        public UserSettings() {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every notifying setter ends here, so any assignment marks the settings as changed, even
        /// one that stores the value already held.
        /// </summary>
        protected void OnPropertyChanged(string name) {
            // Copies the delegate into a local so a subscriber removed between the null check and
            // the call cannot leave `handler` null at the point of invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            // The flag is set before the subscriber check, so edits count as changes even when
            // nothing is bound.
            updated = true;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        // settings general
        public int Id {
            get { return _Id; }
            // This setter raises no notification and leaves `updated` alone. Changing `Id` alone
            // does not make a default `Save` write, yet it moves the path that `FileName` returns.
            set { _Id = value; }
        }
        public string Name {
            get { return _Name; }
            // Like the other setters, this passes an empty property name, which the
            // `INotifyPropertyChanged` convention treats as "all properties changed", so every
            // bound value is reread.
            set { _Name = value; ; OnPropertyChanged(""); }
        }
        public string StartGridId {
            get { return _StartGridId; }
            set { _StartGridId = value; OnPropertyChanged(""); }
        }
        public string StartGridName {
            // Computed on each read and never stored, so it is absent from the XML and always
            // follows the current `StartGridId`.
            get { return GridModel.FindName(_StartGridId); }
        }
        public bool StartUpGridsOnly {
            get { return _StartUpGridsOnly; }
            set { _StartUpGridsOnly = value; OnPropertyChanged(""); }
        }
        public bool StartGridAutomatic {
            get { return _StartGridAutomatic; }
            set { _StartGridAutomatic = value; OnPropertyChanged(""); }
        }

        // settings email
        public string MailServerPop {
            get { return _MailServerPop; }
            set { _MailServerPop = value; OnPropertyChanged(""); }
        }
        public string MailServerSmtp {
            get { return _MailServerSmtp; }
            set { _MailServerSmtp = value; OnPropertyChanged(""); }
        }
        public int MailPort {
            get { return _MailPort; }
            set { _MailPort = value; OnPropertyChanged(""); }
        }
        public int MailPortSmtp {
            get { return _MailPortSmtp; }
            set { _MailPortSmtp = value; OnPropertyChanged(""); }
        }
        public int MailFrequency {
            get { return _MailFrequency; }
            set { _MailFrequency = value; OnPropertyChanged(""); }
        }
        public int MailReadMax {
            get { return _MailReadMax; }
            set { _MailReadMax = value; OnPropertyChanged(""); }
        }

        public bool MailSSL {
            get { return _MailSSL; }
            set { _MailSSL = value; OnPropertyChanged(""); }
        }
        public bool MailSSLSmtp {
            get { return _MailSSLSmtp; }
            set { _MailSSLSmtp = value; OnPropertyChanged(""); }
        }
        public string MailUsername {
            get { return _MailUsername; }
            set { _MailUsername = value; OnPropertyChanged(""); }
        }
        public string MailPassword {
            get { return _MailPassword; }
            set { _MailPassword = value; OnPropertyChanged(""); }
        }
        public string MailUserAddress {
            get { return _MailUserAddress; }
            set { _MailUserAddress = value; OnPropertyChanged(""); }
        }
        public string MailUserAddressName {
            get { return _MailUserAddressName; }
            set { _MailUserAddressName = value; OnPropertyChanged(""); }
        }
        public string MailSubject {
            get { return _MailSubject; }
            set { _MailSubject = value; OnPropertyChanged(""); }
        }


        // settings gaze tracking
        public int TrackingEyeMethod {
            get { return _TrackingEyeMethod; }
            // Accepts any integer; no check confirms that the value is a defined `TrackingMethod`
            // member.
            set { _TrackingEyeMethod = value; OnPropertyChanged(""); }
        }
        public double AlternatingEyeSpeed {
            get { return _AlternatingEyeSpeed; }
            set { _AlternatingEyeSpeed = value; OnPropertyChanged(""); }
        }
        public int TrackingSmoothing {
            get { return _TrackingSmoothing; }
            set { _TrackingSmoothing = value; OnPropertyChanged(""); }
        }
        public int BlinkingSpeedMin {
            get { return _BlinkingSpeedMin; }
            set { _BlinkingSpeedMin = value; OnPropertyChanged(""); }
        }
        public int BlinkingSpeedMax {
            get { return _BlinkingSpeedMax; }
            set { _BlinkingSpeedMax = value; OnPropertyChanged(""); }
        }


        // settings timing
        public int TimingStart {
            get { return _TimingStart; }
            set { _TimingStart = value; OnPropertyChanged(""); }
        }
        public int TimingClick {
            get { return _TimingClick; }
            set { _TimingClick = value; OnPropertyChanged(""); }
        }
        public int TimingLost {
            get { return _TimingLost; }
            set { _TimingLost = value; OnPropertyChanged(""); }
        }
        public int TimingWait {
            get { return _TimingWait; }
            set { _TimingWait = value; OnPropertyChanged(""); }
        }
        public int TimingInactivate {
            get { return _TimingInactivate; }
            set { _TimingInactivate = value; OnPropertyChanged(""); }
        }
        public bool AutoCenter {
            get { return _AutoCenter; }
            set { _AutoCenter = value; OnPropertyChanged(""); }
        }


        // settings calibration
        public int CalibrationTimingDecrease {
            get { return _CalibrationTimingDecrease; }
            set { _CalibrationTimingDecrease = value; OnPropertyChanged(""); }
        }
        public int CalibrationTimingMove {
            get { return _CalibrationTimingMove; }
            set { _CalibrationTimingMove = value; OnPropertyChanged(""); }
        }
        public int CalibrationPrecision {
            get { return _CalibrationPrecision; }
            set { _CalibrationPrecision = value; OnPropertyChanged(""); }
        }
        public int CalibrationDeviationX {
            get { return _CalibrationDeviationX; }
            set { _CalibrationDeviationX = value; OnPropertyChanged(""); }
        }
        public int CalibrationDeviationY {
            get { return _CalibrationDeviationY; }
            set { _CalibrationDeviationY = value; OnPropertyChanged(""); }
        }
        public bool AutoCalibration {
            get { return _AutoCalibration; }
            set { _AutoCalibration = value; OnPropertyChanged(""); }
        }
    
        public int CalibrationPoints {
            get { return _CalibrationPoints; }
            set { _CalibrationPoints = value; OnPropertyChanged(""); }
        }
        public int CalibrationStyle {
            get { return _CalibrationStyle; }
            set { _CalibrationStyle = value; OnPropertyChanged(""); }
        }
        public int CalibrationObject {
            get { return _CalibrationObject; }
            set { _CalibrationObject = value; OnPropertyChanged(""); }
        }


        //settings quiz
        public double QuizSpeed {
            get { return _QuizSpeed; }
            set { _QuizSpeed = value; OnPropertyChanged(""); }
        }
        public bool QuizRandom {
            get { return _QuizRandom; }
            set { _QuizRandom = value; OnPropertyChanged(""); }
        }
        public int QuizNumber {
            get { return _QuizNumber; }
            set { _QuizNumber = value; OnPropertyChanged(""); }
        }


        // settings scroll
        public double ScrollingSpeedMaps {
            get { return _ScrollingSpeedMaps; }
            set { _ScrollingSpeedMaps = value; OnPropertyChanged(""); }
        }
        public double ScrollingSpeedHtml {
            get { return _ScrollingSpeedHtml; }
            set { _ScrollingSpeedHtml = value; OnPropertyChanged(""); }
        }
        public double ScrollingSpeedZoom {
            get { return _ScrollingSpeedZoom; }
            set { _ScrollingSpeedZoom = value; OnPropertyChanged(""); }
        }
        public double ScrollingSpeedVertical {
            get { return _ScrollingSpeedVertical; }
            set { _ScrollingSpeedVertical = value; OnPropertyChanged(""); }
        }
        public double ScrollingSpeedHorizontal {
            get { return _ScrollingSpeedHorizontal; }
            set { _ScrollingSpeedHorizontal = value; OnPropertyChanged(""); }
        }

        // settings media
        public double SpeedFlipAlbum {
            get { return _SpeedFlipAlbum; }
            set { _SpeedFlipAlbum = value; OnPropertyChanged(""); }
        }






        // data
        public void Refresh() {
            // Forces the dirty flag on and tells bindings to reread everything, so the next
            // `Save()` without a file writes even if no setter ran.
            updated = true;
            OnPropertyChanged("");
        }
        public string DoubleCalibration {
            // Read-only text chosen by asking `GazeTrackerCalibration.IsCalibrated()` on each
            // access: the localized "yes" string when it returns true, otherwise the "no" string.
            // It is not saved.
            get { if (GazeTrackerCalibration.IsCalibrated()) return Localization.Strings.DoubleCalibrationYes; else return Localization.Strings.DoubleCalibrationNo; }
        }
        /// <summary>
        /// Lets outside code read or override the dirty flag directly; the setter raises no
        /// notification.
        /// </summary>
        public bool IsUpdated {
            get { return updated; }
            set { updated = value; }
        }
        public string FileName()
        {
            // The number is padded to at least four digits and joined to
            // `Utilities.DirectoryUserData` with no separator inserted. Id 7 gives "user_0007.xml"
            // and id 12345 gives "user_12345.xml".
            return Utilities.DirectoryUserData + "user_" + this.Id.ToString("0000") + ".xml";
        }
        /// <summary>
        /// Restores only the timing, tracking smoothing, calibration, scrolling and alternating-eye
        /// settings. Name, start grid, mail, eye method, blinking, quiz, album speed,
        /// `CalibrationStyle` and `CalibrationObject` are left as they are.
        /// </summary>
        public void Reset() {
            // Each assignment goes through its setter, so bindings are notified once per property
            // and the settings end up marked as changed.
            TimingStart = timingStart;
            TimingClick = timingClick;
            TimingLost = timingLost;
            TimingWait = timingWait;
            TimingInactivate = timingInactivate;
            AutoCenter = true;
            TrackingSmoothing = trackingSmoothing;
            CalibrationTimingDecrease = calibrationTimingDecrease;
            CalibrationTimingMove = calibrationTimingMove;
            CalibrationPrecision = calibrationPrecision;
            CalibrationDeviationX = calibrationDeviationX;
            CalibrationDeviationY = calibrationDeviationY;
            AutoCalibration = false;
            // These literals must match the field initializers above; they are not tied to
            // constants.
            CalibrationPoints = 5;
            ScrollingSpeedMaps = 1;
            ScrollingSpeedHtml = 1;
            ScrollingSpeedZoom = 1;
            ScrollingSpeedVertical = 1;
            ScrollingSpeedHorizontal = 1;
            AlternatingEyeSpeed = 5;
        }
        /// <summary>
        /// An empty `file` means "the user's own file, and only if changed". Passing an explicit
        /// path writes even when nothing changed, as when exporting to another location.
        /// </summary>
        public void Save(string file = "") {
            // Any failure while opening or writing, such as a missing directory or a locked file,
            // is logged and swallowed. `updated` then stays true, so a later default `Save` tries
            // again.
            try {
                if (file == "") {
                    // Returning here skips all disk access when nothing has changed since the last
                    // load or save.
                    if (updated == false) return;
                    file = FileName();
                }

                var settings = new XmlWriterSettings();
                settings.Indent = true;

                // `XmlWriter.Create` replaces any existing file at this path; `Indent` makes each
                // element start on its own line.
                using (XmlWriter writer = XmlWriter.Create(file, settings)) {
                    writer.WriteStartDocument();
                    writer.WriteComment("File generated by GazeSpeaker");
                    writer.WriteStartElement("User");

                    // All settings are attributes of one `User` element. `Load` matches them by
                    // name, so a renamed attribute here must be renamed in `Load`'s switch as
                    // well.
                    writer.WriteAttributeString("Id", Convert.ToString(Id));
                    writer.WriteAttributeString("Name", Name);
                    writer.WriteAttributeString("StartGridId", StartGridId);
                    writer.WriteAttributeString("StartUpGridsOnly", Convert.ToString(StartUpGridsOnly));
                    writer.WriteAttributeString("StartGridAutomatic", Convert.ToString(StartGridAutomatic));

                    writer.WriteAttributeString("MailServerPop", MailServerPop);
                    writer.WriteAttributeString("MailServerSmtp", MailServerSmtp);
                    writer.WriteAttributeString("MailPort", Convert.ToString(MailPort));
                    writer.WriteAttributeString("MailPortSmtp", Convert.ToString(MailPortSmtp));
                    writer.WriteAttributeString("MailFrequency", Convert.ToString(MailFrequency));
                    writer.WriteAttributeString("MailReadMax", Convert.ToString(MailReadMax));
                    writer.WriteAttributeString("MailSSL", Convert.ToString(MailSSL));
                    writer.WriteAttributeString("MailSSLSmtp", Convert.ToString(MailSSLSmtp));
                    writer.WriteAttributeString("MailUsername", MailUsername);
                    writer.WriteAttributeString("MailPassword", MailPassword);
                    writer.WriteAttributeString("MailUserAddress", MailUserAddress);
                    writer.WriteAttributeString("MailUserAddressName", MailUserAddressName);
                    writer.WriteAttributeString("MailSubject", MailSubject);

                    writer.WriteAttributeString("TrackingEyeMethod", Convert.ToString(TrackingEyeMethod));
                    // `Convert.ToString` formats doubles and booleans with the current culture;
                    // `Load` reads these strings back through `Utilities.DoubleParse` and
                    // `Utilities.BoolParse`.
                    writer.WriteAttributeString("AlternatingEyeSpeed", Convert.ToString(AlternatingEyeSpeed));
                    writer.WriteAttributeString("TrackingSmoothing", Convert.ToString(TrackingSmoothing));
                    writer.WriteAttributeString("BlinkingSpeedMin", Convert.ToString(BlinkingSpeedMin));
                    writer.WriteAttributeString("BlinkingSpeedMax", Convert.ToString(BlinkingSpeedMax));

                    writer.WriteAttributeString("TimingStart", Convert.ToString(TimingStart));
                    writer.WriteAttributeString("TimingClick", Convert.ToString(TimingClick));
                    writer.WriteAttributeString("TimingLost", Convert.ToString(TimingLost));
                    writer.WriteAttributeString("TimingWait", Convert.ToString(TimingWait));
                    writer.WriteAttributeString("TimingInactivate", Convert.ToString(TimingInactivate));
                    writer.WriteAttributeString("AutoCenter", Convert.ToString(AutoCenter));

                    writer.WriteAttributeString("CalibrationTimingDecrease", Convert.ToString(CalibrationTimingDecrease));
                    writer.WriteAttributeString("CalibrationTimingMove", Convert.ToString(CalibrationTimingMove));
                    writer.WriteAttributeString("CalibrationPrecision", Convert.ToString(CalibrationPrecision));
                    writer.WriteAttributeString("CalibrationDeviationX", Convert.ToString(CalibrationDeviationX));
                    writer.WriteAttributeString("CalibrationDeviationY", Convert.ToString(CalibrationDeviationY));
                    writer.WriteAttributeString("AutoCalibration", Convert.ToString(AutoCalibration));
                    writer.WriteAttributeString("CalibrationPoints", Convert.ToString(CalibrationPoints));
                    writer.WriteAttributeString("CalibrationStyle", Convert.ToString(CalibrationStyle));
                    writer.WriteAttributeString("CalibrationObject", Convert.ToString(CalibrationObject));

                    writer.WriteAttributeString("QuizSpeed", Convert.ToString(QuizSpeed));
                    writer.WriteAttributeString("QuizRandom", Convert.ToString(QuizRandom));
                    writer.WriteAttributeString("QuizNumber", Convert.ToString(QuizNumber));

                    writer.WriteAttributeString("ScrollingSpeedMaps", Convert.ToString(ScrollingSpeedMaps));
                    writer.WriteAttributeString("ScrollingSpeedHtml", Convert.ToString(ScrollingSpeedHtml));
                    writer.WriteAttributeString("ScrollingSpeedZoom", Convert.ToString(ScrollingSpeedZoom));
                    writer.WriteAttributeString("ScrollingSpeedVertical", Convert.ToString(ScrollingSpeedVertical));
                    writer.WriteAttributeString("ScrollingSpeedHorizontal", Convert.ToString(ScrollingSpeedHorizontal));

                    writer.WriteAttributeString("SpeedFlipAlbum", Convert.ToString(SpeedFlipAlbum));
                    
                    
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Close();
                    // Cleared only after every attribute and the end of the document were written
                    // without throwing.
                    updated = false;
                }
            }
            catch (Exception e) { log.Error("save", e); }
        }
        /// <summary>
        /// Removes the file at the current `FileName`. Any error is swallowed, and the in-memory
        /// values and the dirty flag are left unchanged.
        /// </summary>
        public void Delete() {
            try {
                File.Delete(FileName());
            }
            catch { }
        }
        /// <summary>
        /// An empty `path` reads the user's own file. Attributes absent from the file leave the
        /// current values untouched, so a file with only `Name` changes only the name.
        /// </summary>
        public void Load(string path = "") {
            XmlTextReader reader = null;
            try {
                XmlDocument doc = new XmlDocument();
                // `FileName` uses the current `Id`, so `Id` must be set before the call to find
                // the right user's file.
                if (path == "") path = FileName();

                // A missing file is not an error: the method returns early, keeping the defaults
                // and leaving `updated` as it was.
                if (!File.Exists(path)) return;

                reader = new XmlTextReader(path);
                // With no resolver, DTD and external entity references in the file are not fetched
                // while reading.
                reader.XmlResolver = null;
                while (reader.Read()) {
                    // Every `User` element found anywhere in the file is applied in document
                    // order, so with two such elements the later one's attributes overwrite the
                    // earlier one's.
                    if (reader.NodeType == System.Xml.XmlNodeType.Element) if (reader.Name == "User") {
                        // Walks the attributes of the current element one by one; `reader.Name`
                        // and `reader.Value` then refer to the attribute, not the element.
                        while (reader.MoveToNextAttribute()) {
                            switch (reader.Name) {
                                // Loading an `Id` attribute changes `FileName`, so a later default
                                // `Save` writes to the file named by the loaded id. For example,
                                // reading "user_0003.xml" containing `Id="4"` leads to saving
                                // "user_0004.xml".
                                case "Id": Id = Utilities.IntParse(reader.Value); break;
                                case "Name": Name = reader.Value; break;
                                case "StartGridId": StartGridId = reader.Value; break;
                                case "StartUpGridsOnly": StartUpGridsOnly = Utilities.BoolParse(reader.Value); break;
                                case "StartGridAutomatic": StartGridAutomatic = Utilities.BoolParse(reader.Value); break;
                                case "MailServerPop": MailServerPop = reader.Value; break;
                                case "MailServerSmtp": MailServerSmtp = reader.Value; break;
                                case "MailPort": MailPort = Utilities.IntParse(reader.Value); break;
                                case "MailPortSmtp": MailPortSmtp = Utilities.IntParse(reader.Value); break;
                                case "MailFrequency": MailFrequency = Utilities.IntParse(reader.Value); break;
                                case "MailReadMax": MailReadMax = Utilities.IntParse(reader.Value); break;
                                case "MailSSL": MailSSL = Utilities.BoolParse(reader.Value); break;
                                case "MailSSLSmtp": MailSSLSmtp = Utilities.BoolParse(reader.Value); break;
                                case "MailUsername": MailUsername = reader.Value; break;
                                case "MailPassword": MailPassword = reader.Value; break;
                                case "MailUserAddress": MailUserAddress = reader.Value; break;
                                case "MailUserAddressName": MailUserAddressName = reader.Value; break;
                                case "MailSubject": MailSubject = reader.Value; break;

                                case "TrackingEyeMethod": TrackingEyeMethod = Utilities.IntParse(reader.Value); break;
                                case "AlternatingEyeSpeed": AlternatingEyeSpeed = Utilities.DoubleParse(reader.Value); break;
                                case "TrackingSmoothing": TrackingSmoothing = Utilities.IntParse(reader.Value); break;
                                case "BlinkingSpeedMin": BlinkingSpeedMin = Utilities.IntParse(reader.Value); break;
                                case "BlinkingSpeedMax": BlinkingSpeedMax = Utilities.IntParse(reader.Value); break;

                                case "TimingStart": TimingStart = Utilities.IntParse(reader.Value); break;
                                case "TimingClick": TimingClick = Utilities.IntParse(reader.Value); break;
                                case "TimingLost": TimingLost = Utilities.IntParse(reader.Value); break;
                                case "TimingWait": TimingWait = Utilities.IntParse(reader.Value); break;
                                case "TimingInactivate": TimingInactivate = Utilities.IntParse(reader.Value); break;
                                case "AutoCenter": AutoCenter = Utilities.BoolParse(reader.Value); break;

                                case "CalibrationTimingDecrease": CalibrationTimingDecrease = Utilities.IntParse(reader.Value); break;
                                case "CalibrationTimingMove": CalibrationTimingMove = Utilities.IntParse(reader.Value); break;
                                case "CalibrationPrecision": CalibrationPrecision = Utilities.IntParse(reader.Value); break;
                                case "CalibrationDeviationX": CalibrationDeviationX = Utilities.IntParse(reader.Value); break;
                                case "CalibrationDeviationY": CalibrationDeviationY = Utilities.IntParse(reader.Value); break;
                                case "AutoCalibration": AutoCalibration = Utilities.BoolParse(reader.Value); break;
                                case "CalibrationPoints": CalibrationPoints = Utilities.IntParse(reader.Value); break;
                                case "CalibrationStyle": CalibrationStyle = Utilities.IntParse(reader.Value); break;
                                case "CalibrationObject": CalibrationObject = Utilities.IntParse(reader.Value); break;
                                
                                case "QuizSpeed": QuizSpeed = Utilities.DoubleParse(reader.Value); break;
                                case "QuizRandom": QuizRandom = Utilities.BoolParse(reader.Value); break;
                                case "QuizNumber": QuizNumber = Utilities.IntParse(reader.Value); break;


                                case "ScrollingSpeedMaps": ScrollingSpeedMaps = Utilities.DoubleParse(reader.Value); break;
                                case "ScrollingSpeedHtml": ScrollingSpeedHtml = Utilities.DoubleParse(reader.Value); break;
                                case "ScrollingSpeedZoom": ScrollingSpeedZoom = Utilities.DoubleParse(reader.Value); break;
                                case "ScrollingSpeedVertical": ScrollingSpeedVertical = Utilities.DoubleParse(reader.Value); break;
                                case "ScrollingSpeedHorizontal": ScrollingSpeedHorizontal = Utilities.DoubleParse(reader.Value); break;
                                case "SpeedFlipAlbum": SpeedFlipAlbum = Utilities.DoubleParse(reader.Value); break;

                                // Unknown attributes are logged and skipped, so files with extra
                                // attributes still load, and the remaining known attributes are
                                // still applied.
                                default: log.Error("unexpected tag in load xml" + reader.Name); break;
                            }
                        }
                    }
                }
                // The setters called above all set the dirty flag, so it is cleared here to mark
                // the loaded state as saved. If parsing throws first, values already applied stay
                // in place and the flag stays set.
                updated = false;
            }
            catch (Exception e) { log.Error("load", e); }
            finally { if (reader != null) reader.Close(); }
        }
    }
}
