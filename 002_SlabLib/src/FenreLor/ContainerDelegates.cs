namespace FenreLor
{
    /// <summary>
    /// Told of each pick added to a PickList.
    /// </summary>
    public delegate void HandlePick(Pick pick);

    /// <summary>
    /// Visits each container in a containment tree; false stops the search.
    /// </summary>
    public delegate bool NodeVisitor(IGeometricContainer container);
}
