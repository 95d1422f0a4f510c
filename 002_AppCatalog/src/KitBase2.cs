/*
 * Reads and writes a line-based command format that changes records, fields, items and entries of
 * a DataSession, and renders a database template as an HTML document. CommandWriterBase builds
 * each line from a command text, formatted ids, timestamps, escaped text and flags, then passes it
 * to a derived class's WriteCommand. CommandProcessorBase splits such a line on
 * DataFormat.FieldSeparators and selects a handler by its first argument. Each handler checks the
 * argument count, parses the fields back through DataFormat and applies the change to objects
 * reached from the session. TextEscaper rewrites text values, among them the string the writer
 * puts between fields, so that each value stays inside one argument. DocumentWriter2 writes the
 * whole page and uses TableDocumentWriter, FieldEntryWriter and the HTML line writers for each
 * table section.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace App.Catalog
{
	/// <summary>
	/// Parses database command lines and applies them to a data session.
	/// </summary>
	internal abstract class CommandProcessorBase
	{
		/// <summary>
		/// Dispatches one command line. The first argument is compared against each command text in
		/// turn and the first match wins. An empty first argument throws. So does the command text
		/// that WriteDatabaseSelect writes, because that kind of line carries a database id that
		/// ParseDatabase and ParseGuidArgument read instead of being applied to a session. An
		/// unrecognised command throws with the command text added to the message. Each handler
		/// parses all of its arguments before it touches the session, so a malformed id, date or
		/// count throws before anything is changed.
		/// </summary>
		protected void ExecuteCommand(string commandLine, DataSession session, IFileProvider files)
		{
			string[] arguments = SplitArguments(commandLine);
			// String.Split returns at least one element, so an empty line becomes [""] here and is
			// rejected by the empty-command check below.
			string command = FirstArgument(arguments);
			if (command == "")
			{
				throw new ApplicationException(ResourceStrings.Get(121901));
			}
			if (command == ResourceStrings.Get(57454))
			{
				throw new ApplicationException(ResourceStrings.Get(121912));
			}
			if (command == ResourceStrings.Get(121869))
			{
				ApplyDatabaseSelect(arguments, session);
			}
			else if (command == ResourceStrings.Get(121867))
			{
				ApplyFieldCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(38282))
			{
				ApplyFieldFlagCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(121864))
			{
				ApplyRemoveCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(121878))
			{
				ApplyNestedAddCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(121875))
			{
				ApplyNestedUpdateCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(121872))
			{
				ApplyNestedFlagCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(121885))
			{
				ApplyRelationCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(121882))
			{
				ApplyDeleteCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(121880))
			{
				ApplyMoveCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(121894))
			{
				ApplyNestedFlagUpdate(arguments, session);
			}
			else if (command == ResourceStrings.Get(39520))
			{
				ApplyOptionalCommand(arguments, session, files);
			}
			else if (command == ResourceStrings.Get(121891))
			{
				ApplyNestedFieldCommand(arguments, session);
			}
			else if (command == ResourceStrings.Get(121888))
			{
				ApplyNestedFlagFieldCommand(arguments, session);
			}
			else
			{
				// The message ends with the rejected command text so the failing line can be
				// identified.
				throw new ApplicationException(ResourceStrings.Get(122766) + command);
			}
		}

		/// <summary>
		/// Splits on every separator character without trimming and without dropping empty parts.
		/// For example, "x||y" gives three arguments and the middle one is empty. Text values must
		/// be escaped before writing so that a separator inside a value does not create an extra
		/// argument.
		/// </summary>
		protected string[] SplitArguments(string commandLine)
		{
			return commandLine.Split(DataFormat.FieldSeparators);
		}

		/// <summary>
		/// Guards against an empty array and returns "" in that case, which ExecuteCommand treats
		/// as a missing command.
		/// </summary>
		protected string FirstArgument(string[] arguments)
		{
			if (arguments.Length == 0)
			{
				return "";
			}
			return arguments[0];
		}

		/// <summary>
		/// Builds a new session from the id in the second argument. The line must have exactly two
		/// arguments, checked under the same command text that ExecuteCommand rejects.
		/// </summary>
		protected DataSession ParseDatabase(string[] arguments)
		{
			return new DataSession(ParseGuidArgument(arguments));
		}

		protected Guid ParseGuidArgument(string[] arguments)
		{
			// The command text passed here is used only in the error message of the count check.
			CheckArgumentCount(arguments, 2, ResourceStrings.Get(57454));
			return DataFormat.ParseGuid(arguments[1]);
		}

		/// <summary>
		/// Expects the command text and one record id, which is the layout WriteGuidCommand
		/// produces. The value returned by RecordFor is not used here.
		/// </summary>
		protected void ApplyDatabaseSelect(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 2, ResourceStrings.Get(121869));
			session.RecordFor(DataFormat.ParseGuid(arguments[1]));
		}

		/// <summary>
		/// Layout: command, record id, update id, timestamp, escaped name, five arguments in all.
		/// The text is unescaped before use so that escaped separators and control characters are
		/// restored.
		/// </summary>
		protected void ApplyFieldCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 5, ResourceStrings.Get(121867));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid updateId = DataFormat.ParseGuid(arguments[2]);
			DateTime timestamp = DataFormat.ParseDate(arguments[3]);
			string name = DataFormat.UnescapeText(arguments[4]);
			session.GetRecord(recordId).AddNameUpdate(updateId, timestamp, name);
		}

		/// <summary>
		/// Same five-argument layout as ApplyFieldCommand, except that the last argument is a flag.
		/// Any flag text other than DataFormat's true text reads as false.
		/// </summary>
		protected void ApplyFieldFlagCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 5, ResourceStrings.Get(38282));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid updateId = DataFormat.ParseGuid(arguments[2]);
			DateTime timestamp = DataFormat.ParseDate(arguments[3]);
			bool enabled = DataFormat.ParseBool(arguments[4]);
			session.GetRecord(recordId).AddEnabledUpdate(updateId, timestamp, enabled);
		}

		/// <summary>
		/// Three arguments: command, record id and a second id that is passed to EnsureField on
		/// that record.
		/// </summary>
		protected void ApplyRemoveCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 3, ResourceStrings.Get(121864));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid fieldId = DataFormat.ParseGuid(arguments[2]);
			session.GetRecord(recordId).EnsureField(fieldId);
		}

		/// <summary>
		/// Six arguments: command, record id, field id, update id, timestamp and escaped value. The
		/// record is looked up first and the field inside it second.
		/// </summary>
		protected void ApplyNestedAddCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 6, ResourceStrings.Get(121878));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid fieldId = DataFormat.ParseGuid(arguments[2]);
			Guid updateId = DataFormat.ParseGuid(arguments[3]);
			DateTime timestamp = DataFormat.ParseDate(arguments[4]);
			string value = DataFormat.UnescapeText(arguments[5]);
			session.GetRecord(recordId).GetField(fieldId).AddValue(updateId, timestamp, value);
		}

		/// <summary>
		/// Same layout as ApplyNestedAddCommand, but the value is added through AddSortValue
		/// instead of AddValue.
		/// </summary>
		protected void ApplyNestedUpdateCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 6, ResourceStrings.Get(121875));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid fieldId = DataFormat.ParseGuid(arguments[2]);
			Guid updateId = DataFormat.ParseGuid(arguments[3]);
			DateTime timestamp = DataFormat.ParseDate(arguments[4]);
			string value = DataFormat.UnescapeText(arguments[5]);
			session.GetRecord(recordId).GetField(fieldId).AddSortValue(updateId, timestamp, value);
		}

		/// <summary>
		/// Same record and field path as the two handlers above, with a flag as the sixth argument.
		/// </summary>
		protected void ApplyNestedFlagCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 6, ResourceStrings.Get(121872));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid fieldId = DataFormat.ParseGuid(arguments[2]);
			Guid updateId = DataFormat.ParseGuid(arguments[3]);
			DateTime timestamp = DataFormat.ParseDate(arguments[4]);
			bool flag = DataFormat.ParseBool(arguments[5]);
			session.GetRecord(recordId).GetField(fieldId).AddFlag(updateId, timestamp, flag);
		}

		/// <summary>
		/// The first six arguments are fixed: command, record id, field id, update id, timestamp
		/// and type id. Every non-blank argument after them is one id pair. For example, a line
		/// with eight arguments yields the pairs at indexes 6 and 7. The registry builds the field
		/// type from the session, the type id and those pairs before it is linked to the field.
		/// </summary>
		protected void ApplyRelationCommand(string[] arguments, DataSession session)
		{
			// A minimum count is used because the number of pairs varies. Exactly six arguments
			// means no pairs, and ParseRelationItems then returns an empty list.
			CheckMinArgumentCount(arguments, 6, ResourceStrings.Get(121885));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid fieldId = DataFormat.ParseGuid(arguments[2]);
			Guid updateId = DataFormat.ParseGuid(arguments[3]);
			DateTime timestamp = DataFormat.ParseDate(arguments[4]);
			Guid typeId = DataFormat.ParseGuid(arguments[5]);
			IEnumerable<GuidPair> pairs = ParseRelationItems(arguments, 6);
			FieldType fieldType = FieldTypeRegistry.Instance.CreateFromPairs(session, typeId, pairs);
			session.GetRecord(recordId).GetField(fieldId).AddLink(updateId, timestamp, fieldType);
		}

		/// <summary>
		/// Three arguments: command, record id and an item id that is passed to EnsureItem on that
		/// record.
		/// </summary>
		protected void ApplyDeleteCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 3, ResourceStrings.Get(121882));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid itemId = DataFormat.ParseGuid(arguments[2]);
			session.GetRecord(recordId).EnsureItem(itemId);
		}

		/// <summary>
		/// Seven arguments: command, record id, item id, field id, update id, timestamp and escaped
		/// value. The field and the item are both resolved from the same record.
		/// </summary>
		protected void ApplyMoveCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 7, ResourceStrings.Get(121880));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid itemId = DataFormat.ParseGuid(arguments[2]);
			Guid fieldId = DataFormat.ParseGuid(arguments[3]);
			Guid updateId = DataFormat.ParseGuid(arguments[4]);
			DateTime timestamp = DataFormat.ParseDate(arguments[5]);
			string value = DataFormat.UnescapeText(arguments[6]);
			// The field object is looked up first because AddFieldValue on the item receives the
			// field itself, not its id.
			FieldRecord field = session.GetRecord(recordId).GetField(fieldId);
			session.GetRecord(recordId).GetItem(itemId).AddFieldValue(field, updateId, timestamp, value);
		}

		/// <summary>
		/// Six arguments that target an item rather than a field: record id, item id, update id,
		/// timestamp and flag.
		/// </summary>
		protected void ApplyNestedFlagUpdate(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 6, ResourceStrings.Get(121894));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid itemId = DataFormat.ParseGuid(arguments[2]);
			Guid updateId = DataFormat.ParseGuid(arguments[3]);
			DateTime timestamp = DataFormat.ParseDate(arguments[4]);
			bool flag = DataFormat.ParseBool(arguments[5]);
			session.GetRecord(recordId).GetItem(itemId).AddFlag(updateId, timestamp, flag);
		}

		/// <summary>
		/// Four arguments: command, record id, item id and file id. The file provider is optional.
		/// When it is null, AttachFile is called with a null entry, and the file id is still
		/// recorded on the item.
		/// </summary>
		protected void ApplyOptionalCommand(string[] arguments, DataSession session, IFileProvider files)
		{
			CheckArgumentCount(arguments, 4, ResourceStrings.Get(39520));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid itemId = DataFormat.ParseGuid(arguments[2]);
			Guid fileId = DataFormat.ParseGuid(arguments[3]);
			IBinaryEntry file = null;
			if (files != null)
			{
				// The provider is asked with both the item id and the file id.
				file = files.GetEntry(itemId, fileId);
			}
			session.GetRecord(recordId).GetItem(itemId).AttachFile(fileId, file);
		}

		/// <summary>
		/// Seven arguments that go one level deeper, to an entry of an item: record id, item id,
		/// entry id, update id, timestamp and escaped value.
		/// </summary>
		protected void ApplyNestedFieldCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 7, ResourceStrings.Get(121891));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid itemId = DataFormat.ParseGuid(arguments[2]);
			Guid entryId = DataFormat.ParseGuid(arguments[3]);
			Guid updateId = DataFormat.ParseGuid(arguments[4]);
			DateTime timestamp = DataFormat.ParseDate(arguments[5]);
			string value = DataFormat.UnescapeText(arguments[6]);
			session.GetRecord(recordId).GetItem(itemId).GetEntry(entryId).AddValue(updateId, timestamp, value);
		}

		/// <summary>
		/// Same record, item and entry path as ApplyNestedFieldCommand, with a flag as the seventh
		/// argument.
		/// </summary>
		protected void ApplyNestedFlagFieldCommand(string[] arguments, DataSession session)
		{
			CheckArgumentCount(arguments, 7, ResourceStrings.Get(121888));
			Guid recordId = DataFormat.ParseGuid(arguments[1]);
			Guid itemId = DataFormat.ParseGuid(arguments[2]);
			Guid entryId = DataFormat.ParseGuid(arguments[3]);
			Guid updateId = DataFormat.ParseGuid(arguments[4]);
			DateTime timestamp = DataFormat.ParseDate(arguments[5]);
			bool flag = DataFormat.ParseBool(arguments[6]);
			session.GetRecord(recordId).GetItem(itemId).GetEntry(entryId).AddFlag(updateId, timestamp, flag);
		}

		/// <summary>
		/// Requires an exact count, including the command itself. For example, a field line with
		/// only four arguments fails with expected 5, the command name and actual 4 in the message.
		/// </summary>
		protected void CheckArgumentCount(string[] arguments, int expected, string command)
		{
			if (arguments.Length != expected)
			{
				throw new ApplicationException(ResourceStrings.Get(122786) + expected.ToString() + ResourceStrings.Get(122792) + command + ResourceStrings.Get(122838) + arguments.Length.ToString());
			}
		}

		/// <summary>
		/// Used where trailing arguments may vary. Only too few arguments fail here.
		/// </summary>
		protected void CheckMinArgumentCount(string[] arguments, int minimum, string command)
		{
			if (arguments.Length < minimum)
			{
				throw new ApplicationException(ResourceStrings.Get(122843) + minimum.ToString() + ResourceStrings.Get(122792) + command + ResourceStrings.Get(122838) + arguments.Length.ToString());
			}
		}

		/// <summary>
		/// Reads id pairs from index start to the end of the array. Arguments that are empty or
		/// whitespace are skipped, so an empty part after a trailing separator is harmless. Each
		/// remaining argument must split on the pair separator into exactly two parts. For example,
		/// "A=B" is accepted, while "A" or "A=B=C" throws. Pairs keep their argument order. If
		/// start is at or past the end, the list is empty.
		/// </summary>
		internal IEnumerable<GuidPair> ParseRelationItems(string[] arguments, int start)
		{
			List<GuidPair> pairs = new List<GuidPair>();
			for (int index = start; index < arguments.Length; index++)
			{
				if (arguments[index].Trim() == "")
				{
					continue;
				}
				string[] parts = arguments[index].Split(DataFormat.PairSeparators);
				if (parts.Length != 2)
				{
					throw new ApplicationException(ResourceStrings.Get(122857));
				}
				// A part that is not in the id format makes ParseGuid throw, which aborts the
				// whole line.
				pairs.Add(new GuidPair(DataFormat.ParseGuid(parts[0]), DataFormat.ParseGuid(parts[1])));
			}
			return pairs;
		}
	}

	/// <summary>
	/// Builds database command lines and hands them to the derived writer.
	/// </summary>
	internal abstract class CommandWriterBase
	{
		/// <summary>
		/// Receives one complete command line. The derived class decides where the line is stored
		/// or sent.
		/// </summary>
		protected abstract void WriteCommand(string command);

		/// <summary>
		/// Writes the command text, then the field separator string, then the formatted id. This is
		/// the two-argument layout that ParseGuidArgument reads.
		/// </summary>
		public void WriteDatabaseSelect(Guid databaseId)
		{
			WriteGuidCommand(ResourceStrings.Get(57454), databaseId);
		}

		/// <summary>
		/// Uses the same command text that ExecuteCommand routes to ApplyDatabaseSelect, in the
		/// two-argument layout that handler checks for.
		/// </summary>
		public void WriteRecordSelect(Guid recordId)
		{
			WriteGuidCommand(ResourceStrings.Get(121869), recordId);
		}

		/// <summary>
		/// Builds the prefix, record id, update id, timestamp and escaped value, joined by the
		/// field separator string. Ids and dates use the same format strings that DataFormat parses
		/// with, so they read back exactly. Only the free text is escaped.
		/// </summary>
		public void WriteFieldSet(Guid recordId, UpdateKey key, string value)
		{
			WriteCommand(ResourceStrings.Get(122683) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.EscapeText(value));
		}

		/// <summary>
		/// Same layout as WriteFieldSet, ending in the formatted flag text instead of a value.
		/// </summary>
		public void WriteFieldSetFlag(Guid recordId, UpdateKey key, bool flag)
		{
			WriteCommand(ResourceStrings.Get(122695) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.FormatBool(flag));
		}

		/// <summary>
		/// Two ids after the prefix, with no update key or timestamp.
		/// </summary>
		public void WriteViewRemove(Guid recordId, Guid viewId)
		{
			WriteCommand(ResourceStrings.Get(122691) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(viewId));
		}

		/// <summary>
		/// Adds an item id between the record id and the update key. Otherwise it matches
		/// WriteFieldSet.
		/// </summary>
		public void WriteItemSet(Guid recordId, Guid itemId, UpdateKey key, string value)
		{
			WriteCommand(ResourceStrings.Get(122688) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(itemId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.EscapeText(value));
		}

		/// <summary>
		/// Same layout as WriteItemSet under a different prefix.
		/// </summary>
		public void WriteItemSetSort(Guid recordId, Guid itemId, UpdateKey key, string value)
		{
			WriteCommand(ResourceStrings.Get(122700) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(itemId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.EscapeText(value));
		}

		/// <summary>
		/// Same layout as WriteItemSet with a flag in place of the text.
		/// </summary>
		public void WriteItemSetFlag(Guid recordId, Guid itemId, UpdateKey key, bool flag)
		{
			WriteCommand(ResourceStrings.Get(122696) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(itemId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.FormatBool(flag));
		}

		/// <summary>
		/// Builds the pair list first. Each pair is written as first id, pair text, second id, and
		/// pairs are joined by the field separator string, for example "A=B|C=D" if those are the
		/// two texts. With null or no pairs the list is empty and the line ends with a separator,
		/// which ParseRelationItems skips as a blank argument.
		/// </summary>
		public void WriteRelation(Guid recordId, Guid fieldId, UpdateKey key, Guid typeId, IReadOnlyList<GuidPair> pairs)
		{
			string pairText = "";
			if (pairs != null)
			{
				foreach (GuidPair pair in pairs)
				{
					// A separator goes before every pair except the first, so no separator is left
					// in the pair list itself.
					if (pairText != "")
					{
						pairText += ResourceStrings.Get(107644);
					}
					pairText += DataFormat.FormatGuid(pair.First);
					pairText += ResourceStrings.Get(33511);
					pairText += DataFormat.FormatGuid(pair.Second);
				}
			}
			WriteCommand(ResourceStrings.Get(122708) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(fieldId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(typeId) + ResourceStrings.Get(107644) + pairText);
		}

		/// <summary>
		/// Two ids after the prefix, like WriteViewRemove.
		/// </summary>
		public void WriteItemRemove(Guid recordId, Guid itemId)
		{
			WriteCommand(ResourceStrings.Get(122704) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(itemId));
		}

		public void WriteItemSetFlagAt(Guid recordId, Guid itemId, UpdateKey key, bool flag)
		{
			WriteCommand(ResourceStrings.Get(122717) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(itemId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.FormatBool(flag));
		}

		/// <summary>
		/// Three ids, then the update key and the escaped value.
		/// </summary>
		public void WriteNestedSet(Guid recordId, Guid itemId, Guid entryId, UpdateKey key, string value)
		{
			WriteCommand(ResourceStrings.Get(122713) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(itemId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(entryId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.EscapeText(value));
		}

		/// <summary>
		/// Three ids and no update key.
		/// </summary>
		public void WriteNestedRemove(Guid recordId, Guid itemId, Guid entryId)
		{
			WriteCommand(ResourceStrings.Get(122726) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(itemId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(entryId));
		}

		public void WriteNestedSetValue(Guid recordId, Guid itemId, Guid entryId, UpdateKey key, string value)
		{
			WriteCommand(ResourceStrings.Get(122723) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(itemId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(entryId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.EscapeText(value));
		}

		public void WriteNestedSetFlag(Guid recordId, Guid itemId, Guid entryId, UpdateKey key, bool flag)
		{
			WriteCommand(ResourceStrings.Get(122735) + DataFormat.FormatGuid(recordId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(itemId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(entryId) + ResourceStrings.Get(107644) + DataFormat.FormatGuid(key.Id) + ResourceStrings.Get(107644) + DataFormat.FormatDate(key.Timestamp) + ResourceStrings.Get(107644) + DataFormat.FormatBool(flag));
		}

		/// <summary>
		/// Shared by the two select writers. It produces exactly two arguments once the line is
		/// split.
		/// </summary>
		private void WriteGuidCommand(string command, Guid id)
		{
			WriteCommand(command + ResourceStrings.Get(107644) + DataFormat.FormatGuid(id));
		}
	}

	/// <summary>
	/// File names, command codes and value formatting of the database format.
	/// </summary>
	internal class DataFormat
	{
		public const string AppName = "KitBase 2 Databases";
		public const string FolderName = "kitbase2";
		public const string DatabaseExtension = ".kitbase2";
		public const string BackupExtension = ".kitbase2bak";
		public const string ViewsFolder = "views";
		public const string ViewPrefix = "kb2view";
		public const string ViewExtension = ".kb2view";
		public const string FormsFolder = "forms";
		public const string FormPrefix = "kb2form";
		public const string FormExtension = ".kb2form";
		public const string SettingsFolder = "settings";
		public const string SyncSettingsFile = "sync.kb2cfg";
		public const string DatabaseSettingsFile = "databasesettings.kb2cfg";
		public const string SettingsPrefix = "kb2cfg";
		public const string SettingsExtension = ".kb2cfg";
		public const string FilesFolder = "files";
		public const string ItemFileName = "a";
		public const string ItemFileExtension = ".a";
		public const string DocsFolder = "docs";
		public const string DocumentationFile = "DatabaseTemplateDocumentation.html";
		public const string CommandsFolder = "commands";
		public const string ClosedCommandFile = "database_closed.kb2com";
		public const string DeleteCode = "d";
		public const string TableCode = "t";
		public const string TableNameCode = "tn";
		public const string TableDescriptionCode = "td";
		public const string FieldCode = "f";
		public const string FieldNameCode = "fn";
		public const string FieldIdCode = "fi";
		public const string FieldDescriptionCode = "fd";
		public const string FieldEnumCode = "fe";
		public const string RelationCode = "r";
		public const string RelationDescriptionCode = "rd";
		public const string ViewCode = "v";
		public const string AddCode = "a";
		public const string AddNameCode = "an";
		public const string AddDescriptionCode = "ad";
		/// <summary>
		/// The char and array forms hold the same characters. The arrays are what String.Split
		/// receives.
		/// </summary>
		public const char FieldSeparator = '|';
		public const char PairSeparator = '=';

		public static readonly char[] FieldSeparators = new char[] { '|' };
		public static readonly char[] PairSeparators = new char[] { '=' };

		/// <summary>
		/// One escaper is shared by all callers. It is built once, when the class is first used.
		/// </summary>
		private static TextEscaper escaper = new TextEscaper();
		private static CultureInfo culture = null;

		/// <summary>
		/// The culture is created from a resource name on first access and reused after that.
		/// </summary>
		protected static CultureInfo Culture
		{
			get
			{
				if (culture == null)
				{
					culture = new CultureInfo(ResourceStrings.Get(33489));
				}
				return culture;
			}
		}

		public static string FormatGuid(Guid id)
		{
			// Writes the id in the same exact format that ParseGuid requires.
			return id.ToString(ResourceStrings.Get(33238), Culture);
		}

		public static Guid ParseGuid(string text)
		{
			// ParseExact throws a FormatException when the text does not match the format exactly.
			return Guid.ParseExact(text, ResourceStrings.Get(33238));
		}

		public static string EscapeText(string text)
		{
			return escaper.Escape(text);
		}

		public static string UnescapeText(string text)
		{
			return escaper.Unescape(text);
		}

		public static string FormatDate(DateTime date)
		{
			// Formats with the fixed culture, so the text does not depend on the machine's
			// regional settings.
			return date.ToString(ResourceStrings.Get(33216), Culture);
		}

		public static DateTime ParseDate(string text)
		{
			// AssumeUniversal reads text without an offset as UTC, and AdjustToUniversal returns
			// the result with Kind set to Utc.
			return DateTime.ParseExact(text, ResourceStrings.Get(33216), Culture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		}

		public static string FormatBool(bool value)
		{
			return value ? ResourceStrings.Get(33727) : ResourceStrings.Get(33725);
		}

		public static bool ParseBool(string text)
		{
			// Only an exact match with the true text gives true. The false text, an empty string
			// or any misspelling all give false, and no exception is thrown.
			return text == ResourceStrings.Get(33727);
		}
	}

	/// <summary>
	/// Escapes and unescapes text values stored in command lines.
	/// </summary>
	internal class TextEscaper
	{
		/// <summary>
		/// Applied in list order by Escape. Because each Replace sees the output of the one before
		/// it, the order is part of the format.
		/// </summary>
		private List<Replacement> escapes;
		/// <summary>
		/// The reverse list used by Unescape, also applied in order.
		/// </summary>
		private List<Replacement> unescapes;

		/// <summary>
		/// Builds both lists. Six explicit escapes come first, and the first one is handled
		/// specially when unescaping. Any control character below space that has no explicit entry
		/// is mapped to an empty string, so Escape deletes it and it cannot be restored.
		/// </summary>
		public TextEscaper()
		{
			escapes = new List<Replacement>();
			escapes.Add(new Replacement(ResourceStrings.Get(122731), ResourceStrings.Get(122729)));
			escapes.Add(new Replacement(ResourceStrings.Get(62450), ResourceStrings.Get(122742)));
			escapes.Add(new Replacement(ResourceStrings.Get(35217), ResourceStrings.Get(122739)));
			escapes.Add(new Replacement(ResourceStrings.Get(122736), ResourceStrings.Get(122750)));
			escapes.Add(new Replacement(ResourceStrings.Get(122747), ResourceStrings.Get(122745)));
			escapes.Add(new Replacement(ResourceStrings.Get(107644), ResourceStrings.Get(122502)));
			// IsEscaped checks the list as built so far, so a control character that already has
			// one of the six explicit entries keeps that entry.
			for (char control = '\0'; control < ' '; control++)
			{
				if (!IsEscaped(control))
				{
					escapes.Add(new Replacement(control.ToString(), ""));
				}
			}
			unescapes = new List<Replacement>();
			// The first entry is not reversed directly. Its replacement text is first turned into
			// the null character, and only at the end into its original text. This keeps the other
			// unescapes from matching inside text the first reversal would produce. If the null
			// character is not one of the six find texts, Escape deletes it, so it cannot already
			// be present in escaped input.
			unescapes.Add(new Replacement(ResourceStrings.Get(122729), '\0'.ToString()));
			for (int index = 0; index < escapes.Count; index++)
			{
				// Deletions are skipped because an empty Replace has nothing to reverse. The first
				// entry is skipped because the placeholder steps around this loop already cover
				// it.
				if (escapes[index].Replace != "" && escapes[index].Find != ResourceStrings.Get(122731))
				{
					unescapes.Add(new Replacement(escapes[index].Replace, escapes[index].Find));
				}
			}
			// Turns the placeholder back into the first entry's original text, and this has to run
			// last.
			unescapes.Add(new Replacement('\0'.ToString(), ResourceStrings.Get(122731)));
		}

		/// <summary>
		/// Linear search by one-character string. The constructor uses it while the list is still
		/// growing.
		/// </summary>
		private bool IsEscaped(char character)
		{
			string text = character.ToString();
			for (int index = 0; index < escapes.Count; index++)
			{
				if (escapes[index].Find == text)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs every replacement over the whole text in sequence. For an empty string every
		/// Replace returns an empty string.
		/// </summary>
		public string Escape(string text)
		{
			for (int index = 0; index < escapes.Count; index++)
			{
				text = text.Replace(escapes[index].Find, escapes[index].Replace);
			}
			return text;
		}

		/// <summary>
		/// Runs the reverse list in its own order, with the placeholder step first and last.
		/// </summary>
		public string Unescape(string text)
		{
			for (int index = 0; index < unescapes.Count; index++)
			{
				text = text.Replace(unescapes[index].Find, unescapes[index].Replace);
			}
			return text;
		}

		/// <summary>
		/// One find and replace pair. An empty Replace means the find text is deleted.
		/// </summary>
		private struct Replacement
		{
			public string Find;
			public string Replace;

			public Replacement(string find, string replace)
			{
				Find = find;
				Replace = replace;
			}
		}
	}

	/// <summary>
	/// Writes a text as one HTML line with simple markup.
	/// </summary>
	internal class HtmlLineWriter
	{
		private TextWriter writer;

		public HtmlLineWriter(TextWriter writer)
		{
			this.writer = writer;
		}

		/// <summary>
		/// HTML-encodes the text, wraps it in the opening and closing line texts, and then runs a
		/// fixed chain of replacements over the whole string, wrapper included. The replacements
		/// run after encoding, so their find texts must match the encoded form. The first two are
		/// the same as in HtmlHelper.EncodeHtml.
		/// </summary>
		public void WriteHtmlLine(string text)
		{
			string html = ResourceStrings.Get(122499) + WebUtility.HtmlEncode(text) + ResourceStrings.Get(122505);
			html = html.Replace(ResourceStrings.Get(35217), ResourceStrings.Get(122516))
				.Replace(ResourceStrings.Get(62450), "")
				.Replace(ResourceStrings.Get(122525), ResourceStrings.Get(122521))
				.Replace(ResourceStrings.Get(122528), ResourceStrings.Get(122539))
				.Replace(ResourceStrings.Get(122546), ResourceStrings.Get(122558))
				.Replace(ResourceStrings.Get(122554), ResourceStrings.Get(122565))
				.Replace(ResourceStrings.Get(122560), ResourceStrings.Get(122572))
				.Replace(ResourceStrings.Get(122568), ResourceStrings.Get(122579))
				.Replace(ResourceStrings.Get(122590), ResourceStrings.Get(122586))
				.Replace(ResourceStrings.Get(122598), ResourceStrings.Get(122593))
				.Replace(ResourceStrings.Get(122604), "")
				.Replace(ResourceStrings.Get(122612), ResourceStrings.Get(122505))
				.Replace(ResourceStrings.Get(122617), ResourceStrings.Get(122383))
				.Replace(ResourceStrings.Get(122617), ResourceStrings.Get(122383))
				.Replace(ResourceStrings.Get(122604), "");
			writer.WriteLine(html);
		}
	}

	/// <summary>
	/// Writes one field of a table as an HTML table row.
	/// </summary>
	internal class FieldEntryWriter
	{
		/// <summary>
		/// Writes one table row with two cells: the encoded field name followed by a marker, and
		/// the value. The value starts as the encoded current sort value. A text link gets one
		/// marker. Otherwise a mandatory sample link gets another marker, and a list reference
		/// appends a link to the referenced table, built from its id and encoded name.
		/// </summary>
		public void WriteFieldEntry(FieldRecord field, TextWriter writer)
		{
			writer.WriteLine(ResourceStrings.Get(122379));
			string marker = "";
			string value = HtmlHelper.EncodeHtml(field.CurrentSortValue);
			if (field.HasTextLink)
			{
				marker = ResourceStrings.Get(122398);
			}
			else
			{
				if (field.SampleLink.IsMandatory)
				{
					marker = ResourceStrings.Get(122400);
				}
				ListReferenceField reference = field.CurrentLink as ListReferenceField;
				if (reference != null)
				{
					string tableId = TableIdFormatter.FormatTableId(reference.Table);
					string tableName = reference.Table.DisplayName;
					// The joining text is added only when a sort value exists, so an empty sort
					// value gives just the table link.
					if (value != "")
					{
						value += ResourceStrings.Get(122420);
					}
					value = value + ResourceStrings.Get(122439) + tableId + ResourceStrings.Get(122440) + HtmlHelper.EncodeHtml(tableName) + ResourceStrings.Get(122453);
				}
			}
			// The marker and value are inserted without further encoding because the value is
			// already encoded and the markers are fixed texts.
			writer.WriteLine(ResourceStrings.Get(122478) + HtmlHelper.EncodeHtml(field.DisplayName) + ResourceStrings.Get(121254) + marker + ResourceStrings.Get(121262));
			writer.WriteLine(ResourceStrings.Get(121256) + value + ResourceStrings.Get(121262));
			writer.WriteLine(ResourceStrings.Get(121273));
		}
	}

	internal static class HtmlHelper
	{
		/// <summary>
		/// Encodes the text for HTML and then applies the same two replacements that start the line
		/// writers' chains.
		/// </summary>
		public static string EncodeHtml(string text)
		{
			return WebUtility.HtmlEncode(text).Replace(ResourceStrings.Get(35217), ResourceStrings.Get(122516)).Replace(ResourceStrings.Get(62450), "");
		}
	}

	internal static class TableIdFormatter
	{
		/// <summary>
		/// Uses the same format string as DataFormat.FormatGuid but without a culture. The result
		/// is the table id used both in each table section and in the document's index entries, so
		/// each index entry and its section share one id.
		/// </summary>
		public static string FormatTableId(Record record)
		{
			return record.Id.ToString(ResourceStrings.Get(33238));
		}
	}

	/// <summary>
	/// Writes a text as one HTML line with code markup.
	/// </summary>
	internal class HtmlCodeWriter
	{
		private TextWriter writer;

		public HtmlCodeWriter(TextWriter writer)
		{
			this.writer = writer;
		}

		/// <summary>
		/// Identical to HtmlLineWriter except for the replacement texts used for two of the find
		/// texts.
		/// </summary>
		public void WriteHtmlLine(string text)
		{
			string html = ResourceStrings.Get(122499) + WebUtility.HtmlEncode(text) + ResourceStrings.Get(122505);
			html = html.Replace(ResourceStrings.Get(35217), ResourceStrings.Get(122516))
				.Replace(ResourceStrings.Get(62450), "")
				.Replace(ResourceStrings.Get(122525), ResourceStrings.Get(121291))
				.Replace(ResourceStrings.Get(122528), ResourceStrings.Get(121298))
				.Replace(ResourceStrings.Get(122546), ResourceStrings.Get(122558))
				.Replace(ResourceStrings.Get(122554), ResourceStrings.Get(122565))
				.Replace(ResourceStrings.Get(122560), ResourceStrings.Get(122572))
				.Replace(ResourceStrings.Get(122568), ResourceStrings.Get(122579))
				.Replace(ResourceStrings.Get(122590), ResourceStrings.Get(122586))
				.Replace(ResourceStrings.Get(122598), ResourceStrings.Get(122593))
				.Replace(ResourceStrings.Get(122604), "")
				.Replace(ResourceStrings.Get(122612), ResourceStrings.Get(122505))
				.Replace(ResourceStrings.Get(122617), ResourceStrings.Get(122383))
				.Replace(ResourceStrings.Get(122617), ResourceStrings.Get(122383))
				.Replace(ResourceStrings.Get(122604), "");
			writer.WriteLine(html);
		}
	}

	/// <summary>
	/// Writes the HTML documentation section of one table.
	/// </summary>
	internal class TableDocumentWriter
	{
		private Record record;

		public TableDocumentWriter(Record record)
		{
			this.record = record;
		}

		internal string TableId
		{
			get
			{
				return TableIdFormatter.FormatTableId(record);
			}
		}

		/// <summary>
		/// Writes the opening text with the table id, a heading at the given level, and the
		/// description through HtmlCodeWriter. It then loads the form and writes each group's
		/// header and entries. Primary tables also list their reference links. Root fields get a
		/// table of their own only when there are any.
		/// </summary>
		public void WriteTable(TextWriter writer, int level)
		{
			FieldEntryWriter entryWriter = new FieldEntryWriter();
			writer.WriteLine(ResourceStrings.Get(121305) + TableId + ResourceStrings.Get(121323));
			// The level fills both the first and the third placeholder of the format text, so the
			// opening and closing heading tags stay at the same level.
			writer.WriteLine(string.Format(ResourceStrings.Get(121334), level, HtmlHelper.EncodeHtml(record.DisplayName), level));
			HtmlCodeWriter codeWriter = new HtmlCodeWriter(writer);
			codeWriter.WriteHtmlLine(record.Proxy.Settings.GetDescription().Text);
			// The form is loaded again on every call, so writing the same table twice loads it
			// twice.
			FormRoot form = record.Proxy.LoadForm();
			foreach (EntryListBase group in form.Items)
			{
				NamedEntryList namedGroup = group as NamedEntryList;
				WriteGroupHeader(writer, form, group, namedGroup);
				WriteGroupEntries(writer, entryWriter, group);
			}
			// Only primary tables list their reference links, one pair of lines per link.
			if (record.Proxy.IsPrimary)
			{
				foreach (ValueLink link in form.Source.References)
				{
					writer.WriteLine(ResourceStrings.Get(121097) + HtmlHelper.EncodeHtml(link.Text) + ResourceStrings.Get(121116));
					writer.WriteLine(ResourceStrings.Get(121135) + HtmlHelper.EncodeHtml(record.DisplayName) + ResourceStrings.Get(121176));
				}
			}
			// GetRootFields is called with false. If it returns no fields, this section is left
			// out completely.
			IReadOnlyList<FieldRecord> rootFields = form.GetRootFields(false);
			if (rootFields.Count > 0)
			{
				writer.WriteLine(ResourceStrings.Get(121051));
				writer.WriteLine(ResourceStrings.Get(120837));
				writer.WriteLine(ResourceStrings.Get(120937));
				foreach (FieldRecord field in rootFields)
				{
					entryWriter.WriteFieldEntry(field, writer);
				}
				writer.WriteLine(ResourceStrings.Get(120955));
			}
		}

		/// <summary>
		/// A named group always gets a heading with its name, followed by one of two header lines.
		/// An unnamed group gets a header only when it has entries, so an empty unnamed group
		/// writes nothing here.
		/// </summary>
		private static void WriteGroupHeader(TextWriter writer, FormRoot form, EntryListBase group, NamedEntryList namedGroup)
		{
			if (namedGroup != null)
			{
				writer.WriteLine(ResourceStrings.Get(121097) + HtmlHelper.EncodeHtml(namedGroup.Name) + ResourceStrings.Get(121116));
				// The header style depends on whether this named group has entries of its own.
				if (group.Entries.Count > 0)
				{
					writer.WriteLine(ResourceStrings.Get(121740) + HtmlHelper.EncodeHtml(namedGroup.Name) + ResourceStrings.Get(121753));
				}
				else
				{
					writer.WriteLine(ResourceStrings.Get(121740) + HtmlHelper.EncodeHtml(namedGroup.Name) + ResourceStrings.Get(121847));
				}
			}
			else if (group.Entries.Count > 0)
			{
				writer.WriteLine(ResourceStrings.Get(121626));
				writer.WriteLine(ResourceStrings.Get(121658));
			}
		}

		/// <summary>
		/// Writes the table start, one row per entry from its definition, and the table end, and
		/// writes nothing for a group without entries.
		/// </summary>
		private static void WriteGroupEntries(TextWriter writer, FieldEntryWriter entryWriter, EntryListBase group)
		{
			if (group.Entries.Count > 0)
			{
				writer.WriteLine(ResourceStrings.Get(120937));
				foreach (FieldEntry entry in group.Entries)
				{
					entryWriter.WriteFieldEntry(entry.Definition, writer);
				}
				writer.WriteLine(ResourceStrings.Get(120955));
			}
		}
	}

	/// <summary>
	/// Writes the HTML documentation of a whole database template.
	/// </summary>
	internal class DocumentWriter2
	{
		/// <summary>
		/// Resource keys of the fixed lines that open the document, written in array order, one per
		/// line.
		/// </summary>
		private static readonly int[] HeaderLines = new int[]
		{
			121727, 121487, 121529, 121536, 121569, 121589, 121390, 121442, 120238,
			120117, 119984, 119867, 120802, 120592, 120644, 120484, 120550, 120356,
			119176, 119251, 119295, 119078, 119105, 119145, 118942, 118945, 118967
		};

		private DataSession session;

		public DocumentWriter2(DataSession session)
		{
			this.session = session;
		}

		/// <summary>
		/// Writes the header, the title, an index of primary tables, the query caption and
		/// description, the primary table sections at level 2, and then the secondary table
		/// sections at level 3. The session's records are listed three times, and each pass filters
		/// on IsPrimary.
		/// </summary>
		public void WriteDocument(TextWriter writer)
		{
			foreach (int line in HeaderLines)
			{
				writer.WriteLine(ResourceStrings.Get(line));
			}
			writer.WriteLine(ResourceStrings.Get(118974) + HtmlHelper.EncodeHtml(session.StoreTitle) + ResourceStrings.Get(118984));
			writer.WriteLine(ResourceStrings.Get(119012));
			writer.WriteLine(ResourceStrings.Get(118805));
			writer.WriteLine(ResourceStrings.Get(118862));
			writer.WriteLine(ResourceStrings.Get(119681));
			// Set during the first pass and reused afterwards, so the secondary section headings
			// appear only when at least one record is not primary.
			bool hasSecondaryTables = false;
			foreach (IdentifiedName entry in session.ListRecords())
			{
				if (session.GetRecord(entry.Id).Proxy.IsPrimary)
				{
					Record table = session.GetRecord(entry.Id);
					// Index entries link through the same table id that TableDocumentWriter writes
					// at the start of each section.
					writer.WriteLine(ResourceStrings.Get(119754) + TableIdOf(table) + ResourceStrings.Get(122440) + HtmlHelper.EncodeHtml(table.DisplayName) + ResourceStrings.Get(119783));
				}
				else
				{
					hasSecondaryTables = true;
				}
			}
			if (hasSecondaryTables)
			{
				writer.WriteLine(ResourceStrings.Get(119799));
			}
			writer.WriteLine(ResourceStrings.Get(119607));
			writer.WriteLine(ResourceStrings.Get(119625));
			// A caption that is empty or only whitespace is replaced by a fixed text.
			if (session.Query.Caption.Trim() != "")
			{
				writer.WriteLine(ResourceStrings.Get(122499) + HtmlHelper.EncodeHtml(session.Query.Caption) + ResourceStrings.Get(122505));
			}
			else
			{
				writer.WriteLine(ResourceStrings.Get(119661));
			}
			writer.WriteLine(ResourceStrings.Get(119527));
			writer.WriteLine(ResourceStrings.Get(119302));
			if (session.Query.Description.Trim() != "")
			{
				HtmlLineWriter lineWriter = new HtmlLineWriter(writer);
				// Write is used instead of WriteLine so that this prefix and the line written by
				// HtmlLineWriter end up on one output line.
				writer.Write(ResourceStrings.Get(119335));
				lineWriter.WriteHtmlLine(session.Query.Description);
			}
			else
			{
				writer.WriteLine(ResourceStrings.Get(119328));
			}
			writer.WriteLine(ResourceStrings.Get(126369));
			writer.WriteLine(ResourceStrings.Get(126400));
			foreach (IdentifiedName entry in session.ListRecords())
			{
				if (session.GetRecord(entry.Id).Proxy.IsPrimary)
				{
					// Primary tables are written at heading level 2, one section per record in
					// listing order.
					new TableDocumentWriter(session.GetRecord(entry.Id)).WriteTable(writer, 2);
				}
			}
			if (hasSecondaryTables)
			{
				writer.WriteLine(ResourceStrings.Get(126455));
				writer.WriteLine(ResourceStrings.Get(126216));
			}
			foreach (IdentifiedName entry in session.ListRecords())
			{
				if (!session.GetRecord(entry.Id).Proxy.IsPrimary)
				{
					// Secondary tables are written one level lower, after all primary tables.
					new TableDocumentWriter(session.GetRecord(entry.Id)).WriteTable(writer, 3);
				}
			}
			writer.WriteLine(ResourceStrings.Get(126259));
			writer.WriteLine(ResourceStrings.Get(126265));
		}

		/// <summary>
		/// Creates a TableDocumentWriter only to read its id, which keeps index ids and section ids
		/// the same.
		/// </summary>
		internal string TableIdOf(Record record)
		{
			return new TableDocumentWriter(record).TableId;
		}
	}
}
