using System;
using System.Windows;
using System.Windows.Controls;
using IxbeFen.UserControls.DataEntry;
using CymeNex.DataEntry;
using CymeNex.Database;
using CymeNex.Design.Form;
using Support;
using Binding = System.Windows.Data.Binding;

namespace IxbeFen
{
  /// <summary>
  /// Data entry screen for main Table Row data.
  /// </summary>
  public partial class DataEntryForm
  {
    #region Fields

    internal const double DefaultWidth = 734;
    internal const double DefaultHeight = 456;
    internal const double DefaultZoomFactor = 1.05f;
    private readonly Table _table;
    private readonly RowEntryForm _formDataEntry;
    private readonly IRowEditor _changeNotificationReceiver;

    #endregion

    #region Constructors

    /// <summary>
    /// Some Table Row data can be displayed without supplying a Row Form.
    /// Create one automatically in this case, so the user can see their data.
    /// </summary>
    public static bool ShowRecordForm(Window owningWindow, Table table, Guid rowId,
      Guid viewGroupFieldId, string viewGroupStoredValue,
      Guid additionalFilterFieldId, Guid additionalReferenceFilterRowId,
      FormFieldReader defaultsFromRow,
      IRowEditor changeNotificationReceiver)
    {

      // Callers with no parent Table use this. It passes Guid.Empty and an empty value as the
      // parent view-group pair.
      return ShowRecordForm(owningWindow, table, rowId,
        viewGroupFieldId, viewGroupStoredValue, Guid.Empty, @"", additionalFilterFieldId, additionalReferenceFilterRowId,
        defaultsFromRow,
        changeNotificationReceiver);
    }

    /// <summary>
    /// Same as the previous function, but supports nesting with a parent Table that also uses update filters.
    /// </summary>
    public static bool ShowRecordForm(Window owningWindow, Table table, Guid rowId,
      Guid viewGroupFieldId, string viewGroupStoredValue,
      Guid parentViewGroupFieldId, string parentViewGroupStoredValue,
      Guid additionalFilterFieldId, Guid additionalReferenceFilterRowId,
      FormFieldReader defaultsFromRow,
      IRowEditor changeNotificationReceiver)
    {
      RowEntryForm formDataEntry;

      //NOTE when Table has no Form, the user is asked if they wish to auto-generate one.
      if (table.AssociatedStorage.HasForm == false)
      {
        MessageBoxResult boxResult =
        MessageBox.Show(
          "This Table does not have a Form.\n\nDo you wish to create one?",
          "Data Entry",
          MessageBoxButton.YesNoCancel,
          MessageBoxImage.Question,
          MessageBoxResult.Yes);

        // Cancel, or a designer that returns false, ends here without showing a form and returns
        // false.
        if (boxResult == MessageBoxResult.Cancel)
        {
          return false;
        }
        if (boxResult == MessageBoxResult.Yes)
        {
          if (FormDesignerForm.ShowFormDesigner(owningWindow, table) == false)
          {
            return false;
          }
          // The form is read back from storage after the designer, so it includes what was just
          // designed.
          formDataEntry = table.AssociatedStorage.LoadViewDetails(rowId);
        }
        else
        {
          // Choosing No builds a throwaway form for this row only. The unused-fields group is
          // added so the row's fields can still be seen.
          formDataEntry = new RowEntryForm(table, rowId);
          formDataEntry.AddUnusedFieldsGroup();
        }
      }
      else
      {
        formDataEntry = table.AssociatedStorage.LoadViewDetails(rowId);
      }

      // The defaults and filters are applied after every branch, so all three ways of getting a
      // form receive them.
      formDataEntry.ActiveCopySource = defaultsFromRow;

      formDataEntry.PresetFieldId = viewGroupFieldId;
      formDataEntry.PresetFieldValue = viewGroupStoredValue;

      formDataEntry.SecondPresetFieldId = parentViewGroupFieldId;
      formDataEntry.SecondPresetFieldValue = parentViewGroupStoredValue;

      formDataEntry.ReferenceFieldId = additionalFilterFieldId;
      formDataEntry.ReferencedRowId = additionalReferenceFilterRowId;

      DataEntryForm dataEntryForm = new DataEntryForm(formDataEntry, changeNotificationReceiver) { Owner = owningWindow };

      dataEntryForm.ShowDialog();
      // True only when buttonSave_Click set DialogResult. Save() alone never does.
      return (dataEntryForm.DialogResult == true);
    }

    public DataEntryForm(RowEntryForm form, IRowEditor changeNotificationReceiver)
    {
      InitializeComponent();

      // The window size is applied before content is set up, on both constructors.
      WindowHelper.ApplyWindowSize(this, true);

      _table = form.AssociatedTable;

      _formDataEntry = form;
      _changeNotificationReceiver = changeNotificationReceiver;

      // Save is handed to the fields control so it can save the row without closing the window.
      dataEntryFields.Initialise(this, form, Save, changeNotificationReceiver);
      this.Title = form.Title;
    }

    /// <summary>
    /// Used when a Form has been invalidly setup - i.e. Form is missing content.
    /// </summary>
    public DataEntryForm(CymeNex.Design.Form.Form form, FormFieldContainer highlightedFieldContainer, System.Collections.Generic.List<FormField> highlightedFields)
    {
      InitializeComponent();

      WindowHelper.ApplyWindowSize(this, true);

      // This constructor leaves _formDataEntry and _changeNotificationReceiver null, so Save must
      // not be reachable. That is why the Save button is disabled.
      _table = form.AssociatedTable;

      dataEntryFields.Initialise(this, form, highlightedFieldContainer, highlightedFields);
      // The trailing "*" marks a form shown only to point at its setup problems.
      this.Title = form.Title + @"*";

      this.buttonSave.IsEnabled = false;
      this.buttonCancel.Content = @"Close";
    }
    #endregion

    #region Private events

    private void DataEntryForm_Loaded(object sender, RoutedEventArgs e)
    {
      WindowHelper.HideMinimizeBox(this);
    }


    /// <summary>
    /// Save the row without closing, then refresh the related table tabs.
    /// </summary>
    public void Save()
    {
      // Related table tabs are rebuilt after saving, using the RowId the saved row now has.
      _formDataEntry.SaveRow(_changeNotificationReceiver);

      dataEntryFields.InitialiseRelatedTableTabs(_formDataEntry.PresetFieldId, _formDataEntry.PresetFieldValue, _formDataEntry.RowId);
    }

    private void buttonSave_Click(object sender, RoutedEventArgs e)
    { 
      try
      {
        // If SaveRow throws, DialogResult is not set and the window stays open.
        _formDataEntry.SaveRow(_changeNotificationReceiver);

        this.Title = _formDataEntry.Title;

        this.DialogResult = true;

        this.Close();
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }
    
    /// <summary>
    /// Close this dialog without saving changes.
    /// </summary>
    private void cmdCancel_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        this.Close();
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }

    /// <summary>
    /// Opens the help popup.
    /// </summary>
    private void buttonHelpDropDown_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        this.popupHelp.IsOpen = true;
        // The button is disabled while the popup is open, so a click cannot reopen the popup just
        // after it closes itself.
        e.Handled = true;
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }

    private void popupHelp_Opened(object sender, EventArgs e)
    {
      try
      {
        this.buttonHelpDropDown.IsEnabled = false;
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }

    private void popupHelp_Closed(object sender, EventArgs e)
    {
      try
      {
        this.buttonHelpDropDown.IsEnabled = true;
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }

    private void popupHelp_Unloaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // This mirrors popupHelp_Closed, so the button is not left disabled if the popup is
        // unloaded without closing.
        this.buttonHelpDropDown.IsEnabled = true;
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }

    private void MenuHelpRecord_Click(object sender, RoutedEventArgs e)
    {
      // Each menu item closes the popup before opening help, so the popup does not stay over the
      // help window.
      this.popupHelp.IsOpen = false;
      MainWindow.Instance.ShowHelpFormUserGuide(@"#record-form");
    }

    private void MenuHelpSource_Click(object sender, RoutedEventArgs e)
    {
      this.popupHelp.IsOpen = false;
      MainWindow.Instance.ShowHelpFormWithDatabaseDocumentation(_table.ParentDatabase);
    }
    private void MenuHelpSourceTable_Click(object sender, RoutedEventArgs e)
    {
      this.popupHelp.IsOpen = false;
      MainWindow.Instance.ShowHelpFormWithDatabaseDocumentation(_table);
    }


    #endregion


  }
}
