using System.Text;

namespace App.Catalog
{
    /// <summary>
    /// Keeps only the characters that IdentifierValidator allows: ASCII letters, digits, parentheses,
    /// braces, underscore and space; for example "Price [USD]" becomes "Price USD".
    /// </summary>
    internal class IdentifierSanitizer
    {
        public string Sanitize(string str)
        {
            StringBuilder sb = new StringBuilder(str.Length);

            foreach (char c in str)
            {
                if (((c >= 'a') && (c <= 'z')) || ((c >= 'A') && (c <= 'Z')) || ((c >= '0') && (c <= '9')) ||
                    (c == '(') || (c == ')') || (c == '{') || (c == '}') || (c == '_') || (c == ' '))
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }
    }
}
