using System.Linq;


namespace Support
{
    /// <summary>
    /// Utility that shifts every character from space to '}' by 47 places within that range,
    /// so that shifting a text twice restores it.
    /// </summary>
    class TextShifter
    {
        /// <summary>
        /// Applying this twice returns the input unchanged, because the mapping is its own inverse.
        /// </summary>
        static public string ShiftText(string input) {
            char[] data = input.ToCharArray();

            for (int i = 0; i < data.Length; i++)
                data[i] = TextShifter.RotateChar(data[i]);

            return new string(data);
        }


        static private char RotateChar(char input) {
            int letter = (int)input;
            bool valid = true;

            // The 94 characters from space to '}' split into two halves of 47, and each half maps
            // onto the other. For example, 'A' (65) becomes 'p' (112), and 'p' becomes 'A' again.
            if ((int)' ' <= letter && letter <= (int)'N')
                letter += 47;

            else if ((int)'O' <= letter && letter <= (int)'}')
                letter -= 47;

            else
                valid = false;

            // Characters outside the range pass through unchanged.
            if (valid)
                return (char)letter;
            else
                return input;

        }
    }
}
