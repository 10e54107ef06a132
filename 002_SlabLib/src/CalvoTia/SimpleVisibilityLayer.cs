/*
 * Keeps a layer's drawables in a private list, shows them read-only, and resets ContentCount to
 * the list size after each add or remove.
 */
using System.Collections.Generic;
using ValtaVel;

namespace CalvoTia
{
/// <summary>
/// The drawables grouped in a layer.
/// </summary>
public partial class SimpleVisibilityLayer
{
    readonly List<IRenderableBasicGeometry> members = new List<IRenderableBasicGeometry>();

    public IList<IRenderableBasicGeometry> Members
    {
        get { return members.AsReadOnly(); }
    }

    public void Add(IRenderableBasicGeometry member)
    {
        members.Add(member);
        ContentCount = members.Count;
    }

    public bool Remove(IRenderableBasicGeometry member)
    {
        // Only the first equal member is removed, so a member added twice stays once.
        bool removed = members.Remove(member);
        ContentCount = members.Count;
        return removed;
    }
}
}
