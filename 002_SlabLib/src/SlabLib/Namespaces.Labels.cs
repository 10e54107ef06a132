// Namespaces that the label, note and dialog files import and use nothing from
// (QuestionForm, SlabLabelForm, ValtaVel.CustomFormControl); empty here so their using lines
// resolve. The SharpVectors ones are of the SVG library that stubs/SharpVectors stands in for.
namespace NWDCADObjectDB { }
namespace NWDCADCommandFunctions { }
namespace SlabCommands.Serializable.SlabQueueCommands { }
namespace SlabCommands.Serializable.SlabSpecificationCommands { }
namespace SlabCommands.Serializable.Slabtributes { }
namespace SlabLib.SlabProcessor { }
namespace SharpVectors.Model.Css.Values { }
namespace SharpVectors.Dom.Css { }
namespace SharpVectors.Renderer.Gdi { }
namespace SnapshotDemos { }
namespace LabelMakerDrawing { }
namespace FENDETOLog { }
