/*
 * Declares contracts for remote calls, document and lookup access, keyed record storage, query
 * building and view binding, plus a grid position struct, an access flag set and a sort order
 * enum. Nothing here carries behavior: each interface only fixes signatures that implementing and
 * calling code must match. Several types build on one another. Editable and readable nodes both
 * extend the bindable view, the query builder returns those nodes, and the query session extends
 * the builder itself.
 */
namespace App.Catalog
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Calls come in two shapes. Queries return the raw HttpResponseMessage, which leaves status
    /// checks and body reading to the caller. Commands such as sending a notice, uploading,
    /// renaming or tagging return nothing.
    /// </summary>
    internal interface IRemoteApi
    {
        System.Net.Http.HttpResponseMessage GetServerInfo();
        void SendNotice(string message);
        System.Net.Http.HttpResponseMessage GetLinkedItem(System.Guid sourceId, System.Guid targetId);
        System.Net.Http.HttpResponseMessage FetchRelation(System.Guid sourceId, System.Guid targetId);
        void UploadAttachment(System.Guid documentId, System.Guid attachmentId, System.IO.Stream content);
        System.Net.Http.HttpResponseMessage ListProjects();
        System.Net.Http.HttpResponseMessage GetCurrentUser();
        void RemoveSession(string sessionId);
        System.Net.Http.HttpResponseMessage GetDocument(System.Guid documentId);
        System.Net.Http.HttpResponseMessage GetDocumentDetails(System.Guid documentId);
        void RenameDocument(System.Guid documentId, string name);
        System.Net.Http.HttpResponseMessage GetFolder(System.Guid folderId);
        System.Net.Http.HttpResponseMessage GetFolderContents(System.Guid folderId);
        void SetFolderName(System.Guid folderId, string name);
        System.Net.Http.HttpResponseMessage GetItemDetails(System.Guid itemId);
        /// <summary>
        /// Unlike the other mutating calls, move and copy return the response, so the caller
        /// receives the outcome of the operation.
        /// </summary>
        System.Net.Http.HttpResponseMessage MoveItem(System.Guid itemId, System.Guid targetId);
        System.Net.Http.HttpResponseMessage CopyItem(System.Guid itemId, System.Guid targetId);
        void AddTag(System.Guid itemId, System.Guid tagId, string value);
    }
    
    /// <summary>
    /// A document is identified here only by a Guid and a display name, and both are read-only.
    /// </summary>
    internal interface IDocumentRef
    {
        System.Guid Id { get; }
        string Name { get; }
    }
    
    /// <summary>
    /// Entries is a mutable IList of references. FindEntry looks up by Guid but returns a
    /// DatabaseCache rather than an IDocumentRef.
    /// </summary>
    internal interface IDocumentIndex
    {
        System.Collections.Generic.IList<IDocumentRef> Entries { get; }
        DatabaseCache FindEntry(System.Guid id);
    }
    
    internal interface IActivatable
    {
        bool IsAvailable { get; }
    }

    /// <summary>
    /// ResolveName takes a whole Record plus a field id, while HasValue, GetLabel and GetCode each
    /// take a single id. Lookups is read-only to callers.
    /// </summary>
    internal interface ILookupService
    {
        string ResolveName(Record record, System.Guid fieldId);
        System.Collections.Generic.IReadOnlyList<FieldDescriptor> Lookups { get; }
        bool HasValue(System.Guid id);
        string GetLabel(System.Guid id);
        string GetCode(System.Guid id);
    }

    /// <summary>
    /// Single entries are addressed by string key, and group operations take read-only key lists.
    /// Flush is the only member without parameters.
    /// </summary>
    internal interface IRecordStore
    {
        void SaveBatch(string key, System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries);
        void RenameEntry(string oldKey, string newKey);
        void ArchiveKeys(System.Collections.Generic.IReadOnlyList<string> keys);
        void RemoveEntry(string key);
        void AppendRecords(System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries);
        void SetPriority(string key, int value);
        /// <summary>
        /// Entries and keys arrive as two separate lists, and the signature does not tie their
        /// lengths together.
        /// </summary>
        void UpdateRecords(System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries, System.Collections.Generic.IReadOnlyList<string> keys);
        void DeleteKeys(System.Collections.Generic.IReadOnlyList<string> keys);
        void RestoreKeys(System.Collections.Generic.IReadOnlyList<string> keys);
        void SetLimit(string key, int limit);
        void ReplaceRecords(System.Collections.Generic.IReadOnlyList<ViewFilterEntry> entries);
        void PurgeKey(string key);
        void Flush();
    }

    /// <summary>
    /// This is a mutable value type with public fields, so assigning it copies both numbers.
    /// Changing a copy leaves the original unchanged.
    /// </summary>
    internal struct GridPosition
    {
        public int Row;
        public int Column;
    }
    
    /// <summary>
    /// Each member is a distinct bit, so permissions combine with bitwise OR. For example, Read |
    /// Write | Delete is 0x1 + 0x2 + 0x8 = 0xB. None (0) means no bit is set.
    /// </summary>
    [Flags]
    internal enum AccessFlags
    {
        None = 0,
        Read = 0x1,
        Write = 0x2,
        Create = 0x4,
        Delete = 0x8,
        Share = 0x10,
        /// <summary>
        /// Admin is its own bit and does not include Read, Write or the other flags.
        /// </summary>
        Admin = 0x20,
    }
    
    internal interface IQueryFormatter
    {
        string FormatQuery(FieldRecord record);
    }
    
    /// <summary>
    /// Adds a write-only Caption to the bindable view. With no getter, the caption cannot be read
    /// back through this interface.
    /// </summary>
    internal interface IEditableNode : IBindableView
    {
        string Caption { set; }
    }
    
    /// <summary>
    /// Value is typed as object, so callers must cast it to use it as anything more specific.
    /// </summary>
    internal interface IReadableNode : IBindableView
    {
        object Value { get; }
    }
    
    /// <summary>
    /// Default is the first member, so it is the value 0 that an unassigned field of this enum
    /// holds.
    /// </summary>
    internal enum SortDirection
    {
        Default,
        Ascending,
        Descending,
    }
    
    internal interface ISelectionState
    {
        void Reset();
        void SelectItem(string item);
    }
    
    internal interface IVisibilityControl
    {
        void SetVisible(RecordEntry entry, bool visible);
        void Hide(RecordEntry entry);
        void Show(RecordEntry entry);
    }
    
    /// <summary>
    /// SetIndex takes a uint, so a negative position cannot be passed. Content exposes the current
    /// StyleState.
    /// </summary>
    internal interface IBindableView
    {
        void Bind(FieldBase field);
        void SetIndex(uint index);
        void SetEnabled(bool enabled);
        StyleState Content { get; }
        void Refresh();
    }
    
    /// <summary>
    /// Every node method returns an IReadableNode except Create, which returns an IEditableNode
    /// whose caption can be set afterwards.
    /// </summary>
    internal interface IQueryBuilder
    {
        void Open(string name);
        IReadableNode Query(string name, string caption, SortDirection direction, bool isRequired, bool isReadOnly, bool isVisible);
        IReadableNode Filter(string name, string caption, bool isRequired, bool isReadOnly);
        IReadableNode Select(string name, bool isRequired);
        IReadableNode Search(string name, string caption, bool isRequired);
        IReadableNode Lookup(string name, string caption, bool isRequired);
        IReadableNode Match(string name, string caption, System.Collections.Generic.IEnumerable<CymeNex.Database.ValueListItem> items, bool isRequired);
        /// <summary>
        /// Adds a second name and caption and an allowOther switch to the value list items that
        /// Match takes.
        /// </summary>
        IReadableNode MatchExtended(string name, string caption, System.Collections.Generic.IEnumerable<CymeNex.Database.ValueListItem> items, bool isRequired, string otherName, string otherCaption, bool allowOther);
        IReadableNode Compare(string name, string caption, bool isRequired);
        void Close();
        IEditableNode Create(string name, SortDirection direction, bool isRequired, bool isReadOnly);
    }

    /// <summary>
    /// A session is itself a builder, and it also hands out further builders through BuildQuery
    /// alongside its selection state.
    /// </summary>
    internal interface IQuerySession : IQueryBuilder
    {
        ISelectionState Session { get; }
        IQueryBuilder BuildQuery(string name, bool isRequired);
    }
    
    /// <summary>
    /// OpenReader returns a BinaryReader, which is IDisposable. IsCompressed is reported separately
    /// from the reader.
    /// </summary>
    internal interface IBinaryEntry
    {
        string FileName { get; }
        bool IsCompressed { get; }
        System.IO.BinaryReader OpenReader();
    }
    
    /// <summary>
    /// GetCreated and GetModified return nullable DateTime, so callers must handle null. GetTextAt
    /// selects a value by an unsigned index.
    /// </summary>
    internal interface IRecordMeta
    {
        System.Guid Id { get; }
        string GetText(System.Guid fieldId);
        string GetTextAt(System.Guid fieldId, uint index);
        System.Nullable<DateTime> GetCreated(System.Guid fieldId);
        System.Nullable<DateTime> GetModified(System.Guid fieldId);
    }
}
