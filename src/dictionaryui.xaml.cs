/*
 * Shows the local word list for editing: it loads WordList's local dictionary and binds it before
 * the window appears, then saves it when the window is closed through the Close handler.
 */
using GazeSpeaker;
using System;
using System.Reflection;
using System.Windows;
using log4net;

namespace GazeSpeaker
{
    /// <summary>
    /// Interaction logic for dictionaryui.xaml
    /// </summary>
    public partial class DictionaryUI : Window
    {
        private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public DictionaryUI()
        {
            InitializeComponent();
            WordList.LoadLocal();
            LocalDictionary.DataContext = WordList.LocalDictionary;
        }
        private void Close(object sender, RoutedEventArgs e)
        {
            try
            {
                WordList.SaveLocal();
                // With no arguments this calls Window.Close, not this handler.
                this.Close();
            }
            catch (Exception ex)
            {
                log.Error("Close", ex);
            }
        }
    }
}
