using System.IO;

namespace Support
{
	/// <summary>
	/// Copies the whole content of a binary reader to a binary writer.
	/// </summary>
	class StreamCopier
	{
		private const int BufferSize = 65536;

		/// <summary>
		/// Reads reader from its current position to the end and writes every byte to writer.
		/// </summary>
		public void Copy(BinaryReader reader, BinaryWriter writer)
		{
			byte[] buffer = new byte[BufferSize];
			int count;

			while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
				writer.Write(buffer, 0, count);

			writer.Flush();
		}
	}
}
