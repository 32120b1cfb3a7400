/*
 * Holds a search term and its text as a pair that views can bind to. Each setter stores the value
 * and then raises PropertyChanged with an empty name, which WPF bindings read as every property
 * having changed. A view bound to either value therefore refreshes both.
 */
using log4net;
using System.ComponentModel;
using System.Collections;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;

namespace GazeSpeaker
{
    public class DictionaryEntry : INotifyPropertyChanged
    {
        private string _SearchTerm;
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the event to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        public string SearchTerm
        {
            get { return this._SearchTerm; }
            set
            {
                this._SearchTerm = value;
                this.OnPropertyChanged("");
            }
        }

        private string _Text;

        public string Text
        {
            get { return this._Text; }
            set
            {
                this._Text = value;
                this.OnPropertyChanged("");
            }
        }

        /// <summary>
        /// Both values start as empty strings, so bound controls read non-null text.
        /// </summary>
        public DictionaryEntry()
        {
            this.SearchTerm = "";
            this.Text = "";
        }
    }
}
