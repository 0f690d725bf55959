/*
 * Draws a still frame straight into a WPF DrawingContext supplied at construction, using device
 * resolution 1.0.
 */
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	public sealed class DrawingRenderTargetWpf2D : StillRenderTargetWpf2D
	{
		private readonly DrawingContext drawingContext;

		public DrawingRenderTargetWpf2D( DrawingContext context)
			: base( 1.0)
		{
			drawingContext = context;
		}
		
		/// <summary>
		/// The copy draws into the same DrawingContext as this target.
		/// </summary>
		public override RenderTarget CreateInstance()
		{
			return new DrawingRenderTargetWpf2D( drawingContext);
		}

		public override void RenderStill( UpdateRenderParameter parameter, ElementBlock elementBlock)
		{
			Render( drawingContext, parameter, elementBlock);
		}
	}
}
