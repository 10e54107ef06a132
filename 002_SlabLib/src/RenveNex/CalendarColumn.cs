using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace RenveNex
{
/// <summary>
/// Grid column whose cells are date cells; CellTemplate is what the grid clones for each new row.
/// </summary>
public class CalendarColumn : DataGridViewColumn {
public override DataGridViewCell CellTemplate {
[MethodImpl(MethodImplOptions.NoInlining)]
get {
			return null;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
set {
			}
	}
}
}
