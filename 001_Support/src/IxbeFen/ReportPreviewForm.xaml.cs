/*
 * Shows a view as a printable report preview and can save the same view as an HTML file. When the
 * window loads, ViewExportService writes the view to a file, and the file's text is loaded into
 * the preview browser with the export's view name as the title. Print hands the previewed content
 * to the browser's print preview. Save calls the static ExportViewToHtml, which other windows can
 * also call with their own owner window.
 */
namespace IxbeFen
{
    using IxbeFen.UserInterface;
    using IxbeFen.Utility;
    using Microsoft.Win32;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Forms;

    /// <summary>
    /// Report preview form.
    /// </summary>
    public partial class ReportPreviewForm : Window
    {
        /// <summary>
        /// The view being previewed.
        /// </summary>
        private CymeNex.Design.View.View view = null;

        /// <summary>
        /// The view parameters.
        /// </summary>
        private Support.SortOptions viewParameters;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportPreviewForm"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="viewParameters">View parameters.</param>
        public ReportPreviewForm(CymeNex.Design.View.View view, Support.SortOptions viewParameters)
        {
            this.InitializeComponent();

            this.view = view;
            this.viewParameters = viewParameters;
            // The window size is applied after the view and parameters are stored. The export
            // itself waits until Loaded.
            Support.WindowHelper.ApplyWindowSize(this, true);
        }

        /// <summary>
        /// Loaded event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void MyThis_Loaded(object sender, RoutedEventArgs e)
        {
            Support.ViewExportService converter = new Support.ViewExportService();
            // The export must finish before FilePath and ViewName are read, because both come from
            // it.
            converter.ExportView(this.view, this.viewParameters);
            this.Title = converter.ViewName;

            using (StreamReader reader = new StreamReader(converter.FilePath))
            {
                string text = reader.ReadToEnd();
                // The file's full text is given to the browser as its document, rather than having
                // the browser open the file path.
                this.previewBrowser.DocumentText = text;
            }
        }

        /// <summary>
        /// Print.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.previewBrowser.ShowPrintPreviewDialog();
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Save to HTML file.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Save writes a new file through ExportViewToHtml and does not reuse the file made
                // for the preview.
                ExportViewToHtml(this, this.view, this.viewParameters);
            }
            catch (Exception ex)
            {
                Support.ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Exports a view to HTML.
        /// </summary>
        /// <param name="owningWindow">Owning window.</param>
        /// <param name="view">The view.</param>
        /// <param name="viewParameters">View parameters.</param>
        public static void ExportViewToHtml(Window owningWindow, CymeNex.Design.View.View view, Support.SortOptions viewParameters)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Title = IxbeFen.UserInterface.Strings.DialogExportCustomViewToHtmlTitle;
            dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dialog.Filter = IxbeFen.UserInterface.Strings.DialogCommonFileTypesHtml;
            dialog.OverwritePrompt = true;
            // The dialog asks before overwriting an existing file. Cancel writes nothing and shows
            // no message.
            bool? result = dialog.ShowDialog(owningWindow);

            if (result == true)
            {
                int count;
                // The using block disposes the writer, which flushes and closes the file before
                // the completion message appears.
                using (StreamWriter writer = new StreamWriter(dialog.FileName))
                {
                    Support.XmlReportWriter currentViewConverter = new Support.XmlReportWriter();

                    count = currentViewConverter.WriteReport(writer, view, viewParameters);
                }

                // The count returned by WriteReport starts the completion message.
                System.Windows.MessageBox.Show(count.ToString() + IxbeFen.UserInterface.Strings.DialogExportCustomViewComplete,
                    IxbeFen.UserInterface.Strings.DialogExportCustomViewCompleteTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
            }
        }
    }
}
