/*
 * Holds one quiz question: its text, an optional picture, four answer texts with an optional
 * picture each, and the 1-based number of the correct answer. The answer and image texts live in
 * two four-slot arrays that the A1 to A4 and I1 to I4 properties and the Answers and Images
 * properties all read and write. Correct1 to Correct4 and CorrectText are computed from Correct.
 * The setters of the stored values raise PropertyChanged with an empty name, so bindings on those
 * computed values refresh too. Quiz.Load fills the fields and Media, and ImageImage finds the
 * picture through Media.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using System.IO;

namespace GazeSpeaker
{
    public class QuizQuestion : System.ComponentModel.INotifyPropertyChanged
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
        string _Question = "";
        string _Image = "";
        /// <summary>
        /// The Correct property for the correct answer returns this value, and the other three
        /// return 0.0. With Correct at 2, Correct2 gives 4.0 and Correct1, Correct3 and Correct4
        /// give 0.0.
        /// </summary>
        double _correctAnswerUI = 4.0;
        /// <summary>
        /// Set by Quiz.Load; ImageImage places it between Utilities.DirectoryQuizMedia and Image to
        /// build the file path.
        /// </summary>
        public string Media = "";
        public List<String> ListImage = new List<String>();
        /// <summary>
        /// Slot 0 holds answer 1; A1 to A4 and CorrectText index into whichever array Answers
        /// currently holds.
        /// </summary>
        string[] _Answers = new string[] { "", "", "", "" };
        string[] _Images = new string[] { "", "", "", "" };
        /// <summary>
        /// A value from 1 to 4 names the correct answer. 0, the default, and any other value mark
        /// none, so every Correct property returns 0.0 and CorrectText returns an empty string.
        /// </summary>
        int _Correct = 0;

        #endregion Backing Fields
        #region Constructor
        public QuizQuestion()
        {
        }
        #endregion Constructor

        #region Properties
        public string Question
        {
            get
            {
                return _Question;
            }
            set
            {
                _Question = value;
                this.OnPropertyChanged("");
            }
        }
        public string Image
        {
            get
            {
                return _Image;
            }
            set
            {
                _Image = value;
                this.OnPropertyChanged("");
            }
        }
        public string A1
        {
            get
            {
                return _Answers[0];
            }
            set
            {
                _Answers[0] = value;
                this.OnPropertyChanged("");
            }
        }

        public string I1
        {
            get
            {
                return _Images[0];
            }
            set
            {
                _Images[0] = value;
                this.OnPropertyChanged("");
            }
        }
        public string A2
        {
            get
            {
                return _Answers[1];
            }
            set
            {
                _Answers[1] = value;
                this.OnPropertyChanged("");
            }
        }
        public string I2
        {
            get
            {
                return _Images[1];
            }
            set
            {
                _Images[1] = value;
                this.OnPropertyChanged("");
            }
        }
        public string A3
        {
            get
            {
                return _Answers[2];
            }
            set
            {
                _Answers[2] = value;
                this.OnPropertyChanged("");
            }
        }
        public string I3
        {
            get
            {
                return _Images[2];
            }
            set
            {
                _Images[2] = value;
                this.OnPropertyChanged("");
            }
        }
        public string A4
        {
            get
            {
                return _Answers[3];
            }
            set
            {
                _Answers[3] = value;
                this.OnPropertyChanged("");
            }
        }
        public string I4
        {
            get
            {
                return _Images[3];
            }
            set
            {
                _Images[3] = value;
                this.OnPropertyChanged("");
            }
        }

        public double Correct1
        {
            get
            {
                if (_Correct == 1)
                    return _correctAnswerUI;
                else return 0.0;
            }
        }
        public double Correct2
        {
            get
            {
                if (_Correct == 2)
                    return _correctAnswerUI;
                else return 0.0;
            }
        }
        public double Correct3
        {
            get
            {
                if (_Correct == 3)
                    return _correctAnswerUI;
                else return 0.0;
            }
        }
        public double Correct4
        {
            get
            {
                if (_Correct == 4)
                    return _correctAnswerUI;
                else return 0.0;
            }
        }

        /// <summary>
        /// The getter hands out the array itself, so writing into its slots changes the answers
        /// without raising PropertyChanged; only assigning a new array raises it.
        /// </summary>
        public string[] Answers
        {
            get
            {
                return _Answers;
            }
            set
            {
                _Answers = value;
                this.OnPropertyChanged("");
            }
        }
        public string[] Images
        {
            get
            {
                return _Images;
            }
            set
            {
                _Images = value;
                this.OnPropertyChanged("");
            }
        }
        /// <summary>
        /// Correct1 to Correct4 and CorrectText raise no notice of their own, so the empty-name
        /// notice raised here is what refreshes them.
        /// </summary>
        public int Correct
        {
            get
            {
                return _Correct;
            }
            set
            {
                _Correct = value;
                this.OnPropertyChanged("");
            }
        }
        public string CorrectText
        {
            get
            {
                // Maps the 1-based Correct to the 0-based array: Correct 3 returns Answers[2].
                if (_Correct > 0 && _Correct < 5)
                    return Answers[_Correct - 1];
                else
                    return "";
            }
            // Writes are accepted and ignored; the text always follows Correct.
            set
            {
            }
        }
        #endregion Properties

        /// <summary>
        /// The new object gets its own arrays, so editing the copy's answers leaves this question
        /// alone. Media and ListImage are not copied, so the copy starts with Media empty until a
        /// caller sets it.
        /// </summary>
        public QuizQuestion Copy()
        {
            QuizQuestion qs = new QuizQuestion();
            qs.Question = Question;
            qs.Image = Image;
            qs.A1 = A1;
            qs.A2 = A2;
            qs.A3 = A3;
            qs.A4 = A4;
            qs.I1 = I1;
            qs.I2 = I2;
            qs.I3 = I3;
            qs.I4 = I4;
            qs.Correct = Correct;
            return qs;
        }
        /// <summary>
        /// Unlike Quiz.IconImage, returns null rather than a fallback picture when Image is empty,
        /// the file is missing or loading fails.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage ImageImage
        {
            get
            {
                try
                {
                    if (Image != "")
                    {
                        string f = Utilities.DirectoryQuizMedia + Media + Image;
                        if (System.IO.File.Exists(f))
                        {
                            return new System.Windows.Media.Imaging.BitmapImage(new Uri(f));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("ImageImage", ex);
                }
                return null;
            }
        }
    }
}
