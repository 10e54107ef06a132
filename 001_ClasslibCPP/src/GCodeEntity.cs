/*
 * Value type that pairs a geometry with its file offset, line number, feed rate and a
 * transformable flag, all set by one constructor.
 */
using System.Runtime.InteropServices;

using PririRen;


public struct GCodeEntity
{
    public IBasicGeometry geometry;

    public bool transformable;
    public int fileOffset;
    public int lineNumber;
    public double feedrate;
    
    /// <summary>
    /// U1 marshals the flag as a single byte.
    /// </summary>
    public GCodeEntity(IBasicGeometry geometry, int fileOffset,int lineNumber,double feedrate , [MarshalAs(UnmanagedType.U1)]bool transformable)
    {
        this.transformable = transformable;
        this.geometry = geometry;
        this.fileOffset = fileOffset;
        this.lineNumber = lineNumber;
        this.feedrate = feedrate;
    }
}
