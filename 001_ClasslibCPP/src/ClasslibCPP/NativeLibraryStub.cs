/*
 * Declares an empty public class in the ClasslibCPP namespace.
 */
namespace ClasslibCPP
{
    public class NativeLibraryStub
    {
    }
}
