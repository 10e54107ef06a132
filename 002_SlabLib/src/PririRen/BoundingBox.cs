using GarviZo;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using PelleVio;

namespace PririRen
{
/// <summary>
/// Axis-aligned box kept as six separate extents rather than two points; Min and Max are read-only,
/// so callers change it only through Reset, Add, Expand, Shift and Transform.
/// </summary>
public class BoundingBox : ITestCaptureSupport
{
[MethodImpl(MethodImplOptions.NoInlining)]
public BoundingBox()
{
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BoundingBox(List<BasicPoint> source)
{
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BoundingBox(BoundingBox b)
{
}
public BasicPoint Max
{
[MethodImpl(MethodImplOptions.NoInlining)]
get
{
return default(BasicPoint);
}
}

public BasicPoint Min
{
[MethodImpl(MethodImplOptions.NoInlining)]
get
{
return default(BasicPoint);
}
}
[MethodImpl(MethodImplOptions.NoInlining)]
public BasicPoint GetStandardPoint(int index)
{
return default(BasicPoint);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BasicLine GetStandardEdge(int index)
{
return default(BasicLine);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BasicPlane GetStandardPlane(int index)
{
return default(BasicPlane);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Reset()
{
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool Empty()
{
return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Add(BasicPoint p)
{
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Add(BoundingBox bb)
{
}

/// <summary>
/// Operator overloads are static and take reference-typed operands, so either argument may arrive
/// as null.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public static BoundingBox operator +(BoundingBox lhs, BoundingBox rhs)
{
return null;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static bool CompareBoundingBoxes(BoundingBox bb1, BoundingBox bb2)
{
return true;
}

/// <summary>
/// All three deltas are out parameters and must be assigned on every path.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public void GetDeltas(out double xDelta, out double yDelta, out double zDelta)
{
xDelta = 0;
yDelta = 0;
zDelta = 0;
}
public double DiagonalSize
{
[MethodImpl(MethodImplOptions.NoInlining)]
get
{
return 0;
}
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BasicPoint GetCenter()
{
return default(BasicPoint);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Expand(double changeBy)
{
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Shift(double x, double y, double z)
{
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool PointInBox(BasicPoint p)
{
return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool PointInBox2D(BasicPoint p)
{
return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool Intersects(BoundingBox test)
{
return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool Intersects(BoundingBox test, bool flat)
{
return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool Contains(BoundingBox test)
{
return true;
}

/// <summary>
/// The matrix is passed by ref, so the caller's matrix variable is what gets read and can be
/// written.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public void Transform(ref BasicMatrix m)
{
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override string ToString()
{
return null;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override bool Equals(object obj)
{
return true;
}

/// <summary>
/// Because == is overloaded, a null check on BoundingBox written with == goes through this
/// operator; use ReferenceEquals to test for null without recursion.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public static bool operator ==(BoundingBox l, BoundingBox r)
{
return true;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static bool operator !=(BoundingBox l, BoundingBox r)
{
return true;
}

/// <summary>
/// Equals is overridden, so this must stay consistent with it: boxes that compare equal must hash
/// alike.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public override int GetHashCode()
{
return 0;
}

/// <summary>
/// Must read fields in exactly the order BinarySerializeOut(BinaryWriter) writes them, or every
/// later value is misread.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public void BinarySerializeIn(BinaryReader reader)
{
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void BinarySerializeOut(BinaryWriter writer)
{
}

/// <summary>
/// String overload of the writer; BinarySerializeFrom takes a file name, so the two overloads are
/// paired by how the caller stores the result.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public string BinarySerializeOut()
{
return null;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static BoundingBox BinarySerializeFrom(string sourceFilename)
{
return null;
}
/// <summary>
/// The six extents are the box's only state, so Equals, GetHashCode, serialization and the
/// comparison operators all have to agree on these same fields.
/// </summary>
double minX;
double minY;
double minZ;
double maxX;
double maxY;
double maxZ;
[MethodImpl(MethodImplOptions.NoInlining)]
void IncludePoint(BasicPoint point)
{
}
}
}
