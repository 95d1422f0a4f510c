using System;
using System.IO;
using System.Text;
using CymeNex.ApplicationData;

namespace Support
{
  /// <summary>
  /// Provides methods for reading a database that has
  /// <see cref="DatabaseCreation">file version 1</see>.
  /// </summary>
  internal class CommandFileReader : CommandApplier
  {
    /// <summary>
    /// Both default names come from the string table and are not used elsewhere in this class.
    /// </summary>
    public static string DefaultNameOne
    {
      get { return StringTable.GetString(84056); }
    }

    public static string DefaultNameTwo
    {
      get { return StringTable.GetString(84084); }
    }

    /// <summary> Root folder for default documents storage when <see cref="DatabaseCreation">file version 1</see> database in use
    /// </summary>
    public static string DefaultFolder
    {
      get { return AppContext.Instance.SettingsStore.DefaultLocation; }
    }

    /// <summary> Read database identifier from database file.
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns>The database identifier.</returns>
    public Guid ReadDatabaseId(string fileName)
    {
      // Reads only the first line; the header must be the database identifier command or an
      // exception is thrown.
      using (StreamReader reader = new System.IO.StreamReader(fileName, Encoding.UTF8))
      {
        string[] lineFields = ReadLineFields(reader);
        return ParseHeaderId(lineFields);
      }
    }

    /// <summary>
    /// Read database in from a file and keep the file open for appending commands.
    /// </summary>
    /// <param name="pathToDatabaseFile">Path to the file</param>
    /// <param name="documentLocation">Link that is given to the database</param>
    /// <param name="increment">Delegate that is called with the progress percentage. If it returns
    /// <c>true</c> then the processing is aborted and the method throws exception.</param>
    /// <returns></returns>
    public DatabaseContext OpenForAppend(string pathToDatabaseFile, IEditPermission documentLocation, DelegateHolder.IntMatcher increment)
    {
      // The file is read completely and closed before it is reopened for appending, so the two
      // readers never hold it together.
      DatabaseContext db = ReadCommandFile(pathToDatabaseFile, increment);
      db.Store = new FileStore(pathToDatabaseFile, FileStore.Mode.Append);
      db.Link = documentLocation;
      return db;
    }

    /// <summary>
    /// Read database from a file.
    /// </summary>
    /// <param name="pathToDatabaseFile"></param>
    /// <param name="increment"></param>
    /// <returns></returns>
    internal DatabaseContext ReadCommandFile(string pathToDatabaseFile, DelegateHolder.IntMatcher increment)
    {
      DatabaseContext db = null;

      using (StreamReader reader = new System.IO.StreamReader(pathToDatabaseFile, Encoding.UTF8))
      {
        // Progress starts at zero before the header is parsed; the callback must not be null here.
        increment(0);
        
        string[] lineFields = ReadLineFields(reader);
        // The first line must be the identifier command; it creates the context that later
        // commands fill.
        db = CreateDatabase(lineFields);
        
        // read remaining of database and update progress indication periodically
        ReadCommands(reader, null, db, increment, StringTable.GetString(84091));
      }
      
      return db;
    }


    /// <summary>
    /// Read database file and return its text together with the database identifier.
    /// </summary>
    /// <param name="pathToDatabaseFile"></param>
    /// <param name="cancelWhenThisReturnsTrue"></param>
    /// <param name="identifier"></param>
    /// <returns></returns>
    internal string ReadCommandsWithId(string pathToDatabaseFile, DelegateHolder.IntMatcher cancelWhenThisReturnsTrue, out Guid identifier)
    {
      // Reads the whole file as text, line by line, and checks only the first line as a header.
      StringBuilder builder = null;
      Guid? id = null;
      System.IO.StreamReader reader = new System.IO.StreamReader(pathToDatabaseFile, Encoding.UTF8);
      try
      {
        if (builder == null)
        {
          // Capacity is the byte length of the file, which fits ASCII content exactly; longer
          // files than int range would overflow the cast.
          builder = new StringBuilder((int) reader.BaseStream.Length);
        }

        if (cancelWhenThisReturnsTrue != null)
        {
          cancelWhenThisReturnsTrue(0);
        }

        string line;
        // ReadLine strips line endings and AppendLine adds the platform newline, so the returned
        // text may differ from the file in line endings.
        while ((line = reader.ReadLine()) != null)
        {
          // save the line to the backup string
          builder.AppendLine(line);
          
          // Cancel reading if the cancel notifier tells us to do so
          if (cancelWhenThisReturnsTrue != null && cancelWhenThisReturnsTrue(ReadPercentageCompleted(reader)))
          {
            throw new ReportException(StringTable.GetString(84091));
          }
          
          // Try to read database identifier
          if (id.HasValue == false)
          {
            string[] lineFields = SplitLine(line);
            string commandName = GetCommandName(lineFields);
            if (commandName != StringTable.GetString(43601))
            {
              throw new ApplicationException(StringTable.GetString(83995));                
            }

            id = ParseHeaderId(lineFields);
          }
        }
      }
      finally
      {
        if (reader != null)
        {
          ((IDisposable)reader).Dispose();
        }
      }

      // Ensure that the database file was indeed a valid file version 1 database file 
      if (id.HasValue == false)
      {
        throw new ApplicationException(StringTable.GetString(84181));
      }
      
      // Return identifier and backup string
      identifier = id.Value;
      return builder.ToString();
    }

    /// <summary>
    /// Replays commands from an external script onto an already loaded database whose identifier
    /// must match the script header.
    /// </summary>
    internal void ApplyCommandFile(DatabaseContext db, IFileSource script, DelegateHolder.IntMatcher cancelWhenThisReturnsTrue)
    {
      // read database from file
      using (StreamReader reader = script.OpenTextReader())
      {
        // The reader's encoding must be the UTF8 instance itself; a reader created with a
        // different UTF-8 encoding object fails this reference comparison.
        if (reader.CurrentEncoding != Encoding.UTF8)
        {
          throw new ApplicationException(StringTable.GetString(84172));
        }
        
        cancelWhenThisReturnsTrue(0);
        
        string[] lineFields = ReadLineFields(reader);

        // Make sure the database in hand is same as in the file
        Guid idInFile = ParseHeaderId(lineFields);
        if (db.DatabaseId != idInFile)
        {
          throw new ReportDisabledException(StringTable.GetString(84115));
        }

        // re-create database commands from the file and update progress indication while reading
        ReadCommands(reader, script, db, cancelWhenThisReturnsTrue, StringTable.GetString(84244));
      }
    }

    /// <summary>
    /// An empty file is treated as an empty line so that the header check throws its normal message
    /// instead of a null reference.
    /// </summary>
    private string[] ReadLineFields(StreamReader reader)
    {
      string line = reader.ReadLine();
      if (line == null)
      {
        line = "";
      }
      string[] lineFields = SplitLine(line);
      string commandName = GetCommandName(lineFields);
      if (commandName != StringTable.GetString(43601))
      {
        throw new ApplicationException(StringTable.GetString(83995));
      }
      return lineFields;
    }

    private void ReadCommands(StreamReader reader, IFileSource script, DatabaseContext db, DelegateHolder.IntMatcher cancelWhenThisReturnsTrue, string cancelMessage)
    {
      // Counting starts at 2 because the header was line 1, so error messages give the file line
      // number.
      int lineIndex = 2;
      try
      {
        string line;
        while ((line = reader.ReadLine()) != null)
        {
          if (cancelWhenThisReturnsTrue(ReadPercentageCompleted(reader)))
          {
            throw new ReportException(cancelMessage);
          }
          ExecuteCommand(line, db, script);
          lineIndex++;
        }
      }
      catch (ReportException)
      {
        // Cancellation passes through unchanged; any other failure is wrapped with the line number
        // and the original as inner exception.
        throw;
      }
      catch (Exception e)
      {
        throw new ApplicationException(StringTable.GetString(84278) + lineIndex.ToString() + StringTable.GetString(84264) + e.Message, e);
      }

      // Reports 100 only after every line has been applied; the reader is closed here and again by
      // the caller's using block.
      cancelWhenThisReturnsTrue(100);
      reader.Close();
    }

    private int ReadPercentageCompleted(StreamReader reader)
    {
      // Avoids division by zero for an empty stream.
      if (reader.BaseStream.Length == 0)
      {
        return 0;
      }
      // Position counts bytes buffered by the reader, so the percentage can run ahead of the lines
      // applied. Example: Position 512 of Length 2048 gives 25.
      return (int)(reader.BaseStream.Position * 100 / reader.BaseStream.Length);
    }

  }
}
