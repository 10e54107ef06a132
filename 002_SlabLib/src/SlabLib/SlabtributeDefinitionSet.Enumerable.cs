/*
 * Enumerates SlabtributeDefinitionsWithChoices, so foreach and LINQ over the set see those
 * definitions; the non-generic enumerator hands off to the generic one.
 */
using System.Collections;
using System.Collections.Generic;
using SlabLib.Slabtributes;

namespace SlabLib
{
	/// <summary>
	/// The set's definitions, one by one.
	/// </summary>
	public partial class SlabtributeDefinitionSet : IEnumerable<SlabtributeDef>
	{
		public IEnumerator<SlabtributeDef> GetEnumerator()
		{
			return SlabtributeDefinitionsWithChoices.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
