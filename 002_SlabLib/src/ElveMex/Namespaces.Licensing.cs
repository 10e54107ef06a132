// Namespace that FENDETOLicense.cs imports and nothing in these sources fills.
namespace Xceed.Zip.Licensing
{
}
