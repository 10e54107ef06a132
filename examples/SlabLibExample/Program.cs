/*
 * Sets up a SQL Server database through SlabsmithDBDataContext.SetupDatabase, then opens it with
 * GallevanDBDataContext. It stores two slabs through a DBSlabDirectory and prints the slabs that a
 * COLOR filter picks. All three steps use the same connection string, so the setup has to succeed
 * before the directory is used. The exit code is 2 for a wrong argument count, 1 when setup or a
 * save fails, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PelleVio;
using ServiceContracts;
using SlabLib;
using Slab = SlabLib.Slab;

namespace SlabLibExample
{
	/// <summary>
	/// Uses SlabLib as a caller would: creates a slab database on a SQL Server, stores two slabs
	/// with slabtributes and prints the slabs that a filter picks.
	/// </summary>
	internal static class Program
	{
		static void Print(string what, Slab slab)
		{
			Console.WriteLine("{0} slab {1}: COLOR {2}, PRODUCT_WIDTH {3} mm", what, slab.UniqueID, slab.GetSlabtributeAsText("COLOR"), slab.GetSlabtributeAsDouble("PRODUCT_WIDTH"));
		}

		static int Main(string[] args)
		{
			// The program takes one or two arguments: the server, then an optional database name.
			// Any other count prints the usage line and exits with 2.
			if (args.Length < 1 || args.Length > 2)
			{
				Console.WriteLine("usage: SlabLibExample SERVER [DATABASE]");
				return 2;
			}
			// Without a database name, the "N" format writes the new GUID as 32 hex digits without
			// hyphens and the first 8 are kept. This gives "Example" followed by 8 hex digits, so
			// each run gets its own database.
			string database = args.Length > 1 ? args[1] : "Example" + Guid.NewGuid().ToString("N").Substring(0, 8);
			string connection = string.Format("Data Source={0};Initial Catalog={1};User ID=example;Password=x", args[0], database);
			string dataDirectory = Path.Combine(Path.GetTempPath(), database);
			Directory.CreateDirectory(dataDirectory);
			using (var parameters = new SlabsmithDBDataContext.DBSetupAndUpgradeParameters(0, connection, null, null, null, null, new FileHelper(connection, null), dataDirectory))
				if (!SlabsmithDBDataContext.SetupDatabase(parameters, true, false, false))
				{
					Console.WriteLine("could not set up the database {0} on {1}", database, args[0]);
					return 1;
				}
			Console.WriteLine("set up the database {0} on {1}", database, args[0]);

			using (var db = new GallevanDBDataContext(connection))
			{
				var definitions = new SlabtributeDefinitionSet(db);
				ISlabDirectory directory = new DBSlabDirectory(db, definitions);
				directory.LoadSlabs();
				foreach (var (color, width) in new[] { ("Blue Pearl", 3000.0), ("Red Granite", 1800.0) })
				{
					var slab = new DatabaseSlab(db, "SlabView", Guid.NewGuid(), definitions, null, true);
					slab.SetSlabtributeAsText("COLOR", color, false);
					slab.SetSlabtributeAsDouble("PRODUCT_WIDTH", width, false);
					if (!directory.SaveSlab(slab, false))
					{
						Console.WriteLine("could not store the slab {0}", slab.UniqueID);
						return 1;
					}
					Print("stored", slab);
				}

				var filter = new List<SlabtributeQuery> { new SlabtributeQuery("COLOR", false, "blue") };
				List<Slab> picked = directory.GetFilteredSlabs(filter, "PRODUCT_WIDTH", true);
				Console.WriteLine("{0} of {1} slabs have \"blue\" in their COLOR:", picked.Count, directory.GetSlabCount());
				picked.ForEach(slab => Print("picked", slab));
			}
			return 0;
		}
	}
}
