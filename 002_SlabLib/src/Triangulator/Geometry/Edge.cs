using System;

namespace Triangulator.Geometry
{
///<summary>Arista de un triangulo en 2D</summary>
public class Edge : IEquatable<Edge>
{
	/// <summary>Índice del primer punto del triangulo</summary>
	public int p1;
	/// <summary>Índice del segundo punto del triangulo</summary>
	public int p2;


    /// <summary>Iniciar valores: p1=point1 y p2=point2</summary>
    /// <param name="point1">Indice del primer punto definidor</param>
    /// <param name="point2">Indice del segundo punto definidor</param>
    public Edge(int point1, int point2){ p1 = point1; p2 = point2; }
    ///<summary>Contructor inicializando con p1=0 y p2=0</summary>
    public Edge(){}
    /// <summary>
    /// Edges are undirected: (a, b) equals (b, a).
    /// Implements IEquatable&lt;Edge&gt;, so List&lt;Edge&gt;.Contains and similar lookups call
    /// this method instead of comparing references.
    /// </summary>
    public bool Equals(Edge other){return (p1 == other.p1 && p2 == other.p2) || (p1 == other.p2 && p2 == other.p1);}
}
}
