using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CymeNex.DataEntry;
using IxbeFen.UserControls.DataEntry;

namespace Support {

/// <summary>
/// Provides a DatePicker that implements the data entry control interfaces.
/// </summary>
internal class DataEntryDatePicker : DatePicker, IControlDataEntry, IDataEntryControl
{
	/// <summary>
	/// Gives the control size used by SetSize.
	/// </summary>
	private DataEntryControlGenerator _parent;

	private DataEntryField_BASE field;

	private UIElementAvailability ca;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="parent">The data entry control generator the control belongs to, to allow appropriate resizing.</param>
	/// <param name="parentPanel">The panel that is enabled and disabled together with the control.</param>
	public DataEntryDatePicker(DataEntryControlGenerator parent, StackPanel parentPanel)
	{
		_parent = parent;

		// The picker and its row panel are enabled and disabled together.
		ca = new UIElementAvailability(new List<UIElement>
					{
						this,
						parentPanel
					});
	}

	#region IControlDataEntry Members

	/// <summary>
	/// Set the data entry field attached to the control.
	/// </summary>
	/// <param name="f"></param>
	public void BindField(CymeNex.DataEntry.DataEntryField_BASE f)
	{
		field = f;
	}


	/// <summary>
	/// Set the size of the control.
	///		1 = Small, 2 = Medium, 3 = Large, 4 = Extra Large,
	///		Otherwise, use as specific number of pixels.
	/// </summary>
	/// <param name="size"></param>
	public void SetSize(uint size)
	{
		this.Width = _parent.ControlSize(size);
	}


	/// <summary>
	/// Tells the bound field that its value has changed.
	/// </summary>
	protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
	{
		// Selection can change before a field is bound, so the check avoids calling a missing
		// field.
		if (field != null)
		{
			field.ValueChanged();
		}
	}


	/// <summary>
	/// Return the value from the control.
	/// </summary>
	public object Value
	{
		// Returns the displayed text rather than SelectedDate, so callers receive a string.
		get { return this.Text; }
	}


	public AvailabilityNode ControlAvailability
	{
		get { return ca; }
	}


	/// <summary>
	/// Set focus on the control.
	/// </summary>
	public void SetFocus()
	{
		this.Focus();
	}

	#endregion



	#region IControlPreview Members

	public void SetPreviewMode(bool highlighted)
	{
		if (highlighted)
		{
			this.Background = Brushes.Yellow;
			this.Foreground = Brushes.Black;
		}
	}

	#endregion
}
}
