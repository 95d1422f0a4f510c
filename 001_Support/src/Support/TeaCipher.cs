namespace Support
{
   /// <summary>
    /// Utility structure designed to decrypt 64 bit blocks using tea.
    /// </summary>
    class TeaCipher
    {
        /// <summary>
        /// Take an encrypted block as two sets of 32 bit integers and decrypt it with a 128 bit key.  Output is two 32 bit integers
        /// holding the decrypted block.
        /// </summary>
        /// <param name="fH">The first/highest 32 bits of the encrypted block.</param>
        /// <param name="fL">The second/lowest 32 bits of the encrypted block.</param>
        /// <param name="H">The first/highest 32 bits of the decrypted block.</param>
        /// <param name="L">The second/lowest 32 bits of the decrypted block.</param>
        /// <param name="k0">The first 32 bits of the key.</param>
        /// <param name="k1">The second 32 bits of the key.</param>
        /// <param name="k2">The third 32 bits of the key.</param>
        /// <param name="k3">The fourth 32 bits of the key.</param>
        public static void DecryptBlock(uint fH, uint fL, out uint H, out uint L, uint k0, uint k1, uint k2, uint k3) {
            // Runs 32 rounds, undoing the rounds in reverse order. The sum starts at 32 times
            // delta, taken modulo 2^32, and drops by delta after each round.
            uint y = fH;
            uint z = fL;
            uint sum = 0xC6EF3720;
            uint delta = 0x9e3779b9;
            uint n = 32;


            while (n-- > 0) {
                // Relies on uint arithmetic wrapping silently, which is the default outside a
                // checked context.
                z -= ((y << 4) + k2) ^ (y + sum) ^ ((y >> 5) + k3); 
                y -= ((z << 4) + k0) ^ (z + sum) ^ ((z >> 5) + k1); 
                sum -= delta;
            }

            H = y;
            L = z;
        }
    }
}
