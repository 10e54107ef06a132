using NWD;
using System;
using System.Runtime.InteropServices;

public partial class GCodeReader :IDisposable
{
    // pointer to the native import object of the parsing engine
    unsafe Import* read;

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Cleanup runs only when the flag is true; false releases nothing.
        if (disposing)
        {
            this.ReleaseImport();
        }
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
       
    }

   
}
