/*
 * A user control that wraps an inner button and re-raises its click as its own bubbling routed
 * event. Outer elements therefore handle Click with the CloseButton as the source. IsCancel is
 * forwarded to the inner button.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxbeFen.UserControls
{
	public partial class CloseButton : UserControl
	{
		/// <summary>
		/// Registered under the name "Click" with bubble routing, so parent elements can also
		/// handle it through AddHandler.
		/// </summary>
		public static readonly RoutedEvent ClickedEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CloseButton));

		public CloseButton()
		{
			InitializeComponent();
		}

		public event RoutedEventHandler Click
		{
			add
			{
				AddHandler(ClickedEvent, value);
			}
			remove
			{
				RemoveHandler(ClickedEvent, value);
			}

		}

		public bool IsCancel
		{
			get
			{
				return button.IsCancel;
			}
			set
			{
				button.IsCancel = value;
			}
		}

		private void button_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Any exception raised by a Click handler is caught here and passed to the shared
				// error handler instead of leaving the inner button's click.
				this.RaiseEvent(new RoutedEventArgs(CloseButton.ClickedEvent));
			}
			catch (Exception ex)
			{
				Support.ErrorHandler.Instance.HandleException(ex);
			}
		}
	}
}
