/*
 * Holds a form's window state, size and location, applies them to the form when it loads and reads
 * them back when it closes. The constructor subscribes to both events and Dispose removes the
 * handlers. The values read at closing stay available through the properties afterwards.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TelbeRo.RenveNex
{
    // Connect up a form's location and extent restoration to the form's loading and closing

    public class FormRestoreState : IDisposable
    {
        Form mForm;
        FormWindowState mWindowState;
        Size mSize;
        Point mLocation;

        public FormWindowState WindowState
        {
            get { return mWindowState; }
            set { mWindowState = value; }
        }

        public void SetSize(FormWindowState state, Size size)
        {
            Size = size;
        }

        public void SetLocation(FormWindowState state, Point location)
        {
            Location = location;
        }

        public FormRestoreState(Form form, Size size, Point location, FormWindowState windowState)
        {
            mForm = form;
            // The values start from the caller's arguments and are replaced only at closing.
            WindowState = windowState;
            Size = size;
            Location = location;

            // Subscribed until Dispose.
            form.Load += Form_Load;
            form.Closing += Form_Closing;
        }

        public void Dispose()
        {
            mForm.Load -= Form_Load;
            // Dispose only detaches the handlers; the form itself is not disposed.
            mForm.Closing -= Form_Closing;
        }

        void Form_Closing(object sender, EventArgs e)
        {
            // Read at closing, while the form's values are still available; a maximised or
            // minimised form keeps its normal bounds.
            WindowState = mForm.WindowState;
            Rectangle bounds = mForm.WindowState == FormWindowState.Normal ? mForm.Bounds : mForm.RestoreBounds;
            Size = bounds.Size;
            Location = bounds.Location;
        }

        void Form_Load(object sender, EventArgs e)
        {
            mForm.WindowState = WindowState;
            if (Size != null)
                mForm.Size = Size;
            mForm.Location = Location;
        }

        public Size Size
        {
            get { return mSize; }
            // Only the constructor and Form_Closing change the size and location.
            private set { mSize = value; }
        }

        public Point Location
        {
            get { return mLocation; }
            private set { mLocation = value; }
        }
    }
}
