/*
 * Holds the application-wide user preferences, exposes them as bindable properties, and persists
 * them as attributes of a single GlobalSettings element in GlobalSettings.xml under the user-data
 * directory. Most setters store the value and raise PropertyChanged with an empty name, which WPF
 * bindings treat as a change to every property, and that same call sets the flag behind IsUpdated.
 * Several setters resolve related state as they go: the language id and code are kept in step and
 * re-select the speech voices, and theme, voice and keyboard names are matched to list indexes
 * from GazeThemes, GazeSpeech and GridModel. Load assigns through these setters, so their side
 * effects run in file order, then fills empty strings with defaults and clears the flag; Save
 * writes everything back and also clears it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows;
using log4net;

namespace GazeSpeaker
{
    class GlobalSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The updated flag is set only when at least one handler is subscribed, so changes made
        /// while nothing listens leave IsUpdated false.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
                updated = true;
            }
        }

        private readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Dirty flag read through IsUpdated; cleared after a successful Save and at the end of a
        /// successful Load.
        /// </summary>
        private bool updated = false;

        /// <summary>
        /// Plain auto-properties: assigning them raises no PropertyChanged and does not set the
        /// updated flag, so changing one of these alone never makes IsUpdated true.
        /// </summary>
        public bool IsAdmin { get; set; }
        public int SessionId { get; set; }
        public int UserId { get; set; }
        public int UserCounter { get; set; }
        public string PredictiveURL { get; set; }

        /// <summary>
        /// Defaults for the plain properties; the bindable settings take theirs from the field
        /// initializers below, and either kind keeps its current value when Load finds no matching
        /// attribute.
        /// </summary>
        public GlobalSettings()
        {
            SessionId = 1;
            UserId = 1;
            UserCounter = 1;
            GridIdMasterKey = "_USER_";
            Version = "0.9.5";
            GridIdCounter = 1;
            IsAdmin = false;
            PredictiveURL = "";
        }

        public bool IsUpdated { get { return updated;  } }
        public string Version { get; set; }
        public string GridIdMasterKey { get; set; }
        public int GridIdCounter { get; set; }    // This is used to create a unique ID to identifiy grid. it will be persitied with the file system database.

        /// <summary>
        /// _KeyboardIndex is only a cache that the KeyboardIndex getter recomputes from
        /// _KeyboardId; the id is what Save writes.
        /// </summary>
        private int _KeyboardIndex = -1;
        private string _KeyboardId = "";
        private bool _KeyboardSpeakKeys = false;
        private bool _KeyboardSpeakText = true;
        private bool _KeyboardSpeakSentences = true;
        private int _KeyboardTips = 0;
        private int _DefaultLanguageId = -1;
        private string _DefaultLanguage = "";
        private bool _InputBeep = false;
        private double _TextRatio = 1.0;
        private double _WriterRatio = 1.0;
        private double _KeysRatio = 1.0;
        private int _ColorPointer = 0;
        private int _ColorProgress = 3;
        private double _PointerSizeRatio = 1.0;
        private double _PointerOpacity = 0.7;

        private string _Theme = "";
        /// <summary>
        /// Index fields start at -1 until a name or index setter resolves them against their lists.
        /// </summary>
        private int _ThemeIndex = -1;

        private string _Voice = "";
        private int _VoiceIndex = -1;

        private string _SystemVoice = "";
        private int _SystemVoiceIndex = -1;

        private int _InputMode = GazeSettings.InputModes.Eyes;
        private int _InputSelectionMode = GazeSettings.SelectionModes.Dwell;

        private bool _AutoUpdate = true;

        private bool _ClosedDictionary = false;

        private int _ActivationEffect = (int)GazeSpeaker.ActivationEffect.CursorGauge;

        private int _TrackingSystem = 2;

        public  int KeyboardIndex
        {
            // Looks the saved id up in GridModel.Keyboards on every read instead of trusting the
            // cache; with keyboards A, B, C and id B it returns 1. If the id is not found, it
            // logs, falls back to the first keyboard and rewrites _KeyboardId to match without
            // raising PropertyChanged. With no keyboards at all, it returns -1.
            get
            {
                int index = -1;
                foreach( Grid grid in GridModel.Keyboards )
                { 
                    index++;
                    if ( grid.Id == _KeyboardId)
                    {
                        _KeyboardIndex = index;
                        return _KeyboardIndex;
                    }
                }
                if (GridModel.Keyboards.Count > 0)
                {
                    log.Error("keyboard not found:" + _KeyboardId);
                    _KeyboardIndex = 0;
                    _KeyboardId = GridModel.Keyboards[0].Id;
                    return _KeyboardIndex;
                }
                _KeyboardIndex = -1;
                log.Error("no keyboard; cannot allocate setting keyboard:" + _KeyboardId);
                return _KeyboardIndex;
            }
            set
            {
                _KeyboardIndex = value;
                // An out-of-range index leaves _KeyboardId unchanged, and because the getter
                // recomputes from the id, the next read returns the old keyboard's position rather
                // than the value just set.
                if ((value < GridModel.Keyboards.Count) && (value >= 0)) _KeyboardId = GridModel.Keyboards[value].Id;
                OnPropertyChanged("");
            }
        }

        public string KeyboardId
        {
            get
            {
                return _KeyboardId;
            }
            set
            {
                _KeyboardId = value;
                OnPropertyChanged("");
            }
        }

        public bool KeyboardSpeakKeys
        {
            get
            {
                return _KeyboardSpeakKeys;
            }
            set
            {
                _KeyboardSpeakKeys = value;
                OnPropertyChanged("");
            }
        }

        public bool KeyboardSpeakText
        {
            get
            {
                return _KeyboardSpeakText;
            }
            set
            {
                _KeyboardSpeakText = value;
                OnPropertyChanged("");
            }
        }

        public bool KeyboardSpeakSentences
        {
            get
            {
                return _KeyboardSpeakSentences;
            }
            set
            {
                _KeyboardSpeakSentences = value;
                OnPropertyChanged("");
            }
        }

        public int KeyboardTips
        {
            get
            {
                return _KeyboardTips;
            }
            set
            {
                _KeyboardTips = value;
                OnPropertyChanged("");
            }
        }

        public int DefaultLanguageId
        {
            get
            {
                return _DefaultLanguageId;
            }
            set
            {
                // The numeric id and the language code are kept in step through GazeLanguages, and
                // the speech voices are switched to that language; the DefaultLanguage setter does
                // the same from the code side.
                _DefaultLanguageId = value;
                _DefaultLanguage = GazeLanguages.Language(value);
                GazeSpeech.SetVoicesLanguage(_DefaultLanguage);
                OnPropertyChanged("");
            }
        }

        public string DefaultLanguage
        {
            get
            {
                return _DefaultLanguage;
            }
            set
            {
                _DefaultLanguage = value;
                _DefaultLanguageId = GazeLanguages.LanguageId(value);
                GazeSpeech.SetVoicesLanguage(_DefaultLanguage);
                OnPropertyChanged("");
            }
        }

        public bool InputBeep
        {
            get
            {
                return _InputBeep;
            }
            set
            {
                _InputBeep = value;
                OnPropertyChanged("");
            }
        }

        public double TextRatio
        {
            get
            {
                return _TextRatio;
            }
            set
            {
                // Rounded to one decimal place, so 1.26 is stored as 1.3; WriterRatio, KeysRatio,
                // PointerSizeRatio and PointerOpacity round the same way.
                _TextRatio = Math.Round( value, 1 );
                OnPropertyChanged("");
            }
        }

        public double WriterRatio
        {
            get
            {
                return _WriterRatio;
            }
            set
            {
                _WriterRatio = Math.Round( value, 1 ); ;
                OnPropertyChanged("");
            }
        }
        public double KeysRatio
        {
            get
            {
                return _KeysRatio;
            }
            set
            {
                _KeysRatio = Math.Round( value, 1 ); ;
                OnPropertyChanged("");
            }
        }
        public int ColorPointer
        {
            get
            {
                return _ColorPointer;
            }
            set
            {
                _ColorPointer = value;
                OnPropertyChanged("");
            }
        }
        public int ColorProgress
        {
            get
            {
                return _ColorProgress;
            }
            set
            {
                _ColorProgress = value;
                OnPropertyChanged("");
            }
        }

        public double PointerSizeRatio
        {
            get
            {
                return _PointerSizeRatio;
            }
            set
            {
                _PointerSizeRatio =Math.Round( value, 1 ); ;
                OnPropertyChanged("");
            }
        }
        public double PointerOpacity
        {
            get
            {
                return _PointerOpacity;
            }
            set
            {
                _PointerOpacity = Math.Round( value, 1 ); ;
                OnPropertyChanged("");
            }
        }



        /// <summary>
        /// Not stored here; read from GazeSpeech on each access.
        /// </summary>
        public List<GazeVoice> LanguageVoices 
        {
            get
            {
                return GazeSpeech.LanguageVoices;
            }
        }

        public string Theme 
        {
            get
            {
                return _Theme;
            }
            set
            {
                // An unknown theme name falls back to the first entry of GazeThemes.AllThemes with
                // index 0. An unknown name is kept as given, with a negative index, only when no
                // themes are loaded.
                _ThemeIndex = GazeThemes.FindIndex(value);
                if ((_ThemeIndex < 0) & (GazeThemes.AllThemes.Count > 0)) 
                { 
                    _ThemeIndex = 0;
                    _Theme = GazeThemes.AllThemes[0].Id;
                }
                else 
                    _Theme = value;
                OnPropertyChanged("");
            }
        }
        public int ThemeIndex
        {
            get
            {
                return _ThemeIndex;
            }
            set
            {
                _ThemeIndex = value;
                // An out-of-range index is stored but leaves the theme name untouched, so Theme
                // and ThemeIndex can disagree until one of them is set again; VoiceIndex and
                // SystemVoiceIndex behave the same way.
                if ((value < GazeThemes.AllThemes.Count) && (value >= 0)) _Theme = GazeThemes.AllThemes[value].Id;
                OnPropertyChanged("");
            }
        }

        public string Voice
        {
            get
            {
                return _Voice;
            }
            set
            {
                // The name is stored whatever index GazeSpeech.FindIndex returns, unlike Theme,
                // which replaces unknown names.
                _VoiceIndex = GazeSpeech.FindIndex(value);
                _Voice = value;
                OnPropertyChanged("");
            }
        }
        public int VoiceIndex
        {
            get
            {
                return _VoiceIndex;
            }
            set
            {
                _VoiceIndex = value;
                // Names come from GazeSpeech.LanguageVoices, the same list that SystemVoiceIndex
                // draws from.
                if ((value < GazeSpeech.LanguageVoices.Count) && (value >= 0)) _Voice = GazeSpeech.LanguageVoices[value].Name;
                OnPropertyChanged("");
            }
        }

        public string SystemVoice
        {
            get
            {
                return _SystemVoice;
            }
            set
            {
                _SystemVoiceIndex = GazeSpeech.FindIndex(value);
                _SystemVoice = value;
                OnPropertyChanged("");
            }
        }
        public int SystemVoiceIndex
        {
            get
            {
                return _SystemVoiceIndex;
            }
            set
            {
                _SystemVoiceIndex = value;
                if ((value < GazeSpeech.LanguageVoices.Count) && (value >= 0)) _SystemVoice = GazeSpeech.LanguageVoices[value].Name;
                OnPropertyChanged("");
            }
        }



        /// <summary>
        /// Computed from GazeLanguages on each read and never saved.
        /// </summary>
        public FlowDirection Flow 
        {
            get 
            {
                return GazeLanguages.CurrentFlow();
            }
            
        }

        public int InputMode
        {
            get { return _InputMode; }
            set 
            { 
                _InputMode = value;
                OnPropertyChanged("");
            }
        }

        public int InputSelectionMode
        {
            get { return _InputSelectionMode; }
            set
            {
                _InputSelectionMode = value;
                OnPropertyChanged("");
            }
        }
        /// <summary>
        /// The selection mode applies only in Eyes mode. This flag and the other Enabled flags are
        /// derived from InputMode and have no notification of their own; the empty-name
        /// notification from the InputMode setter refreshes them as well.
        /// </summary>
        public bool InputSelectionEnabled
        {
            get
            {
                return (InputMode == GazeSettings.InputModes.Eyes);
            }
        }

        public bool AutoUpdate
        {
            get { return _AutoUpdate; }
            set
            {
                _AutoUpdate = value;
                OnPropertyChanged("");
            }
        }

        public bool ClosedDictionary
        {
            get { return _ClosedDictionary; }
            set
            {
                _ClosedDictionary = value;
                OnPropertyChanged("");
            }
        }


        public bool ActivationEffectEnabled
        {
            get
            {
                return (InputMode == GazeSettings.InputModes.Mouse) || (InputMode == GazeSettings.InputModes.Eyes);
            }
        }

        public int ActivationEffect
        {
            get { return _ActivationEffect; }
            set
            {
                _ActivationEffect = value;
                OnPropertyChanged("");
            }
        }

        public bool TrackingSystemEnabled
        {
            get
            {
                // Mode 3 also counts here, although Load rewrites a stored 3 as Eyes with Click
                // selection, so this case arises only when InputMode is set to 3 after loading.
                return (InputMode == GazeSettings.InputModes.Eyes) || (InputMode == 3);
            }
        }

        public int TrackingSystem
        {
            get { return _TrackingSystem; }
            set
            {
                _TrackingSystem = value;
                OnPropertyChanged("");
            }
        }

       


        public string FileName()
        {
            // The path is plain concatenation, so the directory string must end with a separator
            // for the file to land inside it.
            return Utilities.DirectoryUserData + "GlobalSettings.xml";
        }

        public bool Exists()
        {
            return File.Exists(FileName());
        }

        /// <summary>
        /// Every setting becomes an attribute of one GlobalSettings element, with numbers and
        /// booleans written by ToString in the current culture. The file is replaced on each save,
        /// and a failure is logged and leaves the updated flag as it was.
        /// </summary>
        public void Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            try
            {
                using (XmlWriter writer = XmlWriter.Create(FileName(), settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteComment("File generated by GazeSpeaker");
                    writer.WriteStartElement("GlobalSettings");
                    writer.WriteAttributeString("SessionId", SessionId.ToString());
                    writer.WriteAttributeString("UserId", UserId.ToString());
                    writer.WriteAttributeString("UserCounter", UserCounter.ToString());
                    writer.WriteAttributeString("Version", Version);
                    writer.WriteAttributeString("GridIdMasterKey", GridIdMasterKey);
                    writer.WriteAttributeString("GridIdCounter",GridIdCounter.ToString());
                    // DefaultLanguage is written before Voice and SystemVoice, and Load applies
                    // attributes in document order, so on reload the voice language is set before
                    // the voice setters run their lookups.
                    writer.WriteAttributeString("DefaultLanguage", DefaultLanguage);
                    writer.WriteAttributeString("KeyboardId", KeyboardId);
                    writer.WriteAttributeString("KeyboardSpeakKeys", KeyboardSpeakKeys.ToString());
                    writer.WriteAttributeString("KeyboardSpeakText", KeyboardSpeakText.ToString());
                    writer.WriteAttributeString("KeyboardSpeakSentences", KeyboardSpeakSentences.ToString());
                    writer.WriteAttributeString("KeyboardTips", KeyboardTips.ToString());
                    writer.WriteAttributeString("Voice", Voice);
                    writer.WriteAttributeString("SystemVoice", SystemVoice);
                    writer.WriteAttributeString("Theme", Theme);
                    writer.WriteAttributeString("InputBeep", InputBeep.ToString());
                    writer.WriteAttributeString("TextRatio", TextRatio.ToString() );
                    writer.WriteAttributeString("WriterRatio", WriterRatio.ToString());
                    writer.WriteAttributeString("KeysRatio", KeysRatio.ToString() );
                    writer.WriteAttributeString("InputMode", InputMode.ToString());
                    writer.WriteAttributeString("InputSelectionMode", InputSelectionMode.ToString());
                    writer.WriteAttributeString("ActivationEffect", ActivationEffect.ToString());
                    writer.WriteAttributeString("TrackingSystem", TrackingSystem.ToString());
                    writer.WriteAttributeString("IsAdmin", IsAdmin.ToString());
                    writer.WriteAttributeString("PredictiveURL", PredictiveURL);
                    writer.WriteAttributeString("AutoUpdate", AutoUpdate.ToString());
                    writer.WriteAttributeString("ClosedDictionary", ClosedDictionary.ToString());
                    writer.WriteAttributeString("ColorPointer", ColorPointer.ToString());
                    writer.WriteAttributeString("ColorProgress", ColorProgress.ToString());
                    // Pointer size and opacity are stored as whole percentages: 0.7 is written as
                    // 70, and Load divides by 100.0 to get 0.7 back. The other ratios are written
                    // as decimal text.
                    writer.WriteAttributeString("PointerSizeRatio", Math.Round(PointerSizeRatio * 100).ToString());
                    writer.WriteAttributeString("PointerOpacity", Math.Round(PointerOpacity * 100).ToString());
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    writer.Close();
                    updated = false;
                }
            }
            catch (Exception ex)
            {
                log.Error("save", ex);
            }
        }

        /// <summary>
        /// Reads the attributes of the GlobalSettings element in document order and applies each
        /// through its property setter, so setter side effects run and unknown attribute names are
        /// only logged. Attributes absent from the file leave the current values in place.
        /// </summary>
        public void Load()
        {
            XmlTextReader textReader = null;
            try
            {
                textReader = new XmlTextReader(FileName());
                // With no resolver, the reader does not fetch external resources such as DTDs or
                // entities that the file refers to.
                textReader.XmlResolver = null;
                while (textReader.Read())
                {
                    if (textReader.NodeType == XmlNodeType.Element)
                    {
                        if (textReader.Name == "GlobalSettings")
                        {
                            while (textReader.MoveToNextAttribute())
                            {
                                switch (textReader.Name)
                                {
                                    case "SessionId":
                                        SessionId = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "UserId":
                                        UserId = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "UserCounter":
                                        UserCounter = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "Version":
                                        Version = textReader.Value;
                                        break;
                                    case "GridIdMasterKey":
                                        GridIdMasterKey = textReader.Value;
                                        break;
                                    case "GridIdCounter":
                                        GridIdCounter = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "DefaultLanguage":
                                        DefaultLanguage = textReader.Value;
                                        break;
                                    case "KeyboardId":
                                        KeyboardId = textReader.Value;
                                        break;
                                    case "KeyboardSpeakKeys":
                                        KeyboardSpeakKeys = Utilities.BoolParse(textReader.Value);
                                        break;
                                    case "KeyboardSpeakText":
                                        KeyboardSpeakText = Utilities.BoolParse(textReader.Value);
                                        break;
                                    case "KeyboardSpeakSentences":
                                        KeyboardSpeakSentences = Utilities.BoolParse(textReader.Value);
                                        break;
                                    case "KeyboardTips":
                                        KeyboardTips = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "Voice":
                                        Voice = textReader.Value;
                                        break;
                                    case "SystemVoice":
                                        SystemVoice = textReader.Value;
                                        break;
                                    case "Theme":
                                        Theme = textReader.Value;
                                        break;
                                    case "PredictiveURL":
                                        PredictiveURL = textReader.Value;
                                        break;
                                    case "InputBeep":
                                        InputBeep = Utilities.BoolParse(textReader.Value);
                                        break;
                                    case "TextRatio":
                                        TextRatio = Utilities.DoubleParse(textReader.Value);
                                        break;
                                    case "WriterRatio":
                                        WriterRatio = Utilities.DoubleParse(textReader.Value);
                                        break;
                                    case "KeysRatio":
                                        KeysRatio = Utilities.DoubleParse(textReader.Value);
                                        break;
                                    case "InputMode":
                                        InputMode = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "InputSelectionMode":
                                        InputSelectionMode = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "ActivationEffect":
                                        ActivationEffect = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "TrackingSystem":
                                        TrackingSystem = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "IsAdmin":
                                        IsAdmin = Utilities.BoolParse(textReader.Value);
                                        break;
                                    case "AutoUpdate":
                                        AutoUpdate = Utilities.BoolParse(textReader.Value);
                                        break;
                                    case "ClosedDictionary":
                                        ClosedDictionary = Utilities.BoolParse(textReader.Value);
                                        break;
                                    case "ColorPointer":
                                        ColorPointer = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "ColorProgress":
                                        ColorProgress = Utilities.IntParse(textReader.Value);
                                        break;
                                    case "PointerSizeRatio":
                                        // Reverses Save's percentage encoding, turning 70 into
                                        // 0.7.
                                        PointerSizeRatio = (Utilities.IntParse(textReader.Value) / 100.0);
                                        break;
                                    case "PointerOpacity":
                                        PointerOpacity = (Utilities.IntParse(textReader.Value) / 100.0);
                                        break;
                                    default:
                                        log.Error("unexpected tag in load xml" + textReader.Name);
                                        break;
                                }
                            }
                        }
                    }
                }
                // Defaults for values the file did not supply; the language is settled first
                // because the voice lookups on the next two lines take it as their argument.
                if (DefaultLanguage=="") DefaultLanguage = "en";
                if (Voice == "") Voice = GazeSpeech.FindDefaultVoice(DefaultLanguage );
                if (SystemVoice == "") SystemVoice = GazeSpeech.FindSystemVoice(DefaultLanguage);
                if (Theme == "") Theme = "0-default";
                if (KeyboardId == "") KeyboardId = "Keyboard";
                // A stored input mode 3 is rewritten as Eyes with Click selection, so the loaded
                // settings never keep mode 3.
                if (InputMode == 3)
                {
                    InputMode = GazeSettings.InputModes.Eyes;
                    InputSelectionMode = GazeSettings.SelectionModes.Click;
                }
                // Needed because the setters above set the flag whenever a listener is attached,
                // and a freshly loaded state counts as unchanged. If reading throws, this line and
                // the defaults above are skipped.
                updated = false;
            }
            catch (Exception ex)
            {
                log.Error("load", ex);
            }
            finally
            {
                // Closes the reader on every path, including failure.
                if (textReader != null) textReader.Close();
            }
        }
    }
}
