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
    protected TreeNode<Layer> layers = new TreeNode<Layer>();

    /// <summary>
    /// Adds a layer under the parent layer, or at the top when there is none.
    /// </summary>
    public void AddLayer(Layer layer, Layer parent = null)
    {
        TreeNode<Layer> node = parent == null ? layers : layers.FindNode(l => l == parent);
        node.AddChild(layer);
    }

    /// <summary>
    /// The first layer of the tree with the name, depth first; null when there is none.
    /// </summary>
    public Layer FindLayer(string name)
    {
        return layers.FindNode(l => l != null && l.Name == name)?.Data;
    }

    /// <summary>
    /// A layer is visible when it and every layer above it are; a name no layer has is visible.
    /// </summary>
    public bool IsVisible(string identifier)
    {
        bool visible = true;
        Visit(layers, identifier, true, ref visible);
        return visible;
    }

    static bool Visit(TreeNode<Layer> node, string identifier, bool parentsVisible, ref bool visible)
    {
        bool shown = parentsVisible && (node.Data == null || node.Data.Visible);
        if (node.Data != null && node.Data.Name == identifier)
        {
            visible = shown;
            return false;
        }
        for (int i = 0; node.GetChild(i) != null; i++)
            if (!Visit(node.GetChild(i), identifier, shown, ref visible))
                return false;
        return true;
    }
}
}
