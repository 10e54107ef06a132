using System.Collections.Generic;
using CalvoTia;
using GarviZo;
using PririRen;
using ValbeRen;

namespace FenreLor
{
	/// <summary>
	/// A named outline made of geometric entities, with a transformation whose changes can be
	/// undone. It contains another container that lies wholly inside its outline.
	/// </summary>
	public partial class Contour
	{
		/// <summary>
		/// How closely curves are followed when the outline is turned into points.
		/// </summary>
		const double OutlineTolerance = 0.01;

		List<IBasicGeometry> entities = new List<IBasicGeometry>();
		BasicMatrix transformation = new BasicMatrix();
		CompositeStateChange openTransaction;

		public Contour()
		{
			Draw = true;
		}

		public Contour(string name, IEnumerable<IBasicGeometry> entities)
			: this()
		{
			Name = name;
			this.entities.AddRange(entities);
		}

		public string Name { get; set; }

		/// <summary>
		/// Whether the contour is drawn (and so can be picked).
		/// </summary>
		public bool Draw { get; set; }

		public List<IBasicGeometry> Entities
		{
			get { return entities; }
			set { entities = value ?? new List<IBasicGeometry>(); }
		}

		/// <summary>
		/// The transformation applied to the contour; inside a transaction each change is recorded.
		/// </summary>
		public BasicMatrix Transformation
		{
			get { return transformation; }
			set
			{
				if (openTransaction != null)
					openTransaction.Add(new TransformationStateChange { target = this, name = "Transformation", beforeState = transformation, afterState = value });
				transformation = value;
			}
		}

		#region IGeometricContainer
		public List<IBasicGeometry> Elements
		{
			get { return entities; }
		}

		public BoundingBox Bounds
		{
			get
			{
				BoundingBox box = new BoundingBox();
				entities.ForEach(e => e.AddToBounds(box));
				return box;
			}
		}

		public bool Contains(IGeometricContainer item)
		{
			if (item == null || ReferenceEquals(item, this) || !Bounds.Contains(item.Bounds))
				return false;
			List<BasicPoint> outline = Outline(this);
			return Outline(item).TrueForAll(p => Intersection.Test(outline, p)) && !Intersects(item);
		}

		public bool Intersects(IGeometricContainer item)
		{
			if (item == null || !Bounds.Intersects(item.Bounds, true))
				return false;
			List<BasicPoint> found = new List<BasicPoint>();
			return entities.Exists(e => item.Elements.Exists(other => Intersection.GetGeneric(e, other, found)));
		}

		static List<BasicPoint> Outline(IGeometricContainer container)
		{
			BasicTesselation tesselation = new BasicTesselation(OutlineTolerance);
			container.Elements.ForEach(e => e.Tessellate(tesselation));
			return tesselation.lineStrip;
		}
		#endregion

		#region IAbstractStateChangeOriginator
		public void StartTransaction(CompositeStateChange changeList)
		{
			openTransaction = changeList;
		}

		public void EndTransaction()
		{
			openTransaction = null;
		}

		public void CancelNullTransactions()
		{
			if (openTransaction != null && openTransaction.NoChange)
				openTransaction = null;
		}

		public bool Update(AbstractStateChange change)
		{
			return change.Update();
		}

		public bool Revert(AbstractStateChange change)
		{
			return change.Revert();
		}

		public bool Repeat(ref AbstractStateChange change)
		{
			return change.Update();
		}
		#endregion

		public override string ToString()
		{
			return Name;
		}
	}
}
