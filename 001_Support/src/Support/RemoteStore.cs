/*
 * Provides the same storage operations as the file-based store, but over a REST client. Readers
 * fetch the whole response body up front and wrap it in a StringReader. Writers are
 * CallbackStringWriter instances that buffer text and hand it to the client only when disposed, so
 * a writer that is never disposed sends nothing. Yes/no queries parse the response body with
 * Boolean.Parse, and members with no remote counterpart throw NotSupportedException.
 */
using CymeNex;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Support
{
	class RemoteStore : CommandWriter, ISyncSession, IDisposable, IStorageAccess
	{
		private IServerRestClient client;

		public RemoteStore(IServerRestClient restClient)
		{
			this.client = restClient;
		}

		/// <summary>
		/// Each command line from the CommandWriter base goes to the client as one call. Failures
		/// are rewrapped as ReportStateException, and the session is not disposed.
		/// </summary>
		protected override void WriteCommand(String txt)
		{
			try
			{
				this.client.SetServerName(txt);
			}
			catch (System.Exception ex)
			{
				throw new ReportStateException(StringTable.GetString(85243) + ex.Message);
			}
		}

		public string Description
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public string Name
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public void ImportData(System.Guid tableId, System.Guid rowId, System.IO.BinaryReader reader)
		{
			try
			{
				// Passes the reader's underlying stream; the reader itself is left for the caller
				// to dispose.
				this.client.UploadFile(tableId, rowId, reader.BaseStream);
			}
			catch (System.Exception ex)
			{
				throw new System.ApplicationException(StringTable.GetString(85128) + rowId.ToString() + StringTable.GetString(85246) + ex.Message, ex);
			}
		}

		public bool AttachmentExists(System.Guid tableId, System.Guid rowId)
		{
			// .Result blocks the calling thread until the response body has been read.
			return Boolean.Parse(this.client.GetRecord(tableId, rowId).Content.ReadAsStringAsync().Result);
		}

		public System.IO.Stream OpenStream(System.Guid tableId, System.Guid rowId)
		{
			throw new System.NotSupportedException();
		}

		public string ReadText(Guid tableId, Guid rowId)
		{
			throw new System.NotSupportedException();
		}

		public IReadOnlyList<System.Guid> ListIds(System.Guid parentId)
		{
			return GuidListSerializer.Split(this.client.GetRows(parentId).Content.ReadAsStringAsync().Result);
		}

		public bool IsLinked(System.Guid id, System.Guid linkedId)
		{
			return Boolean.Parse(this.client.GetChildRows(id, linkedId).Content.ReadAsStringAsync().Result);
		}

		public System.IO.TextReader OpenLinkedReader(System.Guid id, System.Guid linkedId)
		{
			return new System.IO.StringReader(this.client.GetRelatedRows(id, linkedId).Content.ReadAsStringAsync().Result);
		}

		public System.IO.TextWriter OpenLinkedWriter(System.Guid id, System.Guid linkedId)
		{
			// The delegate captures id and linkedId, so the text buffered in the writer is saved
			// against this pair when the writer is disposed.
			CallbackStringWriter.WriteCallback d = delegate(string c) { this.client.SaveLinkedData(id, linkedId, c); };
			return new CallbackStringWriter(d);
		}

		public bool HasSettings
		{
			get
			{
				return Boolean.Parse(this.client.GetDatabases().Content.ReadAsStringAsync().Result);
			}
		}

		public System.IO.TextReader OpenInputReader()
		{
			return new System.IO.StringReader(this.client.GetSettings().Content.ReadAsStringAsync().Result);
		}

		public System.IO.TextWriter OpenOutputWriter()
		{
			// CreateDatabase is passed directly as the callback and receives the full buffered
			// text once.
			return new CallbackStringWriter(this.client.CreateDatabase);
		}

		public bool Exists(System.Guid id)
		{
			return Boolean.Parse(this.client.GetTable(id).Content.ReadAsStringAsync().Result);
		}

		public System.IO.TextReader OpenItemReader(System.Guid id)
		{
			return new System.IO.StringReader(this.client.GetItem(id).Content.ReadAsStringAsync().Result);
		}

		public System.IO.TextWriter OpenItemWriter(System.Guid id)
		{
			CallbackStringWriter.WriteCallback b = delegate(string c) { this.client.RenameTable(id, c); };
			return new CallbackStringWriter(b);
		}

		public bool IsLocked(System.Guid id)
		{
			return Boolean.Parse(this.client.IsLocked(id).Content.ReadAsStringAsync().Result);
		}

		public System.IO.TextReader OpenLockedReader(Guid id)
		{
			return new System.IO.StringReader(this.client.GetField(id).Content.ReadAsStringAsync().Result);
		}

		public System.IO.TextWriter OpenLockedWriter(Guid id)
		{
			CallbackStringWriter.WriteCallback b = delegate(string c) { this.client.RenameField(id, c); };
			return new CallbackStringWriter(b);
		}

		/// <summary>
		/// The remote store holds no sync-location file, so this is always false.
		/// </summary>
		public bool HasLog
		{
			get
			{
				return false;
			}
		}

		public System.IO.TextReader OpenDefaultReader()
		{
			throw new System.NotSupportedException();
		}

		public System.IO.TextWriter OpenDefaultWriter()
		{
			throw new System.NotSupportedException();
		}

		public System.IO.TextWriter OpenLogWriter()
		{
			throw new System.NotSupportedException();
		}

		public string OutputFilePath
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public string OutputText
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		/// <summary>
		/// Nothing is released here: the REST client is not disposed and stays with whoever
		/// supplied it.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
