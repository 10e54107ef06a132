namespace CalvoTia
{
/// <summary>
/// Implements IVisibilityManager for any identifier without looking up layers.
/// </summary>
public class DefaultVisibilityManager : IVisibilityManager
{
    public bool IsVisible(string identifier){return true;}
}
}
