/*
 * Lets the user add, delete and edit contacts held in the shared GazeContacts.MyContacts
 * collection. The ListContacts selection decides which contact the detail panel ContactBlock
 * shows, and which one Delete and SelectPhoto act on. Every change of selection rebinds
 * ContactBlock. Exit saves the collection before returning to the main screen. Each handler logs
 * its exceptions instead of letting them escape.
 */
using GazeSpeaker;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Interaction logic for contactui.xaml
    /// </summary>
    public partial class ContactUI : Window
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public ContactUI()
        {
            InitializeComponent();
            // When the list has items, this starts on the first contact, which raises
            // ContactSelectionChanged and binds the detail panel.
            ListContacts.SelectedIndex = 0;
        }
        private void ContactAdd(object sender, RoutedEventArgs e)
        {
            try
            {
                GazeContacts.Add(new Contact());
                // Selects the last index after the add: with three contacts afterwards, index 2 is
                // selected.
                ListContacts.SelectedIndex = GazeContacts.MyContacts.Count() - 1;
            }
            catch (Exception ex)
            {
                log.Error("contact add", ex);
            }
        }
        private void ContactDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                // The contact is read before asking so that its name and Id can appear in the
                // prompt; any failure of this lookup is logged by the catch below.
                Contact contact = GazeContacts.MyContacts[ListContacts.SelectedIndex];
                MessageBoxResult result = MessageBox.Show(Localization.Strings.WarningContactDelete + " " + contact.Name + " (Id=" + contact.Id + ")",
                                                          Localization.Strings.Warning, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    GazeContacts.MyContacts.RemoveAt(ListContacts.SelectedIndex);
                    ListContacts.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                log.Error("contact delete", ex);
            }
        }

        private void SelectPhoto(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
                openFileDlg.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.gif;*.tif;...";
                if (openFileDlg.ShowDialog() == true)
                {
                    // Only the path of the chosen file is stored on the selected contact.
                    GazeContacts.MyContacts[ListContacts.SelectedIndex].Photo = openFileDlg.FileName;
                }
            }
            catch (Exception ex)
            {
                log.Error("SelectPhoto", ex);
            }
        }

        private void Exit(object sender, RoutedEventArgs e)
        {
            try
            {
                // If Save throws, the switch to the main screen is skipped and the window stays
                // open.
                GazeContacts.Save();
                Navigation.SwitchToMain(this);
            }
            catch (Exception ex)
            {
                log.Error("exit", ex);
            }
        }
        private void ContactSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (GazeContacts.MyContacts.Count > 0)
                {
                    // Clamps the index to at least zero, so a cleared selection of -1 becomes 0
                    // before it is used as an index.
                    ListContacts.SelectedIndex = Math.Max(0, Math.Min(ListContacts.SelectedIndex, GazeContacts.MyContacts.Count));
                    ContactBlock.DataContext = GazeContacts.MyContacts[ListContacts.SelectedIndex];
                }
            }
            catch (Exception ex)
            {
                log.Error("selection changed", ex);
            }
        }
    }
}
