/*
 * Checks licensing with no hardware key present: licences stored in the database grant no feature,
 * a licence pack survives an XML round trip, and a licence neither decodes, encodes nor passes its
 * check.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ElveMex;
using ServiceContracts;
using SlabLib;
using Xunit;
using License = ElveMex.License;

namespace Tests
{
	/// <summary>
	/// Licensing with the hardware key stand-in, on which no key is ever present: every check
	/// refuses.
	/// </summary>
	public class LicensingTests
	{
		static License Permanent(string product)
		{
			// The licence carries the app's own major.minor version, so product and version match
			// what a check asks for; after SetPermanentLicense it has no end, read back as
			// DateTime.MaxValue.
			var license = new License { HardwareID = "0A1B2C3D", Code = "XYZ", MaintenanceYear = 2026 };
			license.SetPermanentLicense(product, Versions.APP_MAJOR_VERSION + "." + Versions.APP_MINOR_VERSION);
			return license;
		}

		[Fact]
		public void SlabsmithL_WithLicencesInTheDatabaseAndNoKey_VerifiesNoHardwareAndGrantsNoFeature()
		{
			string connection = DatabaseTests.CreateDatabase(out _);
			using (var c = new SqlConnection(connection))
			{
				c.Open();
				foreach (string product in new[] { "PM", "PMCE", "PMCEDB", "SM", "E", "I", "J" })
				{
					// Seven products, each started yesterday with a NULL end, so every row would
					// be current if the hardware verified; the parameters carry the id, product
					// and start.
					var insert = new SqlCommand("INSERT INTO NWD.Licenses (LicenseID, HardwareID, Product, Version, Maintenance, StartDate, EndDate, Code) VALUES (@id, '0A1B2C3D', @product, '5.0', 2026, @start, NULL, 'XYZ')", c);
					insert.Parameters.AddWithValue("@id", Guid.NewGuid());
					insert.Parameters.AddWithValue("@product", product);
					insert.Parameters.AddWithValue("@start", DateTime.Today.AddDays(-1));
					insert.ExecuteNonQuery();
				}
			}
			using (var db = new SlabsmithDBDataContext(connection))
			{
				Assert.Equal(7, db.Licenses.Count());
				// A Security with no key attached makes VerifyHardware fail, and with it every
				// product flag is false and T and BT stay empty.
				var hasp = new Security();
				var l = new SlabsmithL(hasp, db);
				Assert.False(l.VerifyHardware());
				Assert.False(l.PM || l.PMCE || l.PMCEDB || l.PMAnyAvailable || l.SM || l.E || l.I || l.J);
				Assert.Empty(l.T);
				Assert.Empty(l.BT);
			}
		}

		[Fact]
		public void LicensePack_RoundTripsThroughXml_WithItsLicences()
		{
			var pack = new FENDETOLicensePack("Stone Co") { GenerationDate = new DateTime(2026, 3, 1) };
			pack.Add(Permanent("PM"));
			pack.Add(new License { Product = "SM", Version = "5.0", Start = new DateTime(2026, 1, 1), End = new DateTime(2026, 12, 31), HardwareID = "0A1B2C3D", Code = "ABC" });
			var back = AttributedGeometryTests.XmlRoundTrip(pack, out _);
			Assert.Equal("Stone Co", back.Company);
			Assert.Equal(pack.GenerationDate, back.GenerationDate);
			Assert.Equal(pack.Licenses, back.Licenses);
			Assert.Equal(DateTime.MaxValue, back.Licenses[0].End);
			// The two licences differ, while the copy constructor yields one equal to its source.
			Assert.NotEqual(back.Licenses[0], back.Licenses[1]);
			Assert.Equal(back.Licenses[1], new License(back.Licenses[1]));
		}

		[Fact]
		public void License_WithNoKey_NeitherDecodesNorEncodesNorPassesItsCheck()
		{
			var license = Permanent("PM");
			Assert.False(license.Decode(new Security()));
			// Decode fails alike with a keyless Security and with null.
			Assert.False(license.Decode(null));
			Assert.False(license.Encode(new Security()));
			Assert.False(license.LicenseCheck("PM", license.Version, new Last { Date = DateTime.Today.AddDays(-1) }));
			Assert.False(new License(license).LicenseCheck("PM", license.Version, null));
		}
	}
}
