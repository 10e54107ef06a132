using System.Collections.Generic;

namespace CalvoTia
{
	/// <summary>
	/// Several changes taken as one undo step: Update applies them in order, Revert undoes them in
	/// reverse. A change of the same kind as the last one is first offered to it to merge.
	/// </summary>
	public class CompositeStateChange : AbstractStateChange
	{
		List<AbstractStateChange> changes = new List<AbstractStateChange>();

		public int Count
		{
			get { return changes.Count; }
		}

		public void Add(AbstractStateChange change)
		{
			AbstractStateChange last = changes.Count > 0 ? changes[changes.Count - 1] : null;
			if (last != null && last.GetType() == change.GetType() && last.Combine(change))
				return;
			changes.Add(change);
		}

		public void Clear()
		{
			changes.Clear();
		}

		public override bool NoChange
		{
			get { return changes.TrueForAll(c => c.NoChange); }
		}

		public override bool Update()
		{
			bool result = true;
			foreach (AbstractStateChange change in changes)
				result &= change.Update();
			return result;
		}

		public override bool Revert()
		{
			bool result = true;
			for (int i = changes.Count - 1; i >= 0; i--)
				result &= changes[i].Revert();
			return result;
		}

		public override object Clone()
		{
			CompositeStateChange copy = new CompositeStateChange();
			changes.ForEach(c => copy.changes.Add((AbstractStateChange)c.Clone()));
			return copy;
		}

		public override string ToString()
		{
			return string.Join("; ", changes);
		}
	}
}
