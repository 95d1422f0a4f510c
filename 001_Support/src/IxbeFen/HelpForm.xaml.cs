/*
 * Hosts a WinForms WebBrowser for the help pages. It can open a user-guide file, optionally at a
 * bookmark, as well as an arbitrary URL or the documentation file for a database or table. The
 * back and forward buttons are enabled from the browser's history after each action and again on
 * every Navigated event.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using Support;

namespace IxbeFen
{
    /// <summary>
    /// Interaction logic for HelpForm.xaml
    /// </summary>
    public partial class HelpForm : Window
    {
        /// <summary>
        /// Bookmark names appended as URL fragments by NavigateUserDoc.
        /// </summary>
        public const string BookMark_Screen_View_Record = "screens.views.record";
        public const string BookMark_Screen_View_Record_Fields = "screens.view.record.fields";
        public const string BookMark_Screen_View_Record_ViewGroups = "screens.view.record.viewgroups";

        public const string UserGuide = "ObroLixUserGuide.html";
        public const string ReleaseNotes = "ReleaseNotes.html";

        public HelpForm()
        {
            InitializeComponent();
            WindowHelper.ApplyWindowSize(this, true);
        }

        public void NavigateUserDoc(string filename, string bookMark = null)
        {
            // Looks first for the guide two folders above the base directory; if that folder is
            // missing it falls back to Resources\UserGuide under the base directory, without
            // checking that this one exists.
            string path = AppDomain.CurrentDomain.BaseDirectory + @"..\..\Resources\UserGuide\";
            if (!System.IO.Directory.Exists(path))
            {
                path = AppDomain.CurrentDomain.BaseDirectory + @"Resources\UserGuide\";
            }
            string url = path + @"help/" + filename;
            if (bookMark != null)
            {
                // The bookmark becomes the URL fragment, for example
                // "...help/ObroLixUserGuide.html#screens.views.record".
                url = url + '#' + bookMark;
            }
            browser.Navigate(url);
        }

        public void NavigateCustomUrl(string url)
        {
            browser.Navigate(url);
        }

        public void NavigateToDatabaseDocumentation(DatabaseContext database)
        {
            browser.Navigate(database.TableManager.PathToDocumentationFile());
        }

        public void NavigateToDatabaseDocumentation(CymeNex.Database.Table table)
        {
            browser.Navigate(table.ParentDatabase.TableManager.PathToDocumentationFile(table));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void cmdHelpIndex_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NavigateUserDoc(UserGuide);
                // Also refreshed here because navigation finishes asynchronously;
                // browser_Navigated updates the buttons again once the history has changed.
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                browser.GoBack();
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdForward_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                browser.GoForward();
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                browser.ShowPrintPreviewDialog();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void browser_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            try
            {
                refreshDisplay();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void refreshDisplay()
        {
            // The buttons are also faded to half opacity while disabled, to show the state.
            cmdBack.IsEnabled = browser.CanGoBack;
            cmdForward.IsEnabled = browser.CanGoForward;

            cmdBack.Opacity = cmdBack.IsEnabled ? 1 : 0.5;
            cmdForward.Opacity = cmdForward.IsEnabled ? 1 : 0.5;
        }
    }
}
