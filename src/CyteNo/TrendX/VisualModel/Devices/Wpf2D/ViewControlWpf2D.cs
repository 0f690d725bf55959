/*
 * Provides a 2D view control with exactly one ControlRenderTargetWpf2D, exposed as RenderTarget.
 * Cloning first copies the base state and then the render target's state from the source.
 */
namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
    public class ViewControlWpf2D : VisualModel.Base2D.ViewControl2D
    {
        public ViewControlWpf2D()
            : base(new RenderTarget[] { new ControlRenderTargetWpf2D() })
        {
        }

        public ControlRenderTargetWpf2D RenderTarget { get { return (ControlRenderTargetWpf2D)RenderTargets[0]; } }

        protected override ViewControl CreateInstance()
        {
            return new ViewControlWpf2D();
        }

        protected override void CloneCore(ViewControl source)
        {
            base.CloneCore(source);

            // Throws InvalidCastException if the source is not a ViewControlWpf2D.
            var wpf2dSource = (ViewControlWpf2D)source;
            this.RenderTarget.CloneCore(wpf2dSource.RenderTarget);
        }
    }
}
