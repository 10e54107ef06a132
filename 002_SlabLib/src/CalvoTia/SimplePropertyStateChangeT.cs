using System.Collections.Generic;

namespace CalvoTia
{
	/// <summary>
	/// A change of the property called name on target from beforeState to afterState. Update and
	/// Revert set the property through reflection.
	/// </summary>
	public class SimplePropertyStateChangeT<T> : AbstractStateChange
	{
		protected object _target;
		protected string _name;
		protected T _beforeState;
		protected T _afterState;

		public SimplePropertyStateChangeT()
		{
		}

		public SimplePropertyStateChangeT(object target, string name, T beforeState, T afterState)
		{
			this.target = target;
			_name = name;
			_beforeState = beforeState;
			_afterState = afterState;
		}

		public object target
		{
			get { return _target; }
			set
			{
				_target = value;
				_originator = value as IAbstractStateChangeOriginator;
			}
		}

		public string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public T beforeState
		{
			get { return _beforeState; }
			set { _beforeState = value; }
		}

		public T afterState
		{
			get { return _afterState; }
			set { _afterState = value; }
		}

		public override bool NoChange
		{
			get { return EqualityComparer<T>.Default.Equals(_beforeState, _afterState); }
		}

		/// <summary>
		/// Takes the after state of a following change to the same property of the same target.
		/// </summary>
		public override bool Combine(AbstractStateChange following)
		{
			SimplePropertyStateChangeT<T> next = following as SimplePropertyStateChangeT<T>;
			if (next == null || !ReferenceEquals(next._target, _target) || next._name != _name)
				return false;
			_afterState = next._afterState;
			return true;
		}

		public override string ToString()
		{
			return string.Format("{0} Change: {1} -> {2}", _name, _beforeState, _afterState);
		}

		public override bool Update()
		{
			return Set(_afterState);
		}

		public override bool Revert()
		{
			return Set(_beforeState);
		}

		bool Set(T value)
		{
			var property = _target == null ? null : _target.GetType().GetProperty(_name);
			if (property == null || !property.CanWrite)
				return false;
			property.SetValue(_target, value, null);
			return true;
		}
	}
}
