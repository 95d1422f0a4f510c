using System;
using System.Windows;
using System.Windows.Controls;
using CymeNex.Database;
using CymeNex.Design.Gallery;
using Support;

namespace IxbeFen.UserControls.TabContent
{
    public partial class GalleryView : UserControl, IViewGroupController
    {
        private Window owningWindow = null;
        private Table table = null;

        /// <summary>
        /// The row id that this thumbgroup is attached to. Guid.Empty if we are to display all thumbs
        /// </summary>
        private Guid selectedRecordIdForThumbs = Guid.Empty;

        public GalleryView(Window owningWindow, Table table)
        {
            this.owningWindow = owningWindow;
            this.table = table;
            InitializeComponent();

            DisplayThumbs(Guid.Empty);
        }

        public void EnableSave(Action saveFunction)
        {
        }

        public void Load()
        {
            // Rebuilds the strip for the last record passed to ParentSelectionChanged.
            this.DisplayThumbs(this.selectedRecordIdForThumbs);
        }

        /// <summary>
        /// When the view group changes, this function is called on each of the tabs that needs to respond to the event.
        /// </summary>
        public void ParentSelectionChanged(Guid viewGroupFieldId, string viewGroupSelectedValue, Guid selectedParentRowId)
        {
            this.selectedRecordIdForThumbs = selectedParentRowId;
            this.DisplayThumbs(selectedParentRowId);
        }

        /// <summary>
        /// When the grid format changes, this function is called on each of the tabs that needs to respond to the event.
        /// </summary>
        public void GridFormatChanged()
        {
        }

        #region Internal Functions

        private void DisplayThumbs(Guid selectedParentRowId)
        {
            // Clear the old columns and thumbnails first, or every redraw would add to the
            // previous strip.
            this.ctlGalleryGrid.ColumnDefinitions.Clear();
            this.ctlGalleryGrid.Children.Clear();

            // Row stays null when no record is selected, and GalleryThumbnailBuilder receives null
            // in that case.
            Row row = null;
            if (selectedParentRowId != Guid.Empty)
            {
                row = this.table.GetTableRow(selectedParentRowId);
            }

            //Get the list of thumbnails for the row
            ViewSettings storage = table.AssociatedStorage.Storage.GetSyncContext();
            var galleryGroup = new GalleryThumbnailBuilder(row, storage);
            var thumbs = galleryGroup.CreateThumbnails();
            for (int i = 0; i < thumbs.Count; i++)
            {

                //Create a column definition with the right size
                var thumb = thumbs[i];
                var colDef = new ColumnDefinition();
                // Star widths share the grid by thumb.Size. For example, sizes 2 and 1 give the
                // first thumbnail two thirds of the width.
                colDef.Width = new GridLength(thumb.Size, GridUnitType.Star);
                this.ctlGalleryGrid.ColumnDefinitions.Add(colDef);


                //Add the thumbnail to the gallery grid
                RoutedEventHandler onClick = delegate (object sender, RoutedEventArgs e)
                {
                    try
                    {
                        new GalleryThumbnailPopup(thumb) { Owner = this.owningWindow }.ShowDialog();
                        // After the popup closes, the strip is rebuilt for the row id captured
                        // when the handler was made. thumb is declared inside the loop, so each
                        // handler keeps its own thumbnail.
                        this.DisplayThumbs(selectedParentRowId);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.Instance.HandleException(ex);
                    }
                };
                var thumbView = new GalleryThumbnailView(thumb, onClick);
                this.ctlGalleryGrid.Children.Add(thumbView);
                Grid.SetColumn(thumbView, i);
            }
        }

        #endregion

    }
}
