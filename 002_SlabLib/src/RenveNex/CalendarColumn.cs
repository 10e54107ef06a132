/*
 * Gives a DataGridView column whose cells are CalendarCell. The constructor supplies the template,
 * and the setter rejects any other non-null cell type.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace RenveNex
{
public class CalendarColumn : DataGridViewColumn {
public CalendarColumn() : base(new CalendarCell()) {
	}

public override DataGridViewCell CellTemplate {
get {
			return base.CellTemplate;
			}
set {
			if (value != null && !(value is CalendarCell))
				throw new System.InvalidCastException("Must be a CalendarCell");
			base.CellTemplate = value;
			}
	}
}
}
