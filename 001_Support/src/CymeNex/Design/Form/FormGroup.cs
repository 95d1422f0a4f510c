using System;

namespace CymeNex.Design.Form
{
    /// <summary>
    /// A named group of FormFields within a Form.
    /// </summary>
    public class FormGroup : FormFieldContainer
    {
        /// <summary>
        /// Passes design changes on to the parent Form.
        /// </summary>
        internal override void OnDesignChanged()
        {
            // Guards the call made from the constructor, where Name is set before parentForm.
            if (parentForm != null)
            {
                parentForm.OnDesignChanged();
            }
        }


        private Form parentForm;

        /// <summary>
        /// Gets and sets the Name of this FormGroup, which as a label is displayed in the parent Form above this Group.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // Names are stored trimmed, so a name of spaces becomes empty and fails
                // Form.Validate.
                string text = value.Trim();
                if (name != text)
                {
                    name = text;
                    OnDesignChanged();
                }
            }
        }
        private string name;

        /// <summary>
        /// Constructor for the class. Instances are created by method AddGroup of class Form.
        /// </summary>
        internal FormGroup(Form form, string name)
        {
            // Name is set first, so its change notification goes nowhere because parentForm is
            // still null.
            Name = name;
            parentForm = form;
        }

        /// <summary>
        /// Gets the Form that holds this Group.
        /// </summary>
        protected internal override Form ParentForm
        {
            get
            {
                return this.parentForm;
            }
        }
    }
}
