namespace Triangulator.Geometry
{
///<summary>Triangulo en 2D</summary>
public struct Triangle
{
    /// <summary>Índice del primer punto del triangulo</summary>
	public int p1;
	/// <summary>Índice del segundo punto del triangulo</summary>
	public int p2;
	/// <summary>Índice del tercer punto del triangulo</summary>
	public int p3;

	/// <summary>
	/// Crea un nuevo triangulo a partir de tres indices de puntos
	/// </summary>
	/// <param name="point1">Indice en la lista de puntos del Triangulator de un punto</param>
	/// <param name="point2">Indice en la lista de puntos del Triangulator de un punto</param>
	/// <param name="point3">Indice en la lista de puntos del Triangulator de un punto</param>
	public Triangle(int point1, int point2, int point3)
	{
		// Because Triangle is a struct, assigning it to another variable copies all three indices;
		// changing the copy leaves the original as it was.
		p1 = point1;
		p2 = point2;
		p3 = point3;
	}
}
}
