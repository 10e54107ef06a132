/*
 * Holds two points and an anchored flag that picks which one End reports: p1 until Anchor is
 * called, then p0. Anchor works only once; it stores the given point as p0 and moves the previous
 * p0 into p1, so End becomes the anchor point.
 */
namespace PririRen.Internal
{
    struct TriangleType
    {
        GarviZo.BasicPoint p0;
        GarviZo.BasicPoint p1;
        private bool anchored;
        /// <summary>
        /// p1 keeps its default value until Set or Anchor assigns it.
        /// </summary>
        public TriangleType(GarviZo.BasicPoint point) : this()
        {
            p0 = point;
        }
        public TriangleType(PririRen.BasicLine line) : this()
        {
            p0 = line.StartPoint;
            p1 = line.EndPoint;
        }

        public void Anchor(GarviZo.BasicPoint point)
        {
            if (!this.anchored)
            {
                this.anchored = true;
                // anchored is already set, so GetEnd returns p0, which becomes the second point.
                this.Set(point, this.GetEnd());
            }
        }

        public void Set(GarviZo.BasicPoint a, GarviZo.BasicPoint b)
        {
            this.p0 = a;
            this.p1 = b;
        }

        /// <summary>
        /// Gets the end vertex of this triangle.
        /// </summary>
        public GarviZo.BasicPoint End
        {
            get
            {
                return this.GetEnd();
            }
        }

        public GarviZo.BasicPoint GetEnd()
        {
            if (!this.anchored)
            {
                return this.p1;
            }
            return this.p0;
        }
    }
}
