using System.Windows;
using System.Windows.Controls;

namespace KitBaseMigrationToolWindows
{
    /// <summary>
    /// Interaction logic for HelpForm.xaml
    /// </summary>
    public partial class HelpForm : Window
    {
        /// <summary>
        /// The window is empty, so Help shows a blank window.
        /// </summary>
        public HelpForm()
        {
            InitializeComponent();
        }
    }
}
