/*
 * Grid column of TextBoxUnitsCell cells. The constructor installs one as the template, and
 * CellTemplate rejects any other cell type with an InvalidCastException, while null is still
 * accepted.
 */
using System.Windows.Forms;
using TelbeRo;

namespace RenveNex
{
    public class TextBoxUnitsColumn : DataGridViewColumn
    {
        public TextBoxUnitsColumn()
            : base(new RenveNex.TextBoxUnitsCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set
            {
                if (value != null && !(value is RenveNex.TextBoxUnitsCell))
                    throw new System.InvalidCastException("Must be a TextBoxUnitsCell");
                base.CellTemplate = value;
            }
        }
    }
}
