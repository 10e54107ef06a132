using System;

namespace CalvoTia
{
	/// <summary>
	/// One undoable change. Update redoes it and Revert undoes it; by default both hand the change
	/// to the originator that made it, which knows how to apply it.
	/// </summary>
	public abstract class AbstractStateChange : ICloneable
	{
		/// <summary>
		/// The object whose state the change belongs to.
		/// </summary>
		protected IAbstractStateChangeOriginator _originator;

		protected AbstractStateChange()
		{
		}

		protected AbstractStateChange(IAbstractStateChangeOriginator originator)
		{
			_originator = originator;
		}

		/// <summary>
		/// True if applying the change leaves the state as it was.
		/// </summary>
		public virtual bool NoChange
		{
			get { return false; }
		}

		/// <summary>
		/// Merges a change that follows this one into it; true if merged, so the following change
		/// need not be kept.
		/// </summary>
		public virtual bool Combine(AbstractStateChange following)
		{
			return false;
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		public virtual bool Update()
		{
			return _originator != null && _originator.Update(this);
		}

		public virtual bool Revert()
		{
			return _originator != null && _originator.Revert(this);
		}
	}
}
