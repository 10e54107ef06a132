using System;
using ValtaVel;

namespace CalvoTia
{
///<summary>Representación abstracta de una capa del documento</summary>
public abstract class Layer : IComparable
{
    /// <summary>
    /// Fields backing the virtual properties below; subclasses that override a property may store
    /// its value elsewhere.
    /// </summary>
    string _Name;
    string _ToolTip;
    string _QuickHelp;
    bool _Visible;
    int _ContentCount;
    public abstract void Render(IGeometryRenderer renderer);
    public virtual string Name
    {	
        get{return _Name;}
        set{_Name=value;}
    }
    public virtual string ToolTip
    {
        get{return _ToolTip;}
        set{_ToolTip=value;}
    }
    public virtual string QuickHelp
    {
        get{return _QuickHelp;}
        set{_QuickHelp=value;}
    }
    public virtual bool Visible
    {
        get{return _Visible;}
        set{_Visible=value;}
    }
    public virtual int ContentCount
    {
        get{return _ContentCount;}
        set{_ContentCount=value;}
    }
    /// <summary>
    /// Implements IComparable, which List.Sort and Array.Sort use when ordering layers.
    /// </summary>
    public int CompareTo(object obj){return string.Compare(Name, (obj as Layer)?.Name, StringComparison.Ordinal);}
    public override string ToString(){return Name;}
}


///<summary>Representación de una capa con la opción de activar y desactivar la visibilidad</summary>
public partial class SimpleVisibilityLayer : Layer
{
    /// <summary>
    /// Delegate field behind the OnVisibleChanged event; it stays null until a handler is added.
    /// </summary>
    VisibleChangedHandler _OnVisibleChanged;
    int _ElementsCount;
    ///<summary>Inicializa la descripción, y la ayuda</summary>
    public SimpleVisibilityLayer(string name, string description="", string quickHelp="")
    {
        Name = name;
        ToolTip = description;
        QuickHelp = quickHelp;
        base.Visible = true;
    }
    public override bool Visible
    {
        get{return base.Visible;}
        set
        {
            // The event is raised only when the visibility really changes.
            if (base.Visible == value)
                return;
            base.Visible = value;
            _OnVisibleChanged?.Invoke(this, EventArgs.Empty);
        }
    }
    public override int ContentCount
    {
        // Stored in _ElementsCount rather than the base field, so reading base.ContentCount does
        // not see values set here.
        get{return _ElementsCount;}
        set{_ElementsCount = value;}
    }
    public event VisibleChangedHandler OnVisibleChanged
    {
        // Adding the same handler twice registers it twice; removing a handler that was never
        // added does nothing.
        add{_OnVisibleChanged += value;}
        remove{_OnVisibleChanged -= value;}
    }
    ///<summary>Llama a object.RenderMembers de todos sus elementos en caso de visibilidad igual a true</summary>
    protected virtual void RenderMembers(IGeometryRenderer renderer){members.ForEach(m => m.Render(renderer));}
    ///<summary>Pinta el commutador según el estado si es true llama a RenderMembers, que pintará los hijos</summary>
    public override void Render(IGeometryRenderer renderer){if (Visible) RenderMembers(renderer);}
}
}
