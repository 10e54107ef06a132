/*
 * Carries an integer threshold to the render target at composition time. Composite copies
 * Threshold onto the target only when it is a ThresholdTarget, whatever isSecundaryComposition
 * holds. Any other target, or a null one, is left alone, and the value passes through with no
 * range check.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using SlimDX;
using SlimDX.Direct3D9;
using GarviZo;
using PririRen;
using Imaging;

using ValtaVel;
namespace Thresholding
{
    class ThresholdEffect : SYyKcgJdMwoPFIGJ8q.LayerEffect
    {
        int _threshold;
        public int Threshold
        {
            get { return _threshold; }
            set { _threshold = value; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ThresholdEffect(int threshold)
        {
            Threshold = threshold;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Composite(ValtaVel.RenderLayerTarget target, bool isSecundaryComposition)
        {
            var thresholdTarget = target as ThresholdTarget;
            if (thresholdTarget != null)
                thresholdTarget.Threshold = Threshold;
        }
    }
}
