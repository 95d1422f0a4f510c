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
		/// Reads a from its current position to the end and writes every byte to b.
		/// </summary>
		public void Copy(BinaryReader a, BinaryWriter b)
		{
			byte[] buffer = new byte[BufferSize];
			int count;

			while ((count = a.Read(buffer, 0, buffer.Length)) > 0)
				b.Write(buffer, 0, count);

			b.Flush();
		}
	}
}
