/*
 * A panel for one sync task showing a title, a progress bar and a status icon. ProgressPercentage
 * only writes the bar's value; the bar's ValueChanged handler then calls UpdateColour, which the
 * constructor also calls once to set the starting state.
 */
using System.Windows;

namespace IxbeFen.UserControls
{
    /// <summary>
    /// Interaction logic for SyncTaskProgressPanel.xaml
    /// </summary>
    public partial class SyncTaskProgressPanel
    {
        public SyncTaskProgressPanel(string title)
        {
            InitializeComponent();

            txtTitle.Text = title;
            UpdateColour();
        }

        /// <summary>
        /// Percentage of progress, from 0 to 100.
        /// </summary>
        public int ProgressPercentage
        {
            set
            {
                progressBar.Value = value;
            }
        }

        private void ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            UpdateColour();
        }

        private void UpdateColour()
        {
            // Exact comparisons on the double value: 100 gives a green icon with the bar hidden, 0
            // gives grey with the bar hidden, and anything between, e.g. 50, gives grey with the
            // bar visible.
            if (progressBar.Value == 100)
            {
                statusIcon.Status = SyncStatusIcon.StatusColour.Green;
                progressBar.Visibility = Visibility.Hidden;
            }
            else if (progressBar.Value == 0)
            {
                statusIcon.Status = SyncStatusIcon.StatusColour.Grey;
                progressBar.Visibility = Visibility.Hidden;
            }
            else
            {
                statusIcon.Status = SyncStatusIcon.StatusColour.Grey;
                progressBar.Visibility = Visibility.Visible;
            }
        }
    }
}
