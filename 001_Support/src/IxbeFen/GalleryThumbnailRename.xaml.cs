using System;
using System.Windows;
using System.Windows.Controls;
using CymeNex.Design.Gallery;
using Support;

namespace IxbeFen
{
  public partial class GalleryThumbnailRename
  {
    #region Fields

    private readonly GalleryThumbnail _thumb;

    #endregion

    #region Constructors

    private GalleryThumbnailRename()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Controls must exist before the text is filled in, so this chains to the private constructor
    /// that runs InitializeComponent first.
    /// </summary>
    public GalleryThumbnailRename(GalleryThumbnail thumb) : this()
    {
      _thumb = thumb;
      txtAttachmentName.Text = _thumb.AttachmentName;
    }
    #endregion

    #region Internal events

    /// <summary>
    /// Focus the name box and select its text.
    /// </summary>
    private void GalleryThumbnailRename_Loaded(object sender, RoutedEventArgs e)
    {
      // Selecting all the text lets the user type a new name over the old one at once.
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
        // If the rename throws, DialogResult is never set, so the dialog stays open after the
        // error is reported.
        _thumb.RenameAttachment(txtAttachmentName.Text);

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
