/*
 * Exposes each row, held as a string array, to data binding as a read-only set of string
 * properties, one descriptor per column index.
 */
using System;
using System.ComponentModel;

namespace LumenWorks.Framework.IO.Csv
{
	public partial class CachedCsvReader : CsvReader, IListSource
	{
        #region PropertyDescriptor

	    private class RowPropertyDescriptor : PropertyDescriptor
	    {
	        public RowPropertyDescriptor(string name, int index)
	            : base(name, null)
	        {
	            Index = index;
	        }

	        public int Index { get; private set; }

	        public override Type ComponentType { get { return typeof (string[]); } }

	        public override bool CanResetValue(object component)
	        {
	            return true;
	        }

	        public override object GetValue(object component)
	        {
	            // Index must be below the row's length, or the array access throws; a short row
	            // fails here.
	            return ((string[])component)[Index];
	        }

	        public override bool IsReadOnly { get { return true; } }

	        public override Type PropertyType { get { return typeof (string); } }

	        public override void ResetValue(object component)
	        {
	        }

	        /// <summary>
	        /// Setting does nothing, which matches IsReadOnly returning true.
	        /// </summary>
	        public override void SetValue(object component, object value)
	        {
	        }

	        public override bool ShouldSerializeValue(object component)
	        {
	            return true;
	        }
	    }

        #endregion
	}
}
