using CyteNo.TrendX.Graphics.Direct3D9;
using System;
using System.Windows;
using System.Windows.Interop;

#nullable disable

internal sealed class RenderSurface : IDisposable
{
  private readonly Direct3DRenderContext deviceResource;
  private readonly uint fnWidth;
  private readonly uint fnHeight;
  private readonly bool alpha;
  private Surface fnSurface;
  private RenderToSurface renderToSurface;
  private int rw;
  private int rh;

  /// <summary>Initializes a new instance of the <see cref="T:RenderSurface" /> class.</summary>
  /// <param name="deviceResource">The device resource.</param>
  /// <param name="width">The width.</param>
  /// <param name="height">The height.</param>
  /// <param name="alpha">Whether the surface carries an alpha channel.</param>
  internal RenderSurface(
    Direct3DRenderContext deviceResource,
    uint width,
    uint height,
    bool alpha)
  {
    this.deviceResource = deviceResource;
    fnWidth = width;
    fnHeight = height;
    this.alpha = alpha;
    // Zero sizes are raised to one pixel so surface creation never receives a zero dimension.
    if (fnWidth < 1U)
      fnWidth = 1U;
    if (fnHeight < 1U)
      fnHeight = 1U;
    // Creation failures are swallowed; check HasSurface, since every render and upload call
    // quietly does nothing without a surface.
    TryCreate();
  }

  /// <summary>Finalizer.</summary>
  ~RenderSurface()
  {
    Dispose(false);
  }

  public Direct3DRenderContext Target
  {
    get
    {
      return deviceResource;
    }
  }

  public bool HasSurface => fnSurface != null;

  /// <returns>The width.</returns>
  internal uint Width => fnWidth;

  internal uint Height => fnHeight;

  /// <summary>Creates the device resources.</summary>
  private void CreateSurfaceResources()
  {
    Direct3D direct3D1 = deviceResource.ActiveDirect3D;
    Device device = deviceResource.ActiveDevice;
    // Alpha surfaces use A8R8G8B8; otherwise X8R8G8B8 leaves the alpha byte unused.
    Format format = alpha ? Format.A8R8G8B8 : Format.X8R8G8B8;
    // The lockable flag is set only when the device is not Direct3DEx.
    bool fA11nt16 = !(direct3D1 is Direct3DEx);
    fnSurface = Surface.CreateRenderTarget(device, fnWidth, fnHeight, format, MultiSampleType.None, 0U, fA11nt16);
    renderToSurface = new RenderToSurface(device, fnWidth, fnHeight, format, true, deviceResource.BackBufferFormat);
  }

  /// <summary>Disposes the device resources.</summary>
  private void DisposeSurfaceResources()
  {
    if (renderToSurface != null)
    {
      renderToSurface.Dispose();
      renderToSurface = null;
    }
    if (fnSurface != null)
    {
      fnSurface.Dispose();
      fnSurface = null;
    }
  }

  /// <summary>Creates the device resources.</summary>
  internal void TryCreate()
  {
    try
    {
      CreateSurfaceResources();
    }
    catch
    {
      // Releases whatever part was created, so the surface and helper are either both present or
      // both null.
      ResetOnFailure();
    }
  }

  /// <summary>Disposes the device resources.</summary>
  internal void ResetOnFailure()
  {
    DisposeSurfaceResources();
  }

  /// <summary>Sets up the viewport and begins rendering to the surface.</summary>
  /// <param name="width">The width.</param>
  /// <param name="height">The height.</param>
  internal void BeginRender(int width, int height)
  {
    if (!HasSurface)
      return;
    // The render size is kept so an upload without explicit rectangles marks exactly the rendered
    // area dirty.
    rw = width;
    rh = height;
    Viewport viewport = new Viewport();
    viewport.X = 0U;
    viewport.Y = 0U;
    // Negative sizes would wrap to huge unsigned values, so callers must pass non-negative
    // dimensions.
    viewport.Width = (uint) rw;
    viewport.Height = (uint) rh;
    viewport.MinZ = 0.0f;
    viewport.MaxZ = 1f;
    renderToSurface.BeginScene(fnSurface, viewport);
  }

  /// <summary>Terminates current rendering</summary>
  internal void EndRender()
  {
    if (!HasSurface)
      return;
    renderToSurface.EndScene(Filter.None);
  }

  /// <summary>Hands the surface to the image source.</summary>
  /// <param name="imageSource">The image source.</param>
  /// <param name="updates">The updates.</param>
  public void UploadToImage(D3DImage imageSource, Int32Rect[] updates)
  {
    if (!HasSurface)
      return;
    // While the front buffer is unavailable the frame is dropped rather than handed over.
    if (!imageSource.IsFrontBufferAvailable)
      return;
    imageSource.Lock();
    try
    {
      try
      {
        imageSource.SetBackBuffer(D3DResourceType.IDirect3DSurface9, fnSurface.Pointer);
        // Null means the whole rendered area changed; an empty array means nothing changed and no
        // rectangle is added.
        if (updates == null)
          imageSource.AddDirtyRect(new Int32Rect(0, 0, rw, rh));
        else if (updates.Length != 0)
        {
          foreach (Int32Rect update in updates)
            imageSource.AddDirtyRect(update);
        }
      }
      catch
      {
      }
    }
    finally
    {
      // Unlock runs in every case so the image source is never left locked.
      imageSource.Unlock();
    }
  }

  private void Dispose(bool disposing)
  {
    // Both paths release the Direct3D resources; the flag makes no difference.
    ResetOnFailure();
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}
