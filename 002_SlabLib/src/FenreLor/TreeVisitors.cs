namespace FenreLor
{
    /// <summary>
    /// Visits the data of each node in a depth-first walk of a <c>TreeNode</c>; false stops the walk.
    /// </summary>
    public delegate bool TreeVisitor<T>(T data);

    /// <summary>
    /// Visits each node in a depth-first walk of a <c>TreeNode</c>; false stops the walk.
    /// </summary>
    public delegate bool TreeNodeVisitor<T>(TreeNode<T> node) where T : System.IComparable;

}
