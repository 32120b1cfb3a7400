/*
 * Holds two bindable settings, a sharing flag and a data folder path, and derives the label of a
 * sharing button from the flag; each setter raises PropertyChanged so bound views refresh.
 */
using System.ComponentModel;

namespace GazeSpeaker
{
    public class ConfigContext : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        private bool _IsShared = false;
        public bool IsShared
        {
            get { return _IsShared; }
            // An empty property name signals that all properties changed, which is how the
            // read-only SharingButton label gets refreshed when IsShared flips.
            set { _IsShared = value; OnPropertyChanged(""); }
        }
        private string _DataDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)+"/gazespeaker/";
        public string DataDirectory
        {
            get { return _DataDirectory; }
            set { _DataDirectory = value; OnPropertyChanged(""); }
        }
        public string SharingButton
        {
            get { if (!IsShared) return Localization.Strings.StorageFolderCreate; else return Localization.Strings.StorageFolderCancel; }
        }
    }
    
}
