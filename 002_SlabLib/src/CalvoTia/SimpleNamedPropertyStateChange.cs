using System.Diagnostics;

namespace CalvoTia
{
	/// <summary>
	/// Shows name, both states and target in the debugger, so undo entries can be told apart
	/// without expanding them.
	/// </summary>
	[DebuggerDisplay("name:{name}, before:{beforeState}, after:{afterState}, target:{target}")]
	public class SimpleNamedPropertyStateChange : SimplePropertyStateChangeT<object>
	{
		/// <summary>
		/// Every override here only calls the base, so behavior is exactly that of
		/// SimplePropertyStateChangeT&lt;object&gt;.
		/// </summary>
		public override object Clone ()
		{
			return base.Clone();
		}

		//---------------------------------------------
		/// <summary>
		/// Textual description to be presented in UI (like for a undo/redo menu item)
		/// </summary>
		public override string ToString ()
		{
			return base.ToString();
		}
	
		//---------------------------------------------
		/// <summary>
		/// Sets the target object's property to afterState
		/// </summary>
		public override bool Update()
		{
			return base.Update();
		}

		//---------------------------------------------
		/// <summary>
		/// Sets the target object's property back to beforeState
		/// </summary>
		public override bool Revert()
		{
			return base.Revert();
		}

		//---------------------------------------------
		/// <summary>
		/// Returns true if its target object and property are the same as the followingChange. Also sets the parameter's afterValue as this object's
		/// afterValue
		/// </summary>
		public override bool Combine( AbstractStateChange followingChange )
		{
			// Merging keeps one undo entry for a run of edits to the same property.
			return base.Combine(followingChange);
		}

	}
}
