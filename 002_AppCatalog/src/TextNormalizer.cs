/*
 * Reduces text to lower-case ASCII letters and digits and drops everything else, so "Ab-12 x"
 * becomes "ab12x".
 */
using System.Text;

namespace App.Catalog
{
    internal class TextNormalizer
    {
        /// <summary>
        /// The builder is reused across calls, so one instance should not serve two threads at
        /// once.
        /// </summary>
        private StringBuilder m_builder = new StringBuilder();

        public string Normalize(string text)
        {
            if (text == "")
            {
                return "";
            }
            m_builder.Clear();
            for (int i = 0; i < text.Length; i++)
            {
                char c = char.ToLower(text[i]);
                if (c >= 'a' && c <= 'z' || c >= '0' && c <= '9')
                {
                    m_builder.Append(c);
                }
            }
            return m_builder.ToString();
        }

        public TextNormalizer()
        {
        }
    }
}
