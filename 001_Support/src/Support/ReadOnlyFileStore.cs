/*
 * Reads a store rooted at one file: the root opens as UTF-8 text, and attachments resolve through
 * FileStore's folder layout. The existence check is skipped, so a missing attachment comes back
 * with Exists false.
 */
using System;
using System.IO;
using System.Text;

namespace Support
{
	class ReadOnlyFileStore : IFileSource
	{
		private String rootPath;

		public ReadOnlyFileStore(String path)
		{
			this.rootPath = path;
		}

		public StreamReader OpenTextReader()
		{
			return new StreamReader(this.rootPath, Encoding.UTF8);
		}

		public IBinaryDataSource GetBinaryData(System.Guid tableId, System.Guid rowId)
		{
			return new FileAttachment(FileStore.BuildAttachmentPath(this.rootPath, tableId, rowId), true);
		}

		protected string RootPath
		{
			get
			{
				return rootPath;
			}
		}

	}
}
