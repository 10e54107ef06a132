namespace ObveRex
{
	/// <summary>
	/// Inside namespace ObveRex this type hides System.Drawing.Rectangle, so code there must
	/// qualify the latter.
	/// </summary>
	public class Rectangle
	{
	}
}
