/*
 * Reads comma-separated rows one at a time from text split on newlines, handling double-quoted
 * values that use doubled quotes as escapes.
 */
using System;
namespace CsvHandler
{
	public class CsvAssetReader 
	{
	
		public string[] lines;
		public int index;
	
		public CsvAssetReader(string text)
		{
			index = 0;
			lines = text.Split('\n');
		}
	
		/// <summary>
		/// Fills row with the next line's values, reusing its existing entries and trimming any
		/// extras. Returns false at the end of the text and also on an empty line, which still
		/// advances index, so a blank line stops a caller that loops until false.
		/// </summary>
		public bool ReadRow (CsvRow row)
		{
			if(index == lines.Length){
				return false;
			}
			
			row.LineText = lines[index];
			index++;
			if (String.IsNullOrEmpty(row.LineText))
				return false;
			int pos = 0;
			int rows = 0;
		
			while (pos < row.LineText.Length)
			{
				string value;
			
				if (row.LineText[pos] == '"')
				{
					// Quoted value
					pos++;
				
					// Find single quote
					int start = pos;
					// Walks to the closing quote, stepping over each doubled pair. Example:
					// "x""y",z yields x"y and then z; with no closing quote, the value runs to the
					// end of the line.
					while (pos < row.LineText.Length)
					{
						if (row.LineText[pos] == '"')
						{
							pos++;
							if (pos >= row.LineText.Length || row.LineText[pos] != '"')
							{
								// single quote, exit
								pos--;
								break;
							}
						}
						pos++;
					}
					value = row.LineText.Substring(start, pos - start);
					// Unquote
					value = value.Replace("\"\"", "\"");
				}
				else
				{
					// Non-quoted string
                    int start = pos;
                    while ((pos < row.LineText.Length) && (row.LineText[pos] != ','))
                    {
                        pos++;
                    }

                    value = row.LineText.Substring(start, pos - start);
				}
			
				// Add value
				if (rows < row.Count)
					row[rows] = value;
				else
					row.Add(value);
				rows++;
			
	            // Skip end of row
	            while ((pos < row.LineText.Length) && (row.LineText[pos] != ','))
	                pos++;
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
}
