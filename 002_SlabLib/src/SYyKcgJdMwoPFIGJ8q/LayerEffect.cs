namespace SYyKcgJdMwoPFIGJ8q
{
    /// <summary>
    /// An effect that acts on a render target when the layers are composited onto it.
    /// </summary>
    public abstract class LayerEffect
    {
        public abstract void Composite(ValtaVel.RenderLayerTarget target, bool isSecundaryComposition);
    }
}
