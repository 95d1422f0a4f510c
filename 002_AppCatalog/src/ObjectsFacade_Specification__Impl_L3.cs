/*
 * Declares contracts for repository sessions, storage access, batch sources, file and package
 * access, and archive reading. The repository session extends both IDisposable and the storage
 * access interface. One object can therefore write database, field, view, item and nested updates
 * and also read or write stored records, links, locks and blobs. Most data is handed out as
 * TextReader, TextWriter, StreamReader, BinaryReader or Stream objects, all of which are
 * disposable.
 */
namespace App.Catalog
{
    internal interface INamedToggle
    {
        bool IsHidden { get; }
        string Label { get; }
    }

    /// <summary>
    /// Because the session extends IDisposable, it can be used in a using statement. Its write
    /// calls share one order: database id first, then parent and item ids where needed, then an
    /// UpdateKey and a value. Flag variants take a bool and the others take a string.
    /// </summary>
    internal interface IRepositorySession : System.IDisposable, IStorageAccess
    {
        string Owner { get; }
        string Path { get; }
        void WriteDatabaseSelect(System.Guid databaseId);
        void WriteDatabaseRemove(System.Guid databaseId);
        void WriteFieldSet(System.Guid fieldId, UpdateKey key, string value);
        void WriteFieldSetFlag(System.Guid fieldId, UpdateKey key, bool value);
        void WriteViewRemove(System.Guid databaseId, System.Guid viewId);
        void WriteViewSet(System.Guid databaseId, System.Guid viewId, UpdateKey key, string value);
        void WriteItemSet(System.Guid databaseId, System.Guid itemId, UpdateKey key, string value);
        void WriteItemSetFlag(System.Guid databaseId, System.Guid itemId, UpdateKey key, bool value);
        /// <summary>
        /// Takes a relation id plus a read-only list of GuidPair values rather than one value.
        /// </summary>
        void WriteRelation(System.Guid databaseId, System.Guid itemId, UpdateKey key, System.Guid relationId, System.Collections.Generic.IReadOnlyList<GuidPair> pairs);
        void WriteItemRemove(System.Guid databaseId, System.Guid itemId);
        /// <summary>
        /// Has the same parameters as WriteItemSetFlag.
        /// </summary>
        void WriteItemSetFlagAt(System.Guid databaseId, System.Guid itemId, UpdateKey key, bool value);
        void WriteNestedSet(System.Guid databaseId, System.Guid parentId, System.Guid itemId, UpdateKey key, string value);
        void WriteNestedRemove(System.Guid databaseId, System.Guid parentId, System.Guid itemId);
        void WriteNestedSetAt(System.Guid databaseId, System.Guid parentId, System.Guid itemId, UpdateKey key, string value);
        void WriteNestedSetFlag(System.Guid databaseId, System.Guid parentId, System.Guid itemId, UpdateKey key, bool value);
        string Description { get; }
    }

    /// <summary>
    /// Storage is addressed by record id, with a second Guid for blobs, fields or links. Records,
    /// links and locks each pair a bool check with reader and writer openers.
    /// </summary>
    internal interface IStorageAccess
    {
        /// <summary>
        /// Import reads from a BinaryReader, the type IBinaryEntry.OpenReader returns. OpenBlob, by
        /// contrast, hands back a plain Stream.
        /// </summary>
        void ImportStream(System.Guid recordId, System.Guid blobId, System.IO.BinaryReader reader);
        bool Exists(System.Guid recordId, System.Guid blobId);
        System.IO.Stream OpenBlob(System.Guid recordId, System.Guid blobId);
        string ReadText(System.Guid recordId, System.Guid fieldId);
        bool IsOpen { get; }
        System.IO.TextReader OpenReader();
        System.IO.TextWriter OpenWriter();
        bool HasRecord(System.Guid recordId);
        System.IO.TextReader OpenRecordReader(System.Guid recordId);
        System.IO.TextWriter OpenRecordWriter(System.Guid recordId);
        System.Collections.Generic.IReadOnlyList<System.Guid> GetLinks(System.Guid recordId);
        bool IsLinked(System.Guid recordId, System.Guid linkId);
        System.IO.TextReader OpenLinkReader(System.Guid recordId, System.Guid linkId);
        System.IO.TextWriter OpenLinkWriter(System.Guid recordId, System.Guid linkId);
        bool IsLocked(System.Guid recordId);
        System.IO.TextReader OpenLockReader(System.Guid recordId);
        System.IO.TextWriter OpenLockWriter(System.Guid recordId);
        bool IsDirty { get; }
        System.IO.TextReader OpenDefaultReader();
        System.IO.TextWriter OpenDefaultWriter();
        /// <summary>
        /// Log output has only a writer, with no matching reader.
        /// </summary>
        System.IO.TextWriter OpenLogWriter();
        string Location { get; }
    }

    /// <summary>
    /// GetCursor and SetCursor exchange an OptionSet, so a caller can take the cursor and later put
    /// it back.
    /// </summary>
    internal interface IBatchSource
    {
        System.Collections.Generic.IReadOnlyList<IdentifiedName> GetBatches(System.Guid databaseId);
        OptionSet GetCursor();
        void SetCursor(OptionSet cursor);
    }

    /// <summary>
    /// GetEntry takes the same record and blob id pair used by IStorageAccess and returns an
    /// IBinaryEntry.
    /// </summary>
    internal interface IFileProvider
    {
        System.IO.StreamReader OpenDefault();
        IBinaryEntry GetEntry(System.Guid recordId, System.Guid blobId);
    }

    /// <summary>
    /// CreateWriter takes one path, while CreateBinaryWriter and AppendWriter take the directory
    /// and file name separately. CopyFile reports its result as a bool.
    /// </summary>
    internal interface IFileSystem
    {
        string GetFullPath(string path);
        bool FileExists(string path);
        string Root { get; }
        System.IO.StreamWriter CreateWriter(string path);
        System.IO.StreamReader CreateReader(string path);
        System.Collections.Generic.IList<string> ListFiles(string directory, string pattern, bool recursive);
        System.IO.BinaryWriter CreateBinaryWriter(string directory, string fileName);
        System.IO.StreamWriter AppendWriter(string directory, string fileName);
        bool CopyFile(string sourcePath, string targetPath);
    }

    /// <summary>
    /// Contains, Resolve and GetRelativePath each take a path string. Entries exposes
    /// FolderLocation values as a mutable IList.
    /// </summary>
    internal interface IPackageIndex
    {
        bool Contains(string path);
        string Resolve(string path);
        System.Collections.Generic.IList<FolderLocation> Entries { get; }
        string Location { get; }
        string GetRelativePath(string path);
    }

    /// <summary>
    /// Files are listed as FileReference values, and each is opened by passing that reference back
    /// to OpenFile.
    /// </summary>
    internal interface IArchiveSource
    {
        System.Collections.Generic.IList<FileReference> GetFiles();
        System.IO.Stream OpenFile(FileReference file);
    }

    internal interface IDisplayInfo
    {
        string DisplayName { get; }
        string Description { get; }
    }
}
