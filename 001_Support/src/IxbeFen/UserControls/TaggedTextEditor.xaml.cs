/*
 * A text box editor whose buttons wrap the current selection in paired tags, an uppercase letter
 * opening and the same letter in lowercase closing, such as <B> and <b>. Text reads and writes the
 * raw contents, tags included, and each button handler sends any exception to
 * ErrorHandler.Instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Support;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for TaggedTextEditor.xaml
    /// </summary>
    public partial class TaggedTextEditor
    {
        public TaggedTextEditor()
        {
            InitializeComponent();
        }

        public string Text
        {
            get
            {
                return txt.Text;
            }
            set
            {
                txt.Text = value;
            }
        }

        private void buttonHeading_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Setting SelectedText replaces the selection: selecting Title yields <H>Title<h>,
                // and with nothing selected the empty pair <H><h> is inserted at the caret.
                txt.SelectedText = "<H>" + txt.SelectedText + "<h>";
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonBold_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same wrapping with the bold pair, e.g. word becomes <B>word<b>.
                txt.SelectedText = "<B>" + txt.SelectedText + "<b>";
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonItalic_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same wrapping with the italic pair <I> and <i>.
                txt.SelectedText = "<I>" + txt.SelectedText + "<i>";
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void buttonUnderline_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same wrapping with the underline pair <U> and <u>.
                txt.SelectedText = "<U>" + txt.SelectedText + "<u>";
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}
