using System;
using System.Linq;
using System.Text;
using System.IO;

namespace Support
{
  /// <summary>
  /// Contains file-format related constants and methods that can be used while 
  /// reading from the file or writing into the file.
  /// </summary>
  internal class CommandFormat
  {
    /// <summary>
    /// Product name
    /// </summary>
    public const string ProductName = "KitBase 2 Databases";

    /// <summary>
    /// Product folder name
    /// </summary>
    public const string ProductFolderName = "kitbase2";

    
    /// <summary>
    /// Database file extension
    /// </summary>
    public const string DatabaseFileExtension = ".kitbase2";

    /// <summary>
    /// Database backup file extension
    /// </summary>
    public const string BackupFileExtension = ".kitbase2bak";

    
    /// <summary>
    /// Name of the folder where the view definitions are stored
    /// </summary>
    public const string ViewsFolderName = "views";

    /// <summary>
    /// Base name of view definition files
    /// </summary>
    public const string ViewFileBaseName = "kb2view";

    /// <summary>
    /// View definition extension
    /// </summary>
    public const string ViewFileExtension = ".kb2view";

    
    /// <summary>
    /// Name of the folder where the form definitions are stored
    /// </summary>
    public const string FormsFolderName = "forms";

    /// <summary>
    /// Base name of form definition files
    /// </summary>
    public const string FormFileBaseName = "kb2form";

    /// <summary>
    /// Form definition extension
    /// </summary>
    public const string FormFileExtension = ".kb2form";


    /// <summary>
    /// Name of the folder for storing configuration files
    /// </summary>
    public const string SettingsFolderName = "settings";

    /// <summary>
    /// Name of the file where the database synchronization settings are stored
    /// </summary>
    public const string SyncSettingsFileName = "sync.kb2cfg";

    /// <summary>
    /// Name of the file where the database settings are stored
    /// </summary>
    public const string DatabaseSettingsFileName = "databasesettings.kb2cfg";

    /// <summary>
    /// Base name of settings files
    /// </summary>
    public const string SettingsFileBaseName = "kb2cfg";

    /// <summary>
    /// Extension for database settings files
    /// </summary>
    public const string SettingsFileExtension = ".kb2cfg";

    /// <summary>
    /// Name of the folder for files stored in the database.
    /// </summary>
    public const string FilesFolderName = "files";

    /// <summary>
    /// Base name of file entries.
    /// </summary>
    public const string FileEntryBaseName = "a";

    /// <summary>
    /// Extension for file entries
    /// </summary>
    public const string FileEntryExtension = ".a";

    
    /// <summary>
    /// Documentation folder name
    /// </summary>
    public const string DocsFolderName = "docs";

    /// <summary>
    /// Template database documentation file name.
    /// </summary>
    public const string DocumentationFileName = "DatabaseTemplateDocumentation.html";

    /// <summary>
    /// Folder for command files
    /// </summary>
    public const string CommandsFolderName = "commands";

    /// <summary>
    /// File name for commands of a closed database
    /// </summary>
    public const string ClosedCommandFileName = "database_closed.kb2com";

    public const string TableCode = "d";

    public const string TableRowCode = "t";

    public const string TableNameCode = "tn";

    public const string TableDefinitionCode = "td";

    public const string FieldCode = "f";

    public const string FieldNameCode = "fn";

    public const string FieldIndexCode = "fi";

    public const string FieldDefinitionCode = "fd";

    public const string FieldEntryCode = "fe";
    
    public const string RowCode = "r";

    public const string RowDeleteCode = "rd";

    public const string ValueCode = "v";

    public const string AttachmentCode = "a";

    public const string AttachmentNameCode = "an";

    public const string AttachmentDefinitionCode = "ad";

    /// <summary>
    /// Delimiter character for line fields. Used to separate field values in the command string.
    /// </summary>
    public static readonly char[] FieldSeparators = new char[] { '|' };

    /// <summary>
    /// Delimiter as a character
    /// </summary>
    public const char FieldSeparator = '|';

    /// <summary>
    /// Delimiter characters for key value pairs.
    /// </summary>
    public static readonly char[] PairSeparators = new char[] { '=' };

    /// <summary>
    /// Delimiter as character for key value pair
    /// </summary>
    public const char PairSeparator = '=';

    /// <summary>
    /// These private codes are not used by the methods shown in this class.
    /// </summary>
    private const string textKeyForFieldAndReferenceValue = "N";

    private const string textKeyValueSeparator = "s";

    private const string booleanTrue = "1";

    private const string booleanFalse = "0";

    /// <summary>
    /// Convert guid to field that is used internally in database file
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static string FormatGuid(Guid id)
    {
      // The same format string is used for parsing, so writing and reading round-trip exactly.
      return id.ToString(StringTable.GetString(8457), InvariantCulture);
    }

    /// <summary>
    /// Convert the text of database script file to an unique identifier
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static Guid ParseGuid(string text)
    {
      // ParseExact throws on any other format, which the reader reports with the failing line
      // number.
      return Guid.ParseExact(text , StringTable.GetString(8457));
    }

    /// <summary>
    /// Convert a string to a database script file entry
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string EscapeValue(string value)
    {
      // Values must be escaped so they contain no separator or line breaks; the command line split
      // depends on it.
      return textEscaper.EncodeCommandValue(value);
    }

    /// <summary>
    /// Convert database text entry to a string
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string UnescapeValue(string text)
    {
      return textEscaper.DecodeCommandValue(text);
    }

    /// <summary>
    /// Convert a date and time to a database script file entry
    /// </summary>
    /// <param name="dateTime"></param>
    /// <returns></returns>
    public static string FormatDate(DateTime dateTime)
    {
      // Writing and parsing share one format and culture so dates round-trip regardless of the
      // user's locale.
      return dateTime.ToString(StringTable.GetString(3299), InvariantCulture);
    }

    /// <summary>
    /// Convert db script file entry to a date time value
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static DateTime ParseDate(string text)
    {
      // Parsed times are treated as UTC and returned as UTC; the kind of the written value is not
      // converted when formatting.
      return DateTime.ParseExact(text, StringTable.GetString(3299), InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal);
    }

    /// <summary>
    /// Convert boolean to db script file format
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static string FormatBool(bool value)
    {
      return value ? StringTable.GetString(2762) : StringTable.GetString(2760);
    }

    /// <summary>
    /// Convert db script file format to a boolean value
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static bool ParseBool(string text)
    {
      // Any text other than the true code reads as false, including unexpected values.
      return text == StringTable.GetString(2762) ? true : false;
    }

    /// <summary>
    /// Reference culture 
    /// </summary>
    protected static System.Globalization.CultureInfo InvariantCulture
    {
      get
      {
        // Lazy creation without locking; concurrent first calls may each create an instance, which
        // is harmless since they are equal.
        if (ReferenceCultureField == null)
        {
          ReferenceCultureField = new System.Globalization.CultureInfo(StringTable.GetString(3052));
        }
        return ReferenceCultureField;
      }
    }

    /// <summary>
    /// Converts text from and to db format
    /// </summary>
    private static CommandEscaper textEscaper = new CommandEscaper();

    /// <summary>
    /// Cultureinfo instance
    /// </summary>
    private static System.Globalization.CultureInfo ReferenceCultureField = null;
  }
}
