/*
 * Declares what a data-entry form host must provide to build its controls one field at a time.
 * Every factory except the banner, line-break and read-only ones returns an IControlDataEntry,
 * whose untyped Value is read back from the control.
 */
using System.Collections.Generic;

using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using Support;

namespace CymeNex.DataEntry
{
	public interface IControlContainer
	{
		void CreateBanner(string text);
		IControlDataEntry CreateTextControl(string name, string value, TextAlignment alignment, bool isMemoField, bool isMandatory, bool isHyperlink);
		IControlDataEntry CreateTextDropDownControl(string name, string value, bool isMandatory, bool isHyperlink);
		/// <summary>
		/// Unlike the other factories, a check box takes a bool value and has no mandatory flag.
		/// </summary>
		IControlDataEntry CreateCheckBoxControl(string name, bool value);
		IControlDataEntry CreateDateControl(string name, string value, bool isMandatory);
		IControlDataEntry CreateDateTimeControl(string name, string value, bool isMandatory);
		IControlDataEntry CreateReferenceListControl(string name, string storedValue, IEnumerable<ValueListItem> list, bool isMandatory);
		IControlDataEntry CreateReferenceListControlWithRadioButtons(string name, string storedValue, IEnumerable<ValueListItem> list, bool isMandatory, string radioButtonHideList, string radioButtonShowList, bool forceShowList);
		IControlDataEntry CreateReferenceTextControl(string name, string value, bool isMandatory);
		void StartNewLine();
		/// <summary>
		/// Returns an ITextControl, not the IControlDataEntry the editable factories return.
		/// </summary>
		ITextControl CreateReadOnlyTextControl(string name, TextAlignment alignment, bool isMemoField, bool isHyperlink);
	}

	public interface IControlDataEntry : IDataEntryControl
	{
		object Value { get; }
	}

	public enum UnavailableStyle
	{
		Disabled,
		Invisible,
		Removed
	}
}
