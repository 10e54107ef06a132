using Imaging;
using ValtaVel;

namespace Thresholding
{
    /// <summary>
    /// A render target whose composited picture is thresholded: setting Threshold turns the
    /// pixels darker than it black and the rest white.
    /// </summary>
    public class ThresholdTarget : RenderLayerTarget
    {
        int threshold;

        public ThresholdTarget(EditableBitmap bitmap)
            : base(bitmap)
        {
        }

        public int Threshold
        {
            get { return threshold; }
            set
            {
                threshold = value;
                Bitmap.BinaryThreshold(value);
            }
        }
    }
}
