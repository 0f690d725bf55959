/*
 * View control backed by one Direct2D control render target, created in the constructor and
 * exposed through RenderTarget. Cloning creates a fresh instance, copies the base state, then has
 * the new render target clone from the source's render target.
 */
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public class ViewControlDirect2D1 : ViewControl2D
	{
		public ViewControlDirect2D1() : base( new RenderTarget[] { new ControlRenderTargetDirect2D1() } )
		{
		}

		public ControlRenderTargetDirect2D1 RenderTarget
		{
			get
			{
				return (ControlRenderTargetDirect2D1)this.RenderTargets[0];
			}
		}

		protected override ViewControl CreateInstance()
		{
			return new ViewControlDirect2D1();
		}
		protected override void CloneCore( ViewControl source )
		{
			base.CloneCore( source );
			var d2d1Source = (ViewControlDirect2D1)source;
			this.RenderTarget.CloneCore( d2d1Source.RenderTarget );
		}
	}
}
