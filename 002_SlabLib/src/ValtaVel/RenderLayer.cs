/*
 * Two editing layers draw shapes onto a shared render bitmap and let the user select and drag them
 * with the left mouse button. L2DLayer keeps BasicL2D shapes in a StateTrackingList bound to a
 * CommandHistory, so each add, remove, clear or move is wrapped in a transaction. RectangleLayer
 * keeps BasicRectangle2D values in a plain list with no history. In both layers, a left button
 * down hit-tests the shapes from last to first, selects the shape that was hit and records the
 * grabbed handle. Each later mouse move applies the pointer offset to that shape until any button
 * is released. Composite fills the exclusion areas, then draws every outline, with handles only on
 * the selected shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using GarviZo;
using GarviZo.Unit;
using CalvoTia;
using PririRen;
using PelleVio;

namespace ValtaVel
{
    public partial class L2DLayer : DrawnLayer
    {
        #region Private Member Vars


        /// <summary>
        /// The shape list is built on this history, so every Start/EndTransaction pair in this
        /// class is recorded here; only ClearL2Ds(true) empties it.
        /// </summary>
        CommandHistory history;
        StateTrackingList<SimpleStateChangeOriginator<BasicL2D>> l2ds;
        static Cursor pointerCursor;
        static Cursor handCursor;
        /// <summary>
        /// Index of the selected shape, or -1 when none is selected. drawGraphics draws handles
        /// only at this index, and MouseMove does nothing while it is negative.
        /// </summary>
        private int l2dIndex;
        /// <summary>
        /// The handle grabbed at the last left button down, or NONE when nothing is being dragged;
        /// MouseMove acts only while this is not NONE.
        /// </summary>
        public BasicL2D.L2DHit currentHandle;
        private BasicL2D.L2DHit oldHoldHandle;
        /// <summary>
        /// Side length of the square handles in bitmap pixels; it is also the tolerance passed to
        /// each shape's HitTest.
        /// </summary>
        private float handleSize;
        private bool disableRotation;
        private OnL2DChanged l2dChanged;
        private OnL2DSelected l2dSelected;
        private List<List<BasicPoint>> exclusionAreas_Basic;
        private List<List<BasicPoint>> exclusionContour_Basic;
        private bool dragNewRect;
        private bool renderAsCrop;
        private bool contourExclusionEnabled;
        private bool generatedExclusionAreas;
        #endregion

        #region Constructors/Destructors

        /// <summary>
        /// The history must exist before the tracked list, because the list is constructed with it.
        /// </summary>
        public L2DLayer()
        {
            history = new CommandHistory();
            l2ds = new StateTrackingList<SimpleStateChangeOriginator<BasicL2D>>(history);
            l2dIndex = -1;
            handleSize = 5;
            exclusionAreas_Basic = new List<List<BasicPoint>>();
            exclusionContour_Basic = new List<List<BasicPoint>>();
        }
        #endregion

        #region Properties/Indexers/Events

        public bool DisableRotation
        {
            get
            {
                return disableRotation;
            }
            set
            {
                disableRotation = value;
            }
        }

        /// <summary>
        /// Write-only; a new size takes effect at the next Composite and the next hit test.
        /// </summary>
        public float HandleSize
        {
            set
            {
                handleSize = value;
            }
        }

        public bool RenderAsCrop
        {
            get
            {
                return renderAsCrop;
            }
            set
            {
                renderAsCrop = value;
            }
        }


        public event OnL2DChanged L2DChanged
        {
            add
            {
                l2dChanged += value;
            }
            remove
            {
                l2dChanged -= value;
            }
        }

        public event OnL2DSelected L2DSelected
        {
            add
            {
                l2dSelected += value;
            }
            remove
            {
                l2dSelected -= value;
            }
        }

        public List<List<Point>> ExclusionAreas
        {
            set
            {
                exclusionAreas_Basic = ToBasicAreas(value);
            }
        }

        public List<List<Point>> ExclusionContour
        {
            set
            {
                exclusionContour_Basic = ToBasicAreas(value);
            }
        }

        public bool DragNewRect
        {
            get
            {
                return dragNewRect;
            }
            set
            {
                dragNewRect = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The tracked list holds wrappers, so the items are copied to an array and each wrapper is
        /// cast back to BasicL2D. Adding to or removing from the returned list does not change the
        /// layer.
        /// </summary>
        public List<BasicL2D> GetL2DList()
        {
            return new List<SimpleStateChangeOriginator<BasicL2D>>(l2ds.ToArray()).ConvertAll(l2d => (BasicL2D)l2d);
        }

        /// <summary>
        /// The new shape becomes the selection, but L2DSelected is not raised for it.
        /// </summary>
        public void AddL2D(BasicL2D l2d)
        {
            l2ds.StartTransaction();
            l2ds.Add(l2d);
            l2ds.EndTransaction();
            l2dIndex = l2ds.Count - 1;
        }

        /// <summary>
        /// The selection is only clamped to the new last index, not shifted. For example, with
        /// three shapes and index 2 selected, removing index 2 selects index 1. Removing the only
        /// shape leaves -1.
        /// </summary>
        public void RemoveL2D(int index)
        {
            l2ds.StartTransaction();
            l2ds.RemoveAt(index);
            l2ds.EndTransaction();
            if (l2dIndex >= l2ds.Count)
                l2dIndex = l2ds.Count - 1;
        }

        public BasicL2D GetL2DAtIndex(int index)
        {
            return (BasicL2D)l2ds[index];
        }

        public int L2DCount
        {
            get
            {
                return l2ds.Count;
            }
        }

        /// <summary>
        /// The clear is recorded as one transaction; passing true then drops the whole history as
        /// well.
        /// </summary>
        public void ClearL2Ds(bool clearHistory)
        {
            l2ds.StartTransaction();
            l2ds.Clear();
            l2ds.EndTransaction();
            l2dIndex = -1;
            if (clearHistory)
                history.Clear();
        }

        /// <summary>
        /// Accepts -1 to clear the selection, without raising an event. Any other out-of-range
        /// value returns false and leaves the selection unchanged. L2DSelected fires even when the
        /// index is already selected.
        /// </summary>
        public bool SetCurrentL2D(int currentL2D, bool checkCollision)
        {
            if (currentL2D < -1 || currentL2D >= l2ds.Count)
                return false;
            l2dIndex = currentL2D;
            if (l2dSelected != null && currentL2D >= 0)
                l2dSelected(currentL2D, GetL2DAtIndex(currentL2D));
            return true;
        }

        #endregion

        #region Protected/Private Methods

        void RefreshExclusionAreas()
        {
        }

        void drawBasicPoint(Graphics g, Pen edgePen, Brush fill, BasicPoint center, bool exclusionContourPoint, bool vertHandle)
        {
        }

        private PointF convertBasicPointToPointF(BasicPoint point)
        {
            return new PointF((float)point.x, (float)point.y);
        }

        /// <summary>
        /// Each square is centred on its handle point. For example, with size 5, a handle at
        /// (100,40) fills (97.5,37.5) to (102.5,42.5). The last handle in the array gets fill2,
        /// which drawGraphics passes as red, and all others get fill.
        /// </summary>
        private void drawHandle(Graphics g, Pen edgePen, Brush fill, Brush fill2, BasicL2D l2d)
        {
            BasicPoint[] handles = l2d.Handles();
            for (int i = 0; i < handles.Length; i++)
                g.FillRectangle(i == handles.Length - 1 ? fill2 : fill, (float)(handles[i].x - handleSize / 2), (float)(handles[i].y - handleSize / 2), handleSize, handleSize);
        }

        void drawText(Graphics graphics, Font font, string text, BasicPoint point1)
        {
        }

        private BasicVector convertPointFToBasicVector(SizeF point)
        {
            return default(BasicVector);
        }

        void drawText(Graphics graphics, Font font, string text, BasicLine horzLine)
        {
        }

        private void drawRotateHandle(Graphics g, BasicL2D l2d)
        {
        }

        private void drawVandHorzOrthoLine(Graphics graphics, Color partialSpreadColor, Color fullSpreadColor, Color c, Pen edgePen, Brush fill, Brush fill2, BasicL2D l2dToDraw, bool showHandles)
        {
        }

        /// <summary>
        /// Exclusion areas are filled first so the yellow outlines stay visible on top of them.
        /// </summary>
        private void drawGraphics(Graphics graphics)
        {
            FillExclusionAreas(graphics, exclusionAreas_Basic);
            using (Pen edgePen = new Pen(Color.Yellow))
            {
                for (int i = 0; i < l2ds.Count; i++)
                {
                    BasicL2D l2d = GetL2DAtIndex(i);
                    graphics.DrawPolygon(edgePen, Array.ConvertAll(l2d.Outline(), convertBasicPointToPointF));
                    if (i == l2dIndex)
                        drawHandle(graphics, edgePen, Brushes.Yellow, Brushes.Red, l2d);
                }
            }
        }

        /// <summary>
        /// All drawing goes through the target bitmap's WithGraphics callback, so the layer never
        /// holds a Graphics of its own.
        /// </summary>
        public override void Composite(RenderLayerTarget target, bool allowImmediate)
        {
            target.Bitmap.WithGraphics(drawGraphics);
        }

        private BasicL2D.L2DHit partialHitTest(int l2dIndex, BasicPoint targetPoint, double handleSize)
        {
            return GetL2DAtIndex(l2dIndex).HitTest(targetPoint, handleSize);
        }

        /// <summary>
        /// Only the left button starts a drag. A hit also selects the shape through SetCurrentL2D,
        /// which raises L2DSelected. A miss leaves the previous selection as it is and returns
        /// false.
        /// </summary>
        public override bool MouseButtonDown(MouseButtons buttons, PointF cursorBitmapLocation)
        {
            if (buttons != MouseButtons.Left)
                return false;
            bool cursorChanged = false;
            currentHandle = hitTestList(cursorBitmapLocation, cursorBitmapLocation, ref cursorChanged);
            return currentHandle != BasicL2D.L2DHit.NONE;
        }

        /// <summary>
        /// Any button ends the drag; the return value tells whether a handle was actually held.
        /// </summary>
        public override bool MouseButtonUp(MouseButtons buttons, PointF cursorBitmapLocation)
        {
            bool held = currentHandle != BasicL2D.L2DHit.NONE;
            currentHandle = BasicL2D.L2DHit.NONE;
            return held;
        }

        /// <summary>
        /// The offset is the difference of the two points: from (10,10) to (13,8) the grabbed
        /// handle moves by (3,-2). Moved returns the changed shape, and SetL2D stores it. As a
        /// result, each move event becomes its own transaction and raises its own L2DChanged.
        /// </summary>
        public override bool MouseMove(PointF cursorBitmapLocation, PointF newBitmapLocation, out bool cursorChanged)
        {
            cursorChanged = false;
            if (currentHandle == BasicL2D.L2DHit.NONE || l2dIndex < 0)
                return false;
            SetL2D(l2dIndex, GetL2DAtIndex(l2dIndex).Moved(currentHandle, newBitmapLocation.X - cursorBitmapLocation.X, newBitmapLocation.Y - cursorBitmapLocation.Y));
            return true;
        }

        /// <summary>
        /// Only newBitmapLocation is tested; MouseButtonDown passes the same point for both
        /// arguments.
        /// </summary>
        private BasicL2D.L2DHit hitTestList(PointF cursorBitmapLocation, PointF newBitmapLocation, ref bool cursorChanged)
        {
            // The topmost (last added) L2D under the cursor is selected.
            for (int i = l2ds.Count - 1; i >= 0; i--)
            {
                BasicL2D.L2DHit hit = partialHitTest(i, new BasicPoint(newBitmapLocation.X, newBitmapLocation.Y), handleSize);
                if (hit != BasicL2D.L2DHit.NONE)
                {
                    SetCurrentL2D(i, false);
                    return hit;
                }
            }
            return BasicL2D.L2DHit.NONE;
        }

        private void updateHandleSize(PointF newBitmapLocation, ref bool cursorChanged)
        {
        }

        private int highestCountOutside(PointF cursor)
        {
            return 0;
        }

        private void calcOuterBound()
        {
        }

        private void intuitOuter()
        {
        }

        /// <summary>
        /// The parameter hides the field of the same name, so this replaces the shape at the given
        /// index without changing the selection. Listeners are notified after the change has been
        /// stored.
        /// </summary>
        public void SetL2D(int l2dIndex, BasicL2D curL2d)
        {
            l2ds.StartTransaction();
            l2ds.ModifyItem(l2dIndex, curL2d);
            l2ds.EndTransaction();
            if (l2dChanged != null)
                l2dChanged(l2dIndex, curL2d);
        }

        private void moveHandle(ref BasicPoint point, Degree degree)
        {
        }

        private void moveCenter(BasicPoint delta)
        {
        }

        private void moveAll(BasicPoint actDelta, BasicPoint delta)
        {
        }

        private static void assignSnappable(BasicL2D.L2DHit hit)
        {
        }

        private static void assignConstrain(BasicL2D.L2DHit hit)
        {
        }

        private void clearConstraint(BasicL2D.L2DHit hit)
        {
        }

        private BasicL2D.L2DHit getHandleType(BasicPoint handle)
        {
            return default(BasicL2D.L2DHit);
        }
        #endregion

    }

    public partial class RectangleLayer : DrawnLayer
    {

        #region Private Member Vars

        

        /// <summary>
        /// A plain list: rectangle changes are not recorded in any history.
        /// </summary>
        private List<BasicRectangle2D> rectangles;
        /// <summary>
        /// Index of the selected rectangle, or -1 for none; Composite draws handles only at this
        /// index.
        /// </summary>
        private int rectangleIndex;
        /// <summary>
        /// Which part of the selected rectangle is being dragged; NONE when no drag is active.
        /// </summary>
        public BasicRectangle2D.RectangleHit currentHandle;
        private float handleSize;
        private bool reportFirstClick;
        private OnRectangleChanged rectangleChanged;
        private OnRectangleSelected rectangleSelected;
        /// <summary>
        /// Filled before the outlines in Composite; it is set only through ExclusionContour.
        /// </summary>
        private List<List<BasicPoint>> _exclusionAreasBasic;
        private bool generatedExclusionAreas;
        /// <summary>
        /// Defaults to Normal, the first enum value, which draws solid outlines.
        /// </summary>
        private RenderStyles renderStyle;
        #endregion

        #region Constructors/Destructors

        public RectangleLayer()
        {
            rectangles = new List<BasicRectangle2D>();
            rectangleIndex = -1;
            handleSize = 5;
            _exclusionAreasBasic = new List<List<BasicPoint>>();
        }
        #endregion

        #region Properties/Indexers/Events

        public float HandleSize
        {
            set
            {
                handleSize = value;
            }
        }

        public event OnRectangleChanged RectangleChanged
        {
            add
            {
                rectangleChanged += value;
            }
            remove
            {
                rectangleChanged -= value;
            }
        }

        public event OnRectangleSelected RectangleSelected
        {
            add
            {
                rectangleSelected += value;
            }
            remove
            {
                rectangleSelected -= value;
            }
        }

        public RenderStyles RenderStyle
        {
            get
            {
                return renderStyle;
            }
            set
            {
                renderStyle = value;
            }
        }

        public List<List<Point>> ExclusionContour
        {
            set
            {
                _exclusionAreasBasic = ToBasicAreas(value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The caller gets a copy of the list, so adding or removing items in it does not change
        /// the layer.
        /// </summary>
        public List<BasicRectangle2D> GetRectangleList()
        {
            return new List<BasicRectangle2D>(rectangles);
        }

        /// <summary>
        /// The new rectangle becomes the selection without raising RectangleSelected.
        /// </summary>
        public void AddRectangle(BasicRectangle2D rect)
        {
            rectangles.Add(rect);
            rectangleIndex = rectangles.Count - 1;
        }

        /// <summary>
        /// The selection is clamped to the new last index when it falls past the end; otherwise it
        /// keeps its number.
        /// </summary>
        public void RemoveRectangle(int index)
        {
            rectangles.RemoveAt(index);
            if (rectangleIndex >= rectangles.Count)
                rectangleIndex = rectangles.Count - 1;
        }

        public BasicRectangle2D GetRectangleAtIndex(int index)
        {
            return rectangles[index];
        }

        public int RectangleCount
        {
            get
            {
                return rectangles.Count;
            }
        }

        public void ClearRectangles()
        {
            rectangles.Clear();
            rectangleIndex = -1;
        }

        /// <summary>
        /// -1 clears the selection without an event; an out-of-range index returns false and leaves
        /// the selection unchanged.
        /// </summary>
        public bool SetCurrentRectangle(int currentRectangle)
        {
            if (currentRectangle < -1 || currentRectangle >= rectangles.Count)
                return false;
            rectangleIndex = currentRectangle;
            if (currentRectangle >= 0)
                NotifyRectangleSelection(currentRectangle, rectangles[currentRectangle]);
            return true;
        }

        #region Protected/Private Methods

        void RefreshExclusionAreas()
        {
        }

        private void drawOutline(Graphics g, Pen edgePen, Brush fill, PointF start)
        {
        }

        /// <summary>
        /// Draws the four corner handles rect[0] to rect[3], each a square centred on its corner.
        /// </summary>
        private void drawHandle(Graphics g, Pen edgePen, Brush fill, BasicRectangle2D rect)
        {
            for (int i = 0; i < 4; i++)
                g.FillRectangle(fill, (float)(rect[i].x - handleSize / 2), (float)(rect[i].y - handleSize / 2), handleSize, handleSize);
        }

        /// <summary>
        /// The outline joins the corners in index order, 0 to 3, and DrawPolygon closes it back to
        /// corner 0.
        /// </summary>
        public override void Composite(RenderLayerTarget target, bool allowImmediate)
        {
            target.Bitmap.WithGraphics(g =>
            {
                FillExclusionAreas(g, _exclusionAreasBasic);
                using (Pen edgePen = new Pen(Color.Cyan))
                {
                    if (renderStyle == RenderStyles.DashedOutline)
                        edgePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    for (int i = 0; i < rectangles.Count; i++)
                    {
                        BasicRectangle2D rect = rectangles[i];
                        g.DrawPolygon(edgePen, new[] { 0, 1, 2, 3 }.Select(c => new PointF((float)rect[c].x, (float)rect[c].y)).ToArray());
                        if (i == rectangleIndex)
                            drawHandle(g, edgePen, Brushes.Cyan, rect);
                    }
                }
            });
        }

        /// <summary>
        /// Only the left button starts a drag; a hit selects the rectangle and raises
        /// RectangleSelected.
        /// </summary>
        public override bool MouseButtonDown(MouseButtons buttons, PointF cursorBitmapLocation)
        {
            if (buttons != MouseButtons.Left)
                return false;
            bool cursorChanged = false;
            currentHandle = hitTestList(cursorBitmapLocation, cursorBitmapLocation, ref cursorChanged);
            return currentHandle != BasicRectangle2D.RectangleHit.NONE;
        }

        /// <summary>
        /// Any button ends the drag and reports whether one was active.
        /// </summary>
        public override bool MouseButtonUp(MouseButtons buttons, PointF cursorBitmapLocation)
        {
            bool held = currentHandle != BasicRectangle2D.RectangleHit.NONE;
            currentHandle = BasicRectangle2D.RectangleHit.NONE;
            return held;
        }

        public override bool MouseMove(PointF cursorBitmapLocation, PointF newBitmapLocation, out bool cursorChanged)
        {
            cursorChanged = false;
            if (currentHandle == BasicRectangle2D.RectangleHit.NONE || rectangleIndex < 0)
                return false;
            moveRect(cursorBitmapLocation, newBitmapLocation, ref cursorChanged);
            return true;
        }

        /// <summary>
        /// Tests cursorLocation, which MouseButtonDown passes for both arguments.
        /// </summary>
        private BasicRectangle2D.RectangleHit hitTestList(PointF cursorLocation, PointF newLocation, ref bool cursorChanged)
        {
            // The topmost (last added) rectangle under the cursor is selected.
            for (int i = rectangles.Count - 1; i >= 0; i--)
            {
                BasicRectangle2D.RectangleHit hit = rectangles[i].HitTest(new BasicPoint(cursorLocation.X, cursorLocation.Y), handleSize);
                if (hit != BasicRectangle2D.RectangleHit.NONE)
                {
                    SetCurrentRectangle(i);
                    return hit;
                }
            }
            return BasicRectangle2D.RectangleHit.NONE;
        }

        private void moveRect(PointF cursorLocation, PointF newLocation, ref bool cursorChanged)
        {
            // A corner is dragged with the opposite corner kept in place; an edge or the inside moves the
            // whole rectangle.
            BasicRectangle2D rect = rectangles[rectangleIndex];
            BasicPoint delta = new BasicPoint(newLocation.X - cursorLocation.X, newLocation.Y - cursorLocation.Y);
            // P0 to P3 map to corner indices 0 to 3; any other hit, such as an edge or the inside,
            // gives -1, and the whole rectangle is moved.
            int corner = currentHandle == BasicRectangle2D.RectangleHit.P0 ? 0 : currentHandle == BasicRectangle2D.RectangleHit.P1 ? 1 : currentHandle == BasicRectangle2D.RectangleHit.P2 ? 2 : currentHandle == BasicRectangle2D.RectangleHit.P3 ? 3 : -1;
            if (corner < 0)
                rect.Center = rect.Center + delta;
            else
            {
                // The new diagonal is measured along the rectangle's own (turned) sides.
                BasicPoint moved = rect[corner] + delta, opposite = rect[(corner + 2) % 4];
                // The diagonal is projected onto the rectangle's axes, using the rotation in
                // radians. For example, with rotation 0, a moved corner at (75,62) and an opposite
                // corner at (30,40), dx=45 and dy=22. This gives width 45, height 22 and centre
                // (52.5,51).
                double dx = moved.x - opposite.x, dy = moved.y - opposite.y, c = System.Math.Cos(rect.Rotation), s = System.Math.Sin(rect.Rotation);
                // Abs keeps both sizes positive when a corner is dragged past its opposite corner.
                // The rotation is carried over unchanged.
                rect = new BasicRectangle2D(new BasicPoint((moved.x + opposite.x) / 2, (moved.y + opposite.y) / 2), System.Math.Abs(dx * c + dy * s), System.Math.Abs(dy * c - dx * s), rect.Rotation);
            }
            // Storing the result back makes the list hold the changed rectangle in both branches;
            // the corner branch builds a new value.
            rectangles[rectangleIndex] = rect;
            if (rectangleChanged != null)
                rectangleChanged(rectangleIndex, rect);
        }

        private int highestCountOutside(PointF cursor)
        {
            return 0;
        }

        private void calcOuterBound()
        {
        }

        private void intuitOuter()
        {
        }

        /// <summary>
        /// Raising the event is skipped when no handler is attached.
        /// </summary>
        private void NotifyRectangleSelection(int index, BasicRectangle2D rect)
        {
            if (rectangleSelected != null)
                rectangleSelected(index, rect);
        }

        private void moveHandle(ref BasicPoint point, Degree degree)
        {
        }

        private void moveCenter(BasicPoint delta)
        {
        }

        private void moveAll(BasicPoint actDelta, BasicPoint delta)
        {
        }

        private static void assignSnappable(BasicRectangle2D.RectangleHit hit)
        {
        }

        private static void assignConstrain(BasicRectangle2D.RectangleHit hit)
        {
        }

        private void clearConstraint(BasicRectangle2D.RectangleHit hit)
        {
        }
        #endregion

        #endregion

        /// <summary>
        /// Chooses the outline pen: Normal draws solid lines, and DashedOutline draws dashed ones.
        /// </summary>
        public enum RenderStyles
        {
            Normal,
            DashedOutline,
        }
    }
}
