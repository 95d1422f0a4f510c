/*
 * Holds the data-entry state shared by bound and unbound fields. Bind links a field and an
 * IDataEntryControl in both directions, and CurrentValue reads the value back through that
 * control. ValueChanged calls every handler registered with AddValueChangedHandler, in the order
 * they were added. Subclasses decide what Field is and how values are validated and formatted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Support;

namespace CymeNex.DataEntry
{
    /* This is a common class to reduce code duplication, usefully normalised, but has no real data.
     */
    public abstract class DataEntryField_BASE
    {
        public abstract Database.Field Field { get; }
        public abstract bool IsDataEntryValueValid();
        public abstract string FormatDataEntryValue(string text);

        /// <summary>
        /// The control is stored before BindField runs, so BoundControl already returns it during
        /// that call. Binding again replaces the earlier control.
        /// </summary>
        public virtual void Bind(IDataEntryControl control)
        {
            _BoundControl = control;
            control.BindField(this);
        }

        /// <summary>
        /// Gets the bound control, or null when not bound.
        /// </summary>
        public IDataEntryControl BoundControl
        {
            get { return _BoundControl; }
        }
        private IDataEntryControl _BoundControl;

        public delegate void ValueChangedHandlerDelegate();

        public void ValueChanged()
        {
            // Handlers run synchronously. An exception from one handler stops the rest, and a
            // delegate added twice runs twice.
            foreach (ValueChangedHandlerDelegate function in ValueChangedHandlerFunctions)
            {
                function();
            }
        }

        public void AddValueChangedHandler(ValueChangedHandlerDelegate handler)
        {
            ValueChangedHandlerFunctions.Add(handler);
        }

        private List<ValueChangedHandlerDelegate> ValueChangedHandlerFunctions = new List<ValueChangedHandlerDelegate>();

        /// <summary>
        /// Throws when no control is bound. It also throws when the bound control does not
        /// implement IControlDataEntry, which is the only path to a value.
        /// </summary>
        internal object CurrentValue
        {
            get
            {
                if (BoundControl == null)
                {
                    throw new ApplicationException(StringTable.GetString(48981));
                }
                else if (BoundControl is IControlDataEntry)
                {
                    return ((IControlDataEntry)BoundControl).Value;
                }
                else
                {
                    throw new ApplicationException(StringTable.GetString(48290));
                }
            }
        }
    }
}
