// Namespaces the slab files import that hold nothing they use.
namespace SlabLib.Exceptions { }
namespace SlabLib.SystemUtilities { }
namespace ValtaVelFilters { }
namespace Util.Data { }
namespace Util.IO { }
namespace SlabLib.Database { }
namespace SlabsmithSecure { }
namespace FENDETOMessageBox { }
namespace FENDETOStats { }
