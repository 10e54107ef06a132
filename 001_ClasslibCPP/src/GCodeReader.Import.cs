/// <summary>
/// The managed half of the reader's clean-up. The native parsing engine that creates the import
/// object is not part of these sources, so there is never a native object to free here.
/// </summary>
public partial class GCodeReader
{
    unsafe void ReleaseImport()
    {
        read = null;
    }
}
