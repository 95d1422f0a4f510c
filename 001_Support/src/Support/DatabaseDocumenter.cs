using System;
using System.IO;

using CymeNex;
using CymeNex.Database;

namespace Support
{
	/// <summary>
	/// Generates an HTML description of all tables in a database.
	/// </summary>
	internal class DatabaseDocumenter
	{
		/// <summary>
		/// Constructor with a database as input.
		/// </summary>
		/// <param name="database">Database to describe.</param>
		public DatabaseDocumenter(DatabaseContext database)
		{
			this.database=database;
		}

		/// <summary>
		/// Create the HTML output.
		/// </summary>
		/// <param name="writer">Where to send the output.</param>
		public void WriteDocument(TextWriter writer)
		{
			writer.WriteLine(StringTable.GetString(82588));
			writer.WriteLine(StringTable.GetString(82572));
			writer.WriteLine(StringTable.GetString(82758));
			writer.WriteLine(StringTable.GetString(82765));
			writer.WriteLine(StringTable.GetString(82798));
			writer.WriteLine(StringTable.GetString(82706));
			writer.WriteLine(StringTable.GetString(82731));
			writer.WriteLine(StringTable.GetString(82927));
			writer.WriteLine(StringTable.GetString(82859));
			writer.WriteLine(StringTable.GetString(82130));
			writer.WriteLine(StringTable.GetString(82269));
			writer.WriteLine(StringTable.GetString(82392));

			writer.WriteLine(StringTable.GetString(114287));
			writer.WriteLine(StringTable.GetString(114237));
			
			writer.WriteLine(StringTable.GetString(114369));
			writer.WriteLine(StringTable.GetString(114337));
			writer.WriteLine(StringTable.GetString(114531));
			writer.WriteLine(StringTable.GetString(114465));
			writer.WriteLine(StringTable.GetString(114613));

			writer.WriteLine(StringTable.GetString(113776));
			writer.WriteLine(StringTable.GetString(113692));
			writer.WriteLine(StringTable.GetString(113699));
			writer.WriteLine(StringTable.GetString(113870));
			writer.WriteLine(StringTable.GetString(113814));
			writer.WriteLine(StringTable.GetString(113851));
			writer.WriteLine(StringTable.GetString(113838));
			writer.WriteLine(StringTable.GetString(114004));

			writer.WriteLine(StringTable.GetString(114011)+HtmlText.HtmlEncodeText(database.Name)+StringTable.GetString(114037));

			writer.WriteLine(StringTable.GetString(114017));
			writer.WriteLine(StringTable.GetString(113970));

			writer.WriteLine(StringTable.GetString(114123));
			writer.WriteLine(StringTable.GetString(114062));

			// Writes contents of tables
			bool noSynchroniserTables=false;
			// The first pass builds the contents list. Tables with IsActive set get a link; the others
			// only raise a flag, so a single note covers all of them.
			foreach (IdentifierListItem instance in database.ListTables())
			{
			    // Each use looks the table up again by the Id taken from ListTables.
			    if (database.GetTable(instance.Id).AssociatedStorage.IsActive)
			    {
			        Table table = database.GetTable(instance.Id);
			        writer.WriteLine(StringTable.GetString(113271) + GetTableDisplayName(table) + StringTable.GetString(83957) + HtmlText.HtmlEncodeText(table.Name) + StringTable.GetString(113252));
			    }
			    else
			    {
			        noSynchroniserTables = true;
			    }
			}
			if (noSynchroniserTables)
			{
				writer.WriteLine(StringTable.GetString(113172));
			}

			writer.WriteLine(StringTable.GetString(113364));

			// Display the database guide
			writer.WriteLine(StringTable.GetString(113398));
			// A description that is only whitespace counts as empty and is replaced by the
			// placeholder text.
			if (database.Settings.Description.Trim()!="")
			{
				writer.WriteLine(StringTable.GetString(83628) + HtmlText.HtmlEncodeText(database.Settings.Description) + StringTable.GetString(83794));
			}
			else
			{
				writer.WriteLine(StringTable.GetString(113386));
			}

			writer.WriteLine(StringTable.GetString(113508));

			writer.WriteLine(StringTable.GetString(113411));
			// A guide that is only whitespace counts as empty. Otherwise the guide goes through
			// TextHtmlWriter, after a prefix written without a line break.
			if (database.Settings.DatabaseGuide.Trim()!="")
			{
				TextHtmlWriter instanceLiteral=new TextHtmlWriter(writer);
				writer.Write(StringTable.GetString(113444));
				instanceLiteral.WriteParagraph(database.Settings.DatabaseGuide);
			}
			else
			{
				writer.WriteLine(StringTable.GetString(113453));
			}


			// Describe each table
			writer.WriteLine(StringTable.GetString(113582));
			writer.WriteLine(StringTable.GetString(112717));

			// First, describe the tables listed in the contents
			foreach (IdentifierListItem instance in database.ListTables())
			{
			    // Uses the same order and the same IsActive test as the contents list, so every
			    // contents link has a matching section at heading depth 2.
			    if (database.GetTable(instance.Id).AssociatedStorage.IsActive)
			    {
			        TableDocumenter descriptionCreator = new TableDocumenter(database.GetTable(instance.Id));
			        descriptionCreator.WriteTable(writer, 2);
			    }
			}

			// Next, describe the remaining tables
			if (noSynchroniserTables)
			{
				// The heading for the remaining tables is written only when at least one table
				// lacks IsActive.
				writer.WriteLine(StringTable.GetString(112660));
				writer.WriteLine(StringTable.GetString(112693));
			}
			foreach (IdentifierListItem instance in database.ListTables())
			{
				if (!database.GetTable(instance.Id).AssociatedStorage.IsActive)
				{
					TableDocumenter descriptionCreator=new TableDocumenter(database.GetTable(instance.Id));
					// Depth 3 nests these sections under the heading written above.
					descriptionCreator.WriteTable(writer, 3);
				}
			}

			// Finish
			writer.WriteLine(StringTable.GetString(112848));
			writer.WriteLine(StringTable.GetString(112838));
		}

		/// <summary>
		/// Gets the table description with internal HTML link tags generated.
		/// </summary>
        /// <param name="table">Table to get a description of.</param>
		internal string GetTableDisplayName(Table table)
		{
		    // A temporary documenter is built so the contents link text always matches the
		    // DisplayName used by the table's own section.
		    TableDocumenter tableDescription=new TableDocumenter(table);
		    return tableDescription.DisplayName;
		}

		private DatabaseContext database;
	}

}
