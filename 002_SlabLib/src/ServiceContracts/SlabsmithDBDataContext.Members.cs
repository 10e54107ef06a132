using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Threading;
using PelleVio;

namespace ServiceContracts
{
	/// <summary>
	/// The construction half of the context and the members its other half relies on.
	/// </summary>
	public partial class SlabsmithDBDataContext
	{
		public SlabsmithDBDataContext(string connection)
			: base(connection, mappingSource)
		{
			FileHelper = new FileHelper(connection, FaultHandler.DefaultFaultHandler);
		}

		public SlabsmithDBDataContext(System.Data.IDbConnection connection)
			: base(connection, mappingSource)
		{
			FileHelper = new FileHelper(connection.ConnectionString, FaultHandler.DefaultFaultHandler);
		}

		public Table<SlabBrowserView> SlabBrowserViews
		{
			get { return GetTable<SlabBrowserView>(); }
		}

		public Table<SlabBrowserViewQuery> SlabBrowserViewQueries
		{
			get { return GetTable<SlabBrowserViewQuery>(); }
		}

		/// <summary>
		/// The context's connection as the type asked for, or null.
		/// </summary>
		public T GetTableAs<T>() where T : class
		{
			return Connection as T;
		}

		/// <summary>
		/// The default state of each kind of record (Slab, Layout), kept for this context.
		/// </summary>
		Dictionary<string, string> DefaultStates { get; set; }

		public Table<globalTable> Tables
		{
			get { return GetTable<globalTable>(); }
		}

		public Table<globalColumnProperty> TableProperties
		{
			get { return GetTable<globalColumnProperty>(); }
		}

		/// <summary>
		/// How many change conflicts StandardizedSubmitChanges has resolved and retried.
		/// </summary>
		public static int ChangeConflictRetryCount;

		static int InterlockedIncrement(ref int value)
		{
			return Interlocked.Increment(ref value);
		}

		/// <summary>
		/// The message of an exception and of each exception inside it, one a line; SQL errors
		/// with their numbers.
		/// </summary>
		public static string GetExceptionDetails(Exception exception)
		{
			List<string> lines = new List<string>();
			for (Exception e = exception; e != null; e = e.InnerException)
			{
				System.Data.SqlClient.SqlException sql = e as System.Data.SqlClient.SqlException;
				lines.Add(sql == null ? e.GetType().Name + ": " + e.Message : "SQL error " + sql.Number + ": " + sql.Message);
			}
			return string.Join(Strings.NewLine, lines);
		}
	}
}
