namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
  /// <summary>
  /// Windows presentation foundation 2D ElementDrawFragment
  /// </summary>
  public abstract class ElementDrawFragmentWpf2D : ElementDrawFragment
  {
    /// <summary>
    /// Constructor
    /// </summary>
    protected ElementDrawFragmentWpf2D()
    {
    }

    /// <summary>
    /// Draw
    /// </summary>
    /// <param name="context">ElementDrawFragmentContext</param>
    public void DrawSafely( ElementDrawFragmentContextWpf2D context )
    {
      // Exceptions from one fragment are swallowed so the remaining fragments still draw.
      try
      {
        Draw( context );
      }
      catch
      { }
    }

    /// <summary>
    /// Draw
    /// </summary>
    /// <param name="context">ElementDrawFragmentContext</param>
    public abstract void Draw( ElementDrawFragmentContextWpf2D context );
  }
}
