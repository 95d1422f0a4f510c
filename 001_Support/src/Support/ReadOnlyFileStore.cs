using System;
using System.IO;
using System.Text;

namespace Support
{
	/// <summary>
	/// Read-only view of a file store root; attachments are returned without checking that they
	/// exist.
	/// </summary>
	class ReadOnlyFileStore : IFileSource
	{
		private String rootPath;

		public ReadOnlyFileStore(String a)
		{
			this.rootPath = a;
		}

		public StreamReader OpenTextReader()
		{
			return new StreamReader(this.rootPath, Encoding.UTF8);
		}

		public IBinaryDataSource GetBinaryData(System.Guid a, System.Guid b)
		{
			return new FileAttachment(FileStore.BuildAttachmentPath(this.rootPath, a, b), true);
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
