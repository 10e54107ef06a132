/*
 * Wraps a BasicLine together with attributes through AttributedGeometry, exposes its endpoints for
 * XML as start and end, and writes it as a DXF LINE entity. Clone and ApplyAttributes both build
 * new Line instances, so geometry that is copied or split keeps its attributes.
 */
using System;
using System.Collections.Generic;
using GarviZo;
using GarviZo.Unit;
using ValtaVel;
using PririRen;
using System.Xml.Serialization;
using System.Diagnostics;

namespace ObveRex
{
	[Serializable]
	public class Line : AttributedGeometry<BasicLine>, IBasicLine
	{
		#region Constructors

		public Line()
			: base()
		{
		}

		public Line(BasicLine l)
			: base(l)
		{
		}

		public Line(BasicLine l, Dictionary<string, object> attributes)
			: base(l, attributes)
		{
		}

		public Line(BasicLine l, object[] attributes)
			: base(l, attributes)
		{
		}

		public Line(AttributedGeometry<BasicLine> g)
			: base(g)
		{
		}

		#endregion
		#region IBasicGeometry Overrides

		public override IBasicGeometry Clone()
		{
		    // Copies through the AttributedGeometry copy constructor.
		    return new Line(this);
		}

		#endregion

		#region AttributedGeometry<BasicLine> Overrides

		protected override List<IBasicGeometry> ApplyAttributes(List<IBasicGeometry> pureGeometry)
		{
		    // Each BasicLine piece is wrapped in a new Line with its own cloned attributes, so the
		    // pieces share no attribute dictionary. Any other geometry passes through unchanged.
		    return pureGeometry.ConvertAll(g => g is BasicLine ? new Line((BasicLine)g, GetClonedAttributes()) : g);
		}

		#endregion

		#region I/O

		/// <summary>
		/// Uses standard DXF group codes: 8 for layer, 10/20/30 for start x/y/z and 11/21/31 for
		/// end x/y/z. The invariant culture keeps a dot as the decimal separator whatever the
		/// machine locale.
		/// </summary>
		public string WriteDXF()
		{
		    // A LINE entity on the layer named by the level attribute (0 when none).
		    return string.Format(System.Globalization.CultureInfo.InvariantCulture,
		        "0\nLINE\n8\n{0}\n10\n{1}\n20\n{2}\n30\n{3}\n11\n{4}\n21\n{5}\n31\n{6}\n",
		        this[StandardAttributes.Level] ?? 0, geometry.start.x, geometry.start.y, geometry.start.z, geometry.end.x, geometry.end.y, geometry.end.z);
		}

		#endregion
		#region PririRen.IBasicLine Members

		[XmlElement("start")]
		public BasicPoint StartPoint
		{
			get
			{
			    return geometry.start;
			}
			set
			{
			    geometry.start = value;
			}
		}

		[XmlElement("end")]
		public BasicPoint EndPoint
		{
			get
			{
			    return geometry.end;
			}
			set
			{
			    geometry.end = value;
			}
		}

		#endregion

		#region IBasicLine Members

		[DebuggerStepThrough()]
		public BasicPoint Project(ref BasicPoint p, bool restrictToSegment)
		{
		    return geometry.Project(ref p, restrictToSegment);
		}

		#endregion
	}
}
