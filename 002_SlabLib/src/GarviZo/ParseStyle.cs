/*
 * Enum of two parsing styles; Standard is 0, Localized is 1.
 */
namespace GarviZo
{
	public enum ParseStyle
	{
		Standard,
		Localized
	}
}
