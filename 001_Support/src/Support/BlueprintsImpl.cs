/*
 * Runs a small line-based script of export commands against a local database, and provides a
 * seeded generator of test tables. ExportRunner echoes the script through the caller's callback,
 * and ScriptParser and CommandLineParser turn each non-blank line into a ParsedCommand. Each
 * ParsedCommand becomes an ExportCommand before any command is executed, so a bad line stops the
 * run before anything runs. ExportToSqlCommand loads one view of the local database, runs a create
 * script and then one insert per view row through SqlClient, checking the callback for
 * cancellation as it goes. TestDataGenerator fills a table with name and value updates at strictly
 * increasing timestamps.
 */
#pragma warning disable 1635

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Threading;
using Newtonsoft.Json;
using System.Runtime;
using System.Text;
using System.Data.SqlClient;
using App.Catalog;
using CymeNex.Design.View;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using System.Diagnostics.CodeAnalysis;

namespace Support
{
    [ExcludeFromCodeCoverage]
    internal class ExportRunner
    {
        /// <summary>
        /// Throws an exception if there is a problem.
        /// </summary>
        public void Export(DatabaseContext localDatabase, string scriptText, Func<string, bool> displayMessageAndCheckIfCancelled)
        {
            displayMessageAndCheckIfCancelled.Invoke(StringTable.GetString(32298));
            displayMessageAndCheckIfCancelled.Invoke(StringTable.GetString(3297));
            displayMessageAndCheckIfCancelled.Invoke(scriptText);
            displayMessageAndCheckIfCancelled.Invoke(StringTable.GetString(3297));

            // Parsing happens outside the try below, so a parse error propagates without being
            // shown through displayExceptionMessage.
            CommandBatch commandBatch = new ScriptParser().Parse(scriptText);
            List<ExportCommand> commands = new List<ExportCommand>();
            try
            {
                foreach (ParsedCommand line in commandBatch.Commands)
                {
                    // The script's command name is upper-cased before the comparison; every other
                    // name throws.
                    if (line.Name.ToUpper() == StringTable.GetString(32475))
                    {
                        ExportToSqlCommand exportToSqlCommand = new ExportToSqlCommand(localDatabase, line);
                        commands.Add(exportToSqlCommand);
                    }
                    else
                    {
                        throw new ApplicationException(StringTable.GetString(32461) + line.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                displayExceptionMessage(displayMessageAndCheckIfCancelled, ex);
                // The bare throw rethrows the same exception once it has been displayed.
                throw;
            }
            foreach (ExportCommand command in commands)
            {
                displayMessageAndCheckIfCancelled.Invoke("");
                displayMessageAndCheckIfCancelled.Invoke(String.Format(StringTable.GetString(32486), command));
                try
                {
                    command.Execute(displayMessageAndCheckIfCancelled);
                }
                catch (ReportException cex)
                {
                    displayMessageAndCheckIfCancelled.Invoke("");
                    displayMessageAndCheckIfCancelled.Invoke(StringTable.GetString(32415) + cex.Message);
                }
                catch (Exception ex)
                {
                    displayExceptionMessage(displayMessageAndCheckIfCancelled, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes the exception message and stack trace framed by blank lines; the callback's
        /// cancel flag is ignored here.
        /// </summary>
        private void displayExceptionMessage(Func<string, bool> displayMessageAndCheckIfCancelled, Exception ex)
        {
            displayMessageAndCheckIfCancelled.Invoke("");
            displayMessageAndCheckIfCancelled.Invoke(StringTable.GetString(32393) + ex.Message);
            displayMessageAndCheckIfCancelled.Invoke(StringTable.GetString(32445) + ex.StackTrace);
            displayMessageAndCheckIfCancelled.Invoke("");
        }

    }

    internal class ScriptParser
    {
        /// <summary>
        /// Line numbers start at 1 and count blank lines too, so the number in a wrapped error
        /// matches the line in the script text. Example: an unclosed quote on the third line
        /// produces an ApplicationException carrying the inner message, 3 and that line's text,
        /// with the original error as InnerException.
        /// </summary>
        public CommandBatch Parse(string scriptText)
        {
            CommandBatch commandBatch = new CommandBatch();
            CommandLineParser lineParser = new CommandLineParser();
            int lineNumber = 0;

            using (StringReader characterReader = new StringReader(scriptText))
            {
                string readLine = characterReader.ReadLine();
                while (readLine != null)
                {
                    lineNumber++;
                    try
                    {
                        ParsedCommand scriptLine = lineParser.ParseLine(readLine);
                        // Blank or all-whitespace lines parse to null and are skipped.
                        if (scriptLine != null) commandBatch.AddCommand(scriptLine);
                    }
                    catch (ApplicationException aex)
                    {
                        throw new ApplicationException(String.Format(StringTable.GetString(32427), aex.Message, lineNumber, readLine), aex);
                    }
                    readLine = characterReader.ReadLine();
                }
            }

            return commandBatch;
        }
    }

    internal class CommandBatch
    {
        public IReadOnlyList<ParsedCommand> Commands { get { return commandsInOrder; } }

        internal void AddCommand(ParsedCommand command)
        {
            commandsInOrder.Add(command);
        }

        private List<ParsedCommand> commandsInOrder = new List<ParsedCommand>();
    }

    internal class CommandLineParser
    {
        /// <summary>
        /// The first token becomes the command name and the remaining tokens become arguments, in
        /// order. Example: CMD "my view" x gives the name CMD and the arguments my view and x.
        /// Tokens are split on space characters only, so a tab stays inside a token.
        /// </summary>
        public ParsedCommand ParseLine(string s)
        {
            s = s.Trim();
            int pointerInS = 0;
            string resultS;
            if (!nextWordExists(s, ref pointerInS, out resultS)) return null;

            ParsedCommand scriptLine = new ParsedCommand(resultS);
            while (nextWordExists(s, ref pointerInS, out resultS))
            {
                scriptLine.AddArgument(resultS);
            }

            return scriptLine;
        }

        /// <summary>
        /// Reads one token starting at pointerInS and leaves pointerInS on the next non-space
        /// character or at the end of the string. It returns false only when the end has been
        /// reached. A quoted token has no escape: the first following double quote ends it, and two
        /// adjacent quotes give an empty token.
        /// </summary>
        private bool nextWordExists(string s, ref int pointerInS, out string result)
        {
            if (pointerInS >= s.Length)
            {
                result = "";
                return false;
            }


            //STRING IS QUOTED
            if (s[pointerInS] == '\"')
            {
                int stringStart = pointerInS + 1;
                // A quote as the last character, or a quote with no closing quote, throws;
                // ScriptParser then adds the line number.
                if (stringStart >= s.Length) throw new ApplicationException(StringTable.GetString(32059));

                int stringEnd = s.IndexOf('\"', stringStart);
                if (stringEnd < 0) throw new ApplicationException(StringTable.GetString(32059));

                result = s.Substring(stringStart, stringEnd - stringStart);

                pointerInS = stringEnd + 1;
                moveToNextNonSpace(s, ref pointerInS);

                return true;
            }

            //STRING IS UNQUOTED
            int i = pointerInS;
            while (i < s.Length && s[i] != ' ' && s[i] != '\"') i++;
            //Found the end of the string OR found space OR found double-quote

            result = s.Substring(pointerInS, i - pointerInS);

            moveToNextNonSpace(s, ref i);
            pointerInS = i;

            return true;
        }

        private void moveToNextNonSpace(string s, ref int i)
        {
            while (i < s.Length && s[i] == ' ') i++;
        }

    }

    /// <summary>
    /// Commands check their arguments when they are constructed and do their work only in Execute,
    /// which receives the display-and-cancel callback.
    /// </summary>
    internal abstract class ExportCommand
    {
        public ExportCommand(DatabaseContext database, ParsedCommand command)
        {
            Database = database;
            Command = command;
        }

        public abstract void Execute(Func<string, bool> displayMessageAndCheckIfCancelled);

        protected DatabaseContext Database { get; private set; }

        protected ParsedCommand Command { get; private set; }
    }

    internal class ExportToSqlCommand : ExportCommand
    {
        public const string Name = "EXPORT_TO_SQL";

        private DatabaseContext _localDatabase;

        internal Guid TableId { get; private set; }

        internal Guid ViewId { get; private set; }

        internal string ServerName { get; private set; }

        internal string DatabaseName { get; private set; }

        internal string TargetTableName { get; private set; }

        /// <summary>
        /// Expects exactly four arguments, in this order: the view GUID, the server name, the
        /// database name and the target table name. Each text argument must be non-empty. Failures
        /// throw ApplicationException, which ExportRunner displays and rethrows.
        /// </summary>
        public ExportToSqlCommand(DatabaseContext localDatabase, ParsedCommand line) : base(localDatabase, line)
        {
            _localDatabase = localDatabase;
            // Repeats the name check ExportRunner already made, with both sides upper-cased.
            if (line.Name.ToUpper() != StringTable.GetString(32475).ToUpper()) throw new ApplicationException(StringTable.GetString(32582));
            if (line.Arguments.Count != 4) throw new ApplicationException(StringTable.GetString(32639));

            Guid viewId;
            if (!Guid.TryParse(line.Arguments[0], out viewId)) throw new ApplicationException(StringTable.GetString(32720));
            ViewId = viewId;

            ServerName = line.Arguments[1];
            if (ServerName == "") throw new ApplicationException(StringTable.GetString(32748));

            DatabaseName = line.Arguments[2];
            if (DatabaseName == "") throw new ApplicationException(StringTable.GetString(32684));

            TargetTableName = line.Arguments[3];
            if (TargetTableName == "") throw new ApplicationException(StringTable.GetString(31851));

            //Get the table that holds the view
            foreach (IdentifierListItem id in localDatabase.ListTables())
            {
                if (localDatabase.GetTable(id.Id).AssociatedStorage.ViewExists(ViewId))
                {
                    TableId = id.Id;
                }
            }
            if (TableId == Guid.Empty) throw new ApplicationException(StringTable.GetString(31966));
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override void Execute(Func<string, bool> displayMessageAndCheckIfCancelled)
        {
            string connectionString = StringTable.GetString(31895) + ServerName + StringTable.GetString(31903) + DatabaseName + StringTable.GetString(31876);
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();

                View exportView = _localDatabase.GetTable(TableId).AssociatedStorage.LoadView(ViewId);

                //CREATE THE TABLE
                TableScriptBuilder sqlTable = new TableScriptBuilder(TargetTableName, exportView);

                // Every progress message goes through checkifCancelled, so a cancellation can stop
                // the export before the create script runs or before any row is inserted.
                checkifCancelled(displayMessageAndCheckIfCancelled, StringTable.GetString(31930) + TargetTableName + StringTable.GetString(32087));
                using (SqlCommand sqlCommand = new SqlCommand(sqlTable.CreateTableScript(), connection))
                {
                    sqlCommand.ExecuteNonQuery();
                }
                checkifCancelled(displayMessageAndCheckIfCancelled, StringTable.GetString(32083));

                //SET UP ALL THE DATA ROWS
                checkifCancelled(displayMessageAndCheckIfCancelled, "");
                // One insert text is reused for all rows; each row gets a new SqlCommand, which is
                // filled with that row's parameters and disposed after it runs.
                string sqlForTable = sqlTable.CreateInsertScript();
                checkifCancelled(displayMessageAndCheckIfCancelled, StringTable.GetString(32094) + exportView.Name + StringTable.GetString(32087));
                int rowsProcessed = 0;
                foreach (Row row in exportView.GetViewRows(new SortOptions(false), default(CancellationToken?)))
                {
                    using (SqlCommand sqlCommand = new SqlCommand(sqlForTable, connection))
                    {
                        // Reports every 100 rows but not the first row. Example: messages appear
                        // just before rows 101 and 201 are written, showing 100 and 200 against
                        // the view's Rows.Count.
                        if (rowsProcessed != 0 && rowsProcessed % 100 == 0)
                        {
                            checkifCancelled(displayMessageAndCheckIfCancelled, String.Format(StringTable.GetString(32077), rowsProcessed, exportView.Rows.Count));
                        }

                        sqlTable.AddParameters(row, sqlCommand);

                        sqlCommand.ExecuteNonQuery();
                    }
                    rowsProcessed++;
                }
                checkifCancelled(displayMessageAndCheckIfCancelled, String.Format(StringTable.GetString(32126), rowsProcessed, exportView.Name));
                checkifCancelled(displayMessageAndCheckIfCancelled, "");
            }
        }

        /// <summary>
        /// Shows the message, and throws ReportException when the callback returns true;
        /// ExportRunner treats that as cancelling only this command.
        /// </summary>
        private void checkifCancelled(Func<string, bool> displayMessageAndCheckIfCancelled, string message)
        {
            if (displayMessageAndCheckIfCancelled.Invoke(message))
            {
                throw new ReportException(StringTable.GetString(32029));
            }
        }

    }

    /// <summary>
    /// Only the random choices repeat for a given seed; the GUIDs and the starting time come from
    /// Guid.NewGuid and DateTime.UtcNow on every run.
    /// </summary>
    internal class TestDataGenerator
    {
        private readonly Random _random;

        /// <summary>
        /// This constructor is public so that the calling code can control the repeatability of the randomized sequence from one invocation 
        /// of this class to the next.
        /// </summary>
        public TestDataGenerator(int seed)
        {
            _random = new Random(seed);
        }

        /// <summary>
        /// Adds totalFieldCount text fields whose names are new GUIDs, then fills the table through
        /// PopulateTable using those fields.
        /// </summary>
        public Table CreateTestTable(Table table, string[] tableNames, int totalFieldCount, int rowCount, int nameUpdatesPerField, int headerMaxStringLength, int valuesPerFieldPerRow, int wordCount)
        {
            List<Field> fieldsInOrder = new List<Field>();
            for (int i = 0; i < totalFieldCount; i++)
            {
                var field = table.AddField(new FieldDefinition_Text(), Guid.NewGuid().ToString(), Guid.NewGuid().ToString() + StringTable.GetString(32213));
                fieldsInOrder.Add(field);
            }

            return PopulateTable(table, tableNames, fieldsInOrder, rowCount, nameUpdatesPerField, headerMaxStringLength, valuesPerFieldPerRow, wordCount);
        }

        /// <summary>
        /// Every update gets its own timestamp, starting one minute after the current UTC time and
        /// moving on one second per update, so later updates always carry later times. Table names
        /// are applied first in the given order, then nameUpdatesPerField headers for each
        /// non-calculated field passed in. Row values are written for all of table.AllFields, not
        /// just the fields passed in.
        /// </summary>
        public Table PopulateTable(Table table, string[] tableNames, IEnumerable<Field> fields, int rowCount, int nameUpdatesPerField, int headerMaxStringLength, int valuesPerFieldPerRow, int wordCount)
        {
            DateTime localDateTime;
            DateTime localDateTime2 = DateTime.UtcNow;

            localDateTime = localDateTime2.AddMinutes(1);

            foreach (string tableName in tableNames)
            {
                table.ApplyNameUpdate(Guid.NewGuid(), localDateTime, tableName);
                localDateTime = localDateTime.AddSeconds(1);
            }

            foreach (Field field in fields)
            {
                for (int i = 0; i < nameUpdatesPerField; i++)
                {
                    if (!field.IsCalculated)
                    {
                        field.ApplyNameUpdate(Guid.NewGuid(), localDateTime, generateHeaderText(field, headerMaxStringLength));
                        localDateTime = localDateTime.AddSeconds(1);
                    }
                }
            }

            for (int i = 0; i < rowCount; i++)
            {
                Row row = table.GetOrAddRow(Guid.NewGuid());

                foreach (Field field in table.AllFields)
                {
                    if (field.IsCalculated) continue;
                    // Next(9) returns 0 to 8, so each field in a row is left empty about one time
                    // in nine.
                    if (_random.Next(9) == 0) continue;    //Leave the field empty

                    // Each field that is kept gets valuesPerFieldPerRow successive values, the
                    // last one with the latest timestamp.
                    for (uint j = 0; j < valuesPerFieldPerRow; j++)
                    {
                        row.ApplyValueUpdate(field, Guid.NewGuid(), localDateTime, field.GenerateRandomValue(_random, wordCount));
                        localDateTime = localDateTime.AddSeconds(1);
                    }
                }
            }

            return table;
        }

        private string generateHeaderText(Field field, int headerMaxStringLength)
        {
            StringBuilder stringBuilder = new StringBuilder(headerMaxStringLength + 10);   //Add a few characters to the end for the prefix text
            // The header is the field's type name with one substring removed, then a separator,
            // then headerMaxStringLength random characters.
            stringBuilder.Append(field.GetType().Name.Replace(StringTable.GetString(32216), ""));
            stringBuilder.Append(StringTable.GetString(10917));
            for (int i = 0; i < headerMaxStringLength; i++)
            {
                stringBuilder.Append(getNextChar());
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Picks one character uniformly from a character set held in the string table.
        /// </summary>
        private Char getNextChar()
        {
            return StringTable.GetString(32049)[_random.Next(StringTable.GetString(32049).Length)];
        }

    }

}
