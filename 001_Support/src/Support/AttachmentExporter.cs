/*
 * Copies one stored row attachment out of the database into a file under a log-storage folder and
 * returns that file's full path. ExportAttachment finds the attachment by table, row and
 * attachment id. It strips the attachment name to a small character set through SanitizeFileName
 * and IsAllowedChar, and prefixes the result with the attachment id, which keeps files from
 * different attachments apart. It then streams the bytes across with StreamCopier and leaves the
 * written file marked read-only.
 */
using System.Text;
using System.IO;
using CymeNex.Database;
using CymeNex.Design;
using System;

namespace Support
{
	class AttachmentExporter
	{

		DatabaseContext database;

		public AttachmentExporter(DatabaseContext databaseContext)
		{
			database = databaseContext;
		}

		public string ExportAttachment(Guid tableId, Guid rowId, Guid attachmentId)
		{
			CymeNex.Database.RowAttachment rowAttachment = this.database.GetTable(tableId).GetTableRow(rowId).GetAttachment(attachmentId);
			string filePath;

			using (Stream privateAttachmentStream = rowAttachment.GetAttachmentStreamReader())
			{
				BinaryReader privateAttachmentReader = new BinaryReader(privateAttachmentStream);

				string privateAttachmentName = SanitizeFileName(rowAttachment.Name);
				string privateAttachmentExtension = Path.GetExtension(privateAttachmentName);
				string privateAttachmentNameOnly = Path.GetFileNameWithoutExtension(privateAttachmentName);

				// An extension equal to one string-table entry is replaced by another entry before
				// the file name is rebuilt.
				if (privateAttachmentExtension == StringTable.GetString(7013))
					privateAttachmentExtension = StringTable.GetString(85462);

				string privateTempFileName = attachmentId.ToString(StringTable.GetString(8457)) + StringTable.GetString(9954) + privateAttachmentNameOnly + privateAttachmentExtension;
				filePath = AppContext.Instance.LogStorage.ResolvePath(StringTable.GetString(30291)) + privateTempFileName;

				// An earlier export of the same attachment left this file read-only through the
				// last step below. Setting the attributes to Archive alone clears that flag, so
				// the writer can overwrite the file.
				if (File.Exists(filePath))
					File.SetAttributes(filePath, FileAttributes.Archive);

				using (BinaryWriter privateTempFileWriter = AppContext.Instance.LogStorage.CreateBinaryWriter(StringTable.GetString(30291), privateTempFileName))
				{

					StreamCopier csAttachment = new StreamCopier();
					csAttachment.Copy(privateAttachmentReader, privateTempFileWriter);
					privateTempFileWriter.BaseStream.Dispose();
				}
			}

			File.SetAttributes(filePath, FileAttributes.ReadOnly | FileAttributes.Archive);
			return filePath;

		}

		public static void Prepare()
		{

		}

		private string SanitizeFileName(String name)
		{
			// Keeps only the characters IsAllowedChar accepts, in their original order; for
			// example "Q3 report (final).pdf" becomes "Q3 report final.pdf". A name with no
			// allowed characters comes out empty.
			StringBuilder sb = new StringBuilder(name.Length);

			foreach (char character in name)
			{
				if (IsAllowedChar(character))
					sb.Append(character);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Only ASCII letters, digits, space, underscore, hyphen and dot pass, so accented letters
		/// and path separators are dropped.
		/// </summary>
		private bool IsAllowedChar(Char character)
		{
			if (character >= 'a' && character <= 'z')
				return true;

			if (character >= 'A' && character <= 'Z')
				return true;

			if (character >= '0' && character <= '9')
				return true;

			if (character == ' ')
				return true;

			if (character == '_')
				return true;

			if (character == '-')
				return true;

			if (character == '.')
				return true;

			return false;
		}

	}
}
