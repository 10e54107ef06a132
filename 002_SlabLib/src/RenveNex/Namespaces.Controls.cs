// Namespaces that the controls' files name in using directives and take nothing from.
namespace GarviZo.ParsingLib
{
}

namespace FENDETOHelperLib
{
}
