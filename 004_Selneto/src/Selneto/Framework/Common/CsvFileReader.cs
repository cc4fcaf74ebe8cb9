/*
 * Reads and writes delimited text one line per row, with the separator character chosen by the
 * caller. CsvFileWriter joins a CsvRow's values into one line and quotes any value that holds a
 * quote or the separator. CsvFileReader splits a line back into the same CsvRow and undoes that
 * quoting. Both keep the raw line in LineText, so a caller can see exactly what was written or
 * read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Selneto.Framework.Common
{
	public class CsvRow : List<string> 
	{
		public string LineText { get; set; }
	}

	public class CsvFileWriter : StreamWriter 
	{
		private char _Separator;
		public CsvFileWriter(Stream stream, char sSeparator) : base(stream) 
		{
			this._Separator = sSeparator;
		}

		public CsvFileWriter(string filename, char sSeparator) : base(filename) 
		{
			this._Separator = sSeparator;
		}

		/// <summary>
		/// Example with separator ',': the values a, b,c and x"y are written as a,"b,c","x""y".
		/// </summary>
		public void WriteRow(CsvRow row) 
		{
			StringBuilder builder = new StringBuilder();
			bool _FirstColumn = true;
			foreach (string _Column in row) 
			{
				// Add separator if this isn't the first value
				if (!_FirstColumn) builder.Append(this._Separator);
				// Implement special handling for values that contain quotes or the separator
				if (_Column.IndexOfAny(new char[] { '"', this._Separator }) != -1) 
				{
					builder.AppendFormat("\"{0}\"", _Column.Replace("\"", "\"\""));
				}
				else builder.Append(_Column);
				_FirstColumn = false;
			}
			row.LineText = builder.ToString();
			WriteLine(row.LineText);
		}
	}

	public class CsvFileReader : StreamReader 
	{
		private char _Separator;
		public CsvFileReader(Stream stream, char sSeparator) : base(stream) 
		{
			this._Separator = sSeparator;
		}

		public CsvFileReader(string filename, char sSeparator) : base(filename) 
		{
			this._Separator = sSeparator;
		}

		/// <summary>
		/// Fills the given row in place: existing entries are overwritten, extra ones are added and
		/// leftovers are trimmed, so one CsvRow can be reused for every line. Returns false at end
		/// of input or on an empty line. A trailing separator adds no empty final value, because
		/// the loop ends once the position reaches the line length.
		/// </summary>
		public bool ReadRow(CsvRow row) 
		{
			row.LineText = ReadLine();
			if (String.IsNullOrEmpty(row.LineText)) return false;
		
			int _Pos = 0;
			int _Rows = 0;
		
			while (_Pos < row.LineText.Length) 
			{
				string _Value;
                if (row.LineText[_Pos] == '"') 
				{
					_Pos++;

					int _Start = _Pos;
					// Trace for "a""b",c: the doubled quote is stepped over as content, and the
					// quote before the comma ends the value, giving a"b after the replace below.
					while (_Pos < row.LineText.Length) 
					{
						if (row.LineText[_Pos] == '"') 
						{
							_Pos++;
							if (_Pos >= row.LineText.Length || row.LineText[_Pos] != '"') 
							{
								_Pos--;
								break;
							}
						}
						_Pos++;
					}
					_Value = row.LineText.Substring(_Start, _Pos - _Start);
					_Value = _Value.Replace("\"\"", "\"");
				}
				else 
				{
					int _Start = _Pos;
					while (_Pos < row.LineText.Length && row.LineText[_Pos] != this._Separator) _Pos++;
					_Value = row.LineText.Substring(_Start, _Pos - _Start);
				}

				if (_Rows < row.Count) row[_Rows] = _Value;
				else row.Add(_Value);
				_Rows++;
				
				while (_Pos < row.LineText.Length && row.LineText[_Pos] != this._Separator) _Pos++;
				if (_Pos < row.LineText.Length) _Pos++;
			}
			while (row.Count > _Rows) row.RemoveAt(_Rows);
			
			return (row.Count > 0);
		}
	}
}
