using System.Xml;

namespace GarviZo
{
	/// <summary>
	/// A ratio Top:Bottom, such as millimetres per pixel; its value is Top / Bottom.
	/// In XML it is the attributes Top and Bottom of the element that holds it.
	/// </summary>
	public class Ratio
	{
		public Ratio()
			: this(1, 1)
		{
		}

		public Ratio(double top, double bottom)
		{
			Top = top;
			Bottom = bottom;
		}

		public double Top { get; set; }

		public double Bottom { get; set; }

		public void ReadXml(XmlReader reader)
		{
			Top = XmlConvert.ToDouble(reader.GetAttribute("Top"));
			Bottom = XmlConvert.ToDouble(reader.GetAttribute("Bottom"));
			reader.Skip();
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("Top", XmlConvert.ToString(Top));
			writer.WriteAttributeString("Bottom", XmlConvert.ToString(Bottom));
		}

		public static explicit operator double(Ratio r)
		{
			return r.Top / r.Bottom;
		}

		public static explicit operator double?(Ratio r)
		{
			return r == null ? (double?)null : r.Top / r.Bottom;
		}
	}
}
