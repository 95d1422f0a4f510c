using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CymeNex.DataEntry;
using IxbeFen;
using IxbeFen.Utility;
using Support;

namespace IxbeFen.UserControls.DataEntry {

/// <summary>
/// Interaction logic for DataEntryTextBoxDropDown.xaml
/// </summary>
public partial class DataEntryTextBoxDropDown : UserControl, IControlDataEntry, IDataEntryControl
{
	/// <summary>
	/// Enables and disables the control together with its panel.
	/// </summary>
	private UIElementAvailability ca;

	private DataEntryControlGenerator parent;

	private DataEntryField_BASE field;

	public DataEntryTextBoxDropDown(DataEntryControlGenerator generator, bool hyperlink, StackPanel parentPanel, double height)
	{
		InitializeComponent();
		parent = generator;
		if (!hyperlink)
		{
			buttonOpenLink.Visibility = Visibility.Collapsed;
		}
		ca = new UIElementAvailability(new List<UIElement>
					{
						this,
						parentPanel
					});
		cbo.Height = height;
		cbo.VerticalContentAlignment = VerticalAlignment.Center;
	}

	public string Text
	{
		set
		{
			cbo.Text = value;
		}
	}

	#region IControlDataEntry Members

	/// <summary>
	/// Set the data entry field attached to the control.
	/// </summary>
	/// <param name="f"></param>
	public void BindField(DataEntryField_BASE f)
	{
		// Shows a stored invalid value in red as soon as the field is bound.
		field = f;
		if (field.IsDataEntryValueValid())
		{
			cbo.Foreground = SystemColors.WindowTextBrush;
		}
		else
		{
			cbo.Foreground = Brushes.Red;
		}
	}

	/// <summary>
	/// Set the size of the control.
	///		1 = Small, 2 = Medium, 3 = Large, 4 = Extra Large,
	///		Otherwise, use as specific number of pixels.
	/// </summary>
	/// <param name="size"></param>
	public void SetSize(uint size)
	{
		this.Width = parent.ControlSize(size);
	}

	/// <summary>
	/// Wired to the editable text part of the combo box. Any edit clears the error colour until the
	/// next focus loss.
	/// </summary>
	private void cbo_TextChanged(object sender, TextChangedEventArgs e)
	{
		try
		{
			cbo.Foreground = SystemColors.WindowTextBrush;
		}
		catch (Exception ex)
		{
			ErrorHandler.Instance.HandleException(ex);
		}
	}

	/// <summary>
	/// Validates and formats only when focus leaves, then always notifies the field.
	/// </summary>
	private void cbo_LostFocus(object sender, RoutedEventArgs e)
	{
		try
		{
			if (field.IsDataEntryValueValid())
			{
				cbo.Text = field.FormatDataEntryValue(cbo.Text);
				cbo.Foreground = SystemColors.WindowTextBrush;
			}
			else
			{
				cbo.Foreground = Brushes.Red;
			}
			field.ValueChanged();
		}
		catch (Exception ex)
		{
			ErrorHandler.Instance.HandleException(ex);
		}
	}

	private void buttonOpenLink_Click(object sender, RoutedEventArgs e)
	{
		try
		{
			HyperlinkUtility.OpenHyperlinkInBrowser(cbo.Text);
		}
		catch (Exception ex)
		{
			ErrorHandler.Instance.HandleException(ex);
		}
	}

	/// <summary>
	/// Return the value from the control.
	/// </summary>
	public object Value
	{
		get
		{
			return cbo.Text;
		}
	}

	public AvailabilityNode ControlAvailability
	{
		get
		{
			return ca;
		}
	}

	/// <summary>
	/// Set focus on the control.
	/// </summary>
	public void SetFocus()
	{
		cbo.Focus();
	}

	#endregion

	#region IControlPreview Members

	/// <summary>
	/// If highlight is true, highlights the user control to stand out. 
	/// This method should be called only from the preview mode DataEntryControlGenerator. 
	/// </summary>
	/// <param name="highlighted"></param>
	public void SetPreviewMode(bool highlighted)
	{
		if (highlighted)
		{
			cbo.Background = Brushes.Yellow;
			cbo.Foreground = Brushes.Black;
		}
	}

	#endregion

	/// <summary>
	/// Loads the earlier values lazily on the first opening; later openings keep that same list.
	/// Throws if no field has been bound yet.
	/// </summary>
	private void cboTextbox_DropDownOpened(object sender, EventArgs e)
	{
		try
		{
			if (cbo.ItemsSource == null)
			{
				cbo.ItemsSource = field.Field.PreviousEditValues;
			}
		}
		catch (Exception ex)
		{
			ErrorHandler.Instance.HandleException(ex);
		}
	}
}
}
