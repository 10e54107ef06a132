using System;
using System.Collections.Generic;

namespace ObveRex
{
	/// <summary>
	/// Provides keyed attributes attached to a geometry
	/// </summary>
	public interface IGeometryAttributeProvider
	{
		/// <summary>
		/// Access a single attribute by key
		/// </summary>
		/// <param name="key">Attribute key</param>
		object this[string key] { get; set; }

		/// <summary>
		/// All attributes
		/// </summary>
		Dictionary<string, object> Attributes { get; set; }
	}
}
