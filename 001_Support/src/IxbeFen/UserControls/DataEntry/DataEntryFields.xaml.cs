/*
 * Hosts a record's data-entry form: the top panel receives field controls, each field group gets
 * its own scrollable tab, and each relationship of the form's table gets a related-table tab. The
 * form object drives the build by calling back into the Create methods and CreateGroupControl of
 * this control, which pass the work to DataEntryControlGenerator instances. Tabs defined in XAML
 * stay at the end of the tab strip, because added tabs are inserted before them. After building,
 * view-group tabs are told either the save action (new record) or the parent row selection
 * (existing record), and each one loads when its tab is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CymeNex.DataEntry;
using CymeNex.Database;
using CymeNex.Design.Form;
using Support;
using TextAlignment = CymeNex.Database.TextAlignment;

namespace IxbeFen.UserControls.DataEntry
{
	public partial class DataEntryFields : UserControl, IGroupEntryContainer, IControlContainer, ILogButtonHost
	{
		private const double LabelTopPadding = 15.0;

		private const double LabelHeight = 14.0;

		private const double ValueHeight = 42.0;

		private Window owningWindow;

		private DataEntryControlGenerator controlGenerator;

		/// <summary>
		/// Holds the number of tabs declared in XAML, counted in the constructor before any tab is
		/// added; AddTabItem relies on it to keep those tabs at the end.
		/// </summary>
		private int fixedTabCount;

		public DataEntryFields()
		{
			this.InitializeComponent();
			this.fixedTabCount = this.tabControl.Items.Count;
		}

		public void Initialise(Window owningWindow, RowEntryForm form, Action saveFunction, IRowEditor parentChangeNotification)
		{
			this.owningWindow = owningWindow;
			// The top-level generator places controls into panelTop; group tabs get their own
			// generators from CreateGroupControl.
			this.controlGenerator = new DataEntryControlGenerator(owningWindow, panelTop, 42.0, 15.0);
			if (form.StatusMessage != null)
			{
				this.controlGenerator.CreateBanner(form.StatusMessage);
			}
			// The form calls back into this control to create its field controls and group tabs,
			// so the generator must exist before this call.
			form.BuildControls(this);
			this.tabAttachments.Content = new IxbeFen.UserControls.TabContent.Attachments(owningWindow, form.AssociatedTable);
			// Related-table tabs are added before the new-record branch so that
			// SetNewRecordSaveFunctions can reach them too.
			this.InitialiseRelatedTableTabs(form, true, parentChangeNotification);
			// An empty row id marks a record not yet saved: it has no identifiers to show, so the
			// info tab is hidden and view groups get the save action instead of a parent
			// selection.
			if (form.RowId == Guid.Empty)
			{
				this.tabInfo.Visibility = Visibility.Collapsed;
				this.SetNewRecordSaveFunctions(saveFunction);
				return;
			}
			Row tableRow = form.AssociatedTable.GetTableRow(form.RowId);
			this.txtRowIdentifier.Text = tableRow.Id.ToString();
			this.txtTableIdentifier.Text = form.AssociatedTable.Id.ToString();
			this.InitialiseRelatedTableTabs(form.PresetFieldId, form.PresetFieldValue, form.RowId);
		}

		/// <summary>
		/// The log button methods of this control act as the form's error display.
		/// </summary>
		public ILogButtonHost FormErrorDisplay
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Builds the form's controls with the given fields highlighted; no row exists, so both
		/// identifiers show the empty GUID and related-table tabs are disabled with no change
		/// notification.
		/// </summary>
		public void Initialise(Window owningWindow, Form form, FormFieldContainer highlightedFieldContainer, List<FormField> highlightedFields)
		{
			this.owningWindow = owningWindow;
			this.controlGenerator = new DataEntryControlGenerator(owningWindow, panelTop, 42.0, 15.0);
			form.GenerateUserInterfaceControls(this, highlightedFieldContainer, highlightedFields);
			this.txtRowIdentifier.Text = Guid.Empty.ToString();
			this.txtTableIdentifier.Text = Guid.Empty.ToString();
			this.InitialiseRelatedTableTabs(form, false, null);
		}

		/// <summary>
		/// Passes the parent selection to every tab whose content is a view-group controller,
		/// including the related-table tabs added during initialisation.
		/// </summary>
		public void InitialiseRelatedTableTabs(Guid viewGroupFieldId, string viewGroupSelectedValue, Guid rowId)
		{
			foreach (TabItem tabItem in this.tabControl.Items)
			{
				if (tabItem.Content is IViewGroupController)
				{
					((IViewGroupController)tabItem.Content).ParentSelectionChanged(viewGroupFieldId, viewGroupSelectedValue, rowId);
				}
			}
		}

		/// <summary>
		/// Opens a new tab for the group and returns a generator bound to that tab's panel, so the
		/// group's fields are placed in that tab rather than in the top panel.
		/// </summary>
		public IControlContainer CreateGroupControl(string name, bool highlight)
		{
			Panel panel = this.CreateGroupControlPanel(name, highlight);
			return new DataEntryControlGenerator(this.owningWindow, panel, 42.0, 14.0);
		}

		public void CreateBanner(string text)
		{
			this.controlGenerator.CreateBanner(text);
		}

		/// <summary>
		/// These Create methods forward to the top-level generator, so controls created through
		/// them land in panelTop.
		/// </summary>
		public IControlDataEntry CreateTextControl(string name, string value, TextAlignment alignment, bool isMemoField, bool isMandatory, bool isHyperlink)
		{
			return this.controlGenerator.CreateTextControl(name, value, alignment, isMemoField, isMandatory, isHyperlink);
		}

		public IControlDataEntry CreateTextDropDownControl(string name, string value, bool isMandatory, bool isHyperlink)
		{
			return this.controlGenerator.CreateTextDropDownControl(name, value, isMandatory, isHyperlink);
		}

		public IControlDataEntry CreateCheckBoxControl(string name, bool value)
		{
			return this.controlGenerator.CreateCheckBoxControl(name, value);
		}

		public IControlDataEntry CreateDateControl(string name, string value, bool isMandatory)
		{
			return this.controlGenerator.CreateDateControl(name, value, isMandatory);
		}

		public IControlDataEntry CreateDateTimeControl(string name, string value, bool isMandatory)
		{
			return this.controlGenerator.CreateDateTimeControl(name, value, isMandatory);
		}

		public IControlDataEntry CreateReferenceListControl(string name, string storedValue, IEnumerable<ValueListItem> list, bool isMandatory)
		{
			return this.controlGenerator.CreateReferenceListControl(name, storedValue, list, isMandatory);
		}

		public IControlDataEntry CreateReferenceListControlWithRadioButtons(string name, string storedValue, IEnumerable<ValueListItem> list, bool isMandatory, string radioButtonHideList, string radioButtonShowList, bool forceShowList)
		{
			return this.controlGenerator.CreateReferenceListControlWithRadioButtons(name, storedValue, list, isMandatory, radioButtonHideList, radioButtonShowList, forceShowList);
		}

		public IControlDataEntry CreateReferenceTextControl(string name, string value, bool isMandatory)
		{
			return this.controlGenerator.CreateReferenceTextControl(name, value, isMandatory);
		}

		public ITextControl CreateReadOnlyTextControl(string name, TextAlignment alignment, bool isMemoField, bool isHyperlink)
		{
			return this.controlGenerator.CreateReadOnlyTextControl(name, alignment, isMemoField, isHyperlink);
		}

		public void StartNewLine()
		{
			this.controlGenerator.StartNewLine();
		}

		public void HideLogButton()
		{
			this.cmdShowLog.Visibility = Visibility.Collapsed;
			this.cmdShowLog.Tag = null;
		}

		public void ShowLogButton(string logText)
		{
			this.cmdShowLog.Visibility = Visibility.Visible;
			// The tab's Tag carries the log text that ShowLog later opens in a dialog.
			this.cmdShowLog.Tag = logText;
		}

		private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// SelectionChanged is a bubbling routed event, so selection changes from lists
				// inside a tab reach this handler as well; only changes raised by the tab control
				// itself trigger a load.
				if (e.Source is TabControl)
				{
					foreach (TabItem tabItem in this.tabControl.Items)
					{
						// Related-table tabs are loaded when their tab is selected, not when they
						// are built.
						if (tabItem.IsSelected && tabItem.Content is IViewGroupController)
						{
							((IViewGroupController)tabItem.Content).Load();
						}
					}
				}
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void CopyRowId(object sender, RoutedEventArgs e)
		{
			try
			{
				Clipboard.SetText(this.txtRowIdentifier.Text);
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void CopyTableId(object sender, RoutedEventArgs e)
		{
			try
			{
				Clipboard.SetText(this.txtTableIdentifier.Text);
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		private void ShowLog(object sender, RoutedEventArgs e)
		{
			try
			{
				new DataEntryFormLog((string)this.cmdShowLog.Tag)
				{
					Owner = this.owningWindow
				}.ShowDialog();
			}
			catch (Exception ex)
			{
				ErrorHandler.Instance.HandleException(ex);
			}
		}

		/// <summary>
		/// Wraps the group's DockPanel in a vertically scrolling viewer inside a new tab; a
		/// highlighted group's tab is selected and shows its name on a yellow header.
		/// </summary>
		private Panel CreateGroupControlPanel(string name, bool highlight)
		{
			ScrollViewer scrollViewer = new ScrollViewer();
			scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			DockPanel dockPanel = new DockPanel();
			scrollViewer.Content = dockPanel;
			scrollViewer.Padding = new Thickness(0.0, 0.0, 5.0, 5.0);
			TabItem tabItem = new TabItem();
			tabItem.Content = scrollViewer;
			this.AddTabItem(tabItem);
			if (!highlight)
			{
				tabItem.Header = name;
			}
			else
			{
				tabItem.IsSelected = true;
				TextBlock textBlock = new TextBlock();
				textBlock.Text = name;
				textBlock.Background = Brushes.Yellow;
				textBlock.Foreground = Brushes.Black;
				tabItem.Header = textBlock;
			}
			return dockPanel;
		}

		/// <summary>
		/// Adds one tab per relationship of the form's table, each showing the rows of the second
		/// table linked through the relation field; enableControl is false in the preview path, so
		/// those views stay read-only there.
		/// </summary>
		private void InitialiseRelatedTableTabs(Form form, bool enableControl, IRowEditor parentChangeNotification)
		{
			IReadOnlyList<RelationshipInfo> relationships = form.AssociatedTable.Relationships;
			for (int i = 0; i < relationships.Count; i++)
			{
				TabItem tabItem = new TabItem();
				tabItem.Header = relationships[i].DisplayName;
				IxbeFen.UserControls.TabContent.DatabaseRelatedTableView databaseRelatedTableView = new IxbeFen.UserControls.TabContent.DatabaseRelatedTableView(this.owningWindow, relationships[i].SecondTable, relationships[i].RelationField, parentChangeNotification);
				tabItem.Content = databaseRelatedTableView;
				databaseRelatedTableView.IsEnabled = enableControl;
				databaseRelatedTableView.Load();
				this.AddTabItem(tabItem);
			}
		}

		private void SetNewRecordSaveFunctions(Action saveFunction)
		{
			foreach (TabItem tabItem in this.tabControl.Items)
			{
				if (tabItem.Content is IViewGroupController)
				{
					((IViewGroupController)tabItem.Content).EnableSave(saveFunction);
				}
			}
		}

		private void AddTabItem(TabItem item)
		{
			// Inserts before the fixed XAML tabs. Example: with 2 fixed tabs and none added yet,
			// Count is 2 and the index is 0; with one tab added, Count is 3 and the index is 1,
			// after the earlier added tab.
			this.tabControl.Items.Insert(this.tabControl.Items.Count - this.fixedTabCount, item);
		}
	}
}
