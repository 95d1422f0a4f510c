using System;
using System.Windows;
using System.Windows.Controls;
using CymeNex.Database;
using Support;

namespace IxbeFen
{
  public partial class AttachmentNameForm
  {
    #region Fields

    private readonly RowAttachment _attachment;
 
    #endregion

    #region Constructors

    private AttachmentNameForm()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Chains to the private constructor so that InitializeComponent has created txtAttachmentName
    /// before its text is set.
    /// </summary>
    public AttachmentNameForm(RowAttachment attachment) : this()
    {
      _attachment = attachment;
      txtAttachmentName.Text = attachment.Name;
    }

    #endregion

    #region Internal events

    /// <summary>
    /// Focus the name box and select its text.
    /// </summary>
    private void AttachmentNameForm_Loaded(object sender, RoutedEventArgs e)
    {
      // Selecting all the text lets typing replace the current name straight away.
      txtAttachmentName.Focus();
      txtAttachmentName.SelectAll();
    }


    /// <summary>
    /// Save changes to the database.
    /// </summary>
    private void CmdSave_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // If this throws, DialogResult stays unset and the dialog stays open after the error is
        // handled.
        _attachment.AddNameUpdate(txtAttachmentName.Text);

        this.DialogResult = true;
        this.Close();
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }


    /// <summary>
    /// Close this dialog without saving changes.
    /// </summary>
    private void CmdCancel_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        this.DialogResult = false;
        this.Close();
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }
    #endregion
  }
}
