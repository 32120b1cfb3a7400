/*
 * Code-behind for a WPF window that builds its XAML-declared content when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace GazeSpeaker
{
    /// <summary>
    /// Logique d'interaction pour DownloadUI.xaml
    /// </summary>
    public partial class DownloadUI : Window
    {
        public DownloadUI()
        {
            // Must run first, so named XAML elements exist before other code uses them.
            InitializeComponent();
        }

        private void ActionCancel(object sender, RoutedEventArgs e)
        {
        }
    }
}
