namespace SlabLib
{
	public partial class DatabaseSlab
	{
		/// <summary>
		/// A slab whose records the derived class sets up itself (TemplateSlab).
		/// </summary>
		protected DatabaseSlab()
		{
		}
	}
}
