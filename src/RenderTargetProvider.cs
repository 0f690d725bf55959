/*
 * Holds a control render target and three flags fixed at construction, and lazily builds one
 * ElementRenderTarget from them; later reads of Buffer return that same instance.
 */
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

#nullable disable

internal sealed class RenderTargetProvider
{
  private readonly ControlRenderTargetDirect3D9 controlRenderTarget;
  private readonly bool fnHasBound;
  private readonly bool topBound;
  private readonly bool useZ;
  private ElementRenderTarget accumulateCache;

  public RenderTargetProvider(
    ControlRenderTargetDirect3D9 controlRenderTarget,
    bool hasBound,
    bool topBound,
    bool useZ)
  {
    this.controlRenderTarget = controlRenderTarget;
    fnHasBound = hasBound;
    this.topBound = topBound;
    this.useZ = useZ;
  }

  public ControlRenderTargetDirect3D9 ControlTarget => controlRenderTarget;

  public ElementRenderTarget CachedBuffer
  {
    get => accumulateCache;
    set => accumulateCache = value;
  }

  public ElementRenderTarget Buffer
  {
    get
    {
      // Setting CachedBuffer to null makes the next read rebuild the buffer with the same flags.
      if (CachedBuffer == null)
        CachedBuffer = new ElementRenderTarget(ControlTarget, fnHasBound, topBound, useZ);
      return CachedBuffer;
    }
  }
}
