// Namespaces that the label, note and dialog files import and use nothing from
// (QuestionForm, SlabLabelForm); empty here so their using lines resolve.
namespace NWDCADObjectDB { }
namespace NWDCADCommandFunctions { }
namespace SlabCommands.Serializable.SlabQueueCommands { }
namespace SlabCommands.Serializable.SlabSpecificationCommands { }
namespace SlabCommands.Serializable.Slabtributes { }
namespace SlabLib.SlabProcessor { }
