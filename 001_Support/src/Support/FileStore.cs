/*
 * Keeps a sync session's data in plain files placed beside one root file. The constructor opens
 * that root file as an auto-flushed text log, and WriteCommand appends lines to it. Every other
 * member resolves a path through BuildPath or BuildAttachmentPath, which put a named subfolder
 * next to the root file and create that folder on demand. Attachments go into a tree of sixteen
 * nested two-character folders derived from the table id, with each file named by the row id.
 * Item, link, lock, settings and log files sit flat in their own subfolders.
 */
using CymeNex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Support
{
	class FileStore : CommandWriter, ISyncSession, IDisposable, IStorageAccess
	{

		private string rootPath;
		protected StreamWriter writer;
		private bool disposed;

		public enum Mode
		{
			CreateNew,
			Append
		}

		public FileStore(string path, Mode mode)
		{
			try
			{
				rootPath = path;
				writer = CreateWriter(path, mode);
				// AutoFlush pushes each WriteCommand line to the file as soon as it is written,
				// instead of holding it in the writer's buffer.
				this.writer.AutoFlush = true;
			}
			catch (Exception e)
			{
				// Every opening failure, including the existing-file refusal in CreateWriter, is
				// rewrapped as ReportDisabledException with the mode and path. Dispose runs first,
				// so a writer that opened before the failure is released.
				this.Dispose();
				throw new ReportDisabledException(StringTable.GetString(85457) + mode.ToString() + StringTable.GetString(85246) + e.Message + StringTable.GetString(85448) + path);
			}
		}

		public string Description
		{
			get
			{
				return rootPath;
			}
		}

		public string Name
		{
			get
			{
				return Path.GetFileNameWithoutExtension(this.rootPath);
			}
		}

		protected void CloseWriter()
		{
			if (this.writer != null)
			{
				this.writer.Dispose();
				this.writer = null;
			}
		}

		private StreamWriter CreateWriter(string path, Mode mode)
		{
			switch (mode)
			{
				case Mode.CreateNew:
					// CreateNew never overwrites: an existing file throws here, and the
					// constructor then rewraps that exception.
					if (File.Exists(path))
						throw new ReportDisabledException(StringTable.GetString(85503) + path);

					// This StreamWriter overload writes UTF-8 without a byte-order mark, while
					// Append names Encoding.UTF8 explicitly.
					return new StreamWriter(path);

				case Mode.Append:
					return new StreamWriter(path, true, Encoding.UTF8);

				default:
					throw new System.ApplicationException(StringTable.GetString(85480) + mode.ToString());
			}
		}

		/// <summary>
		/// The finalizer passes false, so only the disposed flag is set and the managed writer is
		/// not touched from finalization.
		/// </summary>
		~FileStore()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The disposed flag turns repeat calls into no-ops. The writer is released only on the
		/// explicit Dispose path.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;

			if (disposing && writer != null)
				this.writer.Dispose();

			this.disposed = true;
		}

		/// <summary>
		/// Declared with new, so it hides the base WriteLine: a call through a FileStore reference
		/// goes to WriteCommand, while a call through a base-type reference uses the base method.
		/// </summary>
		public new void WriteLine(string line)
		{
			this.WriteCommand(line);
		}

		protected override void WriteCommand(String txt)
		{
			try
			{
				this.writer.WriteLine(txt);
			}
			catch (System.Exception ex)
			{
				// A failed write disposes the whole store before reporting, which releases the log
				// writer.
				this.Dispose();
				throw new ReportStateException(StringTable.GetString(85401) + ex.Message);
			}
		}

		public void ImportData(System.Guid tableId, System.Guid rowId, System.IO.BinaryReader reader)
		{
			try
			{
				// The row id becomes the file name, while the table id chooses the nested folder.
				string d = BuildAttachmentPath(this.Description, tableId, rowId);

				StreamCopier e = new StreamCopier();

				// A previous import left this file read-only, and FileMode.Create cannot overwrite
				// it in that state; setting Normal clears the flag first.
				if (System.IO.File.Exists(d))
					System.IO.File.SetAttributes(d, FileAttributes.Normal);

				using (System.IO.FileStream f = new System.IO.FileStream(d, System.IO.FileMode.Create, System.IO.FileAccess.Write))
				{
					using (System.IO.BinaryWriter w = new System.IO.BinaryWriter((Stream)f))
						e.Copy(reader, w);
				}

				// Marks the finished attachment read-only; the next import of the same row clears
				// the flag again above.
				System.IO.File.SetAttributes(d, FileAttributes.ReadOnly | FileAttributes.Archive);
			}
			catch (System.Exception ex)
			{
				throw new System.ApplicationException(StringTable.GetString(85128) + rowId.ToString() + StringTable.GetString(85246) + ex.Message, ex);
			}
		}

		public bool AttachmentExists(System.Guid tableId, System.Guid rowId)
		{
			return File.Exists(BuildAttachmentPath(this.Description, tableId, rowId));
		}

		public System.IO.Stream OpenStream(System.Guid tableId, System.Guid rowId)
		{
			return new FileStream(BuildAttachmentPath(this.Description, tableId, rowId), FileMode.Open, FileAccess.Read);
		}

		public String ReadText(Guid tableId, Guid rowId)
		{
			return BuildAttachmentPath(this.Description, tableId, rowId);
		}

		/// <summary>
		/// returns the file path for the row attachment in the guidBase path, organised in such a way
		/// as to reduce problems in file systems with limited numbers of files in a single directory.
		/// </summary>
		internal static string BuildAttachmentPath(String guidBase, System.Guid tableId, System.Guid attachmentId)
		{
			string query = StringTable.GetString(85436);
			string y;
			char x = System.IO.Path.DirectorySeparatorChar;

			// For example, with root file /data/store.log the result is /data/, then the
			// attachments folder, then the sixteen-level tree from BuildGuidDirectory(tableId),
			// then the formatted row id and its suffix.
			y = query + x.ToString() + BuildGuidDirectory(tableId);

			string z = attachmentId.ToString(StringTable.GetString(8457)) + StringTable.GetString(85414);
			return CombinePath(guidBase, y, z);
		}

		internal static string BuildGuidDirectory(System.Guid id)
		{
			string guid = id.ToString(StringTable.GetString(8457));
			string dir = "";

			// Takes characters 0 to 31 of the formatted id in sixteen two-character slices, with a
			// separator between slices and none after the last; an id formatted as ab12cd...
			// becomes ab/12/cd/... on a slash system. A formatted id shorter than 32 characters
			// makes Substring throw.
			for (int i = 0; i <= 30; i += 2)
			{
				dir += guid.Substring(i, 2);

				if (i != 30)
					dir += System.IO.Path.DirectorySeparatorChar;
			}

			return dir;
		}

		public IReadOnlyList<System.Guid> ListIds(System.Guid parentId)
		{
			// Searches only the top level of the same folder that item and link files use.
			String path = EnsureDirectory(this.Description, StringTable.GetString(85411));
			String prefix = CommandFormat.FormatGuid(parentId);
			String pattern = prefix + StringTable.GetString(85421);
			String[] files = Directory.GetFiles(path, pattern, SearchOption.TopDirectoryOnly);
			List<Guid> ret = new List<Guid>();

			foreach (String file in files)
			{
				try
				{
					// Skips the prefix and the one character after it in the name without its
					// extension. Whatever remains must parse as an id.
					String uuid = Path.GetFileNameWithoutExtension(file).Substring(prefix.Length + 1);
					ret.Add(CommandFormat.ParseGuid(uuid));
				}
				catch (Exception e)
				{
					// A file whose name does not parse is logged and skipped, so one stray file
					// does not fail the whole listing.
					string query = StringTable.GetString(84562) + file + StringTable.GetString(84602) + e.Message;
					LogWriter.Current.WriteLine(query);
				}
			}

			return ret;
		}

		public bool IsLinked(System.Guid id, System.Guid linkedId)
		{
			// Link files are named from both ids in order, so the check applies to this ordered
			// pair; swapping id and linkedId names a different file.
			return File.Exists(BuildPath(StringTable.GetString(85411), CommandFormat.FormatGuid(id) + StringTable.GetString(9954) + CommandFormat.FormatGuid(linkedId) + StringTable.GetString(87273)));
		}

		public TextReader OpenLinkedReader(System.Guid id, System.Guid linkedId)
		{
			return new StreamReader(BuildPath(StringTable.GetString(85411), CommandFormat.FormatGuid(id) + StringTable.GetString(9954) + CommandFormat.FormatGuid(linkedId) + StringTable.GetString(87273)));
		}

		public TextWriter OpenLinkedWriter(System.Guid id, System.Guid linkedId)
		{
			// A StreamWriter opened on a path creates the file or truncates an existing one. The
			// caller owns the returned writer and must dispose it.
			return new StreamWriter(BuildPath(StringTable.GetString(85411), CommandFormat.FormatGuid(id) + StringTable.GetString(9954) + CommandFormat.FormatGuid(linkedId) + StringTable.GetString(87273)));
		}

		public bool HasSettings
		{
			get
			{
				return File.Exists(BuildPath(StringTable.GetString(84582), StringTable.GetString(84589)));
			}
		}

		public TextReader OpenInputReader()
		{
			return new StreamReader(BuildPath(StringTable.GetString(84582), StringTable.GetString(84589)));
		}

		public TextWriter OpenOutputWriter()
		{
			return new StreamWriter(BuildPath(StringTable.GetString(84582), StringTable.GetString(84589)));
		}

		public bool Exists(System.Guid id)
		{
			return File.Exists(BuildPath(StringTable.GetString(85411), CommandFormat.FormatGuid(id) + StringTable.GetString(86670)));
		}

		public TextReader OpenItemReader(System.Guid id)
		{
			return new StreamReader(BuildPath(StringTable.GetString(85411), CommandFormat.FormatGuid(id) + StringTable.GetString(86670)));
		}

		public TextWriter OpenItemWriter(System.Guid id)
		{
			return new StreamWriter(BuildPath(StringTable.GetString(85411), CommandFormat.FormatGuid(id) + StringTable.GetString(86670)));
		}

		public bool IsLocked(System.Guid id)
		{
			return File.Exists(BuildPath(StringTable.GetString(84485), CommandFormat.FormatGuid(id) + StringTable.GetString(87178)));
		}

		public TextReader OpenLockedReader(Guid id)
		{
			return new StreamReader(BuildPath(StringTable.GetString(84485), CommandFormat.FormatGuid(id) + StringTable.GetString(87178)));
		}

		public TextWriter OpenLockedWriter(Guid id)
		{
			return new StreamWriter(BuildPath(StringTable.GetString(84485), CommandFormat.FormatGuid(id) + StringTable.GetString(87178)));
		}

		public bool HasLog
		{
			get
			{
				return File.Exists(BuildPath(StringTable.GetString(84582), StringTable.GetString(84495)));
			}
		}

		public TextReader OpenDefaultReader()
		{
			return new StreamReader(BuildPath(StringTable.GetString(84582), StringTable.GetString(84495)));
		}

		public TextWriter OpenDefaultWriter()
		{
			return new StreamWriter(BuildPath(StringTable.GetString(84582), StringTable.GetString(84495)));
		}

		/// <summary>
		/// Returns the directory of path with a trailing separator guaranteed.
		/// </summary>
		internal static string GetDirectoryPath(String path)
		{
			String ret = System.IO.Path.GetDirectoryName(path);

			// Adds a separator only when it is missing, so /data/store.log gives /data/ and the
			// string concatenation in EnsureDirectory yields a valid path.
			if (ret.EndsWith((System.IO.Path.DirectorySeparatorChar).ToString()) == false)
				ret += System.IO.Path.DirectorySeparatorChar;

			return ret;
		}

		internal static String EnsureDirectory(String path, String folder)
		{
			String returnFolder = GetDirectoryPath(path);

			returnFolder += folder;
			returnFolder += System.IO.Path.DirectorySeparatorChar;

			// Runs on every path resolve, so existence checks and readers also create any missing
			// folder.
			if (!Directory.Exists(returnFolder))
				Directory.CreateDirectory(returnFolder);

			return returnFolder;
		}

		internal static String CombinePath(String path, String folder, String fileName)
		{
			return EnsureDirectory(path, folder) + fileName;
		}

		private String BuildPath(String folder, String fileName)
		{
			return EnsureDirectory(this.Description, folder) + fileName;
		}

		public TextWriter OpenLogWriter()
		{
			return new StreamWriter(this.OutputFilePath);
		}

		public String OutputFilePath
		{
			get
			{
				return BuildPath(StringTable.GetString(84531), StringTable.GetString(84542));
			}
		}

		public String OutputText
		{
			get
			{
				String path = BuildPath(StringTable.GetString(84699), StringTable.GetString(84674));

				// A missing file yields a fixed string-table value instead of an exception.
				if (File.Exists(path) == false)
					return StringTable.GetString(87);

				using (StreamReader reader = new StreamReader(path))
					return reader.ReadToEnd();
			}
		}
	}

}
