using System;

namespace Support
{
    internal interface IViewGroupController
    {
        /// <summary>
        /// The save action is handed in by the caller rather than owned by the controller.
        /// </summary>
        void EnableSave(Action saveFunction);
        void Load();
        /// <summary>
        /// Carries the parent's selected row id along with the group field and the value chosen in
        /// it.
        /// </summary>
        void ParentSelectionChanged(Guid viewGroupFieldId, string viewGroupSelectedValue, Guid selectedParentRowId);
        void GridFormatChanged();
    }

    internal interface IModifiable
    {
        /// <summary>
        /// The setter is public, so callers can clear the flag after saving; implementations raise
        /// ModifiedChanged when it changes.
        /// </summary>
        bool IsModified { get; set; }
        event EventHandler ModifiedChanged;
    }

    internal interface ILogWriter
    {
        void WriteTitle(string message);
        void WriteSubtitle(string message);
        /// <summary>
        /// Takes a numeric level, alongside the fixed-level methods such as WriteTitle and
        /// WriteError.
        /// </summary>
        void WriteHeading(int level, string message);
        void WriteError(string message);
        void WriteDebug(string message);
        /// <summary>
        /// indent is a flag for the section text.
        /// </summary>
        void WriteLink(string heading, string text, bool indent);
        void WriteLines(System.Collections.Generic.IEnumerable<string> lines);
        void Flush();
        void WriteList(System.Collections.Generic.IEnumerable<string> items);
        void ClearLog();
        void CloseLog();
    }

    /// <summary>
    /// Each flag is read-only; these settings are read rather than changed through this interface.
    /// </summary>
    public interface ISynchroniseSettings
    {
        /// <summary>Determines whether the database settings are downloaded (where applicable) when the application is loaded.</summary>
        bool SynchroniseDatabaseSettings { get; }
        /// <summary>Determines whether the table settings are downloaded (where applicable) for tables with forms and/or views when the application is loaded.</summary>
        bool SynchroniseTableSettings { get; }
        bool SynchroniseForms { get; }
        bool SynchroniseViews { get; }
    }

    public interface IExportSource : IFileSource
    {
        string ExportName { get; }
        bool IsExportable { get; }
        /// <summary>
        /// The same IntMatcher is passed to CreateExport, so options and export see the same
        /// matching rule.
        /// </summary>
        void SetExportOptions(DelegateHolder.IntMatcher matcher);
        /// <summary>
        /// Takes the caller's edit permission along with the matcher when building the export
        /// context.
        /// </summary>
        DatabaseContext CreateExport(IEditPermission permission, DelegateHolder.IntMatcher matcher);
    }

    public interface IEditPermission
    {
        bool CanEdit { get; }
    }

    /// <summary>
    /// Holds the callback type that long-running reads and synchronisation steps call with their
    /// progress in percent; a true result asks the caller to cancel.
    /// </summary>
    public static class DelegateHolder
    {
        public delegate bool IntMatcher(int percent);
    }

    internal interface IServerRestClient
    {
        /// <summary>
        /// Calls returning an HttpResponseMessage hand the raw response to the caller, who reads
        /// the status code and content and disposes the message.
        /// </summary>
        System.Net.Http.HttpResponseMessage GetAll();
        void SetServerName(string serverName);
        System.Net.Http.HttpResponseMessage GetRecord(Guid tableId, Guid rowId);
        System.Net.Http.HttpResponseMessage DownloadFile(Guid tableId, Guid rowId);
        /// <summary>
        /// Unlike the read and download calls, upload, create, rename and save return nothing, so
        /// their callers never see an HttpResponseMessage from them.
        /// </summary>
        void UploadFile(Guid tableId, Guid rowId, System.IO.Stream content);
        System.Net.Http.HttpResponseMessage GetDatabases();
        System.Net.Http.HttpResponseMessage GetSettings();
        void CreateDatabase(string name);
        System.Net.Http.HttpResponseMessage GetTable(Guid tableId);
        System.Net.Http.HttpResponseMessage GetItem(Guid tableId);
        void RenameTable(Guid tableId, string name);
        System.Net.Http.HttpResponseMessage IsLocked(Guid tableId);
        System.Net.Http.HttpResponseMessage GetField(Guid fieldId);
        void RenameField(Guid fieldId, string name);
        System.Net.Http.HttpResponseMessage GetRows(Guid tableId);
        System.Net.Http.HttpResponseMessage GetChildRows(Guid tableId, Guid parentRowId);
        System.Net.Http.HttpResponseMessage GetRelatedRows(Guid tableId, Guid rowId);
        void SaveLinkedData(Guid tableId, Guid rowId, string content);
    }

    internal interface IServerDatabaseRegistry
    {
        /// <summary>Returns all server databases that the user has access to. This might also fetch the server database list from the server.</summary>
        System.Collections.Generic.IList<CymeNex.Sync.Web.Server.IServerDatabase> Databases { get; }
        /// <summary>
        /// Looks up one server database by its id.
        /// </summary>
        App.Catalog.DatabaseCache GetDatabase(System.Guid databaseId);
    }

    internal interface IImportHelper
    {
        string GetImportValue(CymeNex.Database.Table table, Guid fieldId);
        System.Collections.Generic.IReadOnlyList<CymeNex.Import.ImportHelpImportFieldListItem> ImportFields { get; }
        bool HasImportMapping(Guid fieldId);
        string GetImportFieldName(Guid fieldId);
        string GetImportFieldType(Guid fieldId);
    }

    internal interface IViewDesigner
    {
        void BeginReport(string name, System.Collections.Generic.IReadOnlyList<CymeNex.Design.View.ViewColumn> columns);
        void RenameView(string oldName, string newName);
        void HideColumns(System.Collections.Generic.IReadOnlyList<string> columnNames);
        void WriteNote(string name);
        void ReorderColumns(System.Collections.Generic.IReadOnlyList<CymeNex.Design.View.ViewColumn> columns);
        void WriteGroupHeader(string columnName, int width);
        void SetColumnFilters(System.Collections.Generic.IReadOnlyList<CymeNex.Design.View.ViewColumn> columns, System.Collections.Generic.IReadOnlyList<string> filters);
        void ShowColumns(System.Collections.Generic.IReadOnlyList<string> columnNames);
        void SetGroupBy(System.Collections.Generic.IReadOnlyList<string> columnNames);
        /// <summary>
        /// Page size is set per named view.
        /// </summary>
        void SetPageSize(string viewName, int pageSize);
        void SetDefaultColumns(System.Collections.Generic.IReadOnlyList<CymeNex.Design.View.ViewColumn> columns);
        void SetTitle(string title);
        void Refresh();
    }

    public interface IFieldCaptionProvider
    {
        string GetFieldCaption(CymeNex.Database.Field field);
    }

    public interface ITextControl : IDataEntryControl
    {
        /// <summary>When set to a non-null/empty value the control button renders the value instead of an icon.</summary>
        string Text { set; }
    }

    public interface ILogButtonHost
    {
        void HideLogButton();
        /// <summary>
        /// Showing the button takes the log text that goes with it, while hiding it takes nothing.
        /// </summary>
        void ShowLogButton(string logText);
    }

    public interface IRowEditor
    {
        /// <summary>Add the specified record to the local and (optionally) remote database.</summary>
        void Add(CymeNex.Database.Row row, bool sentDirectlyFromForm);
        /// <summary>Edit the specified record in the local and any applicable remote database.</summary>
        void Edit(CymeNex.Database.Row row);
        /// <summary>Remove the specified record from the local and any applicable remote database.</summary>
        void Remove(CymeNex.Database.Row row);
    }

    public interface IDataEntryControl
    {
        void BindField(CymeNex.DataEntry.DataEntryField_BASE f);
        /// <summary>
        /// The size is unsigned, so negative sizes cannot be passed.
        /// </summary>
        void SetSize(uint size);
        /// <summary>
        /// The parameter is named highlighted although the method sets preview mode.
        /// </summary>
        void SetPreviewMode(bool highlighted);
        /// <summary>
        /// Exposes the control's AvailabilityNode.
        /// </summary>
        AvailabilityNode ControlAvailability { get; }
        void SetFocus();
    }

    public interface IGroupEntryContainer : CymeNex.DataEntry.IControlContainer
    {
        /// <summary>
        /// The host used to show or hide the form's error log button.
        /// </summary>
        ILogButtonHost FormErrorDisplay { get; }
        /// <summary>
        /// Creates a nested container for a named group; highlight marks that group when it is
        /// shown.
        /// </summary>
        CymeNex.DataEntry.IControlContainer CreateGroupControl(string name, bool highlight);
    }

    public interface IBinaryDataSource
    {
        string FileName { get; }
        bool Exists { get; }
        System.IO.BinaryReader OpenReader();
    }

    internal interface IValueHistory
    {
        Guid Id { get; }
        string GetStoredValueLatest(Guid fieldId);
        /// <summary>
        /// The overload with callDepth takes an unsigned depth, so the depth can never be negative.
        /// </summary>
        string GetStoredValueLatest(Guid fieldId, uint callDepth);
        /// <summary>
        /// Both update times are nullable; null means no update time is recorded for that field.
        /// </summary>
        DateTime? GetEarliestValueUpdate(Guid fieldId);
        DateTime? GetLatestValueUpdate(Guid fieldId);
    }

    /// <summary>
    /// Each member is a distinct bit, so values combine with bitwise OR; for example Read | Write |
    /// Delete is 1 + 2 + 8 = 11, and a check such as (flags &amp; Write) != 0 tests one right
    /// regardless of the others.
    /// </summary>
    [Flags] internal enum AccessFlags
    {
        /// <summary>
        /// None is zero, so it holds no bits; testing (flags &amp; None) != 0 is never true, and
        /// HasFlag(None) is always true.
        /// </summary>
        None = 0,
        Read = 1 << 0,
        Write = 1 << 1,
        Create = 1 << 2,
        Delete = 1 << 3,
        Export = 1 << 4,
        /// <summary>
        /// Import is bit 5 (value 32); the next added right would take 1 &lt;&lt; 6 (64) so that it
        /// never overlaps an existing bit.
        /// </summary>
        Import = 1 << 5,
        // The kind of value a field definition holds (FieldDefinition.ValueAlignment); names that
        // callers use for the same kind share one bit, while dates and date-times are two kinds.
        // Text fields hold no kind bit.
        Text = None,
        Boolean = 1 << 6, CheckBox = Boolean, YesNo = Boolean,
        Integer = 1 << 7, Right = Integer,
        Float = 1 << 8, FloatA = Float, Number = Float,
        Currency = 1 << 9, CurrencyA = Currency,
        Date = 1 << 10, DateTime = 1 << 11
    }

    internal interface IActivatableItem
    {
        bool IsActive { get; }
        string DisplayName { get; }
    }

    public interface IFileSource
    {
        System.IO.StreamReader OpenTextReader();
        IBinaryDataSource GetBinaryData(Guid tableId, Guid rowId);
    }

    /// <summary>
    /// A sync session is disposable and also exposes storage access, so callers wrap it in a using
    /// block to release whatever it holds once the writes end.
    /// </summary>
    internal interface ISyncSession : System.IDisposable, IStorageAccess
    {
        string Description { get; }
        string Name { get; }
        void WriteDatabaseId(Guid databaseId);
        void WriteDatabaseRemoval(Guid databaseId);
        /// <summary>
        /// Value writes carry an UpdateStamp while removal writes carry none, so only changes to
        /// values are stamped.
        /// </summary>
        void WriteFieldTextValue(Guid fieldId, UpdateStamp stamp, string value);
        void WriteFieldFlagValue(Guid fieldId, UpdateStamp stamp, bool value);
        void WriteFieldAddition(Guid tableId, Guid fieldId);
        void WriteRowTextValue(Guid tableId, Guid rowId, UpdateStamp stamp, string value);
        void WriteRowTextUpdate(Guid tableId, Guid rowId, UpdateStamp stamp, string value);
        void WriteRowFlagUpdate(Guid tableId, Guid rowId, UpdateStamp stamp, bool value);
        /// <summary>
        /// Writes several field values for one record under a single stamp; values holds IdPair
        /// entries rather than plain strings.
        /// </summary>
        void WriteRecordFieldsUpdate(Guid tableId, Guid rowId, UpdateStamp stamp, Guid fieldId, System.Collections.Generic.IReadOnlyList<IdPair> values);
        void WriteTableRemoval(Guid databaseId, Guid tableId);
        void WriteRowFlagSet(Guid tableId, Guid rowId, UpdateStamp stamp, bool value);
        void WriteAttachmentTextSet(Guid tableId, Guid rowId, Guid attachmentId, UpdateStamp stamp, string value);
        void WriteAttachmentAddition(Guid tableId, Guid rowId, Guid attachmentId);
        void WriteAttachmentTextUpdate(Guid tableId, Guid rowId, Guid attachmentId, UpdateStamp stamp, string value);
        void WriteAttachmentFlagUpdate(Guid tableId, Guid rowId, Guid attachmentId, UpdateStamp stamp, bool value);
        string OutputText { get; }
    }

    internal interface IStorageAccess
    {
        void ImportData(Guid tableId, Guid rowId, System.IO.BinaryReader reader);
        bool AttachmentExists(Guid tableId, Guid rowId);
        System.IO.Stream OpenStream(Guid tableId, Guid rowId);
        string ReadText(Guid tableId, Guid rowId);
        bool HasSettings { get; }
        System.IO.TextReader OpenInputReader();
        System.IO.TextWriter OpenOutputWriter();
        bool Exists(Guid id);
        System.IO.TextReader OpenItemReader(Guid id);
        System.IO.TextWriter OpenItemWriter(Guid id);
        /// <summary>
        /// Lists the ids held under a parent id; the result is read-only.
        /// </summary>
        System.Collections.Generic.IReadOnlyList<Guid> ListIds(Guid parentId);
        bool IsLinked(Guid id, Guid linkedId);
        System.IO.TextReader OpenLinkedReader(Guid id, Guid linkedId);
        System.IO.TextWriter OpenLinkedWriter(Guid id, Guid linkedId);
        bool IsLocked(Guid id);
        System.IO.TextReader OpenLockedReader(Guid id);
        System.IO.TextWriter OpenLockedWriter(Guid id);
        bool HasLog { get; }
        System.IO.TextReader OpenDefaultReader();
        System.IO.TextWriter OpenDefaultWriter();
        System.IO.TextWriter OpenLogWriter();
        string OutputFilePath { get; }
    }

    public interface IIdentifierProvider
    {
        System.Collections.Generic.IReadOnlyList<CymeNex.Database.IdentifierListItem> GetIdentifiers(Guid tableId);
        ViewSettings GetSyncContext();
        void SetSyncContext(ViewSettings context);
    }

    internal interface IFileSystem
    {
        string RootDirectory { get; }
        string ResolvePath(string path);
        bool FileExists(string path);
        System.IO.StreamWriter CreateTextWriter(string path);
        System.IO.StreamReader OpenRead(string path);
        System.Collections.Generic.IList<string> ListFiles(string directory, string pattern, bool recursive);
        /// <summary>
        /// The binary and text writer overloads take the directory and file name as separate
        /// arguments.
        /// </summary>
        System.IO.BinaryWriter CreateBinaryWriter(string directory, string fileName);
        System.IO.StreamWriter CreateTextWriter(string directory, string fileName);
        /// <summary>
        /// Try form: it returns whether the copy happened.
        /// </summary>
        bool TryCopyFile(string sourcePath, string destinationPath);
    }

    internal interface IDocumentStore
    {
        System.Collections.Generic.IList<DatabaseFileInfo> ListDocuments();
        System.IO.Stream OpenDocument(DatabaseFileInfo document);
    }

    internal interface IDocumentLocations
    {
        /// <summary>All the known locations for application data.</summary>
        System.Collections.Generic.IList<CymeNex.ApplicationData.DocumentStorageLocation> Locations { get; }
        string DefaultLocation { get; }
        bool HasLocation(string key);
        string GetLocationPath(string key);
        string GetLocationName(string key);
    }

    internal interface IPathConfiguration
    {
        string OperatingSystemDescription { get; }
        string OperatingSystemDetails { get; }
    }

    /// <summary>
    /// One symbol's code: its canonical code and its length in bits. A value type: copying a
    /// HuffmanCode copies both fields, so a change made to a copy leaves the original unchanged.
    /// </summary>
    internal struct HuffmanCode
    {
        public int Code;
        public int Length;
    }
}
