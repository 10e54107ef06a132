using System.Windows.Forms;
using TelbeRo;

namespace RenveNex
{
    /// <summary>
    /// Grid column for measurement cells.
    /// </summary>
    public class TextBoxUnitsColumn : DataGridViewColumn
    {
        public override DataGridViewCell CellTemplate
        {
            get { return base.CellTemplate; }
            set { base.CellTemplate = value; }
        }
    }
}
