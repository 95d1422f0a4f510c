/*
 * Shows a single gallery thumbnail in a modal window and offers to rename or close it. The
 * constructor adds a GalleryThumbnailView for the thumbnail to the dock panel in code, after
 * InitializeComponent has created that panel. The same thumbnail is kept in a field so the rename
 * button can hand it to the GalleryThumbnailRename dialog, which is shown modally as a child of
 * this window.
 */
using System;
using System.Windows;

using CymeNex.Design.Gallery;

using Support;

namespace IxbeFen
{
    /// <summary>
    /// Interaction logic for GalleryThumbnailPopup.xaml
    /// </summary>
    public partial class GalleryThumbnailPopup : Window
    {
        /// <summary>
        /// Kept only so the rename dialog can be opened for the thumbnail this popup shows.
        /// </summary>
        GalleryThumbnail _thumb;

        public GalleryThumbnailPopup(GalleryThumbnail thumb)
        {
            this._thumb = thumb;
            InitializeComponent();
            WindowHelper.ApplyWindowSize(this, true);

            this.dockPanel.Children.Add(new IxbeFen.UserControls.GalleryThumbnailView(thumb));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.HideMinimizeBox(this);
        }

        private void cmdRename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                (new GalleryThumbnailRename(this._thumb)
                {
                    Owner = this
                }).ShowDialog();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.HandleException(ex);
            }
        }
    }
}
