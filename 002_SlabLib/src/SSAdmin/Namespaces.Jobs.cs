// The namespace the job upgrade imports; no type of this library is in it.
namespace Xceed.Compression
{
}
