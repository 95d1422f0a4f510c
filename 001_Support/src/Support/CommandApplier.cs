/*
 * Replays database command lines into a DatabaseContext. Each line is split on the field
 * separator, and its first field picks a handler. The handler checks the field count, parses its
 * positional arguments with CommandFormat and applies one change to a table, field, row or
 * attachment. Only the handlers that call GetOrAddTable, GetOrAddField, GetOrAddRow or
 * GetOrAddAttachment add items; the rest look their targets up with the matching Get method. The
 * header line is not a command here: it goes through ParseHeaderId and CreateDatabase. Wrong field
 * counts raise ApplicationException.
 */
using System;
using System.Collections.Generic;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;

namespace Support
{
  /// <summary>
  /// Provides methods for creating and modifying database that has
  /// <see cref="DatabaseCreation">file version 1</see>.
  /// </summary>
  public abstract class CommandApplier
  {
    /// <summary>
    /// Interprets commands that create the database
    /// </summary>
    /// <param name="commandLine"></param>
    /// <param name="database"></param>
    /// <param name="script"></param>
    protected void ExecuteCommand(string commandLine,
                                    DatabaseContext database, IFileSource script)
    {
      // Read fields
      string[] commandLinefields = SplitLine(commandLine);
      // String.Split always returns at least one element, so an empty line arrives as a single
      // empty field and yields the empty command name rejected just below.
      string commandName = GetCommandName(commandLinefields);

      // Perform operation in the database depending on the command name
      if (commandName == "")
      {
        // No command name found on the line!
        throw new ApplicationException(StringTable.GetString(84468));
      }
      else if (commandName == StringTable.GetString(43601))
      {
        // The header is read through ParseHeaderId before replay starts, so a header line met
        // again in the body is refused here.
        throw new ApplicationException(StringTable.GetString(84463));
      }
      else if (commandName == StringTable.GetString(84436))
      {
        // Handlers are tried in this order and compared with ==, so a name matches
        // case-sensitively and the first equal entry wins.
        RemoveTable(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84434))
      {
        AddRecord(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(37))
      {
        UpdateRecordFlag(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84447))
      {
        RemoveRow(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84445))
      {
        SetFieldText(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84442))
      {
        SetFieldValue(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84423))
      {
        SetFieldFlag(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84420))
      {
        AddFieldDefinition(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84417))
      {
        RemoveTableField(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84431))
      {
        SetRowValue(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84429))
      {
        SetRowFlag(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(27))
      {
        AddRowAttachment(commandLinefields, database, script);
      }
      else if (commandName == StringTable.GetString(84426))
      {
        SetAttachmentText(commandLinefields, database);
      }
      else if (commandName == StringTable.GetString(84471))
      {
        SetAttachmentFlag(commandLinefields, database);
      }
      else
      {
        // Any name not matched above ends here, with the unknown name appended to the message.
        throw new ApplicationException(StringTable.GetString(83541) + commandName);
      }
    }

    /// <summary>
    /// Empty entries are kept, so adjacent separators hold their positions: "a||b" gives three
    /// fields with an empty middle one, and that counts toward the field-count checks.
    /// </summary>
    protected string[] SplitLine(string line)
    {
      return line.Split(CommandFormat.FieldSeparators);
    }

    /// <summary>
    /// The first field is returned untrimmed, so a name with a leading space matches no handler.
    /// </summary>
    protected string GetCommandName(string[] line)
    {
      if(line.Length == 0)
      {
        return "";
      }
      return line[0];
    }

    /// <summary>
    /// The header's count check in ParseHeaderId runs before the context is built.
    /// </summary>
    protected DatabaseContext CreateDatabase(string[] fields)
    {
      return new DatabaseContext(ParseHeaderId(fields));
    }

    /// <summary>
    /// Expects exactly two fields: the header name and one identifier. Field 0 is not compared
    /// here; the name argument only feeds the error message, so callers check the command name
    /// first.
    /// </summary>
    protected Guid ParseHeaderId(string[] line)
    {
      RequireArgumentCount(line, 2, StringTable.GetString(43601));
      return CommandFormat.ParseGuid(line[1]);
    }

    protected void RemoveTable(string[] line, DatabaseContext database)
    {
      RequireArgumentCount(line, 2, StringTable.GetString(84436));
      // This is the only place tables are added during replay; the returned table is discarded.
      database.GetOrAddTable(CommandFormat.ParseGuid(line[1]));
    }
    
    protected void AddRecord(string[] line, DatabaseContext database)
    {
      // Field counts include the command name, so five means the name plus table id, definition
      // id, timestamp and escaped name. A raw separator left inside the name would produce six
      // fields and fail here.
      RequireArgumentCount(line, 5, StringTable.GetString(84434));
      
      Guid tableId = CommandFormat.ParseGuid(line[1]);
      Guid tableDefinitionId = CommandFormat.ParseGuid(line[2]);
      // ParseDate needs the exact table format and treats the text as UTC.
      DateTime dt = CommandFormat.ParseDate(line[3]);
      string name = CommandFormat.UnescapeValue(line[4]);

      // The table is found with GetTable, not added.
      database.GetTable(tableId).ApplyNameUpdate(tableDefinitionId, dt, name);
    }

    protected void UpdateRecordFlag(string[] line, DatabaseContext database)
    {
      RequireArgumentCount(line, 5, StringTable.GetString(37));
      
      Guid tableId = CommandFormat.ParseGuid(line[1]);
      Guid tableDefinitionId = CommandFormat.ParseGuid(line[2]);
      DateTime dt = CommandFormat.ParseDate(line[3]);
      // ParseBool gives true only for the exact true string; any other text, including an empty
      // field, becomes false instead of an error.
      bool flag = CommandFormat.ParseBool(line[4]);

      database.GetTable(tableId).ApplyDeletedFlagUpdate(tableDefinitionId, dt, flag);
    }

    protected void RemoveRow(string[] line, DatabaseContext database)
    {
      RequireArgumentCount(line, 3, StringTable.GetString(84447));

      Guid tableId = CommandFormat.ParseGuid(line[1]);
      Guid fieldId = CommandFormat.ParseGuid(line[2]);

      // Adds the field to the table through GetOrAddField; the result is discarded.
      database.GetTable(tableId).GetOrAddField(fieldId);
    }

    protected void SetFieldText(string[] line, DatabaseContext database)
    {
      RequireArgumentCount(line, 6, StringTable.GetString(84445));

      Guid table_id = CommandFormat.ParseGuid(line[1]);
      Guid field_id = CommandFormat.ParseGuid(line[2]);
      Guid definition_id = CommandFormat.ParseGuid(line[3]);
      DateTime dt = CommandFormat.ParseDate(line[4]);
      string name = CommandFormat.UnescapeValue(line[5]);

      // The field is reached through its table, and the name is unescaped before ApplyNameUpdate.
      database.GetTable(table_id).GetTableField(field_id).ApplyNameUpdate(definition_id, dt, name);
    }

    protected void SetFieldValue(string[] line, DatabaseContext database)
    {
      RequireArgumentCount(line, 6, StringTable.GetString(84442));
      Guid table_id = CommandFormat.ParseGuid(line[1]);
      Guid field_id = CommandFormat.ParseGuid(line[2]);
      Guid definition_id = CommandFormat.ParseGuid(line[3]);
      DateTime dt = CommandFormat.ParseDate(line[4]);
      string descr = CommandFormat.UnescapeValue(line[5]);
      // The unescaped text updates the field description rather than its name.
      database.GetTable(table_id).GetTableField(field_id).ApplyDescriptionUpdate(definition_id, dt, descr);
    }

    protected void SetFieldFlag(string[] line, DatabaseContext database)
    {
      RequireArgumentCount(line, 6, StringTable.GetString(84423));
      Guid table_id = CommandFormat.ParseGuid(line[1]);
      Guid field_id = CommandFormat.ParseGuid(line[2]);
      Guid definition_id = CommandFormat.ParseGuid(line[3]);
      DateTime dt = CommandFormat.ParseDate(line[4]);
      bool flag = CommandFormat.ParseBool(line[5]);
      database.GetTable(table_id).GetTableField(field_id).ApplyDeletedFlagUpdate(definition_id, dt, flag);
    }

    protected void AddFieldDefinition(string[] line, DatabaseContext database)
    {
      // This is a minimum count because the value pairs after the type id are optional; a
      // six-field line carries none.
      RequireMinArgumentCount(line, 6, StringTable.GetString(84420));

      Guid table_id = CommandFormat.ParseGuid(line[1]);
      Guid field_id = CommandFormat.ParseGuid(line[2]);
      Guid definition_id = CommandFormat.ParseGuid(line[3]);
      DateTime dt = CommandFormat.ParseDate(line[4]);
      Guid typeId = CommandFormat.ParseGuid(line[5]);
      // Fields from index 6 to the end become IdPair values, and blank fields are skipped.
      IEnumerable<IdPair> values = ParseFieldValues(line, 6);

      // The registry builds the definition from the database, the type id and the pairs. The
      // result is then applied to the field as a timestamped update.
      FieldDefinition fieldDefinition = FieldDefinitionRegistry.Instance.CreateInternal(database, typeId, values);

      database.GetTable(table_id).GetTableField(field_id).ApplyFieldDefinitionUpdate(definition_id, dt, fieldDefinition);
    }

    protected void RemoveTableField(string[] line, DatabaseContext database)
    {
      RequireArgumentCount(line, 3, StringTable.GetString(84417));

      Guid tableId = CommandFormat.ParseGuid(line[1]);
      Guid rowId = CommandFormat.ParseGuid(line[2]);

      // Adds the row to the table through GetOrAddRow; the result is discarded.
      database.GetTable(tableId).GetOrAddRow(rowId);
    }

    protected void SetRowValue(string[] line, DatabaseContext database)
    {
      // Seven fields: the name, table, row, field and value ids, the timestamp and the escaped
      // value text.
      RequireArgumentCount(line, 7, StringTable.GetString(84431));

      Guid table_id = CommandFormat.ParseGuid(line[1]);
      Guid row_id = CommandFormat.ParseGuid(line[2]);
      Guid field_id = CommandFormat.ParseGuid(line[3]);
      Guid value_id = CommandFormat.ParseGuid(line[4]);
      DateTime dt = CommandFormat.ParseDate(line[5]);
      string value_definition_as_text = CommandFormat.UnescapeValue(line[6]);

      // The field is resolved from the same table first, and the row then applies the text against
      // that Field object.
      Field field = database.GetTable(table_id).GetTableField(field_id);

      database.GetTable(table_id).GetTableRow(row_id)
                                      .ApplyValueUpdate(field, value_id, dt, value_definition_as_text);
    }

    protected void SetRowFlag(string[] line, DatabaseContext database)
    {
      RequireArgumentCount(line, 6, StringTable.GetString(84429));

      Guid table_id = CommandFormat.ParseGuid(line[1]);
      Guid row_id = CommandFormat.ParseGuid(line[2]);
      Guid definition_id = CommandFormat.ParseGuid(line[3]);
      DateTime dt = CommandFormat.ParseDate(line[4]);
      bool flag = CommandFormat.ParseBool(line[5]);

      database.GetTable(table_id).GetTableRow(row_id).ApplyDeletedFlagUpdate(definition_id, dt, flag);
    }

    protected void AddRowAttachment(string[] line, DatabaseContext database, IFileSource script)
    {
      RequireArgumentCount(line, 4, StringTable.GetString(27));

      Guid table_id = CommandFormat.ParseGuid(line[1]);
      Guid row_id = CommandFormat.ParseGuid(line[2]);
      Guid attachment_id = CommandFormat.ParseGuid(line[3]);

      // ReadCommandFile passes a null script, so while a database file is read no binary data is
      // looked up and null reaches GetOrAddAttachment.
      IBinaryDataSource file = null;
      if(script != null)
      {
        // Binary data is located by row id and attachment id only; the table id plays no part.
        file = script.GetBinaryData(row_id, attachment_id);          
      }

      database.GetTable(table_id).GetTableRow(row_id)
                                        .GetOrAddAttachment(attachment_id, file);
    }

    protected void SetAttachmentText(string[] line, DatabaseContext database)
    {
      // Both attachment updates need seven fields: the name, table, row, attachment and definition
      // ids, the timestamp and the value.
      RequireArgumentCount(line, 7, StringTable.GetString(84426));

      Guid table_id = CommandFormat.ParseGuid(line[1]);
      Guid row_id = CommandFormat.ParseGuid(line[2]);
      Guid attachment_id = CommandFormat.ParseGuid(line[3]);
      Guid definition_id = CommandFormat.ParseGuid(line[4]);
      DateTime dt = CommandFormat.ParseDate(line[5]);
      string txt = CommandFormat.UnescapeValue(line[6]);

      // Only AddRowAttachment adds attachments; here the attachment is looked up with
      // GetAttachment.
      database.GetTable(table_id).GetTableRow(row_id)
                                        .GetAttachment(attachment_id)
                                        .ApplyNameUpdate(definition_id, dt, txt);
    }

    protected void SetAttachmentFlag(string[] line, DatabaseContext database)
    {
      RequireArgumentCount(line, 7, StringTable.GetString(84471));

      Guid table_id = CommandFormat.ParseGuid(line[1]);
      Guid row_id = CommandFormat.ParseGuid(line[2]);
      Guid attachment_id = CommandFormat.ParseGuid(line[3]);
      Guid definition_id = CommandFormat.ParseGuid(line[4]);
      DateTime dt = CommandFormat.ParseDate(line[5]);
      bool flag = CommandFormat.ParseBool(line[6]);

      database.GetTable(table_id).GetTableRow(row_id)
                                        .GetAttachment(attachment_id)
                                        .ApplyDeletedFlagUpdate(definition_id, dt, flag);
    }


    /// <summary>
    /// Raises exception if the array of strings is not same length as expected
    /// </summary>
    /// <param name="line"></param>
    /// <param name="number_of_fields">Expected length of array</param>
    /// <param name="command_name"></param>
    protected void RequireArgumentCount(string[] line, int number_of_fields, string command_name)
    {
      // Counts include the command name at index 0; for AddRecord, five means the name plus four
      // arguments. The message joins the expected count, the command name and the actual count
      // between table strings.
      if (line.Length != number_of_fields)
      {
        throw new ApplicationException(StringTable.GetString(83529) + number_of_fields.ToString()
                                      + StringTable.GetString(83583) + command_name
                                      + StringTable.GetString(83485) + line.Length.ToString());
      }
    }

    /// <summary>
    /// Raises exception if the array of strings is shorter than expected
    /// </summary>
    /// <param name="line"></param>
    /// <param name="number_of_fields">Minimum length of array</param>
    /// <param name="command_name"></param>
    protected void RequireMinArgumentCount(string[] line, int number_of_fields, string command_name)
    {
      // Longer lines pass this check; only AddFieldDefinition uses it, to allow a variable number
      // of trailing pairs.
      if (line.Length < number_of_fields)
      {
        throw new ApplicationException(StringTable.GetString(83458) + number_of_fields.ToString()
                                      + StringTable.GetString(83583) + command_name
                                      + StringTable.GetString(83485) + line.Length.ToString());
      }
    }

    /// <summary>
    /// Collects the identifier pairs from startIndex to the end of the line, in line order. A
    /// startIndex at or past the end gives an empty list.
    /// </summary>
    internal System.Collections.Generic.IEnumerable<IdPair> ParseFieldValues(string[] line, int startIndex)
    {
      List<IdPair> fieldAndValueDefinitions = new List<IdPair>();

      for (int i = startIndex; i < line.Length; i++)
      {
        // Whitespace-only fields are ignored, so the empty trailing field written when there are
        // no pairs adds nothing.
        if(line[i].Trim() != "")
        {
          string[] pair = line[i].Split(CommandFormat.PairSeparators);
          // Each field must split into exactly two parts on CommandFormat.PairSeparators. "x=y=z"
          // gives three parts and a field with no separator gives one; both throw.
          if (pair.Length != 2)
          {
            throw new ApplicationException(StringTable.GetString(83504));
          }
          // Both sides go through ParseGuid, so each must match the exact identifier format.
          fieldAndValueDefinitions.Add(new IdPair(CommandFormat.ParseGuid(pair[0]), CommandFormat.ParseGuid(pair[1])));
        }
      }
      return fieldAndValueDefinitions;
    }
  }
}
