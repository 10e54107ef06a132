using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using ServiceContracts;
using SlabLib.Slabtributes;
using Slabtribute = SlabLib.Slabtributes.Slabtribute;

namespace SlabLib
{
	/// <summary>
	/// The slab a new slabtribute value is made for.
	/// </summary>
	public class SlabData
	{
	}

	/// <summary>
	/// Writes slabtribute definitions into a database: a missing name gets a new row, an existing
	/// one takes the flags and type given.
	/// </summary>
	public class GallevanDB : IDisposable
	{
		readonly GallevanDBDataContext database;

		public GallevanDB(string connectionString)
		{
			database = new GallevanDBDataContext(connectionString);
		}

		public void InsertUpdateSlabtributeDefinitions(List<SlabtributeData> tributes)
		{
			foreach (SlabtributeData tribute in tributes)
			{
				SlabtributeDefinition row = database.SlabtributeDefinitions.FirstOrDefault(d => d.Name == tribute.Name);
				if (row == null)
				{
					row = SlabtributeDef.Create(tribute.Name, tribute.OimInternal, tribute.ReadOnly, tribute.Custom);
					database.SlabtributeDefinitions.InsertOnSubmit(row);
				}
				row.Internal = tribute.OimInternal;
				row.ReadOnly = tribute.ReadOnly;
				row.Custom = tribute.Custom;
				row.Type = TypeCode(tribute.FieldType);
			}
			database.SubmitChanges();
		}

		/// <summary>
		/// The stored type code of a field type (the codes SlabtributeDefinitionSet reads).
		/// </summary>
		static string TypeCode(Slabtribute.FieldTypes type)
		{
			switch (type)
			{
				case Slabtribute.FieldTypes.Boolean: return "1";
				case Slabtribute.FieldTypes.Text32: case Slabtribute.FieldTypes.TextBlob: return "2";
				case Slabtribute.FieldTypes.Numeric: return "4";
				case Slabtribute.FieldTypes.Date: return "5";
				case Slabtribute.FieldTypes.Choice: return "6";
			}
			return "0";
		}

		public void Dispose()
		{
			database.Dispose();
		}
	}

	/// <summary>
	/// Whether a connection string reaches its database.
	/// </summary>
	public class DatabaseConnectionChecker : IDisposable
	{
		public DatabaseConnectionChecker(string connectionString)
		{
			try
			{
				using (SqlConnection connection = new SqlConnection(connectionString))
				{
					connection.Open();
					ValidConnectionString = true;
				}
			}
			catch (Exception)
			{
				ValidConnectionString = false;
			}
		}

		public bool ValidConnectionString { get; private set; }

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// The program's settings from its configuration file.
	/// </summary>
	public class ApplicationSettings
	{
		public bool DoNotKeepTributeFieldsinOETributesTable { get; set; }

		public void Load()
		{
			bool value;
			DoNotKeepTributeFieldsinOETributesTable = bool.TryParse(ConfigurationManager.AppSettings["DoNotKeepTributeFieldsinOETributesTable"], out value) && value;
		}
	}

	/// <summary>
	/// Reads what the administration tables of the current database hold.
	/// </summary>
	public static class DataBaseTableLoader
	{
		/// <summary>
		/// The saved queries of a slab browser view.
		/// </summary>
		public static IEnumerable<SlabtributeQuery> LoadQueryFromAdministrationSchema(string view)
		{
			using (GallevanDBDataContext database = new GallevanDBDataContext(SlabtributeDefinitionSet.GetCurrentPrintConnectionString()))
				return (from q in database.SlabBrowserViewQueries
						where q.BrowserView == view
						orderby q.id ascending
						select new SlabtributeQuery(q.QueryName, q.DisplayName, q.SlabQuery)).ToList();
		}
	}

	/// <summary>
	/// The names of the boolean slabtributes whose procedures fill tables; none are built in.
	/// </summary>
	public static class MarkingPostProcessor
	{
		public static readonly HashSet<string> TablePopulationProcedures = new HashSet<string>();
	}

	/// <summary>
	/// A slabtribute value in a form its type does not take.
	/// </summary>
	public class SlabtributeFormatException : FormatException
	{
		public SlabtributeFormatException(string message)
			: base(message)
		{
		}
	}
}
