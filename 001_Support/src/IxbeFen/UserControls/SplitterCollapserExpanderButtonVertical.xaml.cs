/*
 * Vertical counterpart of the column toggle, working on one grid row. It switches the row between
 * its MinHeight and a saved restore height, tracks drags on the attached splitter and swaps the
 * arrow drawing. Attach must run before the button is clicked, and collapseUp decides which state
 * shows the collapsed drawing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Support;

namespace IxbeFen.UserControls
{
	/// <summary>
	/// Interaction logic for SplitterCollapserExpanderButtonVertical.xaml
	/// </summary>
	public partial class SplitterCollapserExpanderButtonVertical : UserControl
	{

		private RowDefinition _myAttachedRow = null;
		private bool _collapseUp = false;
		/// <summary>
		/// Height restored on expand; it starts as the row's height at Attach and is updated after
		/// drags that end above MinHeight.
		/// </summary>
		private GridLength _pantryRestoreSize;

		public SplitterCollapserExpanderButtonVertical()
		{
			InitializeComponent();
		}

		public void Attach(GridSplitter gridSplitter, RowDefinition row, bool collapseUp = false)
		{

			this._myAttachedRow = row;
			this._collapseUp = collapseUp;
			this._pantryRestoreSize = row.Height;

			// Repeated Attach calls add repeated handlers to the same splitter.
			gridSplitter.DragCompleted += new DragCompletedEventHandler(gridSplitter_DragCompleted);

			gridSplitter.ShowsPreview = true;
				
			this.SetButtonArrowImage();

		}

		public bool IsCollapsed
		{

			get
			{

				if (this._myAttachedRow != null)
				{

					// A row is collapsed when its numeric height equals MinHeight, for example
					// MinHeight 0 and a row dragged down to 0.
					if (this._myAttachedRow.Height.Value == this._myAttachedRow.MinHeight)
					{
						return true;
					}

				}

				return false;

			}
		}

		private void gridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
		{

			if (this.IsCollapsed == false)
			{
				this._pantryRestoreSize = this._myAttachedRow.Height;
			}

			this.SetButtonArrowImage();

			return;

		}

		private void button_Click(object sender, RoutedEventArgs e)
		{

			try
			{

				// A click before Attach throws here, and the catch below passes the exception to
				// ErrorHandler.
				if (this._myAttachedRow == null)
				{
					throw new ApplicationException("Splitter button must be attached to a grid column first"); // Should never see this message
				}

				if (this.IsCollapsed == true)
				{
					this._myAttachedRow.Height = this._pantryRestoreSize;
				}
				else
				{
					// Example: with MinHeight 30 and height 200, collapsing sets 30 and keeps 200
					// for the next click.
					this._myAttachedRow.Height = new GridLength(this._myAttachedRow.MinHeight);
				}

				this.SetButtonArrowImage();

			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}

		}

		private void SetButtonArrowImage()
		{

			bool display_up_arrow;

			// With collapseUp false the mapping inverts, so expanded rows show the collapsed
			// drawing.
			if (this._collapseUp == true)
			{
				display_up_arrow = this.IsCollapsed;
			}
			else
			{
				display_up_arrow = !this.IsCollapsed;
			}

			if (display_up_arrow == true)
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
