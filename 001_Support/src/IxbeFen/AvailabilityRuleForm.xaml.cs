/*
 * Edits the availability rule for one form field, stored in a keyed registry that the caller also
 * holds. The constructor looks up the rule by the field's id and fills the controls from it, or
 * from defaults when there is no rule. Save then removes the entry or replaces it with a rule
 * built from the controls. No DialogResult is set, so the caller sees the outcome only through the
 * registry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CymeNex.DataEntry;
using CymeNex.Database;
using CymeNex.Design.Form;
using Support;

namespace IxbeFen
{
  /// <summary>
  /// Design availability rule
  /// </summary>
  public partial class AvailabilityRuleForm
  {
    #region Fields

    private readonly FormField _formField;
    /// <summary>
    /// Keyed by field id; read in the constructor and written on save.
    /// </summary>
    private readonly KeyedRegistry<FieldAvailabilityRule> _rules;

    #endregion

    #region Constructors

    public AvailabilityRuleForm(FormField formField, KeyedRegistry<FieldAvailabilityRule> rules)
    {
      this.InitializeComponent();

      _formField = formField;
      _rules = rules;
      this.Title = @"Edit Availability for """ + formField.Field.Name;

      // A null result means the field has no rule yet, which selects the Always branch below.
      FieldAvailabilityRule inputRule = rules.Find(formField.FieldId);

      // SelectedValue is the field's Id, a Guid that Save casts back.
      this.cboField.SelectedValuePath = @"Id";
      this.cboField.DisplayMemberPath = @"Name";
      
      // Both option lists bind by Key, so SelectedValue is the key itself: a bool for cboIs and an
      // UnavailableStyle for cboWhenUnavailable, which Save casts back.
      this.cboIs.ItemsSource = FieldAvailabilityRule.ExpectedValueOptions;
      this.cboIs.SelectedValuePath = @"Key";
      this.cboIs.DisplayMemberPath = @"Value";

      this.cboWhenUnavailable.ItemsSource = FieldAvailabilityRule.UnavailableStyleOptions;
      this.cboWhenUnavailable.SelectedValuePath = @"Key";
      this.cboWhenUnavailable.DisplayMemberPath = @"Value";

      if (inputRule == null)
      {
        this.radAlways.IsChecked = true;

        this.cboField.ItemsSource = FieldAvailabilityRule.GetSelectableItems(formField.Field, null);
        this.cboIs.SelectedValue = true;
        this.cboWhenUnavailable.SelectedValue = UnavailableStyle.Disabled;
        this.chkRuleEnabled.IsChecked = true;
      }
      else
      {
        this.radWhen.IsChecked = true;

        // Unlike the new-rule case, the rule's current target is passed to GetSelectableItems
        // before its Id is selected.
        this.cboField.ItemsSource = FieldAvailabilityRule.GetSelectableItems(formField.Field, inputRule.TargetField);
        this.cboField.SelectedValue = inputRule.TargetField.Id;
        this.cboIs.SelectedValue = inputRule.ExpectedValue;
        this.cboWhenUnavailable.SelectedValue = inputRule.UnavailableStyle;
        this.chkRuleEnabled.IsChecked = inputRule.IsEnabled;
      }
    }

    #endregion

    #region Private events

    private void CmdHelp_Click(object sender, RoutedEventArgs e)
    {
      // Help walkthrough
      MainWindow.Instance.ShowHelpFormUserGuide(@"#designing-availability-rules");
    }


    private void CmdCancel_Click(object sender, RoutedEventArgs e)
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


    private void CmdSave_Click(object sender, RoutedEventArgs e)
    {
      try 
      {
        if (this.radAlways.IsChecked == true)
        {
          // Choosing Always deletes any stored rule rather than saving one.
          _rules.Unregister(_formField.FieldId);
        }
        else {
          Field filterField = null;
          // With no field picked, filterField stays null and the rule refuses it with a message.
          if (this.cboField.SelectedValue != null)
          {
            filterField = _formField.Field.ParentTable.GetTableField((Guid)this.cboField.SelectedValue);
          }
          bool isBool = (bool)this.cboIs.SelectedValue;

          UnavailableStyle whenUnavailable = (UnavailableStyle)this.cboWhenUnavailable.SelectedValue;
          bool enabled = (this.chkRuleEnabled.IsChecked == true);

          FieldAvailabilityRule inputRule = new FieldAvailabilityRule(filterField, isBool, whenUnavailable, enabled);

          // Registered under the same key the constructor searches, so the next time this form
          // opens it finds this rule.
          _rules.Register(_formField.FieldId, inputRule);
        }

        this.Close();
      }
      catch (Exception ex)
      {
        // Catch globally uncaught exceptions, and log the exception.
        ErrorHandler.Instance.HandleException(ex);
      }
    }
    #endregion
  }
}
