using System;
using System.Collections.Generic;
using CymeNex.Database;

namespace CymeNex.Design.Gallery
{
    /// <summary>
    /// Encapsulates a Gallery Thumbnail (single Row Attachment).
    /// </summary>
    public class GalleryThumbnail
    {
        /// <summary>
        /// Delegate for GalleryThumbnailChangedEvent.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        public delegate void GalleryThumbnailChangedEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Event fired when the GalleryThumbnail changes (when single and changes attachment selected).
        /// </summary>
        public event GalleryThumbnailChangedEventHandler GalleryThumbnailChanged;

        /// <summary>
        /// Add a method to invoke the GalleryThumbnailChangedEvent.
        /// </summary>
        private void OnGalleryThumbnailChanged()
        { if (GalleryThumbnailChanged != null) GalleryThumbnailChanged(this, null); }

        private string prefix;
        private string title;
        private int size;
        private int currentIndex;
        private IReadOnlyList<RowAttachment> attachments;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="prefix">The Attachment Name prefix to search for.</param>
        /// <param name="r">The row (with attachments).</param>
        public GalleryThumbnail(string prefix, Row r)
        {
            this.prefix = prefix;
            // A blank prefix shows every attachment at size 1. A named prefix shows only the
            // matching attachments at size 2.
            if (IsPrefixBlank)
            {
                title = "(Attachments)";
                size = 1;
                // A null row gives an empty list, so every count check below is safe.
                if (r != null)
                    attachments = r.GetAttachments(false);
                else
                    attachments = new List<RowAttachment>();
            }
            else
            {
                title = prefix;
                size = 2;
                if (r != null)
                {
                    IReadOnlyList<RowAttachment> ra = r.GetAttachments(false);
                    List<RowAttachment> buffer = new List<RowAttachment>();
                    foreach (RowAttachment a in ra)
                    {
                        // The prefix match ignores case. For example, prefix "Img" matches
                        // "IMG1.png" and "img.jpg".
                        if (a.Name.ToUpper().StartsWith(this.prefix.ToUpper()))
                            buffer.Add(a);
                    }
                    attachments = buffer;
                }
                else
                    attachments = new List<RowAttachment>();
            }
        }

        /// <summary>
        /// Access the current page in a group title format.
        /// </summary>
        public string GroupTitle
        {
            get
            {
                if (attachments.Count == 0)
                    return title;
                else
                    return title + " (" + (currentIndex + 1).ToString() + " of " + attachments.Count.ToString() + ")";
            }
        }

        /// <summary>
        /// The size of the thumbnail in relative finite values.
        /// </summary>
        public int Size
        { get { return size; } }

        /// <summary>
        /// Whether this thumbnail has an attachment to view.
        /// </summary>
        public bool HasAttachment
        { get { return attachments.Count > 0; } }

        /// <summary>
        /// Access the RowAttachment.
        /// </summary>
        public RowAttachment RowAttachment
        {
            get
            {
                // Throws when there are no attachments, so callers should check HasAttachment
                // first.
                if (attachments.Count == 0)
                    throw new ApplicationException("GalleryThumbnail.RowAttachment :: No attachments available.");
                else
                    return attachments[currentIndex];
            }
        }

        /// <summary>
        /// Access the NoAttachmentsMessage.
        /// </summary>
        public string NoAttachmentsMessage
        {
            get
            {
                if (attachments.Count == 0)
                {
                    if (IsPrefixBlank)
                        return "No Attachments.";
                    else
                        return "No Attachments.\r\nSpecify a filename beginning with “" + prefix + "”\r\nTo populate.\r\neg. \"" + prefix + ".png\", \"" + prefix + "1.png\"";
                }
                else
                    return "";
            }
        }

        /// <summary>
        /// Whether the previous item can be selected (or visited).
        /// </summary>
        public bool IsMovePreviousAvailable
        { get { return currentIndex > 0; } }

        /// <summary>
        /// Whether the next item can be selected (or visited).
        /// </summary>
        public bool IsMoveNextAvailable
        { get { return currentIndex < (attachments.Count - 1); } }

        /// <summary>
        /// Move to the previous attachment (if available).
        /// </summary>
        public void MovePrevious()
        {
            if (IsMovePreviousAvailable)
            {
                currentIndex--;
                OnGalleryThumbnailChanged();
            }
        }

        /// <summary>
        /// Move to the next attachment (if available).
        /// </summary>
        /// <param name="loopToFirst">When moving to the end, should this start again at the first item.</param>
        public void MoveNext(bool loopToFirst = false)
        {
            if (IsMoveNextAvailable)
            {
                currentIndex++;
                OnGalleryThumbnailChanged();
            }
            else if (loopToFirst && (currentIndex != 0))
            {
                currentIndex = 0;
                OnGalleryThumbnailChanged();
            }
        }

        /// <summary>
        /// Access the attachment Name.
        /// </summary>
        public string AttachmentName
        {
            get
            {
                // The name, date and extension properties return "" when there are no attachments,
                // rather than throwing.
                if (attachments.Count == 0)
                    return "";
                else
                    return CurrentAttachment.Name;                
            }
        }

        /// <summary>
        /// Access the attachment Name without extension.
        /// </summary>
        public string AttachmentNameWithoutExtension
        {
            get
            {
                if (attachments.Count == 0)
                    return "";
                else
                    return CurrentAttachment.NameWithoutExtension;
            }
        }

        /// <summary>
        /// Access the attachment DateTimeImported DateTime string.
        /// </summary>
        public string AttachmentDateTimeString
        {
            get
            {
                if (attachments.Count == 0)
                    return "";
                else
                    return CurrentAttachment.DateTimeImportedDisplay;
            }
        }

        /// <summary>
        /// Rename the attachment.
        /// </summary>
        /// <param name="newName">The new name.</param>
        public void RenameAttachment(string newName)
        {
            // There is no empty check here, so calling this with no attachments throws an index
            // error.
            CurrentAttachment.AddNameUpdate(newName);
            OnGalleryThumbnailChanged();
        }

        /// <summary>
        /// Check if the header is blank.
        /// </summary>
        private bool IsPrefixBlank
        { get { return prefix == ""; } }

        /// <summary>
        /// Access the current selected RowAttachment.
        /// </summary>
        private RowAttachment CurrentAttachment
        { get { return attachments[currentIndex]; } }
    }
}
