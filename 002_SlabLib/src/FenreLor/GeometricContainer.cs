using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using PririRen;
using GarviZo;
using CalvoTia;
using GarviZo.Unit;

namespace FenreLor
{
	#region Interfaces
	/// <summary>
	/// An interface describing a container of drawable entities, that may also be subject to undoable changes
	/// </summary>
	public interface IGeometricContainer
	{
		/// <summary>
		/// Does container contain the incoming item
		/// </summary>
		/// <param name="item">incoming item</param>
		/// <returns>true if item is contained</returns>
		bool Contains(IGeometricContainer item);

		/// <summary>
		/// Does the container intersect with the incoming item
		/// </summary>
		/// <param name="item">Incoming item</param>
		/// <returns>true if intersecting</returns>
		bool Intersects(IGeometricContainer item);

		/// <summary>
		/// Bounding box of the container
		/// </summary>
		BoundingBox Bounds
		{
			get;
		}

		/// <summary>
		/// List of elements that are contained within the container
		/// </summary>
		List<IBasicGeometry> Elements
		{
			get;
		}
	}
	#endregion

	/// <summary>
	/// A basic implementation of the IGeometricContainer interface
	/// </summary>
	[Serializable, XmlInclude(typeof(BasicLine)), XmlInclude(typeof(BasicArc)), XmlInclude(typeof(ObveRex.Line)), XmlInclude(typeof(ObveRex.Arc))]
	
	public partial class Contour : IAbstractStateChangeOriginator, IGeometricContainer
	{
		/// <summary>
		/// Implementation of an undoable state change object for the transformation
		/// </summary>
		class TransformationStateChange : SimplePropertyStateChangeT<BasicMatrix>
		{

			/// <param name="change">Pointer change.</param>
			/// <remarks>Always true!</remarks>
			public override bool Combine(AbstractStateChange change)
			{
				// Always merges, so consecutive transformation changes collapse into one undo step
				// whose before state is the first matrix and whose after state is the last.
				base.Combine(change);
				return true;
			}

			public override string ToString()
			{
				string s;
				// The null test stands in for "has a before state"; without one the change is
				// labelled as an unknown type.
				if (_beforeState != null)
				{
					s = "BasicMatrix Change:";
					// Only Contour targets add a name; other targets leave the label without one.
					if (_target is Contour)
						s += "Contour: " + (_target as Contour).Name;
				}
				else
					s = "Double Change: (Unknown Type!!)";
				return s;
			}
		}
	}
}
