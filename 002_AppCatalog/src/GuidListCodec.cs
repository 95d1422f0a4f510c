/*
 * Converts a list of GUIDs to and from one string, each GUID in 32-digit "N" form without hyphens,
 * separated by semicolons.
 */
namespace App.Catalog;
using System;
using System.Collections.Generic;
internal class GuidListCodec
{
    private const string Separator = ";";
    private static readonly char[] SeparatorChars = new char[] { ';' };
    public static string JoinGuids(IReadOnlyList<Guid> guids)
    {
        string text = "";
        foreach (Guid current in guids)
        {
            // Empty text marks the first item, so no separator leads; an empty list yields an
            // empty string.
            if (text == "")
            {
                text += current.ToString("N");
            }
            else
            {
                text = text + Separator + current.ToString("N");
            }
        }
        return text;
    }
    public static IReadOnlyList<Guid> SplitGuids(string text)
    {
        // Empty entries are dropped, so an empty string or stray semicolons give no items; any
        // other malformed piece makes ParseExact throw a FormatException.
        string[] array = text.Split(GuidListCodec.SeparatorChars, StringSplitOptions.RemoveEmptyEntries);
        List<Guid> list = new List<Guid>();
        string[] array2 = array;
        for (int i = 0; i < array2.Length; i++)
        {
            string s = array2[i];
            list.Add(Guid.ParseExact(s, "N"));
        }
        return list;
    }
}
