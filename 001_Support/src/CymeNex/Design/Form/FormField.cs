using System;
using System.Collections.Generic;
using CymeNex.Database;
using CymeNex.DataEntry;

namespace CymeNex.Design.Form
{
    /// <summary>
    /// A table field placed on a Form, with its layout and copy settings.
    /// </summary>
    public class FormField : DataEntryField
    {
        internal const uint MinSize = 1u;
        internal const uint MaxSize = 12u;

        /// <summary>
        /// Initializes a new FormField for the specified field of the Form's table. Fields that fill the remaining space always use the full width and start a new line.
        /// </summary>
        internal FormField(Form form, Guid fieldId, uint size, bool startNewLine, bool copiedIntoDuplicate, bool copiedIntoAccessory)
            : base(form.AssociatedTable, fieldId)
        {
            this.form = form;


            this.size = size;
            this.startNewLine = startNewLine;
            this.copiedIntoDuplicate = copiedIntoDuplicate;
            this.copiedIntoAccessory = copiedIntoAccessory;
            // Fields that fill the remaining space ignore the given size and line break; they
            // always get 12 and a new line.
            if (Field.FieldDefinition.FieldFillsRemainingSpace)
            {
                this.size = 12u;
                this.startNewLine = true;
            }

            // Every value change refreshes the whole Form, so calculations and availability stay
            // current.
            AddValueChangedHandler(new ValueChangedHandlerDelegate(OnValueChanged));
        }



        /// <summary>
        /// Gets the Name of the table field.
        /// </summary>
        public string FieldName
        {
            get
            {
                return Field.Name;
            }
        }



        /// <summary>
        /// Binds this FormField to the specified control and applies its Size unless the field fills the remaining space.
        /// </summary>
        public override void Bind(Support.IDataEntryControl control)
        {
            base.Bind(control);

            // Fields that fill the remaining space keep the width the container gives them.
            if (!Field.FieldDefinition.FieldFillsRemainingSpace)
            {
                control.SetSize(Size);
            }
        }

        /// <summary>
        /// Gets the Size given to fields added without an explicit size.
        /// </summary>
        internal static uint DefaultSize
        {
            get
            {
                return 3u;
            }
        }



        private Form form;

        /// <summary>
        /// Gets or sets the width of this Field in the layout, from 1 to 12.
        /// </summary>
        /// <exception cref="System.ApplicationException">Size is not within the valid range.</exception>
        public uint Size
        {
            get
            {
                return this.size;
            }
            set
            {
                // The valid range is 1 to 12; a value outside it throws and leaves Size unchanged.
                if (value < 1u || value > 12u)
                {
                    throw new ApplicationException(Support.StringTable.GetString(48770));
                }

                // The design-changed event is raised only when the size actually changes.
                if (size != value)
                {
                    size = value;

                    form.OnDesignChanged();
                }
            }
        }

        /// <summary>
        /// Gets the sizes this Field can have: only 12 for fields that fill the remaining space, otherwise 1 to 12.
        /// </summary>
        public IReadOnlyList<uint> SizeList
        {
            get
            {
                List<uint> list = new List<uint>();

                // A field that fills the remaining space can only be 12 wide, matching what the
                // constructor sets.
                if (Field.FieldDefinition.FieldFillsRemainingSpace)
                {
                    list.Add(12u);
                }
                else
                {
                    for (uint i = 1u; i <= 12u; i += 1u)
                    {
                        list.Add(i);
                    }
                }

                return list;
            }
        }
        private uint size;

        /// <summary>
        /// Gets or sets that this Field should start a new line in the layout.
        /// </summary>
        public bool StartNewLine
        {
            get
            {
                return this.startNewLine;
            }
            set
            {
                if (startNewLine != value)
                {
                    startNewLine = value;

                    form.OnDesignChanged();
                }
            }
        }


        /// <summary>
        /// Gets all possible booleans for whether this Field should start a new line in the layout.
        /// </summary>
        public IReadOnlyList<YesNoListItem> StartNewLineList
        {
            get
            {
                List<YesNoListItem> list = new List<YesNoListItem>();

                list.Add(new YesNoListItem(true));

                // A field that fills the remaining space can only start a new line.
                if (!Field.FieldDefinition.FieldFillsRemainingSpace)
                {
                    list.Add(new YesNoListItem(false));
                }

                return list;
            }
        }
        private bool startNewLine;


        /// <summary>
        /// Gets or sets whether the value of this Field is copied into a duplicate entry.
        /// </summary>
        public bool CopiedIntoDuplicate
        {
            get
            {
                return this.copiedIntoDuplicate;
            }
            set
            {
                copiedIntoDuplicate = value;
            }
        }


        /// <summary>
        /// Gets all possible booleans for whether this Field is copied; calculated fields can only be not copied.
        /// </summary>
        public IReadOnlyList<YesNoListItem> CopiedIntoList
        {
            get
            {
                List<YesNoListItem> list = new List<YesNoListItem>();
                // A calculated field offers only "not copied", since its value comes from its
                // calculation.
                if (!Field.IsCalculated)
                {
                    list.Add(new YesNoListItem(true));
                }
                list.Add(new YesNoListItem(false));
                return list;
            }
        }
        private bool copiedIntoDuplicate;


        /// <summary>
        /// Gets or sets whether the value of this Field is copied into an accessory entry.
        /// </summary>
        public bool CopiedIntoAccessory
        {
            get
            {
                return this.copiedIntoAccessory;
            }
            set
            {
                copiedIntoAccessory = value;
            }
        }

        /// <summary>
        /// Gets whether the CopiedIntoAccessory option is shown for the Form of this Field.
        /// </summary>
        public bool CopiedIntoAccessoryVisible
        {
            get
            {
                return form.CopiedIntoAccessoryVisible;
            }
        }
        private bool copiedIntoAccessory;



        /// <summary>
        /// Gets whether a default value can be set for this Field, which is the case for all but calculated fields.
        /// </summary>
        public bool IsDefaultSupported
        {
            get
            {
                return !Field.IsCalculated;
            }
        }



        /// <summary>
        /// Returns whether the data entry value represented by this instance is valid for the type represented by this instance's type.
        /// </summary>
        public override bool IsDataEntryValueValid()
        {
            return Field.StoredDefinition.Validate(Field, CurrentRow, CurrentValue);
        }

        /// <summary>
        /// Returns whether the data entry value is valid, and the reason if it is not.
        /// </summary>
        internal override bool IsDataEntryValueValid(out string validationErrorMessage)
        {
            return Field.StoredDefinition.ValidateValue(Field, CurrentRow, CurrentValue, out validationErrorMessage);
        }


        internal override Row CurrentRow
        {
            get
            {
                // Null while a new row is being created.
                return this.form.Row;
            }
        }
        internal string CurrentValueText
        {
            get
            {
                try
                {
                    // Resolves the initial value each time it is read; call depth starts at zero.
                    return this.form.ResolveFieldValue(this, 0u);
                }
                catch (Support.ReportUnavailableException)
                {
                    return Support.StringTable.GetString(48713);
                }
            }
        }


        internal void LoadStoredValue(Support.IValueHistory history)
        {
            // Only calculated values shown in a text control are reloaded here; entered values
            // stay as typed.
            if (BoundControl is Support.ITextControl)
            {
                if (Field.CalculatedDefinition != null)
                {
                    this.form.ValidationLog.AppendLine(Support.StringTable.GetString(48814) + Field.Name + Support.StringTable.GetString(15798));
                    // Calculated through the Form, so the current entered values of other fields
                    // are used.
                    string text = this.form.GetStoredValueLatest(Field.Id);
                    ((Support.ITextControl)BoundControl).Text = Field.CalculatedDefinition.FormatChecked(text);
                }
            }
        }

        internal override bool IsStorable
        {
            get
            {
                // The field must be bound to a control first; before that, reading this throws.
                if (BoundControl == null)
                {
                    throw new ApplicationException(Support.StringTable.GetString(48981));
                }
                // A field is storable only while its control is available after the availability
                // rules.
                return BoundControl.ControlAvailability.IsEffectivelyAvailable;
            }
        }

        internal Support.AvailabilityNode ControlAvailability
        {
            get
            {
                if (BoundControl == null)
                {
                    throw new ApplicationException(Support.StringTable.GetString(48981));
                }
                return BoundControl.ControlAvailability;
            }
        }



        // Refreshes the Form's controls whenever the value of this Field changes.
        private void OnValueChanged()
        {
            form.RefreshControls();
        }
    }
}
