namespace ZENTAREN
{
	/// <summary>
	/// The DXF side of a point entity's primitive: the properties it was imported with.
	/// </summary>
	public class DXFPrimitiveInterface
	{
		public DXFPrimitiveInterface_DXFImportProperties ImportProperties { get; set; }

		public object GetPrimitiveType()
		{
			return ImportProperties;
		}
	}

	public class DXFPrimitiveInterface_DXFImportProperties
	{
		/// <summary>
		/// Written back as a circle of Diameter rather than as the geometry itself.
		/// </summary>
		public bool DisplayAsPoint { get; set; }
		public double Diameter { get; set; }
	}
}
