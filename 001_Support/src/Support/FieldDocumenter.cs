/*
 * Writes one field of a table as a block of HTML lines. HtmlText encodes the name and description.
 * For reference fields, TableIdText supplies the referenced table's id for a note added to the
 * description. Calculated fields get one attribute text and skip the mandatory and reference
 * handling; stored fields may get the mandatory text and the reference note.
 */
using System;
using System.Net;
using System.Text;
using CymeNex.Database;

namespace Support
{
  /// <summary>
  /// Writes the documentation of a field as HTML.
  /// </summary>
  internal class FieldDocumenter
  {
    public FieldDocumenter()
    {

    }

    public void WriteFieldDocumentation(Field f, System.IO.TextWriter w)
    {
      w.WriteLine(StringTable.GetString(83720));

      string attrs = "";
      
      // The description is encoded once here, and the reference note appended later is built from
      // the id text and the separately encoded table name.
      string description  = HtmlText.HtmlEncodeText(f.Description);
      
      if (f.IsCalculated)
      {
        attrs = StringTable.GetString(83771);
      }
      else
      {
        // Mandatory comes from StoredDefinition, while the reference check looks at
        // FieldDefinition.
        if(f.StoredDefinition.IsMandatory)
        {
          attrs = StringTable.GetString(83757);
        }

        if (f.FieldDefinition is CymeNex.Database.FieldDefinitions.FieldDefinition_Reference)
        {
          CymeNex.Database.FieldDefinitions.FieldDefinition_Reference fDef = (CymeNex.Database.FieldDefinitions.FieldDefinition_Reference)f.FieldDefinition;

          string id = TableIdText.GetTableIdText(fDef.ReferencedTable);
          string sid = fDef.ReferencedTable.Name;

          // A separator string is added only when there is already description text, so an empty
          // description starts straight with the note.
          if(description != "")
          {
            description += StringTable.GetString(83921);
          }
          description += StringTable.GetString(83908) + id + StringTable.GetString(83957) + HtmlText.HtmlEncodeText(sid) + StringTable.GetString(83954);
        }
      }
      
      w.WriteLine(StringTable.GetString(83947) + HtmlText.HtmlEncodeText(f.Name) + StringTable.GetString(83875) + attrs + StringTable.GetString(83883));
      w.WriteLine(StringTable.GetString(83029) + description + StringTable.GetString(83883));
      w.WriteLine(StringTable.GetString(83014));
    }
  }

  /// <summary>
  /// HTML encoding of text.
  /// </summary>
  internal static class HtmlText
  {
    /// <summary>
    /// Runs WebUtility.HtmlEncode, then swaps one table string for another and removes a second
    /// one, in that order.
    /// </summary>
    public static string HtmlEncodeText(string text)
    {
      return WebUtility.HtmlEncode(text).
                            Replace(StringTable.GetString(16094), StringTable.GetString(83805)).
                            Replace(StringTable.GetString(39642), "");
    }
  }

  /// <summary>
  /// Provides the identifier text of a table.
  /// </summary>
  internal static class TableIdText
  {
    /// <summary>
    /// Returns the identifier of the table as text.
    /// </summary>
    /// <param name="table"></param>
    /// <returns>Identifier of the table.</returns>
    public static string GetTableIdText(CymeNex.Database.Table table)
    {
      // Formats with the same table format string that CommandFormat.FormatGuid uses for
      // identifiers.
      return table.Id.ToString(StringTable.GetString(8457));
    }
  }
}
