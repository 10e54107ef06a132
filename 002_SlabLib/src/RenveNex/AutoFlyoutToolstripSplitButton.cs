/*
 * Makes a click on the split button's main part open its drop-down list as well, so both parts
 * show the same menu.
 */
using System;
using System.Windows.Forms;

namespace RenveNex
{
    public class AutoFlyoutToolstripSplitButton : System.Windows.Forms.ToolStripSplitButton
    {
        public AutoFlyoutToolstripSplitButton()
        {
            ButtonClick += new EventHandler(DropDownButton_Pressed);
        }

        void DropDownButton_Pressed(object sender, EventArgs e)
        {
            ShowDropDown();
        }
    }
}
