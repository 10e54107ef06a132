using System;
using System.Runtime.CompilerServices;

namespace RenveNex
{
	/// <summary>
	/// Suspends an owner's change events while it lives; suspensions of one owner nest.
	/// </summary>
	public class EventSuspender : IDisposable
	{
		static readonly ConditionalWeakTable<object, StrongBox<int>> counts = new ConditionalWeakTable<object, StrongBox<int>>();
		readonly object owner;

		protected EventSuspender(object owner)
		{
			this.owner = owner;
			counts.GetOrCreateValue(owner).Value++;
		}

		public static bool IsSuspended(object owner)
		{
			StrongBox<int> count;
			return owner != null && counts.TryGetValue(owner, out count) && count.Value > 0;
		}

		public void Dispose()
		{
			StrongBox<int> count;
			if (owner != null && counts.TryGetValue(owner, out count) && count.Value > 0)
				count.Value--;
		}
	}

	/// <summary>
	/// Suspends the value and text change events of a units control.
	/// </summary>
	public class ChangeEventSuspender : EventSuspender
	{
		public ChangeEventSuspender(IUnitsMixinOwnerTemplate owner)
			: base(owner)
		{
		}
	}
}
