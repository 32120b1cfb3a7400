/*
 * Asks for a folder name and creates that folder under the location given to the constructor,
 * closing only when the folder was newly made.
 */
using GazeSpeaker;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Interaction logic for gridpathui.xaml
    /// </summary>
    public partial class GridPathUI : Window
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string _dir = "";
        public GridPathUI(string location)
        {
            _dir = location;
            InitializeComponent();
        }
        private void ActionCancel(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                log.Error("action cancel", ex);
            }
        }
        private void ActionCreate(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name is appended with no separator added, so the location needs a trailing
                // one: grids\ plus Family gives grids\Family.
                String locn = _dir + DirectoryName.Text;
                if (Directory.Exists(locn))
                {
                    MessageBoxResult res = MessageBox.Show(Localization.Strings.GridPathCreateExists,
                                                           Localization.Strings.Error, MessageBoxButton.OK);
                    // An existing folder is reported and the window stays open for another name.
                    return;
                }
                try
                {
                    Directory.CreateDirectory(locn);
                }
                catch
                {
                    MessageBoxResult res = MessageBox.Show(Localization.Strings.GridPathCreateError,
                                                           Localization.Strings.Error, MessageBoxButton.OK);
                    return;
                }
                this.Close();
            }
            catch (Exception ex)
            {
                log.Error("action create", ex);
            }
        }
    }
}
