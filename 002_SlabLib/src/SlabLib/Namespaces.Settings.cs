// Namespace that PublicSettings imports and nothing in these sources fills.
namespace Assistants
{
}
