/*
 * Puts a reference drop-down behind a pair of radio buttons: the hide choice makes the list
 * invisible through its availability node and the show choice makes it available again. The
 * constructor hosts the drop-down's panel and picks the starting choice. Value and field binding
 * are passed to the wrapped drop-down, while this wrapper handles sizing and focus.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CymeNex.DataEntry;
using Support;

namespace IxbeFen.UserControls.DataEntry
{
	public partial class DataEntryReferenceDropDownWithRadioButtons : UserControl, IControlDataEntry, IDataEntryControl
	{
		private DataEntryControlGenerator generator;

		private DataEntryReferenceDropDown dropDown;

		private AvailabilityNode controlAvailability;

		public DataEntryReferenceDropDownWithRadioButtons(DataEntryControlGenerator generator, StackPanel stackPanel, Label associatedLabel, DataEntryReferenceDropDown dropDown, string radioButtonHideList, string radioButtonShowList, bool forceShowList)
		{
			this.InitializeComponent();
			this.generator = generator;
			this.dropDown = dropDown;
			this.radHideDropDown.Content = radioButtonHideList;
			this.radShowDropDown.Content = radioButtonShowList;
			// The top margin copies the label's top padding so the radio buttons line up with the
			// label text.
			this.radioButtonStackPanel.Margin = new Thickness(0.0, associatedLabel.Padding.Top, 12.0, 0.0);
			this.dropDownControlContainer.Content = stackPanel;
			// A stored value selects Show, and so does a null value, since null differs from "".
			// An empty string selects Hide unless forceShowList is set.
			if ((string)dropDown.Value != "" || forceShowList)
			{
				this.radShowDropDown.IsChecked = new bool?(true);
			}
			else
			{
				this.radHideDropDown.IsChecked = new bool?(true);
			}
			this.controlAvailability = new UIElementAvailability(new List<UIElement>
			{
				this
			});
			// The wrapper's availability node is attached under the drop-down's own node.
			this.controlAvailability.Parent = dropDown.ControlAvailability;
		}

		public void SetPreviewMode(bool highlighted)
		{
			if (highlighted)
			{
				this.radHideDropDown.Background = Brushes.Yellow;
				this.radHideDropDown.Foreground = Brushes.Black;
				this.radShowDropDown.Background = Brushes.Yellow;
				this.radShowDropDown.Foreground = Brushes.Black;
			}
			this.dropDown.SetPreviewMode(highlighted);
		}

		public void BindField(DataEntryField_BASE f)
		{
			this.dropDown.BindField(f);
			// NaN width lets the drop-down stretch across the wrapper, whose width SetSize sets
			// instead.
			this.dropDown.Width = double.NaN;
			this.dropDown.HorizontalAlignment = HorizontalAlignment.Stretch;
		}

		public void SetSize(uint size)
		{
			this.Width = this.generator.ControlSize(size);
		}

		public object Value
		{
			get
			{
				return this.dropDown.Value;
			}
		}

		public AvailabilityNode ControlAvailability
		{
			get
			{
				return this.controlAvailability;
			}
		}

		public void SetFocus()
		{
			// Focus goes to whichever radio button is checked.
			if (this.radShowDropDown.IsChecked == true)
			{
				this.radShowDropDown.Focus();
				return;
			}
			this.radHideDropDown.Focus();
		}

		private void ShowHideDropDown(object sender, RoutedEventArgs e)
		{
			// The Hide choice makes the list invisible; the other choice makes it available
			// again.
			if (this.radHideDropDown.IsChecked == true)
			{
				this.dropDown.ControlAvailability.MarkUnavailableWith(UnavailableStyle.Invisible);
				return;
			}
			this.dropDown.ControlAvailability.MarkAvailable();
		}
	}
}
