/*
 * Splits CSV text into rows of fields in a single pass that tracks whether it is inside quotes.
 * While it is inside quotes, commas and line breaks are kept as text. A field ends at a comma, and
 * a row ends at \n or \r\n. Any text left after the last line break becomes the final row.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Splits CSV text into rows of fields. A double-quoted field may hold commas, line breaks and ""
/// for a quote; a trailing line break adds no row.
/// </summary>
public static class CsvParser
{
    public static string[][] Parse(string text)
    {
        var rows = new List<string[]>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                // Inside quotes, a doubled quote becomes one quote and skips its partner, so
                // "a""b" gives a"b. A single quote closes the quoted part, and later characters
                // still join the same field.
                if (c != '"')
                    field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"')
                    field.Append(text[++i]);
                else
                    quoted = false;
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Clear();
            }
            else if (c == '\n' || (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n'))
            {
                // For \r\n the \r is skipped so the \n is not read again. A lone \r that is not
                // followed by \n falls through to the else branch and stays in the field.
                if (c == '\r')
                    i++;
                row.Add(field.ToString());
                field.Clear();
                rows.Add(row.ToArray());
                row.Clear();
            }
            else
            {
                field.Append(c);
            }
        }
        // An unterminated last line still becomes a row, but after a final line break nothing is
        // left. So "a,b\n" gives one row, and empty text gives no rows.
        if (field.Length > 0 || row.Count > 0)
        {
            row.Add(field.ToString());
            rows.Add(row.ToArray());
        }
        return rows.ToArray();
    }
}
