using System;

namespace Triangulator.Geometry
{
///<summary>Punto bidimensional</summary>
public class Point2D
{   
    ///<summary>Coordenada X del punto</summary>
    protected double _X;
    ///<summary>Coordenada Y del punto</summary>
    protected double _Y;
    /// <summary>
    /// The coordinates are kept in the protected fields _X and _Y, which subclasses can reach
    /// directly.
    /// </summary>
    public Point2D(double x, double y){ _X = x; _Y = y; }
    public double X
    {
        get {return _X;}
        set{_X = value;}
    }
    public double Y
    {
        get{return _Y;}
        set{_Y = value;}
    }
    ///<summary>Prueba la igualdad de 2 puntos</summary>
    public bool Equals2D(Point2D other){return X == other.X && Y == other.Y;}
}
///<summary>Punto bidimensional con un valor asociado</summary>
public class Point2DT<T> : Point2D
{
    private T _Attribute;
    /// <summary>
    /// _Attribute starts as default(T), for example 0 for int or null for a reference type, until
    /// it is set.
    /// </summary>
    public Point2DT(double x, double y) : base(x, y){}
    public T Attribute
    {
        get{return _Attribute;}
        set{_Attribute = value;}
    }
}
}
