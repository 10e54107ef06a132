/*
 * Design-time designer for the slider control. It derives from ParentControlDesigner, which lets
 * the control hold other controls in the designer, and each override here only passes its call on
 * to the base class.
 */
using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using RenveNex;

namespace RenveNex
{
    public class SliderDesigner : ParentControlDesigner
    {
        private Slider _slider1;

        /// <summary>Called when the designer is initialized.</summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
        }

        protected override void OnDragEnter(DragEventArgs de)
        {
            base.OnDragEnter(de);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
        }

        protected override void OnDragComplete(DragEventArgs de)
        {
            base.OnDragComplete(de);
        }
    }
}
