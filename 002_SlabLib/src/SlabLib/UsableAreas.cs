/*
 * List of usable areas on a slab. Each entry is a MeasuredArea wrapping a BasicL2D that holds a
 * centre, four lengths A to D and a rotation. UsableAreas passes every list operation straight to
 * its inner list. MeasuredArea's setters for A to D never store a length below DimensionMinimum.
 * The * operator scales an area's centre, lengths and minimum by a ratio, as the format upgrade
 * does to move areas from pixels to millimetres. GetBasicL2DInPixels converts an area to pixels
 * with a given scale.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GarviZo;
using GarviZo.Unit;
using PririRen;
using ValtaVel;

namespace SlabLib
{
	public class UsableAreas : System.Collections.Generic.ICollection<UsableAreas.MeasuredArea>, System.Collections.Generic.IList<UsableAreas.MeasuredArea>
	{
		private List<MeasuredArea> _areas;

		public UsableAreas()
		{
			_areas = new List<MeasuredArea>();
		}

		public void ForEach(System.Action<MeasuredArea> action)
		{
			_areas.ForEach(action);
		}

		public System.Collections.Generic.IEnumerator<MeasuredArea> GetEnumerator()
		{
			return _areas.GetEnumerator();
		}

		public void Add(MeasuredArea area)
		{
			_areas.Add(area);
		}

		public void AddRange(IEnumerable<MeasuredArea> collection)
		{
			_areas.AddRange(collection);
		}

		public int Count
		{
			get { return _areas.Count; }
		}

		public int IndexOf(MeasuredArea item)
		{
			return _areas.IndexOf(item);
		}

		public void Insert(int index, MeasuredArea item)
		{
			_areas.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			_areas.RemoveAt(index);
		}

		public MeasuredArea this[int index]
		{
			get { return _areas[index]; }
			set { _areas[index] = value; }
		}

		public void Clear()
		{
			_areas.Clear();
		}

		public bool Contains(MeasuredArea item)
		{
			return _areas.Contains(item);
		}

		public void CopyTo(MeasuredArea[] array, int arrayIndex)
		{
			_areas.CopyTo(array, arrayIndex);
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(MeasuredArea item)
		{
			return _areas.Remove(item);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _areas.GetEnumerator();
		}

		public class MeasuredArea
		{
			private BasicL2D _area;

			public MeasuredArea()
				: this(new BasicL2D())
			{
			}

			/// <summary>
			/// An area in millimetres.
			/// </summary>
			public MeasuredArea(BasicL2D area)
			{
				_area = area;
			}

			/// <summary>
			/// Built on a new BasicL2D, so later sets on the copy's lengths or rotation do not
			/// reach the original. The minimum is copied after the lengths, which are therefore
			/// taken unclamped.
			/// </summary>
			public MeasuredArea(MeasuredArea measuredArea)
				: this(new BasicL2D(measuredArea.Center, measuredArea.A, measuredArea.B, measuredArea.C, measuredArea.D, measuredArea._area.Rotation))
			{
				DimensionMinimum = measuredArea.DimensionMinimum;
			}

			/// <summary>
			/// The area in millimetres, as it is stored.
			/// </summary>
			public BasicL2D Area
			{
				get { return _area; }
				set { _area = value; }
			}

			public MeasuredArea(BasicPoint center, Millimeter a, Millimeter b, Millimeter c, Millimeter d, Degree rotation)
				: this(center, a, b, c, d, rotation, 1 / 25.4M) { }

			public MeasuredArea(BasicPoint center, Millimeter a, Millimeter b, Millimeter c, Millimeter d, Degree rotation, Millimeter dimensionMinimum)
				: this(new BasicL2D(center, 0, 0, 0, 0, rotation.angle))
			{
				DimensionMinimum = dimensionMinimum;
				A = a;
				B = b;
				C = c;
				D = d;
			}

			[XmlIgnore]
			public BasicPoint Center
			{
				get { return _area.Center; }
				set { _area.Center = value; }
			}

			[XmlIgnore]
			public Degree Rotation
			{
				get { return new Degree(_area.Rotation * System.Math.PI / 180); }
				set { _area.Rotation = value.angle; }
			}

			[XmlIgnore]
			public Millimeter A
			{
				get { return _area.A; }
				// Values below DimensionMinimum are raised to it, so no length under the minimum
				// is stored through this setter.
				set { _area.A = System.Math.Max(value, DimensionMinimum); }
			}

			[XmlIgnore]
			public Millimeter B
			{
				get { return _area.B; }
				set { _area.B = System.Math.Max(value, DimensionMinimum); }
			}

			[XmlIgnore]
			public Millimeter C
			{
				get { return _area.C; }
				set { _area.C = System.Math.Max(value, DimensionMinimum); }
			}

			[XmlIgnore]
			public Millimeter D
			{
				get { return _area.D; }
				set { _area.D = System.Math.Max(value, DimensionMinimum); }
			}

			/// <summary>
			/// Lengths already stored are not changed by a new value; only later sets through A to
			/// D use it.
			/// </summary>
			public double DimensionMinimum { get; set; }

			public static MeasuredArea operator *(MeasuredArea l, Ratio r)
			{
				double k = (double)r;
				// Built straight on a new BasicL2D, so the scaled lengths skip the clamp, and the
				// rotation is kept. A centre of (100, 50) and an A of 10 at a ratio of 0.5 give
				// (50, 25) and 5.
				return new MeasuredArea(new BasicL2D(new BasicPoint(l.Center.X * k, l.Center.Y * k), l.A * k, l.B * k, l.C * k, l.D * k, l._area.Rotation)) { DimensionMinimum = l.DimensionMinimum * k };
			}

			public static explicit operator BasicL2D(MeasuredArea ma)
			{
				return new BasicL2D(ma.Center, ma.A, ma.B, ma.C, ma.D, ma._area.Rotation);
			}

			public BasicL2D GetBasicL2DInPixels(MillimetersPerPixel mpp, int ySize)
			{
				// Y is offset by ySize after conversion: with ySize 1000 and a centre Y converting
				// to -200 pixels, the pixel Y is 800.
				BasicPoint center = new BasicPoint(mpp.GetPixels(Center.X), ySize + mpp.GetPixels(Center.Y));
				return new BasicL2D(center, mpp.GetPixels(A), mpp.GetPixels(B), mpp.GetPixels(C), mpp.GetPixels(D), _area.Rotation);
			}
		}
	}
}
