using System.IO;
using System.Collections.Generic;

using CymeNex.Database;
using CymeNex.Design.Form;

namespace Support
{
	/// <summary>
	/// Generates an HTML description of an individual database table.
	/// </summary>
	internal class TableDocumenter
	{
		/// <summary>
		/// Constructor with table to base the description upon.
		/// </summary>
		/// <param name="table">Table to describe.</param>
		public TableDocumenter(Table table)
		{
			this.table = table;
		}

		/// <summary>
		/// Gets the table description with internal HTML link tags generated.
		/// </summary>
		internal string DisplayName
		{
		    get
		    {
                return TableIdText.GetTableIdText(table);
		    }
		}

		/// <summary>
		/// Create the HTML output.
		/// </summary>
		/// <param name="writer">Where to send the output.</param>
		/// <param name="headingHierarchyDepth">
		/// Number of levels in the heading hierarchy for the document.
		/// This determines what HTML heading size to use for the highest-level heading.
		/// </param>
		public void WriteTable(TextWriter writer, int headingHierarchyDepth)
		{
			// One row writer serves every group and the hidden-field list, so all field rows in
			// this table come from the same instance.
			FieldDocumenter instanceTableRow=new FieldDocumenter();

			writer.WriteLine(StringTable.GetString(83046)+DisplayName+StringTable.GetString(83048));
			writer.WriteLine(string.Format(StringTable.GetString(82963), headingHierarchyDepth, HtmlText.HtmlEncodeText(table.Name), headingHierarchyDepth));

			// The status heading is written after the table heading and before the first group,
			// through a wrapper over the same writer.
			HtmlDocumentWriter statusWriter=new HtmlDocumentWriter(writer);
			statusWriter.WriteHeading(table.AssociatedStorage.Storage.GetSyncContext().Layout);
			Form form=table.AssociatedStorage.LoadForm();
			// Groups are written in form order, and each group's heading always comes before its
			// field rows.
			foreach (FormFieldContainer group in form.Groups)
			{
				// The container may be the form itself rather than a group. The cast then yields
				// null and WriteGroupHeading takes its no-group branch.
				FormGroup group1=group as FormGroup;
				WriteGroupHeading(writer, form, group, group1);
				WriteGroupFields(writer, instanceTableRow, group);
			}

			// Show related tables
			if (table.AssociatedStorage.IsActive)
			{
				// Relationships are listed only when the storage flag IsActive is set.
				// DatabaseDocumenter uses the same flag to split tables into two sections.
				foreach(RelationshipInfo item in form.AssociatedTable.Relationships)
				{
					writer.WriteLine(StringTable.GetString(82998)+HtmlText.HtmlEncodeText(item.DisplayName)+StringTable.GetString(83001));
					writer.WriteLine(StringTable.GetString(82988)+HtmlText.HtmlEncodeText(table.Name)+StringTable.GetString(83173));
				}
			}

			// And any fields that are not on the form a user sees
		    IReadOnlyList<Field> hiddenFields = form.GetUnusedFields(false);
			// When every field appears on the form, nothing is written here, so no empty section
			// is produced.
			if (hiddenFields.Count>0)
			{
				writer.WriteLine(StringTable.GetString(83320));
				writer.WriteLine(StringTable.GetString(83202));
				writer.WriteLine(StringTable.GetString(83350));
				foreach(Field field in hiddenFields)
				{
					instanceTableRow.WriteFieldDocumentation(field, writer);
				}
				writer.WriteLine(StringTable.GetString(83352));
			}
		}

		/// <summary>
		/// Output headings for a group of fields on the form, or whether the fields have been added directly under the form.
		/// </summary>
		/// <param name="writer">Output stream.</param>
		/// <param name="form">Parent form or custom form.</param>
		/// <param name="fieldContainer">Field container (a group, or the form if group=null).</param>
		/// <param name="group">Group or null.</param>
		private static void WriteGroupHeading(TextWriter writer, Form form, FormFieldContainer fieldContainer, FormGroup group)
		{
			// The text after the group name depends on whether this group has fields of its own.
			if (group != null)
			{
				writer.WriteLine(StringTable.GetString(82998) + HtmlText.HtmlEncodeText(group.Name) + StringTable.GetString(83001));
			    if (fieldContainer.Fields.Count > 0) writer.WriteLine(StringTable.GetString(83337) + HtmlText.HtmlEncodeText(group.Name) + StringTable.GetString(83366));
			    else writer.WriteLine(StringTable.GetString(83337) + HtmlText.HtmlEncodeText(group.Name) + StringTable.GetString(82452));
			}
			else
			{
			    // With no group, a heading is written only when the form holds fields directly.
			    // Otherwise this writes nothing.
			    if (fieldContainer.Fields.Count > 0)
			    {
			        writer.WriteLine(StringTable.GetString(82471));
			        writer.WriteLine(StringTable.GetString(82631));
			    }
			}
		}

		/// <summary>
		/// Output the table rows for a group of fields on the form, or whether the fields have been added directly under the form.
		/// </summary>
		/// <param name="writer">Output stream.</param>
		/// <param name="instanceTableRow">Class for outputting details of a table row.</param>
		/// <param name="fieldContainer">Field container (a group, or the form if group=null).</param>
		private static void WriteGroupFields(TextWriter writer, FieldDocumenter instanceTableRow, FormFieldContainer fieldContainer)
		{
		    // An empty container writes no table, so the opening and closing lines are always
		    // written as a pair.
		    if (fieldContainer.Fields.Count > 0)
		    {
		        writer.WriteLine(StringTable.GetString(83350));
		        foreach (FormField field in fieldContainer.Fields)
		        {
		            instanceTableRow.WriteFieldDocumentation(field.Field, writer);
		        }
		        writer.WriteLine(StringTable.GetString(83352));
		    }
		}

		private Table table;
	}

}
