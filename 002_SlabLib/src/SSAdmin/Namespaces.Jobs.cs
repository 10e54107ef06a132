// Namespace the job upgrade imports that no type of the build fills (yet).
namespace Xceed.Compression
{
}
