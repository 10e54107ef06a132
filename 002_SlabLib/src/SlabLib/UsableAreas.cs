using System;
using System.Collections.Generic;
using GarviZo;
using GarviZo.Unit;
using PririRen;
using ValtaVel;

namespace SlabLib
{
	/// <summary>
	/// List of the measured usable areas on a slab, exposed through IList and ICollection.
	/// </summary>
	public class UsableAreas : System.Collections.Generic.ICollection<UsableAreas.MeasuredArea>, System.Collections.Generic.IList<UsableAreas.MeasuredArea>
	{
		private List<MeasuredArea> _areas;

		public void ForEach(System.Action<MeasuredArea> action)
		{
		}

		public System.Collections.Generic.IEnumerator<MeasuredArea> GetEnumerator()
		{
			return null;
		}

		public void Add(MeasuredArea area)
		{
		}

		public void AddRange(IEnumerable<MeasuredArea> collection)
		{
		}

		public int Count
		{
			get { return 0; }
		}

		public int IndexOf(MeasuredArea item)
		{
			return 0;
		}

		public void Insert(int index, MeasuredArea item)
		{
		}

		public void RemoveAt(int index)
		{
		}

		public MeasuredArea this[int index]
		{
			get { return null; }
			set { }
		}

		public void Clear()
		{
		}

		public bool Contains(MeasuredArea item)
		{
			return true;
		}

		public void CopyTo(MeasuredArea[] array, int arrayIndex)
		{
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public bool Remove(MeasuredArea item)
		{
			return true;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return null;
		}

		public class MeasuredArea
		{
			private BasicL2D _area;

			public MeasuredArea(BasicL2D area)
			{
			}

			public MeasuredArea(MeasuredArea measuredArea)
			{
			}

			/// <summary>
			/// The default dimension minimum is 1 / 25.4 mm, about 0.0394 mm.
			/// </summary>
			public MeasuredArea(BasicPoint center, Millimeter a, Millimeter b, Millimeter c, Millimeter d, Degree rotation)
				: this(center, a, b, c, d, rotation, 1 / 25.4M) { }

			/// <summary>
			/// A, B, C and D are millimetre lengths. DimensionMinimum is the smallest dimension the
			/// area accepts.
			/// </summary>
			public MeasuredArea(BasicPoint center, Millimeter a, Millimeter b, Millimeter c, Millimeter d, Degree rotation, Millimeter dimensionMinimum)
			{
			}

			public BasicPoint Center
			{
				get { return default(BasicPoint); }
				set { }
			}

			public Degree Rotation
			{
				get { return default(Degree); }
				set { }
			}

			public Millimeter A
			{
				get { return null; }
				set { }
			}

			public Millimeter B
			{
				get { return null; }
				set { }
			}

			public Millimeter C
			{
				get { return null; }
				set { }
			}

			public Millimeter D
			{
				get { return null; }
				set { }
			}

			public double DimensionMinimum
			{
				get { return 0; }
				set { }
			}

			/// <summary>
			/// Scales an area by a ratio and returns the result as a MeasuredArea.
			/// </summary>
			public static MeasuredArea operator *(MeasuredArea l, Ratio r)
			{
				return null;
			}

			/// <summary>
			/// Explicit, because converting to BasicL2D drops the stored dimension minimum.
			/// </summary>
			public static explicit operator BasicL2D(MeasuredArea ma)
			{
				return default(BasicL2D);
			}

			/// <summary>
			/// ySize is the image height in pixels, which lets the area be placed in pixel
			/// coordinates.
			/// </summary>
			public BasicL2D GetBasicL2DInPixels(MillimetersPerPixel mpp, int ySize)
			{
				return default(BasicL2D);
			}
		}
	}
}
