/*
 * Turns a button into a collapse and expand toggle for one grid column beside a GridSplitter.
 * Attach must be called first: it stores the column, the collapse direction and the column's
 * current width as the restore size, and it hooks the splitter's drag completion. A column counts
 * as collapsed when its width equals its MinWidth. Clicking flips between that width and the saved
 * restore size, updates the arrow drawing and raises the bubbling Changed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Support;

namespace IxbeFen.UserControls
{
	/// <summary>
	/// Interaction logic for SplitterCollapserExpanderButtonHorizontal.xaml
	/// </summary>
	public partial class SplitterCollapserExpanderButtonHorizontal : UserControl
	{

		private ColumnDefinition _myAttachedColumn = null;
		private bool _collapseLeft = false;
		/// <summary>
		/// Width to return to when expanding; it is refreshed after every drag that ends above
		/// MinWidth.
		/// </summary>
		private GridLength _pantryRestoreSize;

		public static readonly RoutedEvent ChangedEvent = EventManager.RegisterRoutedEvent("Changed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SplitterCollapserExpanderButtonHorizontal));

		public event RoutedEventHandler Changed
		{

			add { this.AddHandler(ChangedEvent, value); }
			remove { this.RemoveHandler(ChangedEvent, value); }

		}

		public SplitterCollapserExpanderButtonHorizontal()
		{
			InitializeComponent();
		}

		public void Attach(GridSplitter gridSplitter, ColumnDefinition column, bool collapseLeft)
		{

			this._myAttachedColumn = column;
			this._collapseLeft = collapseLeft;
			this._pantryRestoreSize = column.Width;

			// Each Attach call adds another handler, so a splitter should be attached only once.
			gridSplitter.DragCompleted += new DragCompletedEventHandler(gridSplitter_DragCompleted);

			// With preview on, the new width is applied only when the drag ends, which is the same
			// moment DragCompleted records it.
			gridSplitter.ShowsPreview = true;
				
			this.SetButtonArrowImage();

		}

		public void Collapse()
		{

			if (this.IsCollapsed == false)
			{
				// button_Click toggles, so it is called only when the column is expanded; calling
				// Collapse on a collapsed column does nothing.
				button_Click(null, null); // Toggles automatically now
			}

		}

		public bool IsCollapsed
		{

			get
			{

				if (this._myAttachedColumn != null)
				{

					// Only the numeric values are compared, so units are ignored; MinWidth 20 with
					// a width of 20 reads as collapsed, and with no attached column the result is
					// false.
					if (this._myAttachedColumn.Width.Value == this._myAttachedColumn.MinWidth)
					{
						return true;
					}

				}

				return false;

			}
		}

		private void gridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
		{

			// A drag that ends exactly at MinWidth is not saved, so a later expand never restores
			// to the collapsed width.
			if (this.IsCollapsed == false)
			{
				this._pantryRestoreSize = this._myAttachedColumn.Width;
			}

			this.SetButtonArrowImage();

			this.RaiseEvent(new RoutedEventArgs(ChangedEvent));

			return;

		}

		private void button_Click(object sender, RoutedEventArgs e)
		{

			try
			{

				if (this._myAttachedColumn == null)
				{
					throw new ApplicationException("Splitter button must be attached to a grid column first"); // Should never see this message
				}

				if (this.IsCollapsed == true)
				{
					// Example: with MinWidth 20 and width 300, the first click sets 20 and the
					// next restores 300.
					this._myAttachedColumn.Width = this._pantryRestoreSize;
				}
				else
				{
					this._myAttachedColumn.Width = new GridLength(this._myAttachedColumn.MinWidth);
				}

				this.SetButtonArrowImage();

				this.RaiseEvent(new RoutedEventArgs(ChangedEvent));

			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void SetButtonArrowImage()
		{

			bool display_left_arrow;
			
			// With collapseLeft true the collapsed drawing shows while collapsed; with false the
			// mapping inverts and it shows while expanded. FindResource throws when a key is not
			// found.
			if (this._collapseLeft == true)
			{
				display_left_arrow = this.IsCollapsed;
			}
			else
			{
				display_left_arrow = !this.IsCollapsed;
			}

			if (display_left_arrow == true)
			{
				this.content.Content = this.FindResource("DrawingContentCollapsed");
			}
			else
			{
				this.content.Content = this.FindResource("DrawingContentExpanded");
			}

		}

	}
}
