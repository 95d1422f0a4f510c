/*
 * Asks the user to sign up to a mailing list and records when the prompt should stop appearing.
 * The static property decides whether the startup prompt is needed. It is true when the
 * AutoSaveEnabled option is set or the licence is valid. Both a successful submit and "no thanks"
 * with the suppress box ticked set that option and save the options. The constructor's flag
 * switches between a startup prompt and an ordinary dialog opened later.
 */
namespace IxbeFen
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Mailing list form.
    /// </summary>
    public partial class MailingListForm : Window
    {
        /// <summary>
        /// Gets a value indicating whether mailing list prompt is suppressed.
        /// </summary>
        public static bool IsMailingListPromptSuppressed
        {
            get
            {
                // Either condition is enough to suppress the prompt. The option is checked before
                // the licence.
                if (Support.ApplicationOptions.Instance.AutoSaveEnabled == true)
                {
                    return true;
                }

                if (Support.LicenseManager.Instance.IsValid == true)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MailingListForm"/> class.
        /// </summary>
        public MailingListForm() : this(false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MailingListForm"/> class.
        /// </summary>
        /// <param name="isStartupPrompt">Whether it's a start-up prompt.</param>
        public MailingListForm(bool isStartupPrompt)
        {
            this.InitializeComponent();

            // When opened on demand, the suppress box is hidden and the cancel button is
            // relabelled, because suppressing only makes sense for the startup prompt.
            if (isStartupPrompt == false)
            {
                this.chkSuppress.Visibility = System.Windows.Visibility.Collapsed;
                this.cmdNoThanks.Content = "&Close";
            }
            else
            {
                // The startup prompt is centred on the screen, shown in the taskbar and limited to
                // minimising.
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                this.ShowInTaskbar = true;
                this.ResizeMode = ResizeMode.CanMinimize;
            }
        }

        #region Event handlers

        /// <summary>
        /// Opens the privacy policy URL.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void hyPrivacyPolicy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Documents.Hyperlink lnk = (System.Windows.Documents.Hyperlink)sender;
                // UseShellExecute lets the shell open the fixed privacy policy URL in the default
                // browser.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(CymeNex.Download.FixedUrls.PrivacyPolicy) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Posts the form.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdSubmit_Click(object sender, RoutedEventArgs e)
        {
            // The label's original background is kept so that a failed submit can restore it.
            Brush originalLabelBrush = this.lblStatus.Background;
            try
            {
                this.lblStatus.Background = Brushes.LightCyan;
                this.lblStatus.Content = IxbeFen.UserInterface.Strings.MailingListStatusPosting;
                // The label is forced to redraw before the send, because the send runs on the UI
                // thread.
                Support.WindowHelper.Refresh(this.lblStatus);

                Support.FeedbackSender poster = new Support.FeedbackSender();
                // The options are changed only after SendFeedback returns, so a failed send leaves
                // the prompt enabled.
                poster.SendFeedback(this.txtEmail.Text, this.txtFirstName.Text, this.txtSecondName.Text, this.txtWhereHeard.Text);

                this.lblStatus.Content = IxbeFen.UserInterface.Strings.MailingListStatusPosted;
                Support.WindowHelper.Refresh(this.lblStatus);

                // This form no longer needs to be shown
                Support.ApplicationOptions.Instance.AutoSaveEnabled = true;
                Support.ApplicationOptions.Instance.Save();

                System.Windows.MessageBox.Show(IxbeFen.UserInterface.Strings.MailingListSubmitted, this.Title, MessageBoxButton.OK, MessageBoxImage.Information);

                this.Close();
            }
            catch (Exception ex)
            {
                // On failure the status text is cleared and the background restored, and the form
                // stays open so the user can retry.
                this.lblStatus.Content = string.Empty;
                this.lblStatus.Background = originalLabelBrush;
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Cancel form.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdNoThanks_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.chkSuppress.IsChecked == true)
                {
                    Support.ApplicationOptions.Instance.AutoSaveEnabled = true;
                    Support.ApplicationOptions.Instance.Save();
                }
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }

            // Close sits outside the try, so the form closes even when saving the suppress option
            // fails.
            this.Close();
        }
        #endregion
    }
}
