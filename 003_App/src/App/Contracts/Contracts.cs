/*
 * Declares the shared contracts of App.Contracts: interfaces, a flags enum, a plain enum and one
 * small struct, with no behavior of their own. Several contracts build on each other. INamedEditor
 * and IValueHolder both extend IStateHolder, IFormBuilder extends IFieldFactory and hands out
 * further factories per section, and IRecordWriter combines IDisposable with IStreamAccessor.
 * Every type here has no access modifier, so each is internal to the assembly.
 */
namespace App.Contracts {

    /// <summary>
    /// Members come in two shapes. Queries return an HttpResponseMessage, so status checking and
    /// content reading are left to the caller, and because that type implements IDisposable the
    /// caller should dispose it. Commands return void, so they hand back no response object to
    /// inspect; Archive is the one state-changing member that does return a response.
    /// </summary>
    interface IDocumentClient
    {
        global::System.Net.Http.HttpResponseMessage GetAll();
        void CreateFolder(string name);
        /// <summary>
        /// Every two-Guid member takes the document id first and the child id second; since both
        /// are Guid, swapped arguments still compile.
        /// </summary>
        global::System.Net.Http.HttpResponseMessage GetAttachment(global::System.Guid documentId, global::System.Guid attachmentId);
        global::System.Net.Http.HttpResponseMessage DownloadFile(global::System.Guid documentId, global::System.Guid fileId);
        void UploadFile(global::System.Guid documentId, global::System.Guid fileId, global::System.IO.Stream content);
        global::System.Net.Http.HttpResponseMessage GetSummary();
        global::System.Net.Http.HttpResponseMessage GetIndex();
        void DeleteByName(string name);
        global::System.Net.Http.HttpResponseMessage GetItem(global::System.Guid id);
        global::System.Net.Http.HttpResponseMessage GetChildren(global::System.Guid id);
        void RenameItem(global::System.Guid id, string name);
        global::System.Net.Http.HttpResponseMessage GetDetails(global::System.Guid id);
        global::System.Net.Http.HttpResponseMessage GetPreview(global::System.Guid id);
        void SetDescription(global::System.Guid id, string description);
        global::System.Net.Http.HttpResponseMessage Archive(global::System.Guid id);
        global::System.Net.Http.HttpResponseMessage GetVersion(global::System.Guid documentId, global::System.Guid versionId);
        global::System.Net.Http.HttpResponseMessage GetLink(global::System.Guid documentId, global::System.Guid linkId);
        void SetNote(global::System.Guid documentId, global::System.Guid noteId, string text);
    }

    interface IListEntry
    {
        global::System.Guid Id { get; }
        string Title { get; }
    }

    /// <summary>
    /// Entries is typed as a mutable IList, while lookup of a single record goes through FindRecord
    /// by Guid and yields an Entity rather than an IListEntry.
    /// </summary>
    interface IListSource
    {
        global::System.Collections.Generic.IList<global::App.Contracts.IListEntry> Entries { get; }
        global::App.Contracts.Entity FindRecord(global::System.Guid id);
    }

    interface IActivatable
    {
        bool IsEnabled { get; }
    }

    /// <summary>
    /// Items is read-only through this contract, and each remaining member looks up one piece of
    /// information per Guid; ResolveName also needs the MigrationTable the id belongs to.
    /// </summary>
    interface IRecordSource
    {
        string ResolveName(global::App.Contracts.MigrationTable table, global::System.Guid id);
        global::System.Collections.Generic.IReadOnlyList<global::App.Contracts.DocumentItem> Items { get; }
        bool HasAccess(global::System.Guid id);
        string GetTitle(global::System.Guid id);
        string GetDescription(global::System.Guid id);
    }

    /// <summary>
    /// Mutations are keyed by string names or carry RecordField lists, and Commit is a separate
    /// parameterless member. ReplaceItems takes both the fields to add and the names involved in
    /// one call.
    /// </summary>
    interface IBatchUpdater
    {
        void AddValues(string name, global::System.Collections.Generic.IReadOnlyList<global::App.Contracts.RecordField> fields);
        void SetText(string name, string text);
        void RemoveNames(global::System.Collections.Generic.IReadOnlyList<string> names);
        void RemoveName(string name);
        void AddItems(global::System.Collections.Generic.IReadOnlyList<global::App.Contracts.RecordField> fields);
        void SetNumber(string name, int value);
        void ReplaceItems(global::System.Collections.Generic.IReadOnlyList<global::App.Contracts.RecordField> fields, global::System.Collections.Generic.IReadOnlyList<string> names);
        void IncludeKeys(global::System.Collections.Generic.IReadOnlyList<string> keys);
        void ExcludeKeys(global::System.Collections.Generic.IReadOnlyList<string> keys);
        void SetCount(string name, int count);
        void RemoveItems(global::System.Collections.Generic.IReadOnlyList<global::App.Contracts.RecordField> fields);
        void Reset(string name);
        void Commit();
    }

    interface IFormatter
    {
        string Format(global::App.Contracts.MigrationField field);
    }

    /// <summary>
    /// Caption has only a setter, so code holding an INamedEditor can assign the caption but cannot
    /// read it back through this interface.
    /// </summary>
    interface INamedEditor : IStateHolder
    {
        string Caption { set; }
    }

    interface IValueHolder : IStateHolder
    {
        object Value { get; }
    }

    interface IViewController
    {
        void Refresh();
        void NavigateTo(string target);
    }

    interface IItemHandler
    {
        void SelectField(global::App.Contracts.MigrationRecord record, bool selected);
        void ClearField(global::App.Contracts.MigrationRecord record);
        void ResetField(global::App.Contracts.MigrationRecord record);
    }

    /// <summary>
    /// Revisions are uint, so a negative revision cannot be passed without an explicit cast.
    /// CurrentState exposes the StateTracker alongside the mutators Restore, SetRevision,
    /// SetReadOnly and Invalidate.
    /// </summary>
    interface IStateHolder
    {
        void Restore(global::App.Contracts.UpdateRequest request);
        void SetRevision(uint revision);
        void SetReadOnly(bool readOnly);
        global::App.Contracts.StateTracker CurrentState { get; }
        void Invalidate();
    }

    /// <summary>
    /// Each Create member except CreateSelectField returns an IValueHolder, and CreateSelectField
    /// returns an INamedEditor. Both derive from IStateHolder, so callers can apply SetReadOnly,
    /// SetRevision or Invalidate to any created field uniformly. Initial values are passed as
    /// strings even for date and number fields; only CreateCheckField takes a bool.
    /// </summary>
    interface IFieldFactory
    {
        void DeleteField(string name);
        /// <summary>
        /// Three bool parameters sit side by side (required, readOnly, multiLine), so a positional
        /// call that swaps them still compiles; named arguments avoid that.
        /// </summary>
        global::App.Contracts.IValueHolder CreateTextField(string name, string value, global::App.Contracts.FieldKind kind, bool required, bool readOnly, bool multiLine);
        global::App.Contracts.IValueHolder CreateDateField(string name, string value, bool required, bool readOnly);
        global::App.Contracts.IValueHolder CreateCheckField(string name, bool value);
        global::App.Contracts.IValueHolder CreateNumberField(string name, string value, bool required);
        global::App.Contracts.IValueHolder CreateLinkField(string name, string value, bool required);
        global::App.Contracts.IValueHolder CreateListField(string name, string value, global::System.Collections.Generic.IEnumerable<global::CymeNex.Database.ValueListItem> items, bool required);
        /// <summary>
        /// Besides the item list, this member takes a source string, a filter string and an
        /// allowMultiple flag. Its items are ValueListItem values from the CymeNex.Database
        /// namespace, not a type of this one.
        /// </summary>
        global::App.Contracts.IValueHolder CreateLookupField(string name, string value, global::System.Collections.Generic.IEnumerable<global::CymeNex.Database.ValueListItem> items, bool required, string source, string filter, bool allowMultiple);
        global::App.Contracts.IValueHolder CreateMemoField(string name, string value, bool required);
        void EndFields();
        global::App.Contracts.INamedEditor CreateSelectField(string name, global::App.Contracts.FieldKind kind, bool required, bool readOnly);
    }

    /// <summary>
    /// CreateSection returns a plain IFieldFactory rather than an IFormBuilder, so through that
    /// return type a section can add fields but cannot reach Controller or open nested sections.
    /// </summary>
    interface IFormBuilder : IFieldFactory
    {
        global::App.Contracts.IViewController Controller { get; }
        global::App.Contracts.IFieldFactory CreateSection(string title, bool expanded);
    }

    interface IBinaryPayload
    {
        string FileName { get; }
        bool IsCompressed { get; }
        global::System.IO.BinaryReader OpenReader();
    }

    interface IRecordInfo
    {
        global::System.Guid Key { get; }
        string GetText(global::System.Guid fieldId);
        /// <summary>
        /// This overload adds a uint revision to select a text value; the single-argument overload
        /// carries no revision.
        /// </summary>
        string GetText(global::System.Guid fieldId, uint revision);
        /// <summary>
        /// A null result is representable here, since both date getters return
        /// Nullable&lt;DateTime&gt;.
        /// </summary>
        global::System.Nullable<global::System.DateTime> GetDate(global::System.Guid fieldId);
        global::System.Nullable<global::System.DateTime> GetModifiedDate(global::System.Guid fieldId);
    }

    /// <summary>
    /// Each named value is a distinct power of two, so permissions combine with the bitwise OR
    /// operator and are tested with AND or HasFlag. For example, Read | Write is 1 + 2 = 3, and all
    /// six permissions together make 63. None is 0, so HasFlag(FieldPermissions.None) is true for
    /// every value.
    /// </summary>
    [global::System.Flags]
    enum FieldPermissions
    {
        None = 0,
        Read = 1,
        Write = 2,
        Create = 4,
        Delete = 8,
        Export = 16,
        Print = 32,
    }

    /// <summary>
    /// Values are explicit, and default(FieldKind) is Text because Text is 0.
    /// </summary>
    enum FieldKind
    {
        Text = 0,
        Number = 1,
        Date = 2,
    }

    interface IDisplayable
    {
        bool IsVisible { get; }
        string Label { get; }
    }

    /// <summary>
    /// OpenReader here returns a StreamReader, while IStreamAccessor declares a parameterless
    /// OpenReader returning TextReader. A class implementing both needs explicit interface
    /// implementation for at least one, because the parameter lists match and the return types
    /// differ.
    /// </summary>
    interface IReaderSource
    {
        global::System.IO.StreamReader OpenReader();
        global::App.Contracts.IBinaryPayload GetPayload(global::System.Guid recordId, global::System.Guid fieldId);
    }

    /// <summary>
    /// Because it is IDisposable, an IRecordWriter fits a using block. It also inherits every
    /// IStreamAccessor member, so the same object serves reads and writes. Overloads widen by
    /// scope: record only, record plus field, then record plus scope plus field. All ids are Guid,
    /// so argument order is not checked by the compiler.
    /// </summary>
    interface IRecordWriter : global::System.IDisposable, global::App.Contracts.IStreamAccessor
    {
        string Name { get; }
        string Location { get; }
        void Delete(global::System.Guid recordId);
        void Insert(global::System.Guid recordId);
        void SetText(global::System.Guid recordId, global::App.Contracts.ChangeKind kind, string text);
        void SetFlag(global::System.Guid recordId, global::App.Contracts.ChangeKind kind, bool value);
        void Link(global::System.Guid recordId, global::System.Guid targetId);
        void UpdateText(global::System.Guid recordId, global::System.Guid fieldId, global::App.Contracts.ChangeKind kind, string text);
        void SetValueText(global::System.Guid recordId, global::System.Guid fieldId, global::App.Contracts.ChangeKind kind, string text);
        void UpdateFlag(global::System.Guid recordId, global::System.Guid fieldId, global::App.Contracts.ChangeKind kind, bool value);
        void ReplaceValues(global::System.Guid recordId, global::System.Guid fieldId, global::App.Contracts.ChangeKind kind, global::System.Guid listId, global::System.Collections.Generic.IReadOnlyList<global::App.Contracts.Attachment> values);
        void Unlink(global::System.Guid recordId, global::System.Guid targetId);
        void SetValueFlag(global::System.Guid recordId, global::System.Guid fieldId, global::App.Contracts.ChangeKind kind, bool value);
        void SetScopedText(global::System.Guid recordId, global::System.Guid scopeId, global::System.Guid fieldId, global::App.Contracts.ChangeKind kind, string text);
        void Detach(global::System.Guid recordId, global::System.Guid scopeId, global::System.Guid fieldId);
        void UpdateScopedText(global::System.Guid recordId, global::System.Guid scopeId, global::System.Guid fieldId, global::App.Contracts.ChangeKind kind, string text);
        void SetScopedFlag(global::System.Guid recordId, global::System.Guid scopeId, global::System.Guid fieldId, global::App.Contracts.ChangeKind kind, bool value);
        string Summary { get; }
    }

    /// <summary>
    /// Boolean probes pair with opener methods per target: Exists with OpenRead and ReadText,
    /// HasEntry with the entry reader and writer, IsLinked with the link reader and writer, and
    /// IsLocked with the lock reader and writer. Each opener returns a Stream, TextReader or
    /// TextWriter.
    /// </summary>
    interface IStreamAccessor
    {
        void ImportFrom(global::System.Guid recordId, global::System.Guid fieldId, global::System.IO.BinaryReader reader);
        bool Exists(global::System.Guid recordId, global::System.Guid fieldId);
        global::System.IO.Stream OpenRead(global::System.Guid recordId, global::System.Guid fieldId);
        string ReadText(global::System.Guid recordId, global::System.Guid fieldId);
        bool IsOpen { get; }
        global::System.IO.TextReader OpenTextReader();
        global::System.IO.TextWriter OpenTextWriter();
        bool HasEntry(global::System.Guid recordId);
        global::System.IO.TextReader OpenEntryReader(global::System.Guid recordId);
        global::System.IO.TextWriter OpenEntryWriter(global::System.Guid recordId);
        global::System.Collections.Generic.IReadOnlyList<global::System.Guid> GetLinks(global::System.Guid recordId);
        bool IsLinked(global::System.Guid recordId, global::System.Guid targetId);
        global::System.IO.TextReader OpenLinkReader(global::System.Guid recordId, global::System.Guid targetId);
        global::System.IO.TextWriter OpenLinkWriter(global::System.Guid recordId, global::System.Guid targetId);
        bool IsLocked(global::System.Guid recordId);
        global::System.IO.TextReader OpenLockReader(global::System.Guid recordId);
        global::System.IO.TextWriter OpenLockWriter(global::System.Guid recordId);
        bool AtEnd { get; }
        global::System.IO.TextReader OpenReader();
        global::System.IO.TextWriter OpenWriter();
        global::System.IO.TextWriter OpenLogWriter();
        string EncodingName { get; }
    }

    /// <summary>
    /// GetContext and SetContext read and replace a single ConfigStore, while GetLinkedRecords
    /// returns a read-only list per record Guid.
    /// </summary>
    interface IRepositoryBinder
    {
        global::System.Collections.Generic.IReadOnlyList<global::App.Contracts.ConfigEntry> GetLinkedRecords(global::System.Guid recordId);
        global::App.Contracts.ConfigStore GetContext();
        void SetContext(global::App.Contracts.ConfigStore context);
    }

    /// <summary>
    /// The two CreateWriter overloads are distinguished only by arity: one takes a single path, the
    /// other a folder plus a file name.
    /// </summary>
    interface IFileSystem
    {
        string RootPath { get; }
        string GetFullPath(string path);
        bool FileExists(string path);
        global::System.IO.StreamWriter CreateWriter(string path);
        global::System.IO.StreamReader OpenFileReader(string path);
        global::System.Collections.Generic.IList<string> ListFiles(string path, string pattern, bool recursive);
        global::System.IO.BinaryWriter OpenBinaryWriter(string folder, string fileName);
        global::System.IO.StreamWriter CreateWriter(string folder, string fileName);
        bool FilesEqual(string firstPath, string secondPath);
    }

    interface IArchiveReader
    {
        global::System.Collections.Generic.IList<global::App.Contracts.ArchiveEntry> GetEntries();
        /// <summary>
        /// OpenEntry takes an ArchiveEntry, the element type of the list GetEntries returns.
        /// </summary>
        global::System.IO.Stream OpenEntry(global::App.Contracts.ArchiveEntry entry);
    }

    interface IPackageInfo
    {
        global::System.Collections.Generic.IList<global::App.Contracts.PackageEntry> Entries { get; }
        string Name { get; }
        /// <summary>
        /// HasItem, GetItem and GetItemPath all take the same string name key.
        /// </summary>
        bool HasItem(string name);
        string GetItem(string name);
        string GetItemPath(string name);
    }

    interface ISourceTarget
    {
        string Source { get; }
        string Target { get; }
    }

    /// <summary>
    /// GridCell is a mutable value type with public fields, so assignment copies it. Changing a
    /// copy leaves the original untouched, and for a List&lt;GridCell&gt; an assignment like
    /// list[i].Row = 1 does not compile. The default value is Row 0, Column 0.
    /// </summary>
    struct GridCell
    {
        public int Row;
        public int Column;
    }
}
