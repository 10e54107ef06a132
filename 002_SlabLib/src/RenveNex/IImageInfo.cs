using System.Drawing;

namespace RenveNex.MultiImageView
{
	/// <summary>
	/// What an image viewer shows of one item: its title, its thumbnail and the tip shown while the
	/// pointer rests on it.
	/// </summary>
	public interface IImageInfo
	{
		string Title { get; }

		Bitmap Thumbnail { get; }

		string TipInfo { get; }
	}
}
