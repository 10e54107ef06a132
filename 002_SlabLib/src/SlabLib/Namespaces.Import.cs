// Namespaces that SlabImport and TemplateSlab import and nothing in these sources fills.
namespace Slabsmith.Controls.SlabDetail
{
}

namespace FENDETOData
{
}

namespace FENDETOMessageBox
{
}

namespace FENDETOStats
{
}

namespace SlabLib.Interfaces
{
}

namespace SlabLib.Slabtributes.Definitions.Base
{
}

namespace SlabLib.Slabtributes.Functions
{
}
