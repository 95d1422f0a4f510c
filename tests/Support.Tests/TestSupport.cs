using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using App.Catalog;
using CymeNex.Database;
using CymeNex.Database.FieldDefinitions;
using Xunit;

namespace Support.Tests
{
    /// <summary>
    /// Small helpers the test files share.
    /// </summary>
    static class TestSupport
    {
        /// <summary>
        /// The token a hidden string-table id stands for.
        /// </summary>
        internal static string T(int id) { return StringTable.GetString(id); }

        internal static T InCulture<T>(Func<T> f)
        {
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try { return f(); } finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        internal static int FreeTcpPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static int FreeUdpPort()
        {
            using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                return ((IPEndPoint)u.Client.LocalEndPoint).Port;
            }
        }

        internal static void DeleteFolder(string folder)
        {
            if (!Directory.Exists(folder))
                return;
            foreach (string f in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                File.SetAttributes(f, FileAttributes.Normal);
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// A folder of its own under the temp folder, deleted with everything in it when disposed.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        public readonly string FolderPath = Path.Combine(Path.GetTempPath(), "kb-tests-" + Guid.NewGuid().ToString("N"));

        public TempFolder() { Directory.CreateDirectory(FolderPath); }

        public string File(string name) { return Path.Combine(FolderPath, name); }

        public void Dispose() { TestSupport.DeleteFolder(FolderPath); }
    }

    /// <summary>
    /// The application's folders, options and licences are process-wide; the tests of this
    /// collection move the folders to a folder of their own and run one at a time.
    /// </summary>
    [CollectionDefinition("Application folders", DisableParallelization = true)]
    public class ApplicationFoldersCollection { }

    /// <summary>
    /// Resets the process-wide application state and moves the application's folders to a base
    /// path of its own; when disposed, deletes those folders and resets the state again.
    /// </summary>
    public class ApplicationFolders : IDisposable
    {
        readonly string basePath = "kb-test-" + Guid.NewGuid().ToString("N");
        readonly List<string> folders = new List<string>();

        public ApplicationFolders()
        {
            Reset();
            AppContext.Instance.SetBasePath(basePath);
            NoteFolders();
        }

        void NoteFolders()
        {
            // Only this test's folders, also after the base path was moved (or the state reset).
            if (AppContext.instance == null || !AppContext.Instance.BasePath.Contains(basePath))
                return;
            folders.Add(AppContext.Instance.LogStorage.RootDirectory);
            folders.Add(AppContext.Instance.SettingsStore.DefaultLocation);
        }

        static void Reset()
        {
            AppContext.instance = null;
            ApplicationOptions.ResetInstance();
            MobileOptions.ResetInstance();
            LicenseManager.ResetInstance();
            App.Contracts.LicenseValidator.ResetInstance();
            typeof(TempFolderState).GetField("currentDirectorySet", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        public void Dispose()
        {
            NoteFolders();
            foreach (string folder in folders)
                TestSupport.DeleteFolder(folder);
            Reset();
        }
    }

    /// <summary>
    /// Builds tables, fields and rows the way the command applier does when a database file is
    /// read: in memory, with no store attached (a store attached first would log every change,
    /// and each command line stops on the file culture, string 3052).
    /// </summary>
    static class InMemory
    {
        internal static Table NewTable(DatabaseContext db, string name)
        {
            Table table = db.GetOrAddTable(Guid.NewGuid());
            table.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
            return table;
        }

        internal static Field NewField(Table table, FieldDefinition definition, string name)
        {
            Field field = table.GetOrAddField(Guid.NewGuid());
            field.ApplyFieldDefinitionUpdate(Guid.NewGuid(), DateTime.UtcNow, definition);
            field.ApplyNameUpdate(Guid.NewGuid(), DateTime.UtcNow, name);
            return field;
        }

        internal static Row NewRow(Table table, params (Field field, string stored)[] values)
        {
            Row row = table.GetOrAddRow(Guid.NewGuid());
            foreach (var v in values) { row.ApplyValueUpdate(v.field, Guid.NewGuid(), DateTime.UtcNow, v.stored); }
            return row;
        }
    }

    /// <summary>
    /// An in-memory session for the per-table storage: item, linked, locked, settings and
    /// sync-location documents are kept as strings; command-log writes are dropped. It lets the
    /// storage classes run past the file store, whose paths need the hidden GUID format (8457).
    /// </summary>
    public class MemorySession : DispatchProxy
    {
        internal readonly Dictionary<string, string> Documents = new Dictionary<string, string>();

        internal static ISyncSession Create(out MemorySession memory)
        {
            ISyncSession session = DispatchProxy.Create<ISyncSession, MemorySession>();
            memory = (MemorySession)(object)session;
            return session;
        }

        internal static ISyncSession Create()
        {
            return Create(out _);
        }

        private TextWriter Writer(string key)
        {
            return new StoringWriter(text => Documents[key] = text);
        }

        private TextReader Reader(string key)
        {
            return new StringReader(Documents[key]);
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            string key = method.Name.Replace("Open", "").Replace("Reader", "").Replace("Writer", "").Replace("get_", "")
                + (args != null && args.Length > 0 && args[0] is Guid ? ":" + args[0] : "")
                + (args != null && args.Length > 1 && args[1] is Guid ? ":" + args[1] : "");
            switch (method.Name)
            {
                case "Exists": return Documents.ContainsKey("Item" + key.Substring(6));
                case "IsLinked": return Documents.ContainsKey("Linked" + key.Substring(8));
                case "IsLocked": return Documents.ContainsKey("Locked" + key.Substring(8));
                case "get_HasSettings": return Documents.ContainsKey("Input");
                case "get_HasLog": return Documents.ContainsKey("Default");
                case "ListIds":
                    List<Guid> ids = new List<Guid>();
                    foreach (string k in Documents.Keys)
                        if (k.StartsWith("Linked:" + args[0] + ":")) ids.Add(Guid.Parse(k.Substring(k.LastIndexOf(':') + 1)));
                    return ids;
                case "OpenItemReader": case "OpenLinkedReader": case "OpenLockedReader": case "OpenDefaultReader":
                    return Reader(key);
                case "OpenInputReader": return Reader("Input");
                case "OpenOutputWriter": return Writer("Input");
                case "OpenItemWriter": case "OpenLinkedWriter": case "OpenLockedWriter": case "OpenDefaultWriter":
                    return Writer(key);
            }
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }

        private class StoringWriter : StringWriter
        {
            private readonly Action<string> store;
            public StoringWriter(Action<string> store) { this.store = store; }
            protected override void Dispose(bool disposing) { store(ToString()); base.Dispose(disposing); }
        }
    }

    /// <summary>
    /// The file store for a table that has no settings or form files yet: the file store names
    /// those files in the file culture (string 3052), so it can't tell whether they exist.
    /// </summary>
    class NoTableFilesStore : FileStore, ISyncSession
    {
        public NoTableFilesStore(string path) : base(path, Mode.CreateNew) { }

        public new bool Exists(Guid id) { return false; }
        public new bool IsLocked(Guid id) { return false; }
    }

    /// <summary>
    /// Keeps the lines a server or client logs.
    /// </summary>
    class LogLines : ILogSink
    {
        public readonly List<string> Lines = new List<string>();
        public void Write(string message) { lock (Lines) Lines.Add(message); }
    }
}
