/*
 * Keeps an axis-aligned 3D box as six doubles, a minimum and a maximum per axis, and grows it as
 * points or other boxes are folded in through IncludePoint. Reset sets the minimums to positive
 * infinity and the maximums to negative infinity, so the first included point becomes both ends,
 * and Empty reports a box that holds no point. Queries give corners, edges and faces by index,
 * point and box tests, and the box around a matrix-transformed box. For test capture the box
 * writes its six values after a version header to a binary stream, and BinarySerializeFrom
 * rebuilds a box from such a file.
 */
using GarviZo;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using PelleVio;

namespace PririRen
{
public class BoundingBox : ITestCaptureSupport
{
[MethodImpl(MethodImplOptions.NoInlining)]
public BoundingBox()
{
Reset();
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BoundingBox(List<BasicPoint> source)
{
Reset();
// Each point widens the box as needed, and an empty list leaves the box empty.
foreach (BasicPoint p in source)
IncludePoint(p);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BoundingBox(BoundingBox b)
{
Reset();
// The copy goes through Add, so a null or empty source leaves the new box empty.
if (!ReferenceEquals(b, null))
Add(b);
}
/// <summary>
/// On an empty box this is all negative infinity, and Min is all positive infinity.
/// </summary>
public BasicPoint Max
{
[MethodImpl(MethodImplOptions.NoInlining)]
get
{
return new BasicPoint(maxX, maxY, maxZ);
}
}

public BasicPoint Min
{
[MethodImpl(MethodImplOptions.NoInlining)]
get
{
return new BasicPoint(minX, minY, minZ);
}
}
[MethodImpl(MethodImplOptions.NoInlining)]
public BasicPoint GetStandardPoint(int index)
{
// Corner index bits: 1 picks max X, 2 max Y, 4 max Z.
if (index < 0 || index > 7)
return default(BasicPoint);
// Example: index 6 sets bits 2 and 4, which gives (minX, maxY, maxZ).
return new BasicPoint((index & 1) != 0 ? maxX : minX, (index & 2) != 0 ? maxY : minY, (index & 4) != 0 ? maxZ : minZ);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BasicLine GetStandardEdge(int index)
{
// Edges 0-3 run along X, 4-7 along Y, 8-11 along Z, each from a corner without that bit.
if (index < 0 || index > 11)
return default(BasicLine);
// low spreads the two bits of rest over the corner bits other than axisBit. Index 5 gives axisBit
// 2 and rest 1, so low is 1 and the edge runs from corner 1 to corner 3. Index 2 gives axisBit 1
// and rest 2, so low is 4 and the edge runs from corner 4 to corner 5.
int axisBit = 1 << (index / 4);
int rest = index % 4;
int low = axisBit == 1 ? rest << 1 : axisBit == 2 ? (rest & 1) | ((rest & 2) << 1) : rest;
return new BasicLine(GetStandardPoint(low), GetStandardPoint(low | axisBit));
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BasicPlane GetStandardPlane(int index)
{
// Faces 0-5: min X, max X, min Y, max Y, min Z, max Z, each with its outward normal.
if (index < 0 || index > 5)
return default(BasicPlane);
// Example: index 3 gives sign +1, origin Max and normal (0, 1, 0). Index 4 gives sign -1, origin
// Min and normal (0, 0, -1).
double sign = (index & 1) != 0 ? 1 : -1;
BasicPoint origin = sign > 0 ? Max : Min;
BasicVector normal = new BasicVector(index / 2 == 0 ? sign : 0, index / 2 == 1 ? sign : 0, index / 2 == 2 ? sign : 0);
return new BasicPlane(origin, normal);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Reset()
{
// Starting from infinities lets Math.Min and Math.Max in IncludePoint take the first point as both
// ends.
minX = minY = minZ = double.PositiveInfinity;
maxX = maxY = maxZ = double.NegativeInfinity;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool Empty()
{
// The test is written as a negated <= so that a NaN bound, for which every comparison is false,
// also counts as empty.
return !(minX <= maxX && minY <= maxY && minZ <= maxZ);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Add(BasicPoint p)
{
IncludePoint(p);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Add(BoundingBox bb)
{
// Two opposite corners are enough, because every point of an axis-aligned box lies between them.
if (ReferenceEquals(bb, null) || bb.Empty())
return;
IncludePoint(bb.Min);
IncludePoint(bb.Max);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static BoundingBox operator +(BoundingBox lhs, BoundingBox rhs)
{
// A null operand is treated as empty: the copy constructor accepts a null lhs, and Add skips a
// null rhs. The result is null only when both operands are null.
if (ReferenceEquals(lhs, null) && ReferenceEquals(rhs, null))
return null;
BoundingBox result = new BoundingBox(lhs);
result.Add(rhs);
return result;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static bool CompareBoundingBoxes(BoundingBox bb1, BoundingBox bb2)
{
// This uses the overloaded ==, so two nulls compare equal and boxes compare by their six bounds.
return bb1 == bb2;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void GetDeltas(out double xDelta, out double yDelta, out double zDelta)
{
// On an empty box each delta is negative infinity.
xDelta = maxX - minX;
yDelta = maxY - minY;
zDelta = maxZ - minZ;
}
public double DiagonalSize
{
[MethodImpl(MethodImplOptions.NoInlining)]
get
{
// The empty check gives 0 where Min and Max would be infinite.
return Empty() ? 0 : Min.Distance(Max);
}
}

[MethodImpl(MethodImplOptions.NoInlining)]
public BasicPoint GetCenter()
{
// On an empty box every coordinate is NaN, because positive infinity plus negative infinity is
// NaN.
return new BasicPoint((minX + maxX) / 2, (minY + maxY) / 2, (minZ + maxZ) / 2);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Expand(double changeBy)
{
// An empty box stays empty instead of getting finite bounds. A negative changeBy shrinks the box,
// and shrinking by more than half a side leaves a minimum above its maximum, which Empty then
// reports.
if (Empty())
return;
minX -= changeBy;
minY -= changeBy;
minZ -= changeBy;
maxX += changeBy;
maxY += changeBy;
maxZ += changeBy;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Shift(double x, double y, double z)
{
// Infinite bounds stay infinite when shifted, so an empty box stays empty.
minX += x;
maxX += x;
minY += y;
maxY += y;
minZ += z;
maxZ += z;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool PointInBox(BasicPoint p)
{
// Bounds are inclusive. An empty box contains no point, and a point with a NaN coordinate is never
// inside.
return PointInBox2D(p) && p.Z >= minZ && p.Z <= maxZ;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool PointInBox2D(BasicPoint p)
{
return p.X >= minX && p.X <= maxX && p.Y >= minY && p.Y <= maxY;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool Intersects(BoundingBox test)
{
return Intersects(test, false);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool Intersects(BoundingBox test, bool flat)
{
// Touching boxes intersect; flat ignores Z.
if (ReferenceEquals(test, null) || Empty() || test.Empty())
return false;
// On each axis two ranges overlap when each one starts no later than the other ends.
return minX <= test.maxX && test.minX <= maxX && minY <= test.maxY && test.minY <= maxY
&& (flat || (minZ <= test.maxZ && test.minZ <= maxZ));
}

[MethodImpl(MethodImplOptions.NoInlining)]
public bool Contains(BoundingBox test)
{
if (ReferenceEquals(test, null) || Empty() || test.Empty())
return false;
// As with Add, checking the two opposite corners covers the whole box.
return PointInBox(test.Min) && PointInBox(test.Max);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void Transform(ref BasicMatrix m)
{
// The box of the eight transformed corners.
if (Empty())
return;
// The corners are gathered before Reset because GetStandardPoint reads the current bounds. Under a
// rotation the result encloses the turned box and is usually larger than it.
List<BasicPoint> corners = new List<BasicPoint>();
for (int i = 0; i < 8; i++)
corners.Add(m.Apply(GetStandardPoint(i)));
Reset();
corners.ForEach(IncludePoint);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override string ToString()
{
return string.Format("{0} - {1}", Min, Max);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override bool Equals(object obj)
{
// An obj that is not a BoundingBox becomes null and compares unequal.
return this == obj as BoundingBox;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static bool operator ==(BoundingBox l, BoundingBox r)
{
// Two null references are equal, and one null is never equal to a box. Two reset boxes compare
// equal, since equal infinities are ==.
if (ReferenceEquals(l, null) || ReferenceEquals(r, null))
return ReferenceEquals(l, r);
return l.minX == r.minX && l.minY == r.minY && l.minZ == r.minZ
&& l.maxX == r.maxX && l.maxY == r.maxY && l.maxZ == r.maxZ;
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static bool operator !=(BoundingBox l, BoundingBox r)
{
return !(l == r);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public override int GetHashCode()
{
return Min.GetHashCode() ^ (Max.GetHashCode() * 31);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void BinarySerializeIn(BinaryReader reader)
{
// The version header comes first, then the six doubles in the order BinarySerializeOut writes
// them.
string version = TestCaptureHelpers.ReadVersion(reader);
minX = reader.ReadDouble();
minY = reader.ReadDouble();
minZ = reader.ReadDouble();
maxX = reader.ReadDouble();
maxY = reader.ReadDouble();
maxZ = reader.ReadDouble();
}

[MethodImpl(MethodImplOptions.NoInlining)]
public void BinarySerializeOut(BinaryWriter writer)
{
TestCaptureHelpers.WriteVersion(writer, GetType().Name);
writer.Write(minX);
writer.Write(minY);
writer.Write(minZ);
writer.Write(maxX);
writer.Write(maxY);
writer.Write(maxZ);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public string BinarySerializeOut()
{
return TestCaptureHelpers.CaptureCRC(this);
}

[MethodImpl(MethodImplOptions.NoInlining)]
public static BoundingBox BinarySerializeFrom(string sourceFilename)
{
BoundingBox ret = new BoundingBox();
// Disposing the reader closes the file stream. FileMode.Open requires that the file already
// exists.
using (BinaryReader reader = new BinaryReader(new FileStream(sourceFilename, FileMode.Open, FileAccess.Read)))
ret.BinarySerializeIn(reader);
return ret;
}
/// <summary>
/// Corners in the XY plane with Y up: top is max Y, left is min X.
/// </summary>
public BasicPoint topleft { get { return new BasicPoint(minX, maxY, minZ); } }
public BasicPoint topright { get { return new BasicPoint(maxX, maxY, minZ); } }
public BasicPoint bottomleft { get { return new BasicPoint(minX, minY, minZ); } }
public BasicPoint bottomright { get { return new BasicPoint(maxX, minY, minZ); } }

/// <summary>
/// Grows the box by margins on its sides: left (min X), top (min Y), right and bottom, as an
/// image is padded when it is uncropped.
/// </summary>
public void UnCrop(int left, int top, int right, int bottom)
{
// Z is not touched, and there is no empty check. The margins are applied as given, so negative
// values shrink the box.
minX -= left;
minY -= top;
maxX += right;
maxY += bottom;
}
/// <summary>
/// These hold either the Reset infinities or the range of all points included since the last Reset.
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
// A NaN coordinate makes Math.Min and Math.Max return NaN, and Empty then reports the box as
// empty.
minX = System.Math.Min(minX, point.X);
minY = System.Math.Min(minY, point.Y);
minZ = System.Math.Min(minZ, point.Z);
maxX = System.Math.Max(maxX, point.X);
maxY = System.Math.Max(maxY, point.Y);
maxZ = System.Math.Max(maxZ, point.Z);
}
}
}
