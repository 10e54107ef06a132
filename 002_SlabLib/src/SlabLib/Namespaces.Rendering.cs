// Namespaces that the rendering, image loading and presentation files import and use nothing
// from (UpgradeDB5-source, ImageLoader, GenericLargeTexture); empty here so their using lines
// resolve.
namespace FENDETOMath { }
namespace FENDETOLanguage.FENDETOLanguage { }
