using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;

namespace LumenWorks.Framework.IO.Csv
{
	/// <summary>
	/// A CSV reader that keeps every record it reads, so it can move back over them, and that
	/// gives the whole file as a bindable list of string[] rows (IListSource).
	/// </summary>
	public partial class CachedCsvReader
	{
		readonly List<string[]> records = new List<string[]>();
		int current = -1;

		public CachedCsvReader(TextReader reader, bool hasHeaders)
			: base(reader, hasHeaders)
		{
		}

		public override long CurrentRecordIndex
		{
			get { return current; }
		}

		public override string this[int field]
		{
			get { return records[current][field]; }
		}

		/// <summary>
		/// The next record: from the cache after a move back, else read from the input and kept.
		/// </summary>
		public override bool ReadNextRecord()
		{
			if (current + 1 < records.Count)
			{
				current++;
				return true;
			}
			if (!base.ReadNextRecord())
				return false;
			string[] record = new string[FieldCount];
			for (int i = 0; i < record.Length; i++)
				record[i] = base[i];
			records.Add(record);
			current = records.Count - 1;
			return true;
		}

		/// <summary>
		/// Back before the first record.
		/// </summary>
		public void MoveToStart()
		{
			current = -1;
		}

		/// <summary>
		/// Moves to the record of that index, reading on when it is not cached yet; false when the
		/// input has fewer records (the reader then stands on the last).
		/// </summary>
		public bool MoveTo(long record)
		{
			if (record < -1)
				throw new ArgumentOutOfRangeException("record");
			if (record < records.Count)
			{
				current = (int)record;
				return true;
			}
			current = records.Count - 1;
			while (current < record)
				if (!ReadNextRecord())
					return false;
			return true;
		}

		#region IListSource

		public bool ContainsListCollection
		{
			get { return false; }
		}

		/// <summary>
		/// Reads the rest of the input (the current record stays) and gives all records, each a
		/// string[] whose fields bind by header name ("Column" and the index without a header).
		/// </summary>
		public IList GetList()
		{
			int at = current;
			while (MoveTo(records.Count))
			{
			}
			current = at;
			string[] headers = GetFieldHeaders();
			var columns = new PropertyDescriptor[FieldCount];
			for (int i = 0; i < columns.Length; i++)
				columns[i] = new RowPropertyDescriptor(HasHeaders ? headers[i] : "Column" + i, i);
			return new RecordList(records, new PropertyDescriptorCollection(columns));
		}

		private class RecordList : ReadOnlyCollection<string[]>, ITypedList
		{
			readonly PropertyDescriptorCollection columns;

			public RecordList(IList<string[]> records, PropertyDescriptorCollection columns)
				: base(records)
			{
				this.columns = columns;
			}

			public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
			{
				return columns;
			}

			public string GetListName(PropertyDescriptor[] listAccessors)
			{
				return "";
			}
		}

		#endregion
	}
}
