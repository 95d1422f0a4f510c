/*
 * Runs a text script of export commands against a data session, reporting every step as a line of
 * text through a callback. ScriptParser splits the script into commands, and each EXPORT_TO_SQL
 * line becomes an ExportToSqlCommand. That constructor checks the arguments and locates the record
 * holding the named table. Every command is built before any runs, so a bad line stops the script
 * before anything is written. Each command then creates a SQL Server table and inserts one row per
 * matching record, and a user cancel inside a command ends only that command.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace App.Catalog
{
    [ExcludeFromCodeCoverage]
    internal class ScriptRunner
    {
        /// <summary>
        /// Process each command.
        /// </summary>
        /// <param name="reportingFunc">Reporting function. If this function returns true,
        /// the process has been canceled by the end user.
        /// </param>
        public void Execute(DataSession session, string text, Func<string, bool> reportingFunc)
        {
            // These echo lines ignore the callback's cancel result; cancellation only takes effect
            // inside a running command.
            reportingFunc.Invoke(ResourceStrings.Get(38811));
            reportingFunc.Invoke(ResourceStrings.Get(33230));
            reportingFunc.Invoke(text);
            reportingFunc.Invoke(ResourceStrings.Get(33230));

            CommandList commandList = new ScriptParser().Parse(text);
            List<ExportCommand> commands = new List<ExportCommand>();

            try
            {
                foreach (ParsedCommand command in commandList.Commands)
                {
                    // Keywords are matched without regard to case, here and in the ExportToSqlCommand
                    // constructor.
                    if (command.Name.ToUpper() == ExportToSqlCommand.CommandKeyword)
                    {
                        commands.Add(new ExportToSqlCommand(session, command));
                    }
                    else
                    {
                        // Any keyword other than EXPORT_TO_SQL rejects the whole script, with the
                        // offending name appended to the message.
                        throw new ApplicationException(ResourceStrings.Get(38846) + command.Name);
                    }
                }
            } catch (Exception exception)
            {
                ReportError(reportingFunc, exception);
                // Both here and in the execution loop, the error is reported first and then
                // rethrown unchanged, so the caller still sees the original exception and stack.
                throw;
            }

            // We do not process until all commands have loaded, so that validation
            // happens before anything is written.
            foreach (ExportCommand command in commands)
            {
                reportingFunc.Invoke("");
                reportingFunc.Invoke(string.Format(">> Processing {0}...", command));
                try
                {
                    command.Execute(reportingFunc);
                } catch (ReportException exception)
                {
                    reportingFunc.Invoke("");
                    // A ReportException, including a user cancel raised by ProcessMessage, is
                    // reported, and the loop then moves on to the next command instead of
                    // stopping.
                    reportingFunc.Invoke(ResourceStrings.Get(38880) + exception.Message);
                } catch (Exception exception)
                {
                    ReportError(reportingFunc, exception);
                    throw;
                }
            }
        }

        private void ReportError(Func<string, bool> reportingFunc, Exception exception)
        {
            reportingFunc.Invoke("");
            reportingFunc.Invoke(ResourceStrings.Get(38906) + exception.Message);
            reportingFunc.Invoke(ResourceStrings.Get(38670) + exception.StackTrace);
            reportingFunc.Invoke("");
        }
    }

    /// <summary>
    /// Base for script commands: holds the session and the parsed line a command came from, and the
    /// constructor records both.
    /// </summary>
    internal abstract class ExportCommand
    {
        private DataSession catalog;
        private ParsedCommand line;

        public abstract void Execute(Func<string, bool> reportingFunc);

        public ExportCommand(DataSession catalog, ParsedCommand line)
        {
            Catalog = catalog;
            Line = line;
        }

        protected DataSession Catalog
        {
            get { return this.catalog; }
            private set { this.catalog = value; }
        }

        protected ParsedCommand Line
        {
            get { return this.line; }
            private set { this.line = value; }
        }
    }

    /// <summary>
    /// Process Export command. This command is of type EXPORT_TO_SQL.
    /// </summary>
    internal class ExportToSqlCommand : ExportCommand
    {
        /// <summary>
        /// Compared against the upper-cased command name, so "export_to_sql" is accepted too.
        /// </summary>
        public const string CommandKeyword = "EXPORT_TO_SQL";
        private DataSession session;
        private System.Guid mTableId;
        private string mServerName;
        private string mDatabaseName;
        private string mTargetTableName;

        internal System.Guid ContainerId
        {
            get { return this.mContainerId; }
            private set { this.mContainerId = value; }
        }
        internal System.Guid TableId
        {
            get { return this.mTableId; }
            private set { this.mTableId = value; }
        }
        internal string ServerName
        {
            get { return this.mServerName; }
            private set { this.mServerName = value; }
        }
        internal string DatabaseName
        {
            get { return this.mDatabaseName; }
            private set { this.mDatabaseName = value; }
        }
        internal string TargetTableName
        {
            get { return this.mTargetTableName; }
            private set { this.mTargetTableName = value; }
        }

        /// <summary>
        /// Starts as Guid.Empty, and the constructor treats Empty as "no record contains the
        /// table".
        /// </summary>
        private System.Guid mContainerId = System.Guid.Empty;

        public ExportToSqlCommand(DataSession session, ParsedCommand command) : base(session, command)
        {
            this.session = session;

            // The keyword is matched upper-cased, as in ScriptRunner.
            if (command.Name.ToUpper() != ExportToSqlCommand.CommandKeyword)
            {
                throw new ApplicationException(ResourceStrings.Get(38711));
            }

            // A valid line looks like: EXPORT_TO_SQL <table guid> <server> <database> <target
            // table>. An argument holding spaces must be quoted so the parser keeps it as one
            // token.
            if (command.Arguments.Count != 4)
            {
                throw new ApplicationException("SqlStatement expected exactly " +
                    "4 keywords.");
            }

            Guid tableId;

            if (!Guid.TryParse(command.Arguments[0], out tableId))
            {
                throw new ApplicationException("SqlStatement expected Guid for " +
                    "first keyword.");
            }

            TableId = tableId;

            ServerName = command.Arguments[1];
            // Only an empty value is rejected here; a quoted "" in the script produces exactly
            // this empty argument.
            if (ServerName == "")
            {
                throw new ApplicationException(ResourceStrings.Get(38621));
            }

            DatabaseName = command.Arguments[2];
            if (DatabaseName == "")
            {
                throw new ApplicationException(ResourceStrings.Get(38429));
            }

            TargetTableName = command.Arguments[3];
            if (TargetTableName == "")
            {
                throw new ApplicationException(ResourceStrings.Get(38492));
            }

            // Find the record that holds the table.
            foreach (IdentifiedName name in session.ListRecords())
            {
                // The loop does not stop at the first match, so if several records contain the
                // table, the last one listed wins.
                if (session.GetRecord(name.Id).Proxy.ContainsFilterSet(TableId))
                {
                    ContainerId = name.Id;
                }
            }

            if (ContainerId == Guid.Empty)
            {
                throw new ApplicationException(ResourceStrings.Get(37295));
            }
        }

        /// <summary>
        /// Creates a table on the SQL server, and exports the matching records to that table.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public override void Execute(Func<string, bool> reportingFunc)
        {
            // The connection string is built from resource pieces with the server and database
            // names spliced in.
            using (SqlConnection connection = new SqlConnection(ResourceStrings.Get(37336) + ServerName +
                ResourceStrings.Get(37344) + DatabaseName + ResourceStrings.Get(37365)))
            {
                connection.Open();

                ViewFilterSet filterSet = session.GetRecord(ContainerId).Proxy.GetFilterSet(TableId);

                // The builder validates the target table name and throws if the filter set has no
                // columns, so a bad name fails before any SQL is sent.
                TableScriptBuilder gen = new TableScriptBuilder(TargetTableName, filterSet);

                //
                // Create the table.
                //
                ProcessMessage(reportingFunc, "CREATING table " + TargetTableName + "...");

                using (SqlCommand createCommand = new SqlCommand(gen.CreateTableScript(), connection))
                {
                    createCommand.ExecuteNonQuery();
                }

                ProcessMessage(reportingFunc, "CREATED table.");

                ProcessMessage(reportingFunc, "");

                //
                // Add data to table.
                //
                string insertSql = gen.CreateInsertScript();
                ProcessMessage(reportingFunc, ResourceStrings.Get(37167) + filterSet.Name + "...");

                int ordinal = 0;

                // A new FilterContext(false) and no cancellation token are passed in; matching
                // records are streamed, one insert per record.
                foreach (RecordEntry entry in filterSet.GetMatchingRecords(new FilterContext(false), default(CancellationToken?)))
                {
                    // A new command is built for each record because AddParameters adds the
                    // parameters @p0, @p1 and so on to it each time; reusing one command would add
                    // the same names twice.
                    using (SqlCommand insertCommand = new SqlCommand(insertSql, connection))
                    {
                        // Show user occasional progress.
                        if ((ordinal != 0) && ((ordinal % 100) == 0))
                        {
                            // For example, with 250 matches, progress lines appear at 100 and 200;
                            // record 0 is skipped by the first test.
                            ProcessMessage(reportingFunc, string.Format("Instance {0} out of {1}...", ordinal, filterSet.MatchedRecords.Count));
                        }

                        gen.AddParameters(entry, insertCommand);
                        insertCommand.ExecuteNonQuery();

                        ordinal++;
                    }
                }

                // ordinal now holds the number of rows inserted.
                ProcessMessage(reportingFunc, string.Format(ResourceStrings.Get(37199), ordinal,
                    filterSet.Name));

                ProcessMessage(reportingFunc, "");
            }
        }

        private void ProcessMessage(Func<string, bool> reportingFunc, string msg)
        {
            if (reportingFunc.Invoke(msg))
            {
                // ScriptRunner catches this ReportException and moves on to the next command; rows
                // already inserted and the created table remain.
                throw new ReportException("User cancel.");
            }
        }
    }
}
