/*
 * Declares ScanlineCircle, a public class with no members.
 */
namespace Imaging
{
    public class ScanlineCircle
    {
    }
}
