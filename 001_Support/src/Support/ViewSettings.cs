/*
 * A copyable set of per-table view settings: an enable flag, an id, a name and caption, display
 * switches, a field-name list, a parent id, a column count and a layout string. Nothing is checked
 * on assignment. Validate enforces the rules and, for a disabled set, first resets the identifying
 * fields. ViewStore keeps its own copy and hands out copies, so edits reach storage only through a
 * validated replacement.
 */
using System.Collections.Generic;
using CymeNex.Database.FieldDefinitions;

namespace Support
{
    public class ViewSettings
    {
        /// <summary>
        /// This limit applies to both Name and Caption in Validate.
        /// </summary>
        private const int MaxLength = 100;

        internal ViewSettings()
        {
            this.IsEnabled = false;
            // Sets the id, name, caption and radio-button flag to their empty defaults; ShowGallery,
            // ShowAllAttachmentsGroup and ParentId keep their type defaults.
            this.SetEmpty(); // Set empty

            this.FieldNames = new string[0];

            // The default column count lies within the 1 to 30 range offered by
            // ColumnCountChoices.
            this.ColumnCount = 5;
            this.Layout = "";
        }
        private void SetEmpty()
        {
            // Used both by the constructor and by Validate when the settings are disabled.
            this.Id = System.Guid.Empty;
            this.Name = Support.StringTable.GetString(55459);
            this.Caption = Support.StringTable.GetString(87217);
            this.ShowChoicesAsRadioButtons = false;
        }
        internal ViewSettings(ViewSettings other) // Copy constructor
        {
            this.IsEnabled = other.IsEnabled;
            this.Id = other.Id;
            this.Name = other.Name;
            this.Caption = other.Caption;
            this.ShowChoicesAsRadioButtons = other.ShowChoicesAsRadioButtons;
            this.ShowGallery = other.ShowGallery;
            // The array is cloned, so changing an element of the copy's FieldNames does not alter
            // the original. All other members are values or strings.
            this.FieldNames = (string[])other.FieldNames.Clone();
            this.ShowAllAttachmentsGroup = other.ShowAllAttachmentsGroup;
            this.ParentId = other.ParentId;
            this.ColumnCount = other.ColumnCount;
            this.Layout = other.Layout;
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                this.isEnabled = value;
            }
        }
        private System.Guid id;
        public System.Guid Id
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }
        private string name;
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        private string caption;
        public string Caption
        {
            get
            {
                return this.caption;
            }
            set
            {
                this.caption = value;
            }
        }
        private bool showChoicesAsRadioButtons;
        public bool ShowChoicesAsRadioButtons
        {
            get
            {
                return this.showChoicesAsRadioButtons;
            }
            set
            {
                this.showChoicesAsRadioButtons = value;
            }
        }
        private bool showGallery;
        public bool ShowGallery
        {
            get
            {
                return this.showGallery;
            }
            set
            {
                this.showGallery = value;
            }
        }
        private string[] fieldNames;
        public string[] FieldNames
        {
            get
            {
                return this.fieldNames;
            }
            set
            {
                this.fieldNames = value;
            }
        }
        private bool showAllAttachmentsGroup;
        public bool ShowAllAttachmentsGroup
        {
            get
            {
                return this.showAllAttachmentsGroup;
            }
            set
            {
                this.showAllAttachmentsGroup = value;
            }
        }
        private System.Guid parentId;
        public System.Guid ParentId
        {
            get
            {
                return this.parentId;
            }
            set
            {
                this.parentId = value;
            }
        }

        private int columnCount;
        public int ColumnCount
        {
            get
            {
                return this.columnCount;
            }
            set
            {
                this.columnCount = value;
            }
        }
        public System.Collections.Generic.IReadOnlyList<int> ColumnCountChoices
        {
            get
            {
                // Builds a new list of 1 to 30 on every get. ColumnCount itself is not checked
                // against this range.
                System.Collections.Generic.List<int> choices = new System.Collections.Generic.List<int>(30);
                for(int count = 1; count <= 30; count++)
                {
                    choices.Add(count);
                }
                return choices;
            }
        }
        private string layout;
        public string Layout
        {
            get
            {
                return this.layout;
            }
            set
            {
                this.layout = value;
            }
        }

        // Core

        internal void Validate()
        {
            // A disabled set is reset rather than rejected, so its id, name and caption may hold
            // anything beforehand. The reset changes the object being validated.
            if(!this.IsEnabled)
            {
                this.SetEmpty(); // Set empty
            }
            else
            {
                // When enabled, the id must be set, and the name and caption must contain more
                // than whitespace. For example, a Name of "   " is rejected.
                if(this.Id == System.Guid.Empty)
                {
                    throw new ReportDisabledException(Support.StringTable.GetString(87202));
                }
                if(this.Name.Trim() == "")
                {
                    throw new ReportDisabledException(Support.StringTable.GetString(87323));
                }
                if(this.Caption.Trim() == "")
                {
                    throw new ReportDisabledException(Support.StringTable.GetString(87543));
                }
            }

            // The length checks run in both branches and count untrimmed characters. A
            // 101-character Name fails even if it is mostly spaces.
            if(this.Name.Length > 100)
            {
                throw new ReportDisabledException(Support.StringTable.GetString(87465) + MaxLength.ToString() + Support.StringTable.GetString(31360));
            }
            if(this.Caption.Length > 100)
            {
                throw new ReportDisabledException(Support.StringTable.GetString(86640) + MaxLength.ToString() + Support.StringTable.GetString(31360));
            }

            // Enabled and disabled sets alike need a non-null array; an empty array passes.
            if(this.FieldNames == null)
            {
                throw new ReportDisabledException(Support.StringTable.GetString(86541));
            }
            for(int index = 0; index < this.FieldNames.Length; index++)
            {
                string fieldName = this.FieldNames[index];

                // Every entry must contain non-whitespace text; the first blank one stops
                // validation.
                if(fieldName.Trim() == "")
                {
                    throw new ReportDisabledException(Support.StringTable.GetString(86574));
                }
            }
        }
    }
}
