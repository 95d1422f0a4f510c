/*
 * Writes a paragraph as one HTML line to the given TextWriter. It uses the same encoding, wrapping
 * and replacement chain as HtmlDocumentWriter.WriteHeading, except for the targets of the first
 * two of the eight middle replacements.
 */
using System;
using System.Text;
using System.IO;
using System.Net;

namespace Support
{
  internal class TextHtmlWriter
  {
    /// <summary>
    /// The writer comes from the caller and is never flushed or disposed here.
    /// </summary>
    private System.IO.TextWriter writer;

    public TextHtmlWriter(System.IO.TextWriter writer)
    {
      this.writer = writer;
    }

    public void WriteParagraph(string txt)
    {
      // The replacements apply in order to the wrapped line, so later entries also act on text
      // inserted by earlier ones. Those same two middle entries are the only difference from the
      // heading output.
      writer.WriteLine((StringTable.GetString(83628) + WebUtility.HtmlEncode(txt) + StringTable.GetString(83794)).
                  Replace(StringTable.GetString(16094), StringTable.GetString(83805)).
                  Replace(StringTable.GetString(39642), "").


                  Replace(StringTable.GetString(5463),StringTable.GetString(83782)).
                  Replace(StringTable.GetString(5459), StringTable.GetString(83789)).
                  Replace(StringTable.GetString(5470),StringTable.GetString(83828)).
                  Replace(StringTable.GetString(5466), StringTable.GetString(83824)).
                  Replace(StringTable.GetString(5445),StringTable.GetString(83835)).
                  Replace(StringTable.GetString(5441), StringTable.GetString(83815)).
                  Replace(StringTable.GetString(5452),StringTable.GetString(83810)).
                  Replace(StringTable.GetString(5448), StringTable.GetString(83822)).
      
                  Replace(StringTable.GetString(83817), "").
                  Replace(StringTable.GetString(83729), StringTable.GetString(83794)).
                  Replace(StringTable.GetString(83718), StringTable.GetString(83724)).
                  Replace(StringTable.GetString(83718) , StringTable.GetString(83724)).
                  Replace(StringTable.GetString(83817) , ""));
    }
  }
}
