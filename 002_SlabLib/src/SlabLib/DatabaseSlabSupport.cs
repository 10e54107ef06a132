using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ServiceContracts;
using Util.Data;

namespace Util.Data
{
	/// <summary>
	/// Values and names written into SQL text.
	/// </summary>
	public static class SqlMethods
	{
		public const string XTypeExtensionSeparator = "__";

		/// <summary>
		/// A value as an SQL literal; null for a missing value.
		/// </summary>
		public static string VarToSql(object value)
		{
			if (value == null || value is DBNull)
				return null;
			if (value is string || value is DateTime || value is Guid)
				return EncaseInSingleQuotes(Convert.ToString(value, CultureInfo.InvariantCulture));
			if (value is bool)
				return (bool)value ? "1" : "0";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A name with every character but letters, digits, '_' and '.' left out.
		/// </summary>
		public static string SanitizeTableName(string name)
		{
			return Regex.Replace(name ?? "", @"[^\w.]", "");
		}

		public static string EncaseInSingleQuotes(string text)
		{
			return "'" + (text ?? "").Replace("'", "''") + "'";
		}
	}
}

namespace Util.IO
{
	/// <summary>
	/// Files kept in memory by name while they are handed to a store.
	/// </summary>
	public static class MemoryFileManager
	{
		public static readonly Dictionary<string, MemoryStream> ms = new Dictionary<string, MemoryStream>();
	}
}

namespace SlabsmithSecure
{
	/// <summary>
	/// Access to the parts of a database schema.
	/// </summary>
	public static class SchemaLib
	{
		/// <summary>
		/// Rights written as letters: r read, w insert and update, d delete.
		/// </summary>
		public class Permissions
		{
			public Permissions(string rights)
			{
				Insert = new Right(rights.Contains('w'));
			}

			public Right Insert { get; private set; }

			public static bool IsIdentifierValid(string rights)
			{
				return !string.IsNullOrEmpty(rights) && rights.All(c => "rwd".IndexOf(c) >= 0);
			}

			public class Right
			{
				public Right(bool authorized)
				{
					Authorized = authorized;
				}

				public bool Authorized { get; private set; }
			}
		}

		/// <summary>
		/// A named part of the schema and the rights on it.
		/// </summary>
		public class Component
		{
			public string Name { get; set; }

			public string Permissions { get; set; }
		}
	}
}

namespace SlabLib.Database
{
	/// <summary>
	/// The slabtribute values of the slabs of a database: one row of dbo.Slabtributes per slab,
	/// one column per slabtribute (text) or stored file (binary), columns added as they are
	/// first written. Every view of slabs reads this table.
	/// </summary>
	public class FENDETOSlabtributes
	{
		public const string Table = "dbo.Slabtributes";

		public static readonly KeyValuePair<string, string[]> SlabtributeTableNamesAndKeys = new KeyValuePair<string, string[]>(Table, new[] { "ALTER TABLE " + Table + " ADD {0}" });

		public const string ColumnExtensionTSQL = "[{0}] nvarchar(max) NULL";

		/// <summary>
		/// The slabtribute values that no definition names; none are kept apart here.
		/// </summary>
		public static readonly IQueryable<CustomSlabtribute> CustomSlabtributesView = new List<CustomSlabtribute>().AsQueryable();

		/// <summary>
		/// The slabtributes of the database last opened.
		/// </summary>
		public static FENDETOSlabtributes FENDETOSlabtributes_DBContext { get; private set; }

		public class CustomSlabtribute
		{
			public Guid dbModel_SlabGuid { get; set; }
		}

		readonly SlabsmithDBDataContext database;

		Dictionary<string, Type> columns;

		public FENDETOSlabtributes(SlabsmithDBDataContext database)
		{
			this.database = database;
			FENDETOSlabtributes_DBContext = this;
		}

		public static string Slabtribute_ViewColumn(string key, Type baseType)
		{
			return key;
		}

		SqlCommand Command(string sql, params object[] values)
		{
			if (database.Connection.State != ConnectionState.Open)
				database.Connection.Open();
			SqlCommand command = new SqlCommand(sql, (SqlConnection)database.Connection);
			for (int i = 0; i < values.Length; i++)
				command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
			return command;
		}

		/// <summary>
		/// The table's columns and the types of their values.
		/// </summary>
		public Dictionary<string, Type> Columns
		{
			get
			{
				if (columns == null)
					using (SqlCommand command = Command("SELECT * FROM " + Table + " WHERE 1 = 0"))
					using (SqlDataReader reader = command.ExecuteReader())
					{
						columns = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
						for (int i = 0; i < reader.FieldCount; i++)
							columns[reader.GetName(i)] = reader.GetFieldType(i);
					}
				return columns;
			}
		}

		internal void EnsureColumn(string name, bool binary)
		{
			if (!Columns.ContainsKey(name))
			{
				QueryNonQuery("ALTER TABLE " + Table + " ADD " + SlabsmithDBDataContext.QuoteIdentifier(name) + " " + (binary ? "varbinary(max)" : "nvarchar(max)") + " NULL");
				UpdateTable(Table);
			}
		}

		/// <summary>
		/// Writes a slab's value: a file's bytes as they are, anything else as invariant text.
		/// </summary>
		public int SetSlabtribute(string uid, string name, object value)
		{
			EnsureColumn(name, value is byte[]);
			if (value != null && !(value is byte[]))
				value = Convert.ToString(value, CultureInfo.InvariantCulture);
			using (SqlCommand command = Command("UPDATE " + Table + " SET " + SlabsmithDBDataContext.QuoteIdentifier(name) + " = @p0 WHERE SlabUID = @p1", value, new Guid(uid)))
				return command.ExecuteNonQuery();
		}

		public int RemoveSlabtribute(string uid, string name)
		{
			return Columns.ContainsKey(name) ? SetSlabtribute(uid, name, null) : 0;
		}

		/// <summary>
		/// Removes all values of a slab.
		/// </summary>
		public int RemoveSlabtributeValue(string uid)
		{
			using (SqlCommand command = Command("DELETE FROM " + Table + " WHERE SlabUID = @p0", new Guid(uid)))
				return command.ExecuteNonQuery();
		}

		public int QueryNonQuery(string sql)
		{
			using (SqlCommand command = Command(sql))
				return command.ExecuteNonQuery();
		}

		/// <summary>
		/// Runs the statement; a failure is handed back in error instead of thrown.
		/// </summary>
		public int QueryNonQuery(string sql, out string error)
		{
			error = null;
			try
			{
				return QueryNonQuery(sql);
			}
			catch (SqlException e)
			{
				error = e.Message;
				return -1;
			}
		}

		/// <summary>
		/// Forgets what is known of the table's columns.
		/// </summary>
		public void UpdateTable(string table)
		{
			columns = null;
		}

		/// <summary>
		/// The given columns of every slab; a column the table lacks holds nulls.
		/// </summary>
		public DataTable Query(string view, List<string> names)
		{
			return Query(names, null);
		}

		internal DataTable Query(IEnumerable<string> names, Guid? uid)
		{
			List<string> wanted = names.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
			List<string> present = wanted.Where(Columns.ContainsKey).ToList();
			string sql = "SELECT SlabUID" + string.Concat(present.Select(c => ", " + SlabsmithDBDataContext.QuoteIdentifier(c))) + " FROM " + Table + (uid == null ? "" : " WHERE SlabUID = @p0");
			DataTable table = new DataTable();
			using (SqlCommand command = uid == null ? Command(sql) : Command(sql, uid.Value))
			using (SqlDataReader reader = command.ExecuteReader())
				table.Load(reader);
			foreach (string name in wanted.Except(present))
				table.Columns.Add(name, typeof(object));
			return table;
		}

		/// <summary>
		/// Makes sure the table has the columns.
		/// </summary>
		public void CreateSlab(string view, string masterView, string uid, string[] names)
		{
			foreach (string name in names)
				EnsureColumn(name, false);
		}

		/// <summary>
		/// The number the next slab of the database gets.
		/// </summary>
		internal int NextLocalID()
		{
			EnsureColumn(Slabtributes.Defaults.LocalID, false);
			using (SqlCommand command = Command("SELECT [" + Slabtributes.Defaults.LocalID + "] FROM " + Table))
			using (SqlDataReader reader = command.ExecuteReader())
			{
				int max = 0, value;
				while (reader.Read())
					if (!reader.IsDBNull(0) && int.TryParse(reader.GetString(0), out value))
						max = Math.Max(max, value);
				return max + 1;
			}
		}
	}

	/// <summary>
	/// The slabs of a database: their rows in dbo.Slabs and dbo.Slabtributes.
	/// </summary>
	public class SlabService
	{
		readonly SlabsmithDBDataContext database;

		public SlabService(SlabsmithDBDataContext database)
		{
			this.database = database;
		}

		FENDETOSlabtributes Values
		{
			get { return database.FENDETOSlabtributes; }
		}

		public ServiceContracts.Slab GetSlab(string uid)
		{
			Guid id = new Guid(uid);
			ServiceContracts.Slab slab = database.Slabs.SingleOrDefault(s => s.SlabID == id);
			if (slab == null)
				return null;
			slab.Context = database;
			DataRow row = GetOpaqueSlabData(uid, new[] { Slabtributes.Defaults.LocalID }).AsEnumerable().FirstOrDefault();
			int local;
			if (row != null && int.TryParse(Convert.ToString(row[0]), out local))
				slab.LocalID = local;
			return slab;
		}

		/// <summary>
		/// Adds the slab and its row of values, numbering it when it has no number yet.
		/// </summary>
		public void InsertSlab(ServiceContracts.Slab slab)
		{
			slab.Context = database;
			database.Slabs.InsertOnSubmit(slab);
			database.Slabtributes.InsertOnSubmit(new Slabtribute { SlabUID = slab.SlabID });
			database.SubmitChanges();
			if (slab.LocalID == 0)
				slab.LocalID = Values.NextLocalID();
			Values.SetSlabtribute(slab.Uid, Slabtributes.Defaults.LocalID, slab.LocalID);
			Values.SetSlabtribute(slab.Uid, SlabLib.Slab.SlabtributeUid, slab.Uid);
		}

		public void RemoveSlab(string uid)
		{
			ServiceContracts.Slab slab = database.Slabs.SingleOrDefault(s => s.SlabID == new Guid(uid));
			if (slab != null)
				database.Slabs.DeleteOnSubmit(slab);
			database.SubmitChanges();
		}

		/// <summary>
		/// Removes the rows of a view that meet the condition.
		/// </summary>
		public int RemoveFromViewByCondition(string view, string condition)
		{
			return Values.QueryNonQuery("DELETE FROM " + FENDETOSlabtributes.Table + " WHERE " + condition);
		}

		public void SetSlabtributes(string uid, Dictionary<string, object> values)
		{
			foreach (KeyValuePair<string, object> pair in values)
				Values.SetSlabtribute(uid, pair.Key, pair.Value);
		}

		public void SetSlabtribute(string uid, string name, object castType)
		{
			Values.EnsureColumn(name, false);
		}

		public void UpdateStorageExtraData(string uid, string view, string path, string spcTable)
		{
			SetStorage(uid, view, path);
		}

		public void SetResFileModified(string uid, DateTime modified)
		{
			Values.SetSlabtribute(uid, SlabLib.Slab.ResFileModified, modified.ToString("o"));
		}

		public void SetResLastAccessed(string uid, DateTime accessed)
		{
			Values.SetSlabtribute(uid, SlabLib.Slab.ResLastAccessed, accessed.ToString("o"));
		}

		public void SetStorage(string uid, string view, string path)
		{
			Values.SetSlabtribute(uid, SlabLib.Slab.SlabtributeViewUid, view);
			Values.SetSlabtribute(uid, SlabLib.Slab.SlabtributeStoragePath, path);
		}

		/// <summary>
		/// The given columns of one slab.
		/// </summary>
		public DataTable GetOpaqueSlabData(string uid, string[] names)
		{
			return Values.Query(names, new Guid(uid));
		}
	}
}
