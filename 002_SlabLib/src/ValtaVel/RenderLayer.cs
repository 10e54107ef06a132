using System.Collections.Generic;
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


        CommandHistory fHistory;
        StateTrackingList<SimpleStateChangeOriginator<BasicL2D>> l2ds;
        /// <summary>
        /// Static, so the cursors are shared by every layer instance rather than created per layer.
        /// </summary>
        static Cursor pointerCursor;
        static Cursor handCursor;
        private int l2dIndex;
        public BasicL2D.L2DHit currentHandle;
        private BasicL2D.L2DHit oldHoldHandle;
        private float handleSize;
        private bool disableRotation;
        private OnL2DChanged l2dChanged;
        private OnL2DSelected l2dSelected;
        /// <summary>
        /// Exclusion shapes are kept as BasicPoint lists for geometry work, while the public
        /// setters take System.Drawing Point lists.
        /// </summary>
        private List<List<BasicPoint>> exclusionAreas_Basic;
        private List<List<BasicPoint>> exclusionContour_Basic;
        private bool dragNewRect;
        private bool renderAsCrop;
        private bool contourExclusionEnabled;
        private bool generatedExclusionAreas;
        #endregion

        #region Constructors/Destructors

        public L2DLayer()
        {
        }
        #endregion

        #region Properties/Indexers/Events

        public bool DisableRotation
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public float HandleSize
        {
            set
            {

            }
        }

        public bool RenderAsCrop
        {
            get
            {
                return true;
            }
            set
            {

            }
        }


        public event OnL2DChanged L2DChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public event OnL2DSelected L2DSelected
        {
            add
            {
            }
            remove
            {
            }
        }

        public List<List<Point>> ExclusionAreas
        {
            set
            {

            }
        }

        public List<List<Point>> ExclusionContour
        {
            set
            {

            }
        }

        public bool DragNewRect
        {
            get
            {
                return true;
            }
            set
            {
                
            }
        }
        #endregion

        #region Public Methods

        public List<BasicL2D> GetL2DList()
        {
            return null;
        }

        public void AddL2D(BasicL2D l2d)
        {
        }

        public void RemoveL2D(int index)
        {
        }

        public BasicL2D GetL2DAtIndex(int index)
        {
            return null;
        }

        public int L2DCount
        {
            get
            {
                return 0;
            }
        }

        public void ClearL2Ds(bool clearHistory)
        {
        }

        public bool SetCurrentL2D(int currentL2D, bool checkCollision)
        {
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
            return default(PointF);
        }

        private void drawHandle(Graphics g, Pen edgePen, Brush fill, Brush fill2, BasicL2D l2d)
        {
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

        private void drawGraphics(Graphics graphics)
        {
        }

        public override void Composite(RenderLayerTarget target, bool allowImmediate)
        {
        }

        private BasicL2D.L2DHit partialHitTest(int l2dIndex, BasicPoint targetPoint, double handleSize)
        {
            return default(BasicL2D.L2DHit);
        }

        public override bool MouseButtonDown(MouseButtons buttons, PointF cursorBitmapLocation)
        {
            return true;
        }

        public override bool MouseButtonUp(MouseButtons buttons, PointF cursorBitmapLocation)
        {
            return true;
        }

        public override bool MouseMove(PointF cursorBitmapLocation, PointF newBitmapLocation, out bool cursorChanged)
        {
            // C# requires the out parameter to be assigned on every return path.
            cursorChanged = false;
            return true;
        }

        private BasicL2D.L2DHit hitTestList(PointF cursorBitmapLocation, PointF newBitmapLocation, ref bool cursorChanged)
        {
            return default(BasicL2D.L2DHit);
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

        public void SetL2D(int l2dIndex, BasicL2D curL2d)
        {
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

        

        private List<BasicRectangle2D> rectangles;
        private int rectangleIndex;
        public BasicRectangle2D.RectangleHit currentHandle;
        private float handleSize;
        private bool reportFirstClick;
        private OnRectangleChanged rectangleChanged;
        private OnRectangleSelected rectangleSelected;
        private List<List<BasicPoint>> _exclusionAreasBasic;
        private bool generatedExclusionAreas;
        private RenderStyles renderStyle;
        #endregion

        #region Constructors/Destructors

        public RectangleLayer()
        {
        }
        #endregion

        #region Properties/Indexers/Events

        public float HandleSize
        {
            set
            {

            }
        }

        public event OnRectangleChanged RectangleChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public event OnRectangleSelected RectangleSelected
        {
            add
            {
            }
            remove
            {
            }
        }

        public RenderStyles RenderStyle
        {
            get
            {
                return RenderStyles.Normal;
            }
            set
            {

            }
        }

        public List<List<Point>> ExclusionContour
        {
            set
            {

            }
        }

        #endregion

        #region Public Methods

        public List<BasicRectangle2D> GetRectangleList()
        {
            return null;
        }

        public void AddRectangle(BasicRectangle2D rect)
        {
        }

        public void RemoveRectangle(int index)
        {
        }

        public BasicRectangle2D GetRectangleAtIndex(int index)
        {
            return default(BasicRectangle2D);
        }

        public int RectangleCount
        {
            get
            {
                return 0;
            }
        }

        public void ClearRectangles()
        {
        }

        public bool SetCurrentRectangle(int currentRectangle)
        {
            return true;
        }

        #region Protected/Private Methods

        void RefreshExclusionAreas()
        {
        }

        private void drawOutline(Graphics g, Pen edgePen, Brush fill, PointF start)
        {
        }

        private void drawHandle(Graphics g, Pen edgePen, Brush fill, BasicRectangle2D rect)
        {
        }

        public override void Composite(RenderLayerTarget target, bool allowImmediate)
        {
        }

        public override bool MouseButtonDown(MouseButtons buttons, PointF cursorBitmapLocation)
        {
            return true;
        }

        public override bool MouseButtonUp(MouseButtons buttons, PointF cursorBitmapLocation)
        {
            return true;
        }

        public override bool MouseMove(PointF cursorBitmapLocation, PointF newBitmapLocation, out bool cursorChanged)
        {
            // C# requires the out parameter to be assigned on every return path.
            cursorChanged = false;
            return true;
        }

        private BasicRectangle2D.RectangleHit hitTestList(PointF cursorLocation, PointF first, ref bool rectChanged)
        {
            return default(BasicRectangle2D.RectangleHit);
        }

        private void moveRect(PointF cursorLocation, PointF first, ref bool cursorChanged)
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

        private void NotifyRectangleSelection(int cursor, BasicRectangle2D rect)
        {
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
        /// Selects how the rectangle layer draws its rectangles: the default style or a dashed
        /// outline.
        /// </summary>
        public enum RenderStyles
        {
            Normal,
            DashedOutline,
        }
    }
}
