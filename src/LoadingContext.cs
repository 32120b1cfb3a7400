/*
 * Holds the state a loading screen binds to: a message string, two Visibility values and an
 * opacity for the button ribbon. Each property raises PropertyChanged when set, and the class has
 * no logic of its own, so whatever sets these properties decides what the view shows.
 */
namespace GazeSpeaker
{
    class LoadingContext : System.ComponentModel.INotifyPropertyChanged
    {
        #region Property Helpers
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed between the null check
        /// and the call cannot cause a NullReferenceException.
        /// </summary>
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
        string _MessageText = "";
        /// <summary>
        /// Both visibilities start Hidden and the ribbon opacity starts at 0.0 (fully transparent),
        /// so nothing of the message or ribbon is visible until a caller sets these properties.
        /// </summary>
        System.Windows.Visibility _MessageVisibility = System.Windows.Visibility.Hidden;
        System.Windows.Visibility _InitialVisibility = System.Windows.Visibility.Hidden;
        double _ButtonRibbonOpacity = 0.0;
        #endregion Backing Fields

        #region Constructor
        public LoadingContext()
        {

        }
        #endregion Constructor

        #region Properties
        public string MessageText
        {
            get
            {
                return _MessageText;
            }
            set
            {
                _MessageText = value;
                // An empty property name tells WPF bindings that every property of the object may
                // have changed, so each setter refreshes all four bound values, not just its own.
                this.OnPropertyChanged("");
            }
        }
        public System.Windows.Visibility MessageVisibility
        {
            get
            {
                return _MessageVisibility;
            }
            set
            {
                _MessageVisibility = value;
                this.OnPropertyChanged("");
            }
        }
        public System.Windows.Visibility InitialVisibility
        {
            get
            {
                return _InitialVisibility;
            }
            set
            {
                _InitialVisibility = value;
                this.OnPropertyChanged("");
            }
        }
        public double ButtonRibbonOpacity
        {
            get
            {
                return _ButtonRibbonOpacity;
            }
            set
            {
                _ButtonRibbonOpacity = value;
                this.OnPropertyChanged("");
            }
        }
        #endregion Properties
    }
}
