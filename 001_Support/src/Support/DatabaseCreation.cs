using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CymeNex.ApplicationData;

namespace Support
{
  /// <summary> Class for file version 1 databases. 
  /// </summary>
  internal class DatabaseCreation : DocumentFactory
  {
    private string rootFolder;
    private string databaseName;

    /// <summary>
    /// Only stores the arguments; the name is checked in CreateProvider, not here.
    /// </summary>
    public DatabaseCreation(string pathToFolderWhereDatabaseGiven, string nameOfDatabase)
    {
      this.rootFolder = pathToFolderWhereDatabaseGiven;
      this.databaseName = nameOfDatabase;
    }

    /// <summary> Path to root folder where documents for documents associated to 
    /// fields of type <see cref="CymeNex.Database.FieldDefinitions.FieldDefinition_Document"/> are created 
    /// </summary>
    public static string DefaultRootFolder
    {
      get { return AppContext.Instance.SettingsStore.DefaultLocation; }
    }

    /// <summary> Null or list of recently used locations for documents attached to fields of type
    /// <see cref="CymeNex.Database.FieldDefinitions.FieldDefinition_Document"/>.
    /// </summary>
    public static IList<DocumentStorageLocation> DocumentLocations
    {
      get { return AppContext.Instance.SettingsStore.Locations; }
    }

    /// <summary>
    /// Path to the folder where the database is created. 
    /// </summary>
    public string DatabaseFolder
    {
      // Appends a separator to the root only when missing, so "C:\data" and "C:\data\" both give
      // "C:\data\<name>\".
      get
      {
        string root = rootFolder;
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
          root = root + Path.DirectorySeparatorChar.ToString();
        }
        return root + DatabaseFolderName + Path.DirectorySeparatorChar.ToString();
      }
    }

    /// <summary>
    /// Full path to database file
    /// </summary>
    public string DatabaseFilePath
    {
      // The file sits inside the database folder and shares the folder's name as its base name.
      get { return DatabaseFolder + DatabaseFolderName + StringTable.GetString(84731); }              
    }

    /// <summary>
    /// Validates the name and folder, creates the folder if needed and opens a new file store; each
    /// failure throws ReportDisabledException with a message.
    /// </summary>
    internal override ISyncSession CreateProvider()
    {
      // A blank or whitespace-only name is rejected before any folder is touched.
      if (databaseName.Trim() == "")
      {
        throw new ReportDisabledException(StringTable.GetString(84705));
      }

      // Names longer than 50 characters are rejected.
      if (databaseName.Length > 50)
      {
        throw new ReportDisabledException(StringTable.GetString(84609));
      }

      if (!AppContext.Instance.SettingsStore.HasLocation(DatabaseFolder))
      {
        throw new ReportDisabledException(StringTable.GetString(84816) + DatabaseFolder);
      }

      if (System.IO.Directory.Exists(DatabaseFolder) == false)
      {
        try
        {
          System.IO.Directory.CreateDirectory(DatabaseFolder);
        }
        catch (System.Exception e)
        {
          throw new ReportDisabledException(StringTable.GetString(84757) + e.Message + StringTable.GetString(85448) + DatabaseFolder);
        }
      }

      // An existing folder is accepted only when it has no subfolders; files already in it do not
      // block creation.
      if(System.IO.Directory.GetDirectories(DatabaseFolder).Length != 0)
      {
        throw new ReportDisabledException(StringTable.GetString(84771) + DatabaseFolder);
      }

      return new FileStore(DatabaseFilePath, FileStore.Mode.CreateNew);
    }

    
    /// <summary>
    /// The blank-name fallback is not reached from CreateProvider, which rejects blank names first.
    /// </summary>
    private string DatabaseFolderName
    {
      get
      {
        if (databaseName.Trim() == "")
        {
          return StringTable.GetString(84906);
        }
        return databaseName;
      }
    }

  }
}
