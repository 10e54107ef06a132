/*
 * Joins several IBasicGeometry components into one ordered path and treats it as one geometry.
 * Bulk operations such as tessellation, bounds, transform, offset and clone are passed to each
 * component in list order. A path parameter t is a fraction of the total length. GetBreakRecord
 * maps t to a component index and a local parameter, and ParametricPoint, ParametricVector, the
 * Length setter and Break all go through it. The start and end members read the first or last
 * component, so they throw on an empty composite.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using GarviZo;
using GarviZo.Unit;
using PririRen;

namespace ObveRex
{
	public class CompositeGeometry : IBasicGeometry
	{

		protected List<IBasicGeometry> components;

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
			    // An empty composite is never valid, even though TrueForAll on an empty list would
			    // return true.
			    return components.Count > 0 && components.TrueForAll(c => c.Valid);
			}
		}

		public int Count
		{
			get
			{
			    return components.Count;
			}
		}

		/// <summary>
		/// Visits only the top-level components and does not recurse into nested composites.
		/// </summary>
		public void ForEach(Action<IBasicGeometry> action)
		{
		    components.ForEach(action);
		}

		public IBasicGeometry this[int index]
		{
			get
			{
			    return components[index];
			}
		}

		public bool Add(IBasicGeometry add)
		{
		    // A null is rejected and the list is left unchanged. GetOffset relies on this, so a
		    // component whose offset comes back null is left out of the result.
		    if (add == null)
		        return false;
		    components.Add(add);
		    return true;
		}

		public void Tessellate(BasicTesselation target)
		{
		    components.ForEach(c => c.Tessellate(target));
		}

		public IBasicGeometry GetOffset(double dist, ref BasicVector zView)
		{
		    CompositeGeometry offset = new CompositeGeometry();
		    // Each component is offset on its own and the results are collected in the same order.
		    foreach (IBasicGeometry c in components)
		        offset.Add(c.GetOffset(dist, ref zView));
		    return offset;
		}

		public void AddToBounds(BoundingBox b)
		{
		    components.ForEach(c => c.AddToBounds(b));
		}

		public void Transform(ref BasicMatrix m)
		{
		    foreach (IBasicGeometry c in components)
		        c.Transform(ref m);
		}

		public void Reverse()
		{
		    // Reverses both the list order and each component, so the path runs from its old end
		    // back to its old start.
		    components.Reverse();
		    components.ForEach(c => c.Reverse());
		}

		public virtual IBasicGeometry Clone()
		{
		    CompositeGeometry copy = new CompositeGeometry();
		    components.ForEach(c => copy.Add(c.Clone()));
		    return copy;
		}

		#endregion


		#region IParametricGeometry<BasicPoint,Unit.TParameter> Members

		public BasicPoint ParametricPoint(TParameter t)
		{
		    BreakRecord at = GetBreakRecord(t);
		    return components[at.GetIndex()].ParametricPoint(at.GetParameter());
		}

		public BasicVector ParametricVector(TParameter t)
		{
		    BreakRecord at = GetBreakRecord(t);
		    return components[at.GetIndex()].ParametricVector(at.GetParameter());
		}

		private BreakRecord GetBreakRecord(TParameter t)
		{
		    // The component holding the fraction t of the whole length, the parameter within it and the
		    // length before it.
		    double total = Length, target = t * total, before = 0;
		    for (int i = 0; i < components.Count; i++)
		    {
		        double length = components[i].Length;
		        // Example with lengths 2, 3 and 5 (total 10) and t = 0.5, so target = 5. At i=0, 5
		        // <= 2 fails and before becomes 2. At i=1, 5 <= 5 holds, so the record is (1, 1.0,
		        // 2). A point on a joint therefore lands at the end of the earlier component. The
		        // last component takes any overshoot, giving a local parameter above 1. A
		        // zero-length component gets 0.
		        if (target <= before + length || i == components.Count - 1)
		            return new BreakRecord(i, length > 0 ? (target - before) / length : 0.0, before);
		        before += length;
		    }
		    // Reached only when there are no components. Callers that then index components[0]
		    // will throw.
		    return new BreakRecord(0, 0.0, 0);
		}

		#endregion
		#region ILinear Members

		public BasicPoint StartPoint
		{
			get
			{
			    return components[0].StartPoint;
			}
		}

		public BasicPoint EndPoint
		{
			get
			{
			    return components[components.Count - 1].EndPoint;
			}
		}

		public BasicVector StartVector
		{
			get
			{
			    return components[0].StartVector;
			}
		}

		public BasicVector EndVector
		{
			get
			{
			    return components[components.Count - 1].EndVector;
			}
		}

		public double Length
		{
			get
			{
			    double total = 0;
			    components.ForEach(c => total += c.Length);
			    return total;
			}
			set
			{
			    ResizeUsingParameters(value / Length);
			}
		}
		/// <summary>
		/// Stores the component index, the local parameter and, in _Length, the total length of the
		/// components before that one, not the component's own length.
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

			public TParameter GetParameter()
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

		/// <summary>
		/// Writes into the caller's dictionary and overwrites any existing Count and Length
		/// entries.
		/// </summary>
		public void GetInfo(ref Dictionary<string, object> info)
		{
		    info["Count"] = Count;
		    info["Length"] = Length;
		}

		public TParameter GetParameter(ref BasicPoint p, bool clamped)
		{
		    // On the nearest component, measured as a fraction of the whole length.
		    int best = 0;
		    double bestDistance = double.MaxValue, before = 0, bestBefore = 0;
		    TParameter bestT = 0.0;
		    for (int i = 0; i < components.Count; i++)
		    {
		        // A clamped local parameter keeps each candidate point on its own component.
		        TParameter local = components[i].GetParameter(ref p, true);
		        double distance = components[i].ParametricPoint(local).Distance(p);
		        // Strict less-than means a tie keeps the earlier component.
		        if (distance < bestDistance)
		        {
		            best = i;
		            bestDistance = distance;
		            bestT = local;
		            bestBefore = before;
		        }
		        before += components[i].Length;
		    }
		    // By this point `before` holds the total length. Example with lengths 2, 3 and 5,
		    // nearest on the second at local 0.5: (2 + 0.5×3) / 10 = 0.35.
		    TParameter result = (bestBefore + bestT * components[best].Length) / before;
		    if (clamped)
		        result.Clamp();
		    return result;
		}

		private void ResizeUsingParameters(TParameter t)
		{
		    // Shorter: cut at t and drop what follows. Longer: the last component grows by the rest.
		    if (t < 1.0)
		    {
		        BreakRecord at = GetBreakRecord(t);
		        IBasicGeometry cut = components[at.GetIndex()];
		        components.RemoveRange(at.GetIndex(), components.Count - at.GetIndex());
		        // A local parameter of 0 means the cut falls at the component's start, so it is
		        // dropped whole. Otherwise the first piece returned by Break is kept.
		        if (at.GetParameter() > 0.0)
		            components.Add(cut.Break(new List<TParameter> { at.GetParameter() })[0]);
		    }
		    else if (t > 1.0)
		    {
		        IBasicGeometry last = components[components.Count - 1];
		        // The right side is evaluated before the assignment, so Length is still the old
		        // total. Example: total 10 set to 12 gives t = 1.2, so the last component grows by
		        // 2. When t is exactly 1, neither branch runs.
		        last.Length = last.Length + (t - 1.0) * Length;
		    }
		}

		#endregion

		#region BreakableLine Helper Methods

		public List<IBasicGeometry> Break(List<TParameter> breakTs)
		{
		    // Pieces between the break parameters, each a composite of the parts of components it spans.
		    List<IBasicGeometry> result = new List<IBasicGeometry>();
		    CompositeGeometry piece = new CompositeGeometry();
		    List<TParameter> ts = new List<TParameter>(breakTs);
		    // Sorting a copy leaves the caller's list untouched and makes the input order
		    // irrelevant.
		    ts.Sort((a, b) => a.value.CompareTo(b.value));
		    int next = 0;
		    double before = 0, total = Length;
		    foreach (IBasicGeometry c in components)
		    {
		        double length = c.Length;
		        List<TParameter> local = new List<TParameter>();
		        // Strict less-than means a break at a joint is passed as local 0 of the following
		        // component. A break at or beyond the end is never consumed and is dropped.
		        while (next < ts.Count && ts[next] * total < before + length)
		            local.Add((ts[next++] * total - before) / length);
		        List<IBasicGeometry> parts = local.Count > 0 ? c.Break(local) : new List<IBasicGeometry> { c };
		        for (int i = 0; i < parts.Count; i++)
		        {
		            // Only parts after a component's first part start a new piece, so an unbroken
		            // component joins the piece before it.
		            if (i > 0)
		            {
		                result.Add(piece);
		                piece = new CompositeGeometry();
		            }
		            piece.Add(parts[i]);
		        }
		        before += length;
		    }
		    result.Add(piece);
		    return result;
		}

		public List<IBasicGeometry> Break(List<BasicPoint> p)
		{
		    List<TParameter> ts = new List<TParameter>();
		    foreach (BasicPoint point in p)
		    {
		        // A foreach variable cannot be passed by ref, hence this copy.
		        BasicPoint at = point;
		        ts.Add(GetParameter(ref at, true));
		    }
		    return Break(ts);
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Every other member assumes this list exists.
		/// </summary>
		public CompositeGeometry() { components = new List<IBasicGeometry>(); }

		#endregion
	}
}
