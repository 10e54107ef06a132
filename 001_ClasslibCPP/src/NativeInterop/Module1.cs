namespace NativeInterop
{
    /// <summary>
    /// A native object of the parsing engine, seen from managed code only as a pointer target.
    /// </summary>
    internal struct NativeObject
    {
    }

    /// <summary>
    /// The native module's functions that managed code calls. The engine is not part of these
    /// sources and allocates nothing, so releasing has nothing to free.
    /// </summary>
    internal static class Module1
    {
        internal static unsafe void Release(NativeObject* nativeObject)
        {
        }
    }
}
