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
	/// <summary>
	/// Line that carries attributes on top of a BasicLine held by the AttributedGeometry base.
	/// </summary>
	[Serializable]
	public class Line : AttributedGeometry<BasicLine>, IBasicLine
	{
		#region Constructors

		/// <summary>
		/// XmlSerializer needs this parameterless constructor.
		/// </summary>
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
			return default(IBasicGeometry);
		}

		#endregion

		#region AttributedGeometry<BasicLine> Overrides

		protected override List<IBasicGeometry> ApplyAttributes(List<IBasicGeometry> pureGeometry)
		{
			return default(List<IBasicGeometry>);
		}

		#endregion

		#region I/O

		public string WriteDXF()
		{
			return default(string);
		}

		#endregion
		#region PririRen.IBasicLine Members

		/// <summary>
		/// The endpoints are written as the elements start and end.
		/// </summary>
		[XmlElement("start")]
		public BasicPoint StartPoint
		{
			get
			{
				return default(BasicPoint);
			}
			set
			{
			}
		}

		[XmlElement("end")]
		public BasicPoint EndPoint
		{
			get
			{
				return default(BasicPoint);
			}
			set
			{
			}
		}

		#endregion

		#region IBasicLine Members

		/// <summary>
		/// The debugger steps over this method instead of into it.
		/// </summary>
		[DebuggerStepThrough()]
		public BasicPoint Project(ref BasicPoint p, bool restrictToSegment)
		{
			return default(BasicPoint);
		}

		#endregion
	}
}
