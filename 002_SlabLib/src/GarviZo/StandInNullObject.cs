using System;

namespace GarviZo
{
	/// <summary>
	/// The value that stands for "nothing" of a type: a point or vector of NaN coordinates (not
	/// Valid), the default of another value type, and null for a reference type.
	/// </summary>
	public static class StandInNullObject
	{
		public static object GetNull(Type type)
		{
			if (type == typeof(BasicPoint))
				return new BasicPoint(double.NaN, double.NaN, double.NaN);
			if (type == typeof(BasicVector))
				return new BasicVector(double.NaN, double.NaN, double.NaN);
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
	}
}
