/*
 * Represents one quiz and its questions, read from and written to an XML file whose name without
 * extension becomes Id. Load streams the file with an XmlTextReader. It fills the quiz fields from
 * the Quiz element's attributes and appends one QuizQuestion per QuizQuestion element, then builds
 * the icon list from the image files in the quiz's media folder. Icon and IconIndex resolve
 * against that list, Media and MediaIndex against GridQuiz.MediaList, and IconImage turns the
 * chosen icon into a bitmap. Save writes the same attributes back so that Load can read them
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace GazeSpeaker
{
    /// <summary>
    /// Every setter raises PropertyChanged with an empty name, which WPF bindings treat as a change
    /// to all properties, so derived values such as IconImage refresh whenever any field changes.
    /// </summary>
    public class Quiz : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Property Helpers
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion Property Helpers
        #region Backing Fields
        string _Id;
        string _Category = "";
        string _Title = "";
        string _Description = "", _Author = "";
        string _Media = "";
        /// <summary>
        /// Index into GridQuiz.MediaList, -1 until Media or MediaIndex sets it.
        /// </summary>
        int _MediaIndex = -1;
        string _Icon = "";
        int _IconIndex = -1;
        /// <summary>
        /// Load, Save and Copy never touch this field, so it keeps QuizType.User unless a caller
        /// sets it.
        /// </summary>
        public QuizType Type = QuizType.User;

        /// <summary>
        /// When built by LoadIconList, entry 0 is the empty string, which stands for no icon.
        /// </summary>
        List<string> _IconList = new List<string>();
        List<QuizQuestion> _Questions = new List<QuizQuestion>();
        #endregion Backing Fields

        #region Constructor
        public Quiz()
        {
            _Questions = new List<QuizQuestion>();
        }

        /// <summary>
        /// Gives the new quiz its own copy of each question, so edits to the copy leave this quiz
        /// alone. Id and Type are not copied, and LoadIconList is not called, so the copy's
        /// IconList is empty and its Icon setter keeps the icon name as given.
        /// </summary>
        public Quiz Copy()
        {
            Quiz q = new Quiz();
            q.Title = this.Title;
            q.Category = this.Category;
            q.Description = this.Description;
            q.Author = this.Author;
            q.Icon = this.Icon;
            q.Media = this.Media;
            foreach (QuizQuestion qq in this.Questions)
                q.Questions.Add(qq.Copy());
            return q;
        }
        #endregion Constructor
        #region Properties
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
                this.OnPropertyChanged("");
            }
        }
        
        public string Category
        {
            get
            {
                return _Category;
            }
            set
            {
                _Category = value;
                this.OnPropertyChanged("");
            }
        }
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                _Title = value;
                this.OnPropertyChanged("");
            }
        }
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                this.OnPropertyChanged("");
            }
        }
        public string Author
        {
            get
            {
                return _Author;
            }
            set
            {
                _Author = value;
                this.OnPropertyChanged("");
            }
        }
        public string Media
        {
            get
            {
                return _Media;
            }
            set
            {
                // The name is looked up in GridQuiz.MediaList. If it is not found and the list has
                // entries, the quiz falls back to the first entry and index 0. If the list is
                // empty, the given name is kept with whatever index the lookup returned. Example:
                // a name with no match, against a list of two entries, leaves Media set to the
                // first entry and MediaIndex at 0.
                _MediaIndex = GridQuiz.GetMediaIndex(value);
                if (_MediaIndex < 0 && GridQuiz.MediaList.Count > 0)
                {
                    _MediaIndex = 0;
                    _Media = GridQuiz.MediaList[0];
                }
                else
                    _Media = value;
                this.OnPropertyChanged("");
            }
        }
        public int MediaIndex
        {
            get
            {
                return _MediaIndex;
            }
            set
            {
                // The index is stored even when it is out of range; in that case only the index
                // changes and Media keeps its previous name.
                _MediaIndex = value;
                if (value >= 0 && value < GridQuiz.MediaList.Count)
                    _Media = GridQuiz.MediaList[value];
                this.OnPropertyChanged("");
            }
        }
        public string Icon
        {
            get
            {
                return _Icon;
            }
            set
            {
                // An unknown icon falls back to _IconList[0], which is "" once LoadIconList has
                // run. During Load the list is not built yet, so the value from the file is kept
                // unchanged.
                _IconIndex = GetIconIndex(value);
                if (_IconIndex < 0 && _IconList.Count > 0)
                {
                    _IconIndex = 0;
                    _Icon = _IconList[0];
                }
                else
                    _Icon = value;
                this.OnPropertyChanged("");
            }
        }
        public int IconIndex
        {
            get
            {
                return _IconIndex;
            }
            set
            {
                // As with MediaIndex, an out-of-range index is stored as is and leaves Icon
                // unchanged; 0 selects the empty entry once the list is built.
                _IconIndex = value;
                if (value >= 0 && value < _IconList.Count)
                    _Icon = _IconList[value];
                this.OnPropertyChanged("");
            }
        }
        public List<string> IconList
        {
            get
            {
                return _IconList;
            }
        }
        /// <summary>
        /// Rebuilds _IconList from the image files in the folder Utilities.DirectoryQuizMedia
        /// followed by _Media, after an empty first entry. Files are grouped by extension in the
        /// order jpg, png, gif, so a folder holding b.png and a.jpg gives "", a.jpg, b.png. Load
        /// calls this at its end, after Media has been read.
        /// </summary>
        void LoadIconList()
        {
            try
            {
                _IconList.Clear();
                _IconList.Add("");
                string mydir = Utilities.DirectoryQuizMedia + _Media;
                string[] files = System.IO.Directory.GetFiles(mydir, "*.jpg");
                foreach (string s in files)
                    _IconList.Add(s.Substring(mydir.Length, s.Length - mydir.Length));
                files = System.IO.Directory.GetFiles(mydir, "*.png");
                foreach (string s in files)
                    _IconList.Add(s.Substring(mydir.Length, s.Length - mydir.Length));
                files = System.IO.Directory.GetFiles(mydir, "*.gif");
                foreach (string s in files)
                    _IconList.Add(s.Substring(mydir.Length, s.Length - mydir.Length));
            }
            catch (Exception ex)
            {
                // If the folder cannot be read, the error is logged and the list keeps the entries
                // added so far, at least the empty one.
                log.Error("LoadIconList", ex);
            }
        }
        /// <summary>
        /// Returns the position of icon in _IconList, compared case-insensitively, or -1 when the
        /// list is empty or has no match. With a non-empty list, a null icon throws inside the loop
        /// and is logged, which also gives -1.
        /// </summary>
        int GetIconIndex(string icon)
        {
            try
            {
                if (_IconList.Count < 1) return -1;
                int n = 0;
                foreach (string s in _IconList)
                {
                    if (s.ToLower() == icon.ToLower()) return n;
                    n++;
                }
                return -1;
            }
            catch (Exception ex)
            {
                log.Error("GetIconIndex", ex);
                return -1;
            }
        }
        /// <summary>
        /// Loads the file at DirectoryQuizMedia + Media + Icon when Icon is not empty and that file
        /// exists. In every other case, including a failed load, it returns the theme's
        /// ImageContact image.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage IconImage
        {
            get
            {
                try
                {
                    if (Icon != "")
                    {
                        string f = Utilities.DirectoryQuizMedia + Media + Icon;
                        if (System.IO.File.Exists(f))
                        {
                            return new System.Windows.Media.Imaging.BitmapImage(new Uri(f));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("photo", ex);
                }
                return GazeThemes.Theme.ImageContact;
            }
        }
        /// <summary>
        /// Load appends to this list without clearing it, so loading into a quiz that already holds
        /// questions keeps the old ones ahead of the new.
        /// </summary>
        public List<QuizQuestion> Questions
        {
            get
            {
                return _Questions;
            }
            set
            {
                _Questions = value;
                this.OnPropertyChanged("");
            }
        }
        #endregion Properties
        /// <summary>
        /// Id is taken from the file name, so a later Save writes back to the same name. Only Quiz
        /// and QuizQuestion elements are read; the Questions wrapper that Save writes, and end
        /// elements, are passed over. An error in a single attribute is swallowed so the rest still
        /// load. Any other error is logged, leaves what was read so far in place and skips
        /// LoadIconList.
        /// </summary>
        public void Load(string location)
        {
            System.Xml.XmlTextReader myXmlTextReader = null;
            try
            {
                Id = Path.GetFileNameWithoutExtension(location);
                var doc = new System.Xml.XmlDocument();
                QuizQuestion qq = new QuizQuestion();

                myXmlTextReader = new System.Xml.XmlTextReader(location);
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                myXmlTextReader.XmlResolver = null;
                while (myXmlTextReader.Read())
                {
                    switch (myXmlTextReader.NodeType)
                    {
                        case System.Xml.XmlNodeType.Element: // The node is an Element.
                            if (myXmlTextReader.Name == "Quiz")
                            {
                                while (myXmlTextReader.MoveToNextAttribute())
                                {
                                    try
                                    {
                                        switch (myXmlTextReader.Name)
                                        {
                                            case "Title": Title = myXmlTextReader.Value; break;
                                            case "Category": Category = myXmlTextReader.Value; break;
                                            case "Icon": Icon = myXmlTextReader.Value; break;
                                            case "Description": Description = myXmlTextReader.Value; break;
                                            case "Author": Author = myXmlTextReader.Value; break;
                                            case "Media": Media = myXmlTextReader.Value; break;
                                        }
                                    }
                                    catch { }
                                }
                            }
                            else if (myXmlTextReader.Name == "QuizQuestion")
                            {
                                // A fresh object for each element keeps one question's attributes
                                // from leaking into the next; attributes missing from the file
                                // keep their empty defaults, and Correct stays 0.
                                qq = new QuizQuestion();
                                while (myXmlTextReader.MoveToNextAttribute())
                                {
                                    try
                                    {
                                        switch (myXmlTextReader.Name)
                                        {
                                            case "Question": qq.Question = myXmlTextReader.Value; break;
                                            case "Image": qq.Image = myXmlTextReader.Value; break;
                                            case "A1": qq.A1 = myXmlTextReader.Value; qq.Answers[0] = myXmlTextReader.Value; break;
                                            case "I1": qq.I1 = myXmlTextReader.Value; qq.Images[0] = myXmlTextReader.Value; break;
                                            case "A2": qq.A2 = myXmlTextReader.Value; qq.Answers[1] = myXmlTextReader.Value; break;
                                            case "I2": qq.I2 = myXmlTextReader.Value; qq.Images[1] = myXmlTextReader.Value; break;
                                            case "A3": qq.A3 = myXmlTextReader.Value; qq.Answers[2] = myXmlTextReader.Value; break;
                                            case "I3": qq.I3 = myXmlTextReader.Value; qq.Images[2] = myXmlTextReader.Value; break;
                                            case "A4": qq.A4 = myXmlTextReader.Value; qq.Answers[3] = myXmlTextReader.Value; break;
                                            case "I4": qq.I4 = myXmlTextReader.Value; qq.Images[3] = myXmlTextReader.Value; break;
                                            case "Correct": qq.Correct = Utilities.IntParse(myXmlTextReader.Value); break;
                                        }
                                    }
                                    catch { }
                                }
                                // Each question gets the quiz's Media as it stands when the
                                // element is read, and QuizQuestion.ImageImage uses it to find its
                                // picture. Files written by Save put the Quiz element, and so
                                // Media, before every question.
                                qq.Media = this.Media; // pass the media to the QuizQuestion
                                Questions.Add(qq);
                            }
                            break;
                        case System.Xml.XmlNodeType.EndElement:
                            break;
                    }
                }
                // Runs after the whole file is read, so the icon list comes from the folder named
                // by the final Media value.
                LoadIconList();
            }
            catch (Exception ex)
            {
                log.Error("load", ex);
            }
            finally
            {
                if (myXmlTextReader != null) myXmlTextReader.Close();
            }
        }

        /// <summary>
        /// Writes to dir + Id + ".xml", so dir must end with a path separator and Id must be set,
        /// as it is after Load. Any failure is logged and not rethrown, so the caller cannot tell
        /// from this method whether the file was written.
        /// </summary>
        public void Save(string dir)
        {
            try
            {
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Indent = true;
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(dir + Id + ".xml", settings))
                {
                    //document
                    writer.WriteStartDocument();
                    writer.WriteComment("File generated by GazeSpeaker");

                    writer.WriteStartElement("Quiz");
                    writer.WriteAttributeString("Title", Title);
                    writer.WriteAttributeString("Icon", Icon);
                    writer.WriteAttributeString("Description", Description);
                    writer.WriteAttributeString("Author", Author);
                    writer.WriteAttributeString("Media", Media);
                    writer.WriteAttributeString("Category", Category);
                    writer.WriteStartElement("Questions");
                    foreach (QuizQuestion qq in Questions)
                    {
                        writer.WriteStartElement("QuizQuestion");
                        writer.WriteAttributeString("Question", qq.Question);
                        // Image attributes are written only when non-empty, and Load leaves absent
                        // ones at their empty default, so the round trip keeps the same values.
                        // Answer texts and Correct are always written.
                        if (qq.Image.Length > 0) writer.WriteAttributeString("Image", qq.Image);
                        writer.WriteAttributeString("A1", qq.A1);
                        if (qq.I1.Length > 0) writer.WriteAttributeString("I1", qq.I1);
                        writer.WriteAttributeString("A2", qq.A2);
                        if (qq.I2.Length > 0) writer.WriteAttributeString("I2", qq.I2);
                        writer.WriteAttributeString("A3", qq.A3);
                        if (qq.I3.Length > 0) writer.WriteAttributeString("I3", qq.I3);
                        writer.WriteAttributeString("A4", qq.A4);
                        if (qq.I4.Length > 0) writer.WriteAttributeString("I4", qq.I4);
                        writer.WriteAttributeString("Correct", qq.Correct.ToString());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    writer.WriteEndElement();

                    // end document
                    writer.WriteEndDocument();
                }
            }
            catch (Exception ex)
            {
                log.Error("save", ex);
            }
        }
    }
}
