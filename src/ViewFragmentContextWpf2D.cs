/*
 * Fragment context for a view: the constructor initialises it from a View2D, and Render
 * initialises it again with device and WPF drawing contexts.
 */
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

/// <summary>
/// ElementDrawFragmentContext
/// </summary>
internal sealed class ViewFragmentContextWpf2D : ElementDrawFragmentContextWpf2D
{
  public ViewFragmentContextWpf2D( View2D view ) : base( false, true )
  {
    Initialize( view );
  }

  internal void Render( DeviceRenderContext deviceContext, DrawingContext drawingContext )
  {
    Initialize( deviceContext, drawingContext, null );
  }
}
