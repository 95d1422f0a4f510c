/*
 * Computes a 32-bit FNV-1a hash over a string's UTF-16 code units by XOR then multiply. Null
 * yields 0, and an empty string yields the offset basis 2166136261.
 */
namespace App.Catalog
{
    internal sealed class Fnv1aHash
    {
        internal static uint ComputeHash(string text)
        {
            uint hash = default(uint);
            if (text != null)
            {
                hash = 2166136261u;
                for (int i = 0; i < text.Length; i++)
                {
                    hash = ((uint)text[i] ^ hash) * 16777619u;
                }
            }
            return hash;
        }
    }
}
