/*
 * Shows a preview of one database row attachment. Image files are decoded into a frozen bitmap and
 * shown with a rotation or flip taken from JPEG orientation metadata. Other files show a document
 * icon, labeled and colored by their extension. Setting SourceAttachment resets every visual part
 * first, then picks one of the two branches by the file name's suffix. SetClickEventHandler lets a
 * host attach its own click handler to both buttons, and buttonImage_Click exports the attachment
 * to a file and opens it with the shell's default program.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using CymeNex.Database;
using Support;

namespace IxbeFen.UserControls
{
	/// <summary>
	/// Interaction logic for ImageBox.xaml
	/// </summary>
	public partial class ImageBox : UserControl
	{

		/// <summary>
		/// Backing field for SourceAttachment; buttonImage_Click and GetImageTransform also read it
		/// directly, so it must be set before either runs.
		/// </summary>
		private RowAttachment _sourceAttachment;

		public ImageBox()
		{
			InitializeComponent();

			txt.Text = StringTable.GetString(6812);
		}

		public RowAttachment SourceAttachment

		{
			get
			{

				return this._sourceAttachment;

			}

			set
			{

				this._sourceAttachment = value;

				// Everything is reset to the empty state first, so a previous attachment's image,
				// icon or overlay never lingers; when the value is null the control stays blank.
				this.border.BorderThickness = new Thickness(0);
				this.imgPreview.Source = null;
				this.imgPreview.Visibility = Visibility.Collapsed;
				this.panelDocumentIcon.Visibility = Visibility.Collapsed;
				this.viewbox.Visibility = Visibility.Collapsed;

				if (this._sourceAttachment != null)
				{

					if (IsImageAttachment(this._sourceAttachment))
					{

						// The transform is computed before the display stream is opened;
						// GetImageTransform reads the metadata through a separate stream of its
						// own.
						Transform imageTransform = GetImageTransform(this._sourceAttachment);

						using (Stream st = this._sourceAttachment.GetAttachmentStreamReader())
						{

							var bi = new BitmapImage();
							bi.BeginInit();
							
							bi.StreamSource = st;
							// OnLoad decodes the whole image during EndInit, so the stream can be
							// closed right afterwards; Freeze then makes the bitmap read-only and
							// usable across threads.
							bi.CacheOption = BitmapCacheOption.OnLoad;
							
							bi.EndInit();
							bi.Freeze();
							
							st.Dispose();

							this.border.BorderThickness = new Thickness(1);
							this.imgPreview.Source = bi;
							// A LayoutTransform makes layout size the element to the transformed
							// bounds, so a 90 degree turn swaps the width and height the control
							// takes up.
							this.imgPreview.LayoutTransform = imageTransform;
							this.imgPreview.Visibility = Visibility.Visible;

						}

						// The viewbox overlay is shown only while the license check reports
						// invalid.
						if (LicenseManager.Instance.IsValid)
						{
							this.viewbox.Visibility = Visibility.Collapsed;
						}
						else
						{
							this.viewbox.Visibility = Visibility.Visible;
						}

					}
					else
					{
						this.panelDocumentIcon.Visibility = Visibility.Visible;
						SetDocumentExtensionTextAndColor(this._sourceAttachment.Name, this._sourceAttachment.NameWithoutExtension);
					}

				}
				

			}
		}

		/// <summary>
		/// Each call adds another handler to both buttons, so calling it twice makes one click run
		/// the handler twice. An empty alternateToolTip keeps the fixed default texts, while any
		/// other value, null included, is used on both buttons.
		/// </summary>
		public void SetClickEventHandler(RoutedEventHandler eventHandler, string alternateToolTip = "")
		{

			if (alternateToolTip == "")
			{
				this.buttonImage.ToolTip = "Click To Open This Attachment";
				this.buttonDocumentIcon.ToolTip = "Click To Open Document Preview";
			}
			else
			{
				this.buttonImage.ToolTip = alternateToolTip;
				this.buttonDocumentIcon.ToolTip = alternateToolTip;
			}

			this.buttonImage.Click += eventHandler;
			this.buttonImage.Cursor = Cursors.Hand;
			this.buttonDocumentIcon.Click += eventHandler;
			this.buttonDocumentIcon.Cursor = Cursors.Hand;

		}
		
		private void buttonImage_Click(object sender, RoutedEventArgs e)
		{

			try
			{

				// Writes the attachment to a file using the table, row and attachment ids, then
				// opens the returned path through the shell so the default application for that
				// file type handles it; disposing the Process object does not close the launched
				// program.
				AttachmentExporter exporter = new AttachmentExporter(this._sourceAttachment.ParentRow.ParentTable.ParentDatabase);

				string fullPath = exporter.ExportAttachment(this._sourceAttachment.ParentRow.ParentTable.Id, this._sourceAttachment.ParentRow.Id, this._sourceAttachment.Id);

				using (System.Diagnostics.Process p = new System.Diagnostics.Process())
				{
					System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(fullPath);
					startInfo.UseShellExecute = true;
					startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
					p.StartInfo = startInfo;
					p.Start();
				}

			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}
		
		/// <summary>
		/// Case-insensitive suffix test on the attachment name, and only these seven extensions are
		/// previewed as images; for example "Scan.TIFF" matches, while "scan.webp" gets the
		/// document icon.
		/// </summary>
		private bool IsImageAttachment(RowAttachment ra)
		{

			string fn = ra.Name.ToLower();

			if (fn.EndsWith(".png")) { return true; }
			if (fn.EndsWith(".jpg")) { return true; }
			if (fn.EndsWith(".gif")) { return true; }
			if (fn.EndsWith(".jpeg")) { return true; }
			if (fn.EndsWith(".bmp")) { return true; }
			if (fn.EndsWith(".tif")) { return true; }
			if (fn.EndsWith(".tiff")) { return true; }

			return false;

		}

		private bool IsJpegFile(RowAttachment ra)
		{

			string fn = ra.Name.ToLower();

			if (fn.EndsWith(".jpg")) { return true; }
			if (fn.EndsWith(".jpeg")) { return true; }

			return false;

		}

		/// <summary>
		/// Only JPEG names are inspected, and only when the database's HandleImageOrientation
		/// setting is on; every other case returns the identity transform. The values follow the
		/// EXIF orientation tag: 6 means the stored pixels must turn 90 degrees clockwise to stand
		/// upright, 2 is a horizontal mirror, and 4, 5 and 7 combine a turn with a mirror.
		/// </summary>
		private Transform GetImageTransform(RowAttachment ra)
		{

			if (IsJpegFile(ra) == true)
			{
				if (ra.ParentRow.ParentTable.ParentDatabase.Settings.HandleImageOrientation)
				{

					using (Stream st = this._sourceAttachment.GetAttachmentStreamReader())
					{

						BitmapFrame bFrame = BitmapFrame.Create(st);

						BitmapMetadata mdt = bFrame.Metadata as BitmapMetadata;

						if (mdt != null)
						{

							if (mdt.ContainsQuery("System.Photo.Orientation"))
							{

								object o = mdt.GetQuery("System.Photo.Orientation");

								if (o != null)
								{

									// The tag is used only when it comes back as a ushort; a value
									// of 1, anything outside 2 to 8, or any other type falls
									// through to the identity transform.
									if (o is ushort)
									{

										ushort orient = ((ushort)o);

										if (orient == 6) { return new RotateTransform(90); }
										if (orient == 3) { return new RotateTransform(180); }
										if (orient == 8) { return new RotateTransform(270); }

										if (orient == 2) { return new ScaleTransform(-1, 1); }
										if (orient == 4) { return new TransformGroup { Children = {new RotateTransform(180), new ScaleTransform(-1, 1)} }; }
										if (orient == 5) { return new TransformGroup { Children = {new RotateTransform(90), new ScaleTransform(-1, 1)} }; }
										if (orient == 7) { return new TransformGroup { Children = {new RotateTransform(270), new ScaleTransform(-1, 1)} }; }
									}

								}

							}

						}

					}

				}

			}

			return Transform.Identity; // No transform to apply

		}

		private void SetDocumentExtensionTextAndColor(string fileName, string extractedFileNameWithoutExtension)
		{
			
			string ext = "";

			try
			{
				// Path.GetExtension can throw on an invalid path; ext then stays empty and the
				// label is blank.
				ext = System.IO.Path.GetExtension(fileName);
			}
			catch (Exception)
			{ }

			// Strip period
			ext = ext.Replace(".", "");

			// Set the text of the document icon
			this.lblDocumentIconExtText.Content = ext.ToUpper();
			
			// Set the color of the text of the document icon
			this.lblDocumentIconExtText.Foreground = GetDocumentExtensionColor(ext);

		}

		/// <summary>
		/// Compares the lower-cased extension exactly, so "DOCX" becomes "docx" and gives blue;
		/// anything not listed, including an empty extension, gives black.
		/// </summary>
		private Brush GetDocumentExtensionColor(string ext)
		{

			ext = ext.ToLower();
			
			if (ext == "doc" || ext == "docx")
			{
				return Brushes.Blue;
			}
			
			if (ext == "xls" || ext == "xlsx")
			{
				return Brushes.Green;
			}

			if (ext == "ppt")
			{
				return Brushes.Red;
			}

			return Brushes.Black;

		}
	}
}
