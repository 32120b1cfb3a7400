using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace GazeSpeaker
{
    /// <summary>
    /// Only Name raises change notifications; the public fields change without any event, so
    /// bindings do not see their updates.
    /// </summary>
    public class Grid : INotifyPropertyChanged
    {
        private readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Unique identification within the user layout.
        /// 0 is reserved for the user layout 'Main'.
        /// </summary>
        public String Id = "";

        /// <summary>
        /// Optional name that can be displayed in the tab bar.
        /// If not set, its auto-generated from the attributes 'Language' and 'Id'.
        /// </summary>
        private String _Name;
        public string Name
        {
            get { return _Name; }
            // Every assignment raises PropertyChanged, even when the new value equals the old one,
            // so bound tab labels refresh on each set.
            set { _Name = value; OnPropertyChanged(""); }
        }

        /// <summary>
        /// Optional comment about this grid.
        /// </summary>
        public String Comment = "";

        /// <summary>
        /// Attribute to represent different languages between the layouts.
        /// Example: "_en", "_de", "_se_stg".
        /// </summary>
        public String Language = "";

        /// <summary>
        /// Path or filename to the grid. Either absolute or relative to the
        /// gazetalker\layouts\custom\ folder.
        /// </summary>
        public String Path = "";

        /// <summary>
        /// Type of this grid: user, base, external
        /// </summary>
        public GridType Type = GridType.User;

        /// <summary>
        /// Mode of this grid.
        /// Automatic: user's grids have always to be automatic, and base mixed.
        /// Locked: grids might be locked to avoid being overlaid
        /// Manual: relative grid that is manually active.
        /// </summary>
        public GridMode Mode = GridMode.Automatic;

        /// <summary>
        /// Number of columns of the grid
        /// </summary>
        public int Columns = 1;

        /// <summary>
        /// Number of lines of the grid
        /// </summary>
        public int Lines = 1;

        /// <summary>
        /// Specify wether this grid is the initial grid
        /// </summary>
        public Boolean IsStartUp = false;

        /// <summary>
        /// Indicate wether this grid is grid 0, a keyboard.
        /// </summary>
        public Boolean IsKeyboard = false;

        /// <summary>
        /// Disable overrides for yet required cells.
        /// This can be used to disables cells within keyboards.
        /// </summary>
        public Boolean Override = false;

        /// <summary>
        /// The actual GridCells which form a grid
        /// </summary>
        public List<GridCell> Cells = new List<GridCell>();

        #region Event Property Change
        /// <summary>
        /// In the shown code, only the Name setter raises this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means that if the last handler unsubscribes on
            // another thread between the null check and the call, the call still uses a non-null
            // delegate.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
