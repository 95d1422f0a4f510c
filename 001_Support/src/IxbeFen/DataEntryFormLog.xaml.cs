using System.Windows;
using System.Windows.Input;

namespace IxbeFen
{
  /// <summary>
  /// Shows the given text; Escape closes the window.
  /// </summary>
  public partial class DataEntryFormLog
  {
    #region Constructors
    public DataEntryFormLog(string text)
    {
      this.InitializeComponent();

      txt.Text = text;
      
      // PreviewKeyDown tunnels, so the window sees Escape before the read-only TextBox can handle
      // it.
      this.PreviewKeyDown += (s, e) =>
      {
        if (e.Key == Key.Escape)
        {
          this.Close();
        }
      };

    }
    #endregion
  }
}
