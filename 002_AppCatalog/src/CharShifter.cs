namespace App.Catalog {
    /// <summary>
    /// String breaker.
    /// </summary>
    internal class CharShifter 
     {
        /// <summary>
        /// Transform.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string ShiftCharacters( string value ) {
            // Applying this twice returns the input, since the two ranges map onto each other.
            // Example: 'A' (65) becomes 'p' (112), and 'p' becomes 'A'.
            var ch = value.ToCharArray();
			
            for( var i=0; i<ch.Length; ++i ) {
                ch[i] = ShiftCharacter( ch[i] );
            }

            return new string( ch );
        }

        /// <summary>
        /// Transforms the letter.
        /// </summary>
        /// <param name="ch">The ch.</param>
        /// <returns></returns>
        private static char ShiftCharacter( char ch ) {
            // if it's in this range we can reverse it by 47
            if ( ch >= 32 && ch <= 78 ) {
                ch = (char)( ch + 47 );
                return ch;
            }

            // if it's in this range we can reverse it by 47
            if ( ch >= 79 && ch <= 125 ) {
                ch = (char)(ch - 47 );
                return ch;
            }

            // Characters outside 32 to 125, including '~' (126) and all non-ASCII characters, pass
            // through unchanged.
            return ch;
        }
    }
}
