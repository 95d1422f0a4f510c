namespace Support
{
    /// <summary>
    /// Creates default views for tables.
    /// </summary>
    internal class ViewFactory
    {
        #region Methods (2)

        // Public methods (1) 

        /// <summary>
        /// Creates the most appropriate View for this table, based on its associated Form.
        /// </summary>
        /// <param name="ownerTable">The table associated with the Form.</param>
        /// <returns>The most appropriate View for this table.</returns>
        public CymeNex.Design.View.View GetViewForTable(CymeNex.Database.Table ownerTable)
        {
            CymeNex.Design.Form.Form form = ownerTable.AssociatedStorage.LoadForm();

            // A form with its own fields is used directly. A form without fields falls back to its
            // second group if that group has fields, and otherwise to all table fields.
            if (form.Fields.Count == 0)
            {
                if (form.Groups.Count > 1 && form.Groups[1].Fields.Count > 0)
                {
                    return GetViewForTable(ownerTable, form.Groups[1]);  // The second group is used when the form itself has no fields
                }
            }
            else
            {
                return GetViewForTable(ownerTable, form);
            }

            CymeNex.Design.View.View result = new CymeNex.Design.View.View(ownerTable);


            // The table fields for each
            foreach (CymeNex.Database.Field field in ownerTable.GetTableFields(false))
            {
                result.AddColumn(new CymeNex.Design.View.ViewColumn(field, true));
            }

            return result;
        }

        /// <summary>
        /// Creates a View for this table containing the fields of the given form field container.
        /// </summary>
        /// <param name="ownerTable">The table associated with the Form.</param>
        /// <param name="container">The form field container to look at.</param>
        /// <returns>A View containing a column for each field in the container.</returns>
        private CymeNex.Design.View.View GetViewForTable(CymeNex.Database.Table ownerTable, CymeNex.Design.Form.FormFieldContainer container)
        {
            CymeNex.Design.View.View result = new CymeNex.Design.View.View(ownerTable);

            // The form fields for each
            foreach (CymeNex.Design.Form.FormField formField in container.Fields)
            {
                // Columns follow the container's field order, and all of them are sorted
                // ascending.
                result.AddColumn(new CymeNex.Design.View.ViewColumn(formField.Field, true));
            }

            return result;
        }
        #endregion Methods
    }
}
