/*
 * Holds one note's id, timestamp and text, and raises change notifications so bindings can follow
 * it. It saves the text as a file named by the id inside the current user's notes folder.
 * Initialize should run before Save or Delete, because it derives the id from the current time.
 * Delete first keeps a copy with a .del extension and then removes the .txt file, and file errors
 * are logged rather than thrown.
 */
using GazeSpeaker;
using System;
using System.IO;
using System.Reflection;

namespace GazeSpeaker
{
    public class GazeNote : System.ComponentModel.INotifyPropertyChanged
    {
        #region Variables
        private String _Id;
        private DateTime _Date;
        private String _Text;
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Notify
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler to a local stops a subscriber that detaches between the null
            // check and the call from causing a null reference.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region Properties
        public String Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                this._Id = value;
                // An empty property name tells listeners that all properties may have changed, so
                // every setter refreshes every binding.
                OnPropertyChanged("");
            }
        }
        public DateTime Date
        {
            get
            {
                return this._Date;
            }
            set
            {
                this._Date = value;
                OnPropertyChanged("");
            }
        }
        public String Text
        {
            get
            {
                return this._Text;
            }
            set
            {
                this._Text = value;
                OnPropertyChanged("");
            }

        }
        #endregion

        #region Methods
        public void Save(string ext = ".txt")
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(Utilities.DirectoryNotes + GazeSettings.User.Id.ToString() + "/" + this.Id + ext, false))
                {
                    sw.Write(this.Text);
                }
            }
            catch (Exception e) { log.Error("save", e); }
        }
        public void Delete()
        {
            try
            {
                this.Save(".del");
                File.Delete(Utilities.DirectoryNotes + GazeSettings.User.Id.ToString() + "/" + this.Id + ".txt");
            }
            catch (Exception e) { log.Error("delete", e); }
        }
        public void Initialize()
        {
            Date = DateTime.Now;
            // Date is set first, so every part of the id comes from the same moment. Each part is
            // zero-padded, so 9:05:03 becomes 09-05-03, and dashes stand in for colons so the id
            // is valid as a Windows file name. Two notes initialized within the same second get
            // the same id.
            Id = Date.Year.ToString("D4") + "-" + Date.Month.ToString("D2") + "-" + Date.Day.ToString("D2") + " " + Date.Hour.ToString("D2") + "-" + Date.Minute.ToString("D2") + "-" + Date.Second.ToString("D2");
        }
        #endregion
    }
}
