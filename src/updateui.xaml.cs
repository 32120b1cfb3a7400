/*
 * Shows an available update, then downloads its file and runs it once the user confirms. Confirm
 * disables its button, shows the progress grid and starts an asynchronous download whose progress
 * events move the bar. When the download completes, the downloaded file is started and this
 * process exits. Cancel sets a flag shared with the completion handler, so a cancelled download
 * neither restores the controls nor launches anything.
 */
namespace GazeSpeaker
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Windows;
    using log4net;

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1636:FileHeaderCopyrightTextMustMatch", Justification = "Reviewed.")]
    public partial class UpdateUI : Window
    {
        private readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Path of the downloaded file. ActionConfirm builds it and DownloadCompleted launches it,
        /// so it is only valid after Confirm.
        /// </summary>
        private string _exe = string.Empty;
        /// <summary>
        /// Only Cancel sets this. DownloadCompleted checks it first, because CancelAsync still
        /// raises the completion event.
        /// </summary>
        private bool _cancelled = false;
        WebClient webClient = new WebClient();

        public UpdateUI()
        {
            try
            {
                // The data context is set before the markup loads, so the window's bindings
                // resolve against the update record.
                DataContext = VersionUpdates.Update;
                InitializeComponent();
            }
            catch (Exception oops)
            {
                log.Error("main", oops);
            }
        }

        private void ActionCancel(object sender, RoutedEventArgs e)
        {
            try
            {
                _cancelled = true;
                webClient.CancelAsync();
                Navigation.SwitchToMain(this);
            }
            catch (Exception oops)
            {
                log.Error("action cancel", oops);
            }
        }

        private void ActionConfirm(object sender, RoutedEventArgs e)
        {
            try
            {
                BtnConfirm.IsEnabled = false;
                progressGrid.Visibility = Visibility.Visible;
                _exe = Utilities.DirectoryUpdates + VersionUpdates.Update.File;
                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadCompleted);
                webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged);
                // This returns at once. Progress and completion arrive later through the two
                // handlers attached above.
                webClient.DownloadFileAsync(new Uri(@"http://downloads.example/updates/" + VersionUpdates.Update.File), _exe);
            }
            catch (Exception oops)
            {
                log.Error("action confirm", oops);
                // If starting the download throws, the controls are restored so Confirm can be
                // pressed again.
                BtnConfirm.IsEnabled = true;
                progressGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                progressBar.Value = e.ProgressPercentage;
            }
            catch (Exception oops)
            {
                log.Error("progress changed", oops);
            }
        }

        private void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (_cancelled)
                    return;
                // A failed or interrupted download starts nothing; Confirm can be tried again.
                if (e.Error != null || e.Cancelled)
                {
                    log.Error("download failed", e.Error);
                    BtnConfirm.IsEnabled = true;
                    progressGrid.Visibility = Visibility.Collapsed;
                    return;
                }
                // Only reached after a download that succeeded and was not cancelled. The new file
                // is started before this process ends with exit code 110.
                Process.Start(_exe);
                Environment.Exit(110);
            }
            catch (Exception oops)
            {
                log.Error("download completed", oops);
            }
        }
    }
}
