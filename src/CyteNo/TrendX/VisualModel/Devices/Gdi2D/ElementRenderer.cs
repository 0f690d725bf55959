/*
 * Pairs a GDI render target with an optional element block and lazily supplies a block painter for
 * them, creating it on first use and then reusing it.
 */
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    internal sealed class ElementRenderer
    {
        public ElementRenderer(ControlRenderTargetGdi2D renderTarget, ElementBlock block)
        {
            this.renderTarget = renderTarget;
            this.block = block;
        }

        /// <summary>
        /// Leaves Block null, so callers of this overload must not rely on Block.
        /// </summary>
        public ElementRenderer(ControlRenderTargetGdi2D renderTarget) : this(renderTarget, null)
        {

        }

        public ControlRenderTargetGdi2D RenderTarget
        {
            get
            {
                return renderTarget;
            }
        }

        public ElementBlock Block
        {
            get
            {
                return block;
            }
        }

        /// <summary>
        /// Setting this to null makes the next Painter read build a new painter; setting another
        /// instance makes Painter return that one.
        /// </summary>
        public GdiBlockRenderer CurrentPainter
        {
            get
            {
                return currentPainter;
            }
            set
            {
                currentPainter = value;
            }
        }

        /// <summary>
        /// Unlike CurrentPainter, this getter never returns null.
        /// </summary>
        public GdiBlockRenderer Painter
        {
            get
            {
                if (CurrentPainter == null)
                {
                    CurrentPainter = new GdiBlockRenderer(RenderTarget);
                }
                return CurrentPainter;
            }
        }

        private readonly ControlRenderTargetGdi2D renderTarget;
        private readonly ElementBlock block;
        private GdiBlockRenderer currentPainter;
    }
}
