/*
 * Turns a multi-line script into a list of commands. Each line is split into space-separated
 * tokens, and double quotes group words that contain spaces. The first token becomes the command
 * name and the rest become its arguments. Blank lines yield no command. Any parse error is
 * rethrown with the line number and the raw line attached.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Catalog
{
    internal class ScriptParser
    {
        public CommandList Parse(string message)
        {
            CommandList queue = new CommandList();
            LineParser parser = new LineParser();

            int lineNumber = 0;
            using (StringReader sr = new StringReader(message))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    // Line numbers start at 1 and count blank lines too, so they match the script
                    // as written.
                    lineNumber++;

                    try
                    {
                        ParsedCommand item = parser.ParseLine(line);

                        if (item != null)
                        {
                            queue.Add(item);
                        }
                    } catch (ApplicationException exception)
                    {
                        throw new ApplicationException(string.Format(
                            "{0} (Line {1}, \"{2}\")", exception.Message, lineNumber, line),
                            exception);
                    }

                    line = sr.ReadLine();
                }
            }

            return queue;
        }
    }

    internal class CommandList
    {
        public IReadOnlyList<ParsedCommand> Commands { get { return commands;  } }

        internal void Add(ParsedCommand command)
        {
            commands.Add(command);
        }

        private List<ParsedCommand> commands = new List<ParsedCommand>();
    }

    internal class LineParser
    {
        /// <summary>
        /// Parses a line read in from the server.
        /// Returns NULL if the line is blank (i.e., if there is nothing to do).
        /// </summary>
        public ParsedCommand ParseLine(string str)
        {
            // Trim removes leading and trailing whitespace of any kind, but between tokens only
            // the space character separates them, so a tab inside a line stays part of a token.
            str = str.Trim();

            int i = 0;
            string token;
            if (!NextToken(str, ref i, out token))
            {
                return null;
            }

            // For example, EXPORT_TO_SQL 1b2c "My Server" db t gives the name EXPORT_TO_SQL and
            // the arguments 1b2c, My Server, db and t.
            ParsedCommand item = new ParsedCommand(token);

            while (NextToken(str, ref i, out token))
            {
                item.AddArgument(token);
            }

            return item;
        }

        private bool NextToken(string str, ref int i, out string token)
        {
            if (i >= str.Length)
            {
                token = "";
                return false;
            }

            if (str[i] == '\"')
            {
                // Skip past the Initial Quote.
                i = i + 1;

                // There must be another quote, to enclose the string.
                if (i >= str.Length)
                {
                    // A lone quote at the very end of the line has nothing to close it.
                    throw new ApplicationException("No matching right side quote (consider escaping to \"\").");
                }

                int closequote = str.IndexOf('\"', i);
                if (closequote < 0)
                {
                    throw new ApplicationException("No matching right side quote (consider escaping to \"\").");
                }

                // The text between the quotes is taken as is, without unescaping, and "" gives an
                // empty token.
                token = str.Substring(i, closequote - i);
                i = closequote + 1;

                // Strip the location of any remaining whitespace.
                IgnoreWhitespace(str, ref i);

                return true;
            }

            // Forward to next space character or quote.
            int j = i;
            // A quote also ends an unquoted token, so ab"c d" splits into ab and c d.
            while ((j < str.Length) && (str[j] != ' ') && (str[j] != '\"'))
            {
                j++;
            }

            token = str.Substring(i, j - i);
            i = j;

            // Strip the location of any whitespace.
            IgnoreWhitespace(str, ref i);

            return true;
        }

        // Note that we only need to ignore the space, because the quote is interpretted
        // as a terminating character for a non-"enclosed" token.
        private void IgnoreWhitespace(string str, ref int i)
        {
            // Only spaces are skipped here.
            while ((i < str.Length) && (str[i]) == ' ')
            {
                i++;
            }
        }
    }

    internal class ParsedCommand
    {
        private readonly string name;
        private List<string> arguments = new List<string>();

        internal ParsedCommand(string name)
        {
            this.name = name;
        }

        internal void AddArgument(string token)
        {
            arguments.Add(token);
        }

        public string Name { get { return name; } }
        public IReadOnlyList<string> Arguments { get { return arguments; } }
    }
}
