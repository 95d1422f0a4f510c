/*
 * Escapes and unescapes text values for command lines with two ordered replacement tables built
 * once in the constructor. The encode table holds six string-table pairs, then a removal entry for
 * each control character below 32 that is not already an original. The decode table reverses the
 * pairs that have a non-empty replacement. The first pair is decoded through a NUL placeholder at
 * the start and end of the decode table.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Support
{
  /// <summary>
  /// Escapes and unescapes values written into command lines.
  /// </summary>
  internal class CommandEscaper
  {
    private List<EscapeEntry> encodeEntries;
    
    private List<EscapeEntry> decodeEntries;

    public CommandEscaper()
    {
      encodeEntries = new List<EscapeEntry>();
      encodeEntries.Add(new EscapeEntry(StringTable.GetString(10587), StringTable.GetString(83634)));
      encodeEntries.Add(new EscapeEntry(StringTable.GetString(39642), StringTable.GetString(83647)));
      encodeEntries.Add(new EscapeEntry(StringTable.GetString(16094), StringTable.GetString(83644)));
      encodeEntries.Add(new EscapeEntry(StringTable.GetString(83641), StringTable.GetString(83623)));
      encodeEntries.Add(new EscapeEntry(StringTable.GetString(83620), StringTable.GetString(83618)));
      encodeEntries.Add(new EscapeEntry(StringTable.GetString(94630), StringTable.GetString(83631)));

      // Control characters not covered above map to the empty string, so encoding drops them and
      // decoding cannot bring them back.
      for (char c = (char)0; c < (char)32; c++)
      {
        if (ContainsOriginal(c) == false)
        {
          encodeEntries.Add(new EscapeEntry(c.ToString(), ""));
        }
      }


      decodeEntries = new List<EscapeEntry>();
      // The first pair's replacement turns into NUL before any other decode entry runs, and NUL
      // turns into that pair's original only at the end. The other entries therefore work while
      // that text is held as NUL.
      decodeEntries.Add(new EscapeEntry(StringTable.GetString(83634), '\0'.ToString()));
      
      for (int i = 0 ; i < encodeEntries.Count ; i++)
      {
        // Entries with an empty replacement are skipped because String.Replace throws on an empty
        // old value. The first pair is left out here because the placeholder entries already
        // handle it.
        if(encodeEntries[i].Replacement != "" && encodeEntries[i].Original != StringTable.GetString(10587))
        {
          decodeEntries.Add(new EscapeEntry(encodeEntries[i].Replacement , encodeEntries[i].Original));
        }
      }

      decodeEntries.Add(new EscapeEntry('\0'.ToString() , StringTable.GetString(10587)));
      
    }

    /// <summary>
    /// Compares single-character strings only, so a multi-character original never counts as a
    /// match.
    /// </summary>
    private bool ContainsOriginal(char c)
    {
      string cs = c.ToString();
      for (int i = 0; i < encodeEntries.Count; i++)
      {
        if (encodeEntries[i].Original == cs)
        {
          return true;
        }
      }
      return false;
    }

    public string EncodeCommandValue(string text)
    {
      for (int i = 0 ; i < encodeEntries.Count ; i++)
      {
        // Replacements run in list order over the whole text, so each entry also sees output from
        // the entries before it.
        text = text.Replace(encodeEntries[i].Original , encodeEntries[i].Replacement);
      }
      return text;
    }

    public string DecodeCommandValue(string text)
    {
      for (int i = 0 ; i < decodeEntries.Count ; i++)
      {
        text = text.Replace(decodeEntries[i].Original , decodeEntries[i].Replacement);
      }
      return text;
    }

    private struct EscapeEntry
    {
      public string Original;

      public string Replacement;

      public EscapeEntry(string original , string replacement)
      {
        Original = original;
        Replacement = replacement;
      }
    }
  }
}
