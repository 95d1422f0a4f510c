namespace Support
{
	/// <summary>
	/// A hash function is a special mathematical function that performs two main tasks: it maps data of arbitrary size to fixed-size values; and it maps the same value consistently to the same hash value.
	/// </summary>
	internal sealed class Fnv1aHash
	{
		/// <summary>
		/// A hash function is a special mathematical function that performs two main tasks: it maps data of arbitrary size to fixed-size values; and it maps the same value consistently to the same hash value.
		/// </summary>
		/// <param name="data">Data to be hashed.</param>
		/// <returns>Integer that represents the data that was suppplied in a hash.</returns>
		internal static uint Compute(string data)
		{
			uint hash = 0;
			// Null hashes to 0, while an empty string hashes to the offset basis 2166136261, so
			// the two differ.
			if (data != null)
			{
				hash = 2166136261;
				// The multiplication wraps modulo 2^32 in an unchecked context; for example "a"
				// (0x61) gives 0xE40C292C.
				for (int index = 0; index < data.Length; index++)
					hash = (data[index] ^ hash) * 16777619;
			}
			return hash;
		}
	}
}
