/*
 * Shows one gallery thumbnail: its group title and, when there is an attachment, the image, its
 * name and previous/next buttons. The control redraws all of this whenever the GalleryThumbnail
 * raises GalleryThumbnailChanged. The buttons and the image click only call MovePrevious or
 * MoveNext on the thumbnail and rely on that change event to reload the display. Without a
 * caller-supplied click handler, clicking the image calls MoveNext(true).
 */
using System;
using System.Windows;
using CymeNex.Design.Gallery;
using Support;

namespace IxbeFen.UserControls
{
    public partial class GalleryThumbnailView
    {        
        readonly GalleryThumbnail galleryThumb;

        public GalleryThumbnailView(GalleryThumbnail thumb) : this(thumb, null)
        {            
        }

        public GalleryThumbnailView(GalleryThumbnail thumb, RoutedEventHandler clickEventHandler)
        {            
            galleryThumb = thumb;
            InitializeComponent();
            // Subscribing after InitializeComponent means the controls exist whenever the handler
            // runs. LoadThumb then draws the initial state once.
            thumb.GalleryThumbnailChanged += thumb_GalleryThumbnailChanged;
            LoadThumb();

            // The default image handler gets an explanatory tooltip, while a handler supplied by
            // the caller gets empty text.
            if (clickEventHandler == null)
            {
                clickEventHandler = ImageBoxEventHandler;
                ctlImageBox.SetClickEventHandler(clickEventHandler, "Click the image to see it in Gallery View");
            }
            else
                ctlImageBox.SetClickEventHandler(clickEventHandler, "");
        }

        void thumb_GalleryThumbnailChanged(object sender, EventArgs e)
        {
            try
            {
                LoadThumb();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        void LoadThumb()
        {            
            lblGroupTitle.Content = galleryThumb.GroupTitle;

            // Previous and Next are enabled only with an attachment and only when the thumbnail
            // reports that the move is available.
            if (galleryThumb.HasAttachment)
            {
                lblNoAttachmentMessage.Text = "";
                lblNoAttachmentMessage.Visibility = Visibility.Collapsed;
                ctlImageBox.SourceAttachment = galleryThumb.RowAttachment;
                lblAttachmentName.Content = galleryThumb.AttachmentNameWithoutExtension;
                SetButtonState(cmdPrevious, galleryThumb.IsMovePreviousAvailable);
                SetButtonState(cmdNext, galleryThumb.IsMoveNextAvailable);
            }
            else
            {
                // Without an attachment the message is shown, the image is cleared, and both
                // buttons are disabled.
                lblNoAttachmentMessage.Text = galleryThumb.NoAttachmentsMessage;
                lblNoAttachmentMessage.Visibility = Visibility.Visible;
                ctlImageBox.SourceAttachment = null;
                lblAttachmentName.Content = "";
                SetButtonState(cmdPrevious, false);
                SetButtonState(cmdNext, false);
            }
        }

        private void cmdPrevious_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                galleryThumb.MovePrevious();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                galleryThumb.MoveNext(false);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void ImageBoxEventHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                galleryThumb.MoveNext(true);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        /// <summary>
        /// Inactive buttons are disabled and dimmed to 0.16 opacity; active ones return to full
        /// opacity.
        /// </summary>
        void SetButtonState(System.Windows.Controls.Button cmdButton, bool active)
        {
            if (active)
            {
                cmdButton.Opacity = 1.0;
                cmdButton.IsEnabled = true;
            }
            else
            {
                cmdButton.Opacity = 0.16;
                cmdButton.IsEnabled = false;
            }
        }

     }
}
