// Namespaces the slab files import that hold nothing they use.
namespace SlabLib.Exceptions { }
namespace SlabLib.SystemUtilities { }
namespace ValtaVelFilters { }
