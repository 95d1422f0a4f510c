using System.Collections.Generic;
using CymeNex.Database;
using CymeNex.Design.Gallery;

namespace Support
{
    /// <summary>
    /// Builds the Gallery Thumbnails for a Row.
    /// </summary>
    internal class GalleryThumbnailBuilder
    {
        private Row row;
        private ViewSettings settings;

        public GalleryThumbnailBuilder(Row row, ViewSettings settings)
        {
            this.row = row;
            this.settings = settings;
        }

        /// <summary>
        /// Create a thumbnail for each configured name prefix, plus one for all attachments when enabled.
        /// </summary>
        public IReadOnlyList<GalleryThumbnail> CreateThumbnails()
        {
            List<GalleryThumbnail> back = new List<GalleryThumbnail>();

            // Thumbnails are built only when settings.ShowGallery is true. Otherwise the list is
            // empty.
            if (!settings.ShowGallery)
                return back;

            foreach (string prefix in settings.FieldNames)
            {
                GalleryThumbnail thumbnail = new GalleryThumbnail(prefix, row);
                back.Add(thumbnail);
            }

            // The blank-prefix thumbnail, which covers all attachments, is added after the prefix
            // ones, so it comes last.
            if (settings.ShowAllAttachmentsGroup)
            {
                GalleryThumbnail all = new GalleryThumbnail("", row);
                back.Add(all);
            }

            return back;
        }
    }
}
