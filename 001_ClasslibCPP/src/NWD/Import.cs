namespace NWD
{
    /// <summary>
    /// The native parsing engine's import object, seen from managed code only as a pointer target.
    /// </summary>
    internal struct Import
    {
    }
}
