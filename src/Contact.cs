/*
 * Represents one contact as a bindable id, name, email and photo path, and turns the photo path
 * into an image for display, falling back to the theme's default contact image when no usable file
 * exists.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using System.Speech.Synthesis;
using System.Windows.Forms;
using System.IO;


using System.Xml.Serialization;
using System;

namespace GazeSpeaker
{
    public class Contact : INotifyPropertyChanged
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The local copy keeps the null check and the call on the same delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private string _Id;
        public string Id
        {
            get { return _Id; }
            set { _Id = value; OnPropertyChanged(""); }
        }
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged(""); }
        }
        private string _Email;
        public string Email
        {
            get { return _Email; }
            set { _Email = value; OnPropertyChanged(""); }
        }
        private string _Photo;
        public string Photo
        {
            get { return _Photo; }
            set { _Photo = value; OnPropertyChanged(""); }
        }

        public BitmapImage PhotoImage
        {
            get
            {
                try
                {
                    // A null Photo passes this check, but File.Exists returns false for null, so
                    // it still reaches the default image.
                    if (Photo != "")
                    {
                        string file = Photo;
                        if (File.Exists(file))
                        {
                            // A relative path such as photos/a.png makes the Uri constructor
                            // throw; the catch logs it and the theme image is returned instead.
                            return new BitmapImage(new Uri(file));
                        }
                    }
                }
                catch (Exception e)
                { log.Error("photo", e); }
                return GazeThemes.Theme.ImageContact;
            }
        }
    }
}
