// Stand-in for the LumenWorks base CsvReader: reads CSV as RFC 4180 writes it. Fields are
// separated by commas; a field in double quotes may hold commas, line breaks and doubled quotes
// (one quote each); an empty field reads as "". Empty lines are skipped. A record whose number of
// fields differs from the header's is an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
	public class CsvReader : IDisposable
	{
		readonly TextReader reader;
		readonly string[] headers;
		string[] fields;
		long index = -1;

		/// <summary>
		/// With hasHeaders the first record names the fields.
		/// </summary>
		public CsvReader(TextReader reader, bool hasHeaders)
		{
			this.reader = reader;
			if (hasHeaders)
				headers = ReadRecord() ?? new string[0];
		}

		public bool HasHeaders
		{
			get { return headers != null; }
		}

		/// <summary>
		/// The number of fields of a record: the header's, else the current record's.
		/// </summary>
		public int FieldCount
		{
			get { return headers != null ? headers.Length : fields != null ? fields.Length : 0; }
		}

		public string[] GetFieldHeaders()
		{
			return headers == null ? new string[0] : (string[])headers.Clone();
		}

		/// <summary>
		/// The index of the current record, from 0; -1 before the first.
		/// </summary>
		public virtual long CurrentRecordIndex
		{
			get { return index; }
		}

		public virtual string this[int field]
		{
			get { return fields[field]; }
		}

		/// <summary>
		/// Moves to the next record; false at the end of the input.
		/// </summary>
		public virtual bool ReadNextRecord()
		{
			string[] record = ReadRecord();
			if (record == null)
				return false;
			if (headers != null && record.Length != headers.Length)
				throw new FormatException(string.Format("Record {0} has {1} fields, the header {2}.", index + 1, record.Length, headers.Length));
			fields = record;
			index++;
			return true;
		}

		string[] ReadRecord()
		{
			while (reader.Peek() == '\r' || reader.Peek() == '\n')
				reader.Read();
			if (reader.Peek() < 0)
				return null;
			var record = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			while (true)
			{
				int c = reader.Read();
				if (quoted)
				{
					if (c < 0)
						throw new FormatException("A quoted field is not closed at the end of the input.");
					if (c != '"')
						field.Append((char)c);
					else if (reader.Peek() == '"')
						field.Append((char)reader.Read());
					else
						quoted = false;
				}
				else if (c == '"' && field.Length == 0)
					quoted = true;
				else if (c == ',' || c == '\r' || c == '\n' || c < 0)
				{
					record.Add(field.ToString());
					field.Clear();
					if (c == ',')
						continue;
					if (c == '\r' && reader.Peek() == '\n')
						reader.Read();
					return record.ToArray();
				}
				else
					field.Append((char)c);
			}
		}

		public void Dispose()
		{
			reader.Dispose();
		}
	}
}
