/*
 * Two 8-byte sequential structs, each wrapping a single long, mirror native objects; NativeHandle
 * passes its own address to a release routine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NativeInterop
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct NativeHandle
    {

        private long handle;

        [SpecialName]

        public static unsafe void ReleaseNative(NativeHandle* handle)
        {
            // Casts the handle pointer itself to NativeObject*.
            Module1.Release((NativeObject*)handle);
        }

    }
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct MCImport
{

    private long value;

    
}
