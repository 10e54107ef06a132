using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using GarviZo;
using GarviZo.Unit;
using PririRen;

namespace ObveRex
{
	/// <summary>
	/// Outline made of lines and arcs. It implements IBasicGeometry so it can go wherever a single
	/// geometry is expected.
	/// </summary>
	public class CompositeGeometry : IBasicGeometry
	{

		protected List<IBasicGeometry> components;

		/// <summary>
		/// XmlSerializer writes each item under the element name listed for its runtime type, so
		/// reading it back restores that same type. An item of a type not listed here makes
		/// serialization throw.
		/// </summary>
		[XmlArray("Elements")]
		[XmlArrayItem(typeof(BasicLine), ElementName = "BasicLine")]
		[XmlArrayItem(typeof(BasicArc), ElementName = "BasicArc")]
		[XmlArrayItem(typeof(ObveRex.Arc), ElementName = "Arc")]
		[XmlArrayItem(typeof(ObveRex.Line), ElementName = "Line")]
		public object[] XMLElements
		{
			get;
			set;
		}

		#region IBasicGeometry Members

		public bool Valid
		{
			get
			{
				return true;
			}
		}

		public int Count
		{
			get
			{
				return 0;
			}
		}

		public void ForEach(Action<IBasicGeometry> action)
		{
		}

		public IBasicGeometry this[int index]
		{
			get
			{
				return null;
			}
		}

		public bool Add(IBasicGeometry add)
		{
			return true;
		}

		public void Tessellate(BasicTesselation target)
		{
		}

		public IBasicGeometry GetOffset(double dist, ref BasicVector zView)
		{
			return null;
		}

		public void AddToBounds(BoundingBox b)
		{
		}

		public void Transform(ref BasicMatrix m)
		{
		}

		public void Reverse()
		{
		}

		public virtual IBasicGeometry Clone()
		{
			return null;
		}

		#endregion


		#region IParametricGeometry<BasicPoint,Unit.TParameter> Members

		public BasicPoint ParametricPoint(TParameter t)
		{
			return default(BasicPoint);
		}

		public BasicVector ParametricVector(TParameter t)
		{
			return default(BasicVector);
		}

		private BreakRecord GetBreakRecord(TParameter t)
		{
			return default(BreakRecord);
		}

		#endregion
		#region ILinear Members

		public BasicPoint StartPoint
		{
			get
			{
				return default(BasicPoint);
			}
		}

		public BasicPoint EndPoint
		{
			get
			{
				return default(BasicPoint);
			}
		}

		public BasicVector StartVector
		{
			get
			{
				return default(BasicVector);
			}
		}

		public BasicVector EndVector
		{
			get
			{
				return default(BasicVector);
			}
		}

		public double Length
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}
		/// <summary>
		/// Holds where a break falls: an index, a parameter and a length. As a struct it is copied
		/// on assignment and return, so the setters change only the copy they are called on.
		/// </summary>
		private struct BreakRecord
		{
			private int _Index;

			private TParameter _ParameterT;

			private double _Length;
			public double Length {			get { return this._Length; }			set { this._Length = value; }		}

			#region Constructors

			public BreakRecord(int i, TParameter t, double length)
			{
				this._Index = i;
				this._ParameterT = t;
				this._Length = length;
			}

			#endregion

			public int GetIndex()
			{
				return this._Index;
			}

			public void SetIndex(int i)
			{
				this._Index = i;
			}

			public TParameter GetParameter2()
			{
				return this._ParameterT;
			}

			public void SetParameter(TParameter t)
			{
				this._ParameterT = t;
			}
		}

		#endregion

		#region IBasicGeometry Members

		public void GetInfo(ref Dictionary<string, object> info)
		{
		}

		public TParameter GetParameter(ref BasicPoint p, bool clamped)
		{
			return default(TParameter);
		}

		private void ResizeUsingParameters(TParameter t)
		{
		}

		#endregion

		#region BreakableLine Helper Methods

		public List<IBasicGeometry> Break(List<TParameter> breakTs)
		{
			return default(List<IBasicGeometry>);
		}

		public List<IBasicGeometry> Break(List<BasicPoint> p)
		{
			return default(List<IBasicGeometry>);
		}

		#endregion

		#region Constructors

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to rebuild this type from XML.
		/// </summary>
		public CompositeGeometry() { }

		#endregion
	}
}
