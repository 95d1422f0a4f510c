/*
 * Stores and reads back session data through two back ends that implement the same session and
 * storage interfaces. RemoteRepository forwards each call to a remote API and wraps response
 * bodies in readers or buffered writers. FileStorage keeps a command file on disk and places side
 * files in folders next to it, with names built from GUIDs. ExportSession checks a target folder
 * and creates a new FileStorage there. DocumentLoader replays a session file, a header line
 * followed by one command per line, and reports progress with the option to cancel. FileExporter
 * copies a stored file out to a data folder under a filtered name and leaves it read-only.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Catalog
{
    /// <summary>
    /// Every boolean query parses the response body with bool.Parse, so a body other than "True" or
    /// "False" (case and surrounding whitespace ignored) throws FormatException. Every reader is a
    /// StringReader over the whole body, fetched synchronously through .Result. Every writer
    /// buffers text and sends it only when it is disposed. Members that throw NotSupportedException
    /// have no remote counterpart in this class.
    /// </summary>
    internal class RemoteRepository : CommandWriterBase, IRepositorySession, IDisposable, IStorageAccess
    {
        private IRemoteApi remoteApi;

        public RemoteRepository(IRemoteApi api)
        {
            remoteApi = api;
        }

        /// <summary>
        /// The command goes out as one notice. Any failure is rethrown as ReportValidationException
        /// carrying only the original message, so the inner exception and its stack trace are lost.
        /// </summary>
        protected override void WriteCommand(string command)
        {
            try
            {
                remoteApi.SendNotice(command);
            }
            catch (Exception ex)
            {
                throw new ReportValidationException(ResourceStrings.GetString(114996) + ex.Message);
            }
        }

        public string DisplayName
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string Category
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Passes the reader's underlying stream straight to the upload. Failures are rewrapped
        /// with the document id in the message and the original exception kept as the inner
        /// exception.
        /// </summary>
        public void ImportStream(Guid recordId, Guid documentId, BinaryReader reader)
        {
            try
            {
                remoteApi.UploadAttachment(recordId, documentId, reader.BaseStream);
            }
            catch (Exception e)
            {
                throw new ApplicationException(ResourceStrings.GetString(115041) + documentId.ToString() + ResourceStrings.GetString(36217) + e.Message, e);
            }
        }

        /// <summary>
        /// .Result blocks until the body is read, and a fault in the asynchronous read surfaces as
        /// AggregateException.
        /// </summary>
        public bool Exists(Guid recordId, Guid documentId)
        {
            return bool.Parse(remoteApi.GetLinkedItem(recordId, documentId).Content.ReadAsStringAsync().Result);
        }

        public Stream OpenBlob(Guid recordId, Guid documentId)
        {
            throw new NotSupportedException();
        }

        public string ReadText(Guid recordId, Guid documentId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The whole response body is one text that GuidListCodec.SplitGuids turns into the list of
        /// ids.
        /// </summary>
        public IReadOnlyList<Guid> GetLinkedIds(Guid id)
        {
            return GuidListCodec.SplitGuids(remoteApi.GetLinkIds(id).Content.ReadAsStringAsync().Result);
        }

        public bool IsLinked(Guid sourceId, Guid targetId)
        {
            return bool.Parse(remoteApi.MoveItem(sourceId, targetId).Content.ReadAsStringAsync().Result);
        }

        public TextReader OpenLinkReader(Guid sourceId, Guid targetId)
        {
            return new StringReader(remoteApi.CopyItem(sourceId, targetId).Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// The lambda captures both ids, and AddTag runs only when the returned writer is disposed.
        /// A caller that never disposes the writer sends nothing.
        /// </summary>
        public TextWriter OpenLinkWriter(Guid sourceId, Guid targetId)
        {
            return new CallbackStringWriter(new CallbackStringWriter.TextSavedHandler(delegate(string text)
{
remoteApi.AddTag(sourceId, targetId, text);
}));
        }

        public bool IsReady
        {
            get
            {
                // Readiness is whatever boolean the response body parses to.
                return bool.Parse(remoteApi.ListProjects().Content.ReadAsStringAsync().Result);
            }
        }

        public TextReader OpenReader()
        {
            return new StringReader(remoteApi.GetCurrentUser().Content.ReadAsStringAsync().Result);
        }

        public TextWriter OpenWriter()
        {
            // The method group hands the complete buffered text straight to RemoveSession when the
            // writer is disposed.
            return new CallbackStringWriter(new CallbackStringWriter.TextSavedHandler(remoteApi.RemoveSession));
        }

        public bool HasRecord(Guid id)
        {
            return bool.Parse(remoteApi.GetDocument(id).Content.ReadAsStringAsync().Result);
        }

        public TextReader OpenRecordReader(Guid id)
        {
            return new StringReader(remoteApi.GetRecordText(id).Content.ReadAsStringAsync().Result);
        }

        public TextWriter OpenRecordWriter(Guid id)
        {
            // The captured id and the buffered text reach RenameDocument only when the writer is
            // disposed.
            return new CallbackStringWriter(new CallbackStringWriter.TextSavedHandler(delegate(string text)
{
remoteApi.RenameDocument(id, text);
}));
        }

        public bool IsLocked(Guid id)
        {
            return bool.Parse(remoteApi.GetFolder(id).Content.ReadAsStringAsync().Result);
        }

        public TextReader OpenLockReader(Guid id)
        {
            return new StringReader(remoteApi.GetLockText(id).Content.ReadAsStringAsync().Result);
        }

        public TextWriter OpenLockWriter(Guid id)
        {
            // Same deferred pattern as OpenRecordWriter: SetFolderName receives the text on
            // disposal.
            return new CallbackStringWriter(new CallbackStringWriter.TextSavedHandler(delegate(string text)
{
remoteApi.SetFolderName(id, text);
}));
        }

        /// <summary>
        /// Always false, so callers treat this store as writable.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public TextReader OpenDefaultReader()
        {
            throw new NotSupportedException();
        }

        public TextWriter OpenDefaultWriter()
        {
            throw new NotSupportedException();
        }

        public TextWriter OpenLogWriter()
        {
            throw new NotSupportedException();
        }

        public string Notes
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string Comment
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Holds no resources of its own and does not dispose remoteApi, so this is deliberately
        /// empty.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Collects text in memory and, when explicitly disposed, passes the complete text once to its
    /// handler.
    /// </summary>
    internal class CallbackStringWriter : StringWriter
    {
        private CallbackStringWriter.TextSavedHandler onSaved;

        public CallbackStringWriter(CallbackStringWriter.TextSavedHandler handler)
        {
            onSaved = handler;
        }

        /// <summary>
        /// Only explicit disposal is supported; reaching this from the finalizer path (disposing
        /// false) throws. The handler runs before base disposal so the buffer can still be read,
        /// and the handler is then cleared so it holds no captured state.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                throw new NotSupportedException(ResourceStrings.GetString(114820));
            }
            onSaved.Invoke(GetStringBuilder().ToString());
            onSaved = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Receives the complete text written to the writer, exactly as buffered.
        /// </summary>
        public delegate void TextSavedHandler(string text);
    }

    internal class TempLocations
    {
        /// <summary>
        /// The only member shown: a fixed folder name constant.
        /// </summary>
        public const string TempFolderName = "temp";
    }

    /// <summary>
    /// Binds a file path to the binary-entry interface. Existence is checked live on each access to
    /// Exists.
    /// </summary>
    internal class LocalFile : IBinaryEntry
    {
        private string path;

        public LocalFile(string filePath) : this(filePath, false)
        {
        }

        /// <summary>
        /// skipCheck lets StreamSource build an entry for a file that may not exist. Without it, a
        /// missing file throws at construction, with the path in the message.
        /// </summary>
        internal LocalFile(string filePath, bool skipCheck)
        {
            path = filePath;
            if (!skipCheck && !Exists)
            {
                throw new ApplicationException(ResourceStrings.GetString(114918) + filePath);
            }
        }

        public string FileName2
        {
            get
            {
                // Returns the last path segment with its extension, e.g. "/a/b/x.bin" gives
                // "x.bin".
                return Path.GetFileName(path);
            }
        }

        public bool Exists
        {
            get
            {
                return File.Exists(path);
            }
        }

        /// <summary>
        /// Opens a read-only FileStream that the returned BinaryReader owns; disposing the reader
        /// closes the file. Open failures such as a missing file or denied access are rewrapped
        /// with the path, keeping the original exception as the inner one.
        /// </summary>
        public BinaryReader OpenReader()
        {
            try
            {
                return new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read));
            }
            catch (Exception e)
            {
                throw new ApplicationException(ResourceStrings.GetString(114933) + path + ResourceStrings.GetString(36217) + e.Message, e);
            }
        }
    }

    /// <summary>
    /// Copies a file held in a DataSession out to a data folder, under a name made from the file id
    /// and the filtered original name.
    /// </summary>
    internal class FileExporter
    {
        private DataSession session;

        public FileExporter(DataSession dataSession)
        {
            session = dataSession;
        }

        /// <summary>
        /// The item is resolved record, then folder, then file. An existing target has its
        /// attributes reset to Archive only, which clears ReadOnly so the copy can overwrite it.
        /// ReadOnly and Archive are applied again once every stream is closed. Example: an item
        /// named "Report (v2).pdf" filters to "Report v2.pdf", giving base "Report v2" and
        /// extension ".pdf".
        /// </summary>
        public string ExportFile(Guid recordId, Guid folderId, Guid fileId)
        {
            FileItem item = session.GetRecord(recordId).GetFolder(folderId).GetFile(fileId);
            string targetPath;
            using (Stream stream = item.OpenStream())
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    string safeName = SanitizeFileName(item.Name);
                    string extension = Path.GetExtension(safeName);
                    // One extension value is swapped for another before the name is built.
                    // Path.GetExtension returns an empty string when the filtered name has no dot.
                    if (extension == ResourceStrings.GetString(33277))
                    {
                        extension = ResourceStrings.GetString(114703);
                    }
                    string baseName = Path.GetFileNameWithoutExtension(safeName);
                    // The file id, formatted by a resource format string and joined by a resource
                    // separator, prefixes the name. Two items with the same filtered name
                    // therefore still get distinct files.
                    string fileName = fileId.ToString(ResourceStrings.GetString(33238)) + ResourceStrings.GetString(33224) + baseName + extension;
                    targetPath = AppEnvironment.Instance.DataFolder.GetFolderPath(ResourceStrings.GetString(44068)) + fileName;
                    if (File.Exists(targetPath))
                    {
                        File.SetAttributes(targetPath, FileAttributes.Archive);
                    }
                    using (BinaryWriter writer = AppEnvironment.Instance.DataFolder.CreateWriter(ResourceStrings.GetString(44068), fileName))
                    {
                        StreamCopier copier = new StreamCopier();
                        copier.Copy(reader, writer);
                        writer.BaseStream.Dispose();
                    }
                }
            }
            // Runs after all using blocks have closed the source and target streams, so the
            // attribute change is not made on an open file.
            File.SetAttributes(targetPath, FileAttributes.ReadOnly | FileAttributes.Archive);
            return targetPath;
        }

        /// <summary>
        /// The body is empty, so calling this has no effect.
        /// </summary>
        public static void Initialize()
        {
        }

        /// <summary>
        /// Keeps the characters IsAllowedChar accepts, in their original order. The builder is
        /// sized to the input because the result is never longer. A name made only of rejected
        /// characters becomes an empty string.
        /// </summary>
        private string SanitizeFileName(string name)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(name.Length);
            string text = name;
            for (int index = 0; index < text.Length; index++)
            {
                char character = text[index];
                if (IsAllowedChar(character))
                {
                    builder.Append(character);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Accepts only ASCII letters, digits, space, underscore, hyphen and dot. Path separators,
        /// colons, brackets and non-ASCII letters such as 'é' are all rejected.
        /// </summary>
        private bool IsAllowedChar(char character)
        {
            if (character >= 'a' && character <= 'z')
            {
                return true;
            }
            if (character >= 'A' && character <= 'Z')
            {
                return true;
            }
            if (character >= '0' && character <= '9')
            {
                return true;
            }
            if (character == ' ')
            {
                return true;
            }
            if (character == '_')
            {
                return true;
            }
            if (character == '-')
            {
                return true;
            }
            if (character == '.')
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A provider rooted at one path. It opens that file as text and resolves binary entries with
    /// the same folder layout FileStorage.BuildPath produces.
    /// </summary>
    internal class StreamSource : IFileProvider
    {
        private string rootPath;

        public StreamSource(string path)
        {
            rootPath = path;
        }

        public StreamReader OpenDefault()
        {
            // This constructor also detects byte-order marks, which can change CurrentEncoding,
            // but only after the first read.
            return new StreamReader(rootPath, System.Text.Encoding.UTF8);
        }

        public IBinaryEntry OpenEntry(Guid recordId, Guid documentId)
        {
            // skipCheck is true, so a missing blob does not throw here. Callers can test the
            // entry's Exists first.
            return new LocalFile(FileStorage.BuildPath(rootPath, recordId, documentId), true);
        }

        protected string RootPath
        {
            get
            {
                return rootPath;
            }
        }
    }

    /// <summary>
    /// FilePath names the command file, which is written one command per line. Every other file
    /// sits in a folder created beside it, named by resource strings, with file names built from
    /// formatted GUIDs and resource suffixes. Read and write methods resolve the path and create
    /// the folder on every call.
    /// </summary>
    internal class FileStorage : CommandWriterBase, IRepositorySession, IDisposable, IStorageAccess
    {
        private string filePath;
        protected StreamWriter writer;
        private bool disposed;

        /// <summary>
        /// If opening fails, Dispose marks the object disposed and the error is rethrown with the
        /// mode, message and path. The inner exception is not attached.
        /// </summary>
        public FileStorage(string path, FileStorage.Mode mode)
        {
            try
            {
                filePath = path;
                writer = CreateWriter(path, mode);
                // Each WriteLine is flushed at once, so commands already logged are on disk even
                // if the process ends without Dispose.
                writer.AutoFlush = true;
            }
            catch (Exception e)
            {
                Dispose();
                throw new UnlicensedException(ResourceStrings.GetString(114698) + mode.ToString() + ResourceStrings.GetString(36217) + e.Message + ResourceStrings.GetString(114721) + path);
            }
        }

        /// <summary>
        /// Every side folder is resolved relative to the directory of this path.
        /// </summary>
        public string FilePath
        {
            get
            {
                return filePath;
            }
        }

        public string FileName
        {
            get
            {
                // Strips both the directory and the extension, e.g. "/d/run.log" gives "run".
                return Path.GetFileNameWithoutExtension(filePath);
            }
        }

        /// <summary>
        /// Disposes and clears the writer without setting the disposed flag. A later Dispose then
        /// finds writer null and skips it.
        /// </summary>
        protected void CloseWriter()
        {
            if (writer != null)
            {
                writer.Dispose();
                writer = null;
            }
        }

        /// <summary>
        /// CreateNew refuses an existing file and opens it with StreamWriter's default UTF-8
        /// encoding. Append opens an existing or new file with Encoding.UTF8. Any other Mode value,
        /// reachable only by casting an integer, throws.
        /// </summary>
        private StreamWriter CreateWriter(string path, FileStorage.Mode mode)
        {
            if (mode == FileStorage.Mode.CreateNew)
            {
                if (File.Exists(path))
                {
                    throw new UnlicensedException(ResourceStrings.GetString(114728) + path);
                }
                return new StreamWriter(path);
            }
            if (mode == FileStorage.Mode.Append)
            {
                return new StreamWriter(path, true, System.Text.Encoding.UTF8);
            }
            throw new ApplicationException(ResourceStrings.GetString(114753) + mode.ToString());
        }

        /// <summary>
        /// Passes false so the writer, which may already have been finalized, is not touched.
        /// </summary>
        ~FileStorage()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls harmless. Only the explicit path disposes the
        /// writer, and the field is not set to null here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing && writer != null)
            {
                writer.Dispose();
            }
            disposed = true;
        }

        /// <summary>
        /// The public way to append one command line.
        /// </summary>
        public void Log(string command)
        {
            WriteCommand(command);
        }

        /// <summary>
        /// On a write failure the whole storage is disposed before rethrowing. Every later command
        /// then fails on the disposed writer and is reported the same way.
        /// </summary>
        protected override void WriteCommand(string command)
        {
            try
            {
                writer.WriteLine(command);
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ReportValidationException(ResourceStrings.GetString(114770) + ex.Message);
            }
        }

        /// <summary>
        /// Attributes are reset to Normal first because earlier imports leave files ReadOnly, and
        /// FileMode.Create on a read-only file throws. The file is then truncated or created,
        /// filled, and marked ReadOnly and Archive again. Any failure is rewrapped with the
        /// document id.
        /// </summary>
        public void ImportStream(Guid recordId, Guid documentId, BinaryReader reader)
        {
            try
            {
                string targetPath = BuildPath(FilePath, recordId, documentId);
                StreamCopier copier = new StreamCopier();
                if (File.Exists(targetPath))
                {
                    File.SetAttributes(targetPath, FileAttributes.Normal);
                }
                using (FileStream stream = new FileStream(targetPath, FileMode.Create, FileAccess.Write))
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(stream))
                    {
                        copier.Copy(reader, binaryWriter);
                    }
                }
                File.SetAttributes(targetPath, FileAttributes.ReadOnly | FileAttributes.Archive);
            }
            catch (Exception e)
            {
                throw new ApplicationException(ResourceStrings.GetString(115041) + documentId.ToString() + ResourceStrings.GetString(36217) + e.Message, e);
            }
        }

        public bool Exists(Guid recordId, Guid documentId)
        {
            // Building the path creates the folder chain, so even this query leaves empty folders
            // behind.
            return File.Exists(BuildPath(FilePath, recordId, documentId));
        }

        public Stream OpenBlob(Guid recordId, Guid documentId)
        {
            // Throws FileNotFoundException when the blob is absent. The caller owns and must
            // dispose the stream.
            return new FileStream(BuildPath(FilePath, recordId, documentId), FileMode.Open, FileAccess.Read);
        }

        public string ReadText(Guid recordId, Guid documentId)
        {
            // Returns the blob's path, not its contents.
            return BuildPath(FilePath, recordId, documentId);
        }

        /// <summary>
        /// Produces the directory of basePath, then a resource-named root folder, then the sixteen
        /// nested folders from BuildSubPath(recordId), then the formatted documentId plus a
        /// resource suffix. ResolvePath creates the whole chain of intermediate folders.
        /// </summary>
        internal static string BuildPath(string basePath, Guid recordId, Guid documentId)
        {
            string root = ResourceStrings.GetString(114805);
            string folder;
            string fileName;
            char separator;
            separator = Path.DirectorySeparatorChar;
            folder = root + separator.ToString() + BuildSubPath(recordId);
            fileName = documentId.ToString(ResourceStrings.GetString(33238)) + ResourceStrings.GetString(114815);
            return ResolvePath(basePath, folder, fileName);
        }

        /// <summary>
        /// The formatted id must be at least 32 characters, or Substring throws. The index steps 0,
        /// 2, … 30, taking sixteen two-character pieces, with a separator after each but the last.
        /// Example: a text beginning "ABCDEFGH" yields "AB/CD/EF/GH/…" on Unix, with no trailing
        /// separator.
        /// </summary>
        internal static string BuildSubPath(Guid id)
        {
            string text = id.ToString(ResourceStrings.GetString(33238));
            string result = "";
            for (int index = 0; index <= 30; index += 2)
            {
                result += text.Substring(index, 2);
                if (index != 30)
                {
                    string current = result;
                    char separator = Path.DirectorySeparatorChar;
                    result = current + separator.ToString();
                }
            }
            return result;
        }

        /// <summary>
        /// Lists only the top level of the shared folder. Each matching file name has its prefix
        /// and one following character removed, and the rest is parsed as the linked id. A name
        /// that fails to parse is logged and skipped instead of failing the call. Because the
        /// folder is created when missing, an unknown id yields an empty list.
        /// </summary>
        public IReadOnlyList<Guid> GetLinkedIds(Guid id)
        {
            string folder = EnsureDirectory(FilePath, ResourceStrings.GetString(114812));
            string prefix = DataFormat.FormatGuid(id);
            string pattern = prefix + ResourceStrings.GetString(115590);
            string[] files = Directory.GetFiles(folder, pattern, SearchOption.TopDirectoryOnly);
            List<Guid> ids = new List<Guid>();
            foreach (string file in files)
            {
                try
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    name = name.Substring(prefix.Length + 1);
                    ids.Add(DataFormat.ParseGuid(name));
                }
                catch (Exception ex)
                {
                    string message = ResourceStrings.GetString(115595) + file + ResourceStrings.GetString(115635) + ex.Message;
                    SessionLogger.Current.WriteLine(message);
                }
            }
            return ids;
        }

        public bool IsLinked(Guid sourceId, Guid targetId)
        {
            // IsLinked, OpenLinkReader and OpenLinkWriter build the identical name (source,
            // separator, target, suffix), so all three address one file per ordered pair.
            return File.Exists(GetStoragePath(ResourceStrings.GetString(114812), DataFormat.FormatGuid(sourceId) + ResourceStrings.GetString(33224) + DataFormat.FormatGuid(targetId) + ResourceStrings.GetString(117071)));
        }

        public TextReader OpenLinkReader(Guid sourceId, Guid targetId)
        {
            return new StreamReader(GetStoragePath(ResourceStrings.GetString(114812), DataFormat.FormatGuid(sourceId) + ResourceStrings.GetString(33224) + DataFormat.FormatGuid(targetId) + ResourceStrings.GetString(117071)));
        }

        public TextWriter OpenLinkWriter(Guid sourceId, Guid targetId)
        {
            // StreamWriter(path) creates or overwrites the file, and text is flushed only when the
            // caller disposes the writer.
            return new StreamWriter(GetStoragePath(ResourceStrings.GetString(114812), DataFormat.FormatGuid(sourceId) + ResourceStrings.GetString(33224) + DataFormat.FormatGuid(targetId) + ResourceStrings.GetString(117071)));
        }

        public bool HasDefault
        {
            get
            {
                // This fixed file, in its own resource-named folder, is the one OpenReader and
                // OpenWriter use.
                return File.Exists(GetStoragePath(ResourceStrings.GetString(115647), ResourceStrings.GetString(115654)));
            }
        }

        public TextReader OpenReader()
        {
            return new StreamReader(GetStoragePath(ResourceStrings.GetString(115647), ResourceStrings.GetString(115654)));
        }

        public TextWriter OpenWriter()
        {
            return new StreamWriter(GetStoragePath(ResourceStrings.GetString(115647), ResourceStrings.GetString(115654)));
        }

        public bool HasRecord(Guid id)
        {
            // Record files share the link folder and are told apart from link files only by their
            // suffix.
            return File.Exists(GetStoragePath(ResourceStrings.GetString(114812), DataFormat.FormatGuid(id) + ResourceStrings.GetString(117604)));
        }

        public TextReader OpenRecordReader(Guid id)
        {
            return new StreamReader(GetStoragePath(ResourceStrings.GetString(114812), DataFormat.FormatGuid(id) + ResourceStrings.GetString(117604)));
        }

        public TextWriter OpenRecordWriter(Guid id)
        {
            return new StreamWriter(GetStoragePath(ResourceStrings.GetString(114812), DataFormat.FormatGuid(id) + ResourceStrings.GetString(117604)));
        }

        public bool IsLocked(Guid id)
        {
            // Lock files use a separate folder, so they never match the link folder search in
            // GetLinkedIds.
            return File.Exists(GetStoragePath(ResourceStrings.GetString(115678), DataFormat.FormatGuid(id) + ResourceStrings.GetString(117088)));
        }

        public TextReader OpenLockReader(Guid id)
        {
            return new StreamReader(GetStoragePath(ResourceStrings.GetString(115678), DataFormat.FormatGuid(id) + ResourceStrings.GetString(117088)));
        }

        public TextWriter OpenLockWriter(Guid id)
        {
            return new StreamWriter(GetStoragePath(ResourceStrings.GetString(115678), DataFormat.FormatGuid(id) + ResourceStrings.GetString(117088)));
        }

        public bool HasSummary
        {
            get
            {
                // A second fixed file in the same folder as HasDefault's file. OpenDefaultReader
                // and OpenDefaultWriter use it.
                return File.Exists(GetStoragePath(ResourceStrings.GetString(115647), ResourceStrings.GetString(115672)));
            }
        }

        public TextReader OpenDefaultReader()
        {
            return new StreamReader(GetStoragePath(ResourceStrings.GetString(115647), ResourceStrings.GetString(115672)));
        }

        public TextWriter OpenDefaultWriter()
        {
            return new StreamWriter(GetStoragePath(ResourceStrings.GetString(115647), ResourceStrings.GetString(115672)));
        }

        /// <summary>
        /// Returns the directory of path with exactly one trailing separator, e.g.
        /// "/data/s1/run.log" gives "/data/s1/".
        /// </summary>
        internal static string GetDirectoryWithSeparator(string path)
        {
            string directory = Path.GetDirectoryName(path);
            string current = directory;
            char separator = Path.DirectorySeparatorChar;
            if (!current.EndsWith(separator.ToString()))
            {
                string withoutSeparator = directory;
                separator = Path.DirectorySeparatorChar;
                directory = withoutSeparator + separator.ToString();
            }
            return directory;
        }

        /// <summary>
        /// Appends the folder name and a separator, then creates the folder if it is absent.
        /// Example: ("/data/s1/run.log", "X") gives "/data/s1/X/".
        /// </summary>
        internal static string EnsureDirectory(string path, string folderName)
        {
            string directory = GetDirectoryWithSeparator(path);
            directory += folderName;
            string current = directory;
            char separator = Path.DirectorySeparatorChar;
            directory = current + separator.ToString();
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return directory;
        }

        /// <summary>
        /// The static form for an explicit base path. GetStoragePath is the same operation bound to
        /// this instance's FilePath.
        /// </summary>
        internal static string ResolvePath(string path, string folderName, string fileName)
        {
            return EnsureDirectory(path, folderName) + fileName;
        }

        private string GetStoragePath(string folderName, string fileName)
        {
            return EnsureDirectory(FilePath, folderName) + fileName;
        }

        public TextWriter OpenLogWriter()
        {
            // Creates or overwrites the file at NotesPath.
            return new StreamWriter(NotesPath);
        }

        public string NotesPath
        {
            get
            {
                // Reading this property creates its folder as a side effect.
                return GetStoragePath(ResourceStrings.GetString(115692), ResourceStrings.GetString(115703));
            }
        }

        public string Notes
        {
            get
            {
                // Returns an empty string when the file is missing; otherwise the whole file is
                // read into one string.
                string path = GetStoragePath(ResourceStrings.GetString(115476), ResourceStrings.GetString(115483));
                if (!File.Exists(path))
                {
                    return "";
                }
                using (StreamReader reader = new StreamReader(path))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Chooses how the command file is opened: CreateNew fails if the file exists, Append keeps
        /// the existing content.
        /// </summary>
        public enum Mode
        {
            CreateNew,
            Append
        }
    }

    /// <summary>
    /// Builds the folder layout for a new session and, after its checks pass, returns a FileStorage
    /// that creates the session file.
    /// </summary>
    internal class ExportSession : DocumentFactoryBase
    {
        private string root;

        private string name;

        public ExportSession(string rootFolder, string sessionName)
        {
            root = rootFolder;
            name = sessionName;
        }

        public static string DefaultRoot
        {
            get
            {
                // Both DefaultRoot and Recent read straight through to the shared settings store.
                return AppEnvironment.Instance.SettingsStore.RootFolder;
            }
        }

        public static IList<FolderLocation> Recent
        {
            get
            {
                return AppEnvironment.Instance.SettingsStore.RecentFolders;
            }
        }

        /// <summary>
        /// Example: root "/exports" and name "Run1" give "/exports/Run1/". The trailing separator
        /// is added to root only when it is missing.
        /// </summary>
        public string BaseFolder
        {
            get
            {
                string folder = root;
                string current = folder;
                char separator = Path.DirectorySeparatorChar;
                if (!current.EndsWith(separator.ToString()))
                {
                    string withoutSeparator = folder;
                    separator = Path.DirectorySeparatorChar;
                    folder = withoutSeparator + separator.ToString();
                }
                string prefix = folder;
                string sessionName = SessionName;
                separator = Path.DirectorySeparatorChar;
                return prefix + sessionName + separator.ToString();
            }
        }

        public string SessionFolder
        {
            get
            {
                // Continuing the example, this gives "/exports/Run1/Run1" plus a resource suffix.
                // Because it is FileStorage's path, every side folder lands inside BaseFolder.
                return BaseFolder + SessionName + ResourceStrings.GetString(115508);
            }
        }

        /// <summary>
        /// Checks run in order: blank name, more than 50 characters (exactly 50 passes), the
        /// settings store's folder test, folder creation, then no existing subfolders. A folder
        /// already holding side folders from an earlier session is refused. Loose files alone do
        /// not block it, but CreateNew then rejects an existing session file.
        /// </summary>
        internal override IRepositorySession CreateSession()
        {
            if (name.Trim() == "")
            {
                throw new UnlicensedException(ResourceStrings.GetString(115514));
            }
            if (name.Length > 50)
            {
                throw new UnlicensedException(ResourceStrings.GetString(115546));
            }
            if (!AppEnvironment.Instance.SettingsStore.IsValidFolder(BaseFolder))
            {
                throw new UnlicensedException(ResourceStrings.GetString(115337) + BaseFolder);
            }
            if (!Directory.Exists(BaseFolder))
            {
                try
                {
                    Directory.CreateDirectory(BaseFolder);
                }
                catch (Exception ex)
                {
                    throw new UnlicensedException(ResourceStrings.GetString(115406) + ex.Message + ResourceStrings.GetString(114721) + BaseFolder);
                }
            }
            if (Directory.GetDirectories(BaseFolder).Length != 0)
            {
                throw new UnlicensedException(ResourceStrings.GetString(115452) + BaseFolder);
            }
            return new FileStorage(SessionFolder, FileStorage.Mode.CreateNew);
        }

        /// <summary>
        /// A blank or whitespace-only name falls back to a resource default. Inside CreateSession
        /// the earlier blank check means the fallback is never used there.
        /// </summary>
        private string SessionName
        {
            get
            {
                if (name.Trim() == "")
                {
                    return ResourceStrings.GetString(122243);
                }
                return name;
            }
        }
    }

    /// <summary>
    /// Replays session files. The first line must be a header whose first argument equals a fixed
    /// resource token and carries the session GUID. Each later line is one command passed to the
    /// base class's ExecuteCommand.
    /// </summary>
    internal class DocumentLoader : CommandProcessorBase
    {
        public static string PrimaryLabel
        {
            get
            {
                return ResourceStrings.GetString(122257);
            }
        }

        public static string SecondaryLabel
        {
            get
            {
                return ResourceStrings.GetString(122285);
            }
        }

        public static string RootLabel
        {
            get
            {
                return AppEnvironment.Instance.SettingsStore.RootFolder;
            }
        }

        /// <summary>
        /// Reads and checks only the header line, then closes the file.
        /// </summary>
        public Guid ReadId(string path)
        {
            using (StreamReader reader = new StreamReader(path, System.Text.Encoding.UTF8))
            {
                string[] arguments = ReadHeader(reader);
                return ParseGuidArgument(arguments);
            }
        }

        /// <summary>
        /// Load's using block closes the file before an Append-mode writer opens it. New commands
        /// therefore go after the ones just replayed.
        /// </summary>
        public DataSession OpenForAppend(string path, IActivatable parent, LoadProgress.ProgressCallback progress)
        {
            DataSession session = Load(path, progress);
            session.Store = new FileStorage(path, FileStorage.Mode.Append);
            session.ParentSession = parent;
            return session;
        }

        /// <summary>
        /// Reports 0 before parsing. The commands run with a null provider, so they cannot reach
        /// blob entries.
        /// </summary>
        internal DataSession Load(string path, LoadProgress.ProgressCallback progress)
        {
            DataSession session = null;
            using (StreamReader reader = new StreamReader(path, System.Text.Encoding.UTF8))
            {
                progress.Invoke(0);
                string[] arguments = ReadHeader(reader);
                session = ParseDatabase(arguments);
                ReadCommands(reader, null, session, progress, ResourceStrings.GetString(122292));
            }
            return session;
        }

        /// <summary>
        /// Reads the whole file into memory with optional progress. It checks only the first line
        /// as the header and takes the id from it; foundId being set stops later lines from being
        /// rechecked. An empty file throws the no-id error. AppendLine rewrites each line ending as
        /// Environment.NewLine.
        /// </summary>
        internal string ReadContent(string path, LoadProgress.ProgressCallback progress, out Guid id)
        {
            System.Text.StringBuilder content = null;
            System.Nullable<Guid> foundId;
            foundId = default(System.Nullable<Guid>);
            string line;
            StreamReader reader = new StreamReader(path, System.Text.Encoding.UTF8);
            try
            {
                if (content == null)
                {
                    // Capacity comes from the byte length, which for UTF-8 is at least the
                    // character count.
                    content = new System.Text.StringBuilder((int)reader.BaseStream.Length);
                }
                if (progress != null)
                {
                    progress.Invoke(0);
                }
                while ((line = reader.ReadLine()) != null)
                {
                    content.AppendLine(line);
                    // A true return from the callback means cancel, reported as ReportException.
                    if (progress != null && progress.Invoke(GetPercent(reader)))
                    {
                        throw new ReportException(ResourceStrings.GetString(122292));
                    }
                    if (!foundId.HasValue)
                    {
                        string[] arguments = SplitArguments(line);
                        if (FirstArgument(arguments) != ResourceStrings.GetString(57454))
                        {
                            throw new ApplicationException(ResourceStrings.GetString(122324));
                        }
                        foundId = new Nullable<Guid>(ParseGuidArgument(arguments));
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
            if (!foundId.HasValue)
            {
                throw new ApplicationException(ResourceStrings.GetString(122126));
            }
            id = foundId.Value;
            return content.ToString();
        }

        /// <summary>
        /// Loads into an existing session. The stored header id must match session.SessionId,
        /// otherwise UnlicensedException is thrown before any command runs. Commands receive the
        /// provider so they can open blob entries.
        /// </summary>
        internal void LoadInto(DataSession session, IFileProvider provider, LoadProgress.ProgressCallback progress)
        {
            using (StreamReader reader = provider.OpenDefault())
            {
                // Runs before any read, so this reference comparison sees the encoding the
                // provider passed in, not one detected from a byte-order mark.
                if (reader.CurrentEncoding != System.Text.Encoding.UTF8)
                {
                    throw new ApplicationException(ResourceStrings.GetString(122149));
                }
                progress.Invoke(0);
                string[] arguments = ReadHeader(reader);
                Guid id = ParseGuidArgument(arguments);
                if (session.SessionId != id)
                {
                    throw new UnlicensedException(ResourceStrings.GetString(122188));
                }
                ReadCommands(reader, provider, session, progress, ResourceStrings.GetString(122061));
            }
        }

        private string[] ReadHeader(StreamReader reader)
        {
            // A missing first line is treated as empty, so an empty file raises the same header
            // error.
            string line = reader.ReadLine();
            if (line == null)
            {
                line = "";
            }
            string[] arguments = SplitArguments(line);
            if (FirstArgument(arguments) != ResourceStrings.GetString(57454))
            {
                throw new ApplicationException(ResourceStrings.GetString(122324));
            }
            return arguments;
        }

        private void ReadCommands(StreamReader reader, IFileProvider provider, DataSession session, LoadProgress.ProgressCallback progress, string cancelMessage)
        {
            int lineNumber = 2;
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (progress.Invoke(GetPercent(reader)))
                    {
                        throw new ReportException(cancelMessage);
                    }
                    ExecuteCommand(line, session, provider);
                    lineNumber++;
                }
            }
            catch (ReportException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ResourceStrings.GetString(122095) + lineNumber.ToString() + ResourceStrings.GetString(121857) + ex.Message, ex);
            }
            // Reached only on success. On failure the caller's using block closes the reader.
            progress.Invoke(100);
            reader.Close();
        }

        /// <summary>
        /// Uses the underlying stream position, which runs ahead of the lines consumed because
        /// StreamReader buffers. Example: position 2500 of length 10000 gives 250000 / 10000 = 25.
        /// A zero length returns 0 instead of dividing by zero.
        /// </summary>
        private int GetPercent(StreamReader reader)
        {
            if (reader.BaseStream.Length == 0)
            {
                return 0;
            }
            return (int)((reader.BaseStream.Position * 100) / reader.BaseStream.Length);
        }
    }
}
