using UnityEngine;
using System.Collections;

using System.IO;

namespace CsvHandler
{
    /// <summary>
    /// Reads CSV text one line at a time, so a quoted field cannot span lines; a line break inside
    /// quotes ends the row.
    /// </summary>
    public class CsvReader : StreamReader
    {
        public CsvReader(System.IO.Stream stream)
            : base(stream)
        {
        }

        public CsvReader(string filename)
            : base(filename)
        {
        }

        /// <summary>
        /// Reads a row of data from a CSV file
        /// </summary>
        public bool ReadRow(CsvRow row)
        {
            // Stores the raw line so callers can see the text the fields came from.
            row.LineText = ReadLine();
            // A null (end of stream) or an empty line both stop reading, so a blank line in the
            // middle of a file ends the read just like the end of the file.
            if (string.IsNullOrEmpty(row.LineText))
                return false;

            int pos = 0;
            int rows = 0;

            while (pos < row.LineText.Length)
            {
                string value;

                // Special handling for quoted field
                if (row.LineText[pos] == '"')
                {
                    // Skip initial quote
                    pos++;

                    // Parse quoted value
                    int start = pos;
                    while (pos < row.LineText.Length)
                    {
                        // Test for quote character
                        if (row.LineText[pos] == '"')
                        {
                            // Found one
                            pos++;

                            // If two quotes together, keep one
                            // Otherwise, indicates end of value
                            if (pos >= row.LineText.Length || row.LineText[pos] != '"')
                            {
                                // Steps back onto the closing quote so the Substring below leaves
                                // it out; the comma skip that follows moves past it.
                                pos--;
                                break;
                            }
                        }
                        // On a doubled quote this second step moves past the second quote, so the
                        // pair stays inside the value and is collapsed below.
                        pos++;
                    }
                    // Example: for "a""b",c the value is a""b, which the Replace turns into a"b.
                    value = row.LineText.Substring(start, pos - start);
                    value = value.Replace("\"\"", "\"");
                }
                else
                {
                    // Parse unquoted value
                    int start = pos;
                    // An unquoted field runs up to the next comma with no trimming, so spaces
                    // around a value are kept.
                    while (pos < row.LineText.Length && row.LineText[pos] != ',')
                        pos++;
                    value = row.LineText.Substring(start, pos - start);
                }

                // Add field to list
                if (rows < row.Count)
                    row[rows] = value;
                else
                    row.Add(value);
                rows++;

                // Eat up to and including next comma
                while (pos < row.LineText.Length && row.LineText[pos] != ',')
                    pos++;
                // A trailing comma ends the loop without adding an empty last field, so "a," gives
                // one field, not two.
                if (pos < row.LineText.Length)
                    pos++;
            }
            // Delete any unused items
            while (row.Count > rows)
                row.RemoveAt(rows);

            // Return true if any columns read
            return (row.Count > 0);
        }
    }

    /// <summary>
    /// Reused across calls: existing slots are overwritten and extra ones removed, so one row
    /// object can be passed to ReadRow for every line.
    /// </summary>
    public class CsvRow : ArrayList
    {
        public string LineText { get; set; }
    }
}
