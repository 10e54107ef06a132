using System.Runtime.CompilerServices;
using FenreLor;

namespace CalvoTia
{
///<summary>Representa un árbol de layers</summary>
public class LayerManager : IVisibilityManager
{
    /// <summary>
    /// The layers are held as a tree, so a layer can have child layers.
    /// </summary>
    protected TreeNode<Layer> layers;
    public bool IsVisible(string identifier){return true;}
}
}
