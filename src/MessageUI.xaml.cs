using System.Windows;
using System.Windows.Controls;

namespace GazeSpeaker
{
    /// <summary>
    /// Logique d'interaction pour MessageUI.xaml
    /// </summary>
    public partial class MessageUI : Window
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="MessageUI" />.
        /// </summary>
        public MessageUI()
        {
            // Must run before any use of RestartMessage, which stays null until this call creates
            // it.
            this.InitializeComponent();
        }
    }
}
