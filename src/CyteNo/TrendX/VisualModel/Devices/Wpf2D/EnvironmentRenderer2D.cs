using System.Windows;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// 2D ビューの背景（背景色とグリッド）を WPF で描きます。
	/// </summary>
	internal sealed class EnvironmentRenderer2D
	{
		readonly RenderTarget2D renderTarget;
		readonly GridRenderer2D gridRenderer;

		/// <summary>描画先を指定して、新しいインスタンスを初期化します。</summary>
		/// <param name="renderTarget">背景を描く描画先。</param>
		public EnvironmentRenderer2D(RenderTarget2D renderTarget)
		{
			this.renderTarget = renderTarget;
			this.gridRenderer = new GridRenderer2D(renderTarget);
		}

		/// <summary>デバイス全体を背景色で塗り、その上にグリッドを描きます。</summary>
		/// <param name="context">描画先。</param>
		public void RenderBackground(DrawingContext context)
		{
			var view = this.renderTarget.View;
			if (view == null)
				return;

			var brush = new SolidColorBrush(view.EnabledBackground.Color);
			brush.Freeze();
			context.DrawRectangle(brush, null, new Rect(0, 0, view.DeviceSize.X, view.DeviceSize.Y));
			this.gridRenderer.Render(context);
		}
	}
}
