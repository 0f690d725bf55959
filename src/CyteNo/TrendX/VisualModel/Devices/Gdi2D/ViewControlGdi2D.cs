/*
 * A 2D view control built with exactly one render target, a ControlRenderTargetGdi2D, which
 * RenderTarget returns by casting slot zero. Cloning creates a fresh instance and then copies that
 * target's state from the source's target.
 */
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	/// <summary>
	/// ViewControlコンポーネントです。
	/// </summary>
	public class ViewControlGdi2D : ViewControl2D
	{
		public ViewControlGdi2D()
			: base(new RenderTarget[] { new ControlRenderTargetGdi2D() })
		{
		}

		public new ControlRenderTargetGdi2D RenderTarget
		{
			get
			{
				return (ControlRenderTargetGdi2D)base.RenderTargets[0];
			}
		}

		protected override ViewControl CreateInstance()
		{
			return new ViewControlGdi2D();
		}

		protected override void CloneCore(ViewControl source)
		{
			base.CloneCore(source);

			var s = (ViewControlGdi2D)source;
			this.RenderTarget.CloneCore(s.RenderTarget);
		}
	}
}
