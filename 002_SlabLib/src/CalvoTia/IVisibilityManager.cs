namespace CalvoTia
{
	/// <summary>
	/// this icky interface is a bit a dumping ground for things that should not exist. In the calculator,
	/// the list of geometries are interrogatable based upon some boolean conditions that represent local state. Not
	/// sure if that is the proper way to do it, but it helps with this dumping ground interface
	/// </summary>
	public interface IVisibilityManager
	{
        /// <summary>
        /// Is this object visible based upon its identification string?
        /// </summary>
        /// <param name="identifier">unique identifier</param>
        /// <returns>true if visible</returns>
		bool IsVisible(string identifier);
	}
}
