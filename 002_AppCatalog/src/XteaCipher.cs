 

namespace App.Catalog {
    internal class XteaCipher {
        /// <summary>
        /// TEA C# style implementation.
        /// </summary>
        /// <param name="v0">The v0.</param>
        /// <param name="v1">The v1.</param>
        /// <param name="v0_result">The resulting v0.</param>
        /// <param name="v1_result">The resulting v1.</param>
        /// <param name="yours_k0">The yours_k0.</param>
        /// <param name="yours_k1">The yours_k1.</param>
        /// <param name="yours_k2">The yours_k2.</param>
        /// <param name="yours_k3">The yours_k3.</param>
        public static void EncryptBlock( uint v0, uint v1, out uint v0_result, out uint v1_result, uint yours_k0, uint yours_k1, uint yours_k2, uint yours_k3 ) {
            // sum starts at this value and drops by delta after each of the 32 rounds. All
            // arithmetic is on uint and relies on wrapping modulo 2^32; a checked context would
            // throw.
            uint sum = 3337565984,
                delta = 2654435769;

            // counting down from definite 32
            byte n = 32;

            // 32 cycles of this
            while ( n-- > 0 ) {
                // v1 is updated first using the current v0, then v0 using the new v1. Swapping the
                // two lines changes the result.
                v1 -= ( ( v0 << 4 ) + yours_k2 ) ^ ( v0 + sum ) ^ ( ( v0 >> 5 ) + yours_k3 );
                v0 -= ( ( v1 << 4 ) + yours_k0 ) ^ ( v1 + sum ) ^ ( ( v1 >> 5 ) + yours_k1 );
                sum -= delta;
            }

            v0_result = v0; v1_result = v1;
        }
    }
}
