/*
 * Turns database changes into single-line text commands and hands each finished line to the
 * abstract WriteCommand. Every line starts with a command-name string from the table and joins its
 * fields with one shared string-table separator. Identifiers go through CommandFormat.FormatGuid,
 * timestamps through FormatDate, booleans through FormatBool and free text through EscapeValue.
 * The class keeps no state: lines are produced in the order the methods are called.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Support
{
	/// <summary>
	/// Formats database changes as command lines and passes them to <see cref="WriteCommand"/>.
	/// </summary>
	internal abstract class CommandWriter
	{
    /// <summary>
    /// Receives one complete command line with no line terminator added here; storing it is up to
    /// the subclass.
    /// </summary>
    protected abstract void WriteCommand(string txt);

    /// <summary>
    /// Writes the header command name that ReadLineFields and ParseHeaderId expect on the first
    /// line, followed by the database id.
    /// </summary>
    public void WriteDatabaseId(Guid id)
    {
      WriteGuidCommand(StringTable.GetString(43601), id);
    }

    /// <summary>
    /// Uses the command name that ExecuteCommand routes to its RemoveTable handler, which reads
    /// exactly this one id.
    /// </summary>
    public void WriteDatabaseRemoval(Guid id)
    {
      WriteGuidCommand(StringTable.GetString(84436), id);
    }

    public void WriteFieldTextValue(Guid id, UpdateStamp stamp, string txt)
    {
      // Fields in order: command name, id, stamp id, stamp timestamp and escaped text. The text is
      // escaped because a raw separator inside it would add fields when the line is read.
      WriteCommand(StringTable.GetString(83682) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.EscapeValue(txt));
    }

    public void WriteFieldFlagValue(Guid id, UpdateStamp stamp, bool value)
    {
      WriteCommand(StringTable.GetString(83694) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.FormatBool(value));
    }

    /// <summary>
    /// Only two ids are written, the table and the field, with no stamp.
    /// </summary>
    public void WriteFieldAddition(Guid tableId, Guid id)
    {
      WriteCommand(StringTable.GetString(83690) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id));
    }

    public void WriteRowTextValue(Guid tableId, Guid id, UpdateStamp stamp, string txt)
    {
      WriteCommand(StringTable.GetString(83607) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.EscapeValue(txt));
    }

    public void WriteRowTextUpdate(Guid tableId, Guid id, UpdateStamp stamp, string txt)
    {
      WriteCommand(StringTable.GetString(83603) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.EscapeValue(txt));
    }

    /// <summary>
    /// The flag is written with FormatBool; ParseBool reads back only the true string as true.
    /// </summary>
    public void WriteRowFlagUpdate(Guid tableId, Guid id, UpdateStamp stamp, bool value)
    {
      WriteCommand(StringTable.GetString(83615) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.FormatBool(value));
    }
    
    /// <summary>
    /// The pair list is built first. Each pair is FirstId, table string 2962, then SecondId, and
    /// pairs are joined by the field separator. Pairs (a,b) and (c,d) become a, string 2962, b,
    /// separator, c, string 2962, d.
    /// </summary>
    public void WriteRecordFieldsUpdate(Guid tableId, Guid id, UpdateStamp stamp, Guid typeId, IReadOnlyList<IdPair> values)
    {
      string definitions = "";
      
      // A null or empty list leaves definitions empty. The separator before it is still written,
      // so the line ends in an empty field, which ParseFieldValues skips.
      if(values != null)
      {
        foreach (IdPair pair in values)
        {
          // The separator goes before every pair except the first, so the list never ends in one.
          if (definitions != "")
          {
            definitions += StringTable.GetString(94630);
          }
          definitions += CommandFormat.FormatGuid(pair.FirstId);
          definitions += StringTable.GetString(2962);
          definitions += CommandFormat.FormatGuid(pair.SecondId);
        }
      }

      // Order: command name, table, id, stamp id, timestamp, type id, then the pair list as the
      // last field.
      WriteCommand(StringTable.GetString(83611) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(typeId)
                   + StringTable.GetString(94630) + definitions);
    }

    public void WriteTableRemoval(Guid tableId, Guid id)
    {
      WriteCommand(StringTable.GetString(83591) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id));
    }

    /// <summary>
    /// Same layout as WriteRowFlagUpdate, under a different command name.
    /// </summary>
    public void WriteRowFlagSet(Guid tableId, Guid id, UpdateStamp stamp, bool value)
    {
      WriteCommand(StringTable.GetString(83588) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.FormatBool(value));
    }

    /// <summary>
    /// Attachment lines carry the table, row and attachment ids before the stamp, so the attachment
    /// can be found through its row.
    /// </summary>
    public void WriteAttachmentTextSet(Guid tableId, Guid rowId, Guid id, UpdateStamp stamp, string txt)
    {
      WriteCommand(StringTable.GetString(83584) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(rowId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.EscapeValue(txt));
    }

    /// <summary>
    /// No stamp: just the three ids that locate the new attachment.
    /// </summary>
    public void WriteAttachmentAddition(Guid tableId, Guid rowId, Guid id)
    {
      WriteCommand(StringTable.GetString(83597) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(rowId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id));
    }

    public void WriteAttachmentTextUpdate(Guid tableId, Guid rowId, Guid id, UpdateStamp stamp, string txt)
    {
      WriteCommand(StringTable.GetString(83594) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(rowId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.EscapeValue(txt));
    }

    public void WriteAttachmentFlagUpdate(Guid tableId, Guid rowId, Guid id, UpdateStamp stamp, bool value)
    {
      WriteCommand(StringTable.GetString(83638) + CommandFormat.FormatGuid(tableId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(rowId)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(id)
                   + StringTable.GetString(94630) + CommandFormat.FormatGuid(stamp.Id)
                   + StringTable.GetString(94630) + CommandFormat.FormatDate(stamp.Timestamp)
                   + StringTable.GetString(94630) + CommandFormat.FormatBool(value));
    }

    /// <summary>
    /// Shared by the header and removal writers for lines made of a name and one id.
    /// </summary>
    private void WriteGuidCommand(string commandName, Guid id)
    {
      WriteCommand(commandName + StringTable.GetString(94630) + CommandFormat.FormatGuid(id));
    }
  }
}
