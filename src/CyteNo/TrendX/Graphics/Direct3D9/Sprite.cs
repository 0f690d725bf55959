namespace CyteNo.TrendX.Graphics.Direct3D9
{
  using System;
  using System.Security;
  using System.Runtime.ConstrainedExecution;

  public partial class Sprite : IDisposable
  {
    private unsafe ID3DXSprite* nativeSprite;
    /// <summary>
    /// Initializes a new instance of the <see cref="Sprite"/> class.
    /// </summary>
    /// <param name="pointer">Pointer to the native sprite implementation.</param>
    internal unsafe Sprite(ID3DXSprite* pointer)
    {
      nativeSprite = pointer; return;
    }

    /// <summary>
    /// Returns the native pointer to the COM object.
    /// </summary>
    internal unsafe ID3DXSprite* ComPointer
    {
      // Returns the pointer exactly as the constructor received it, which includes null if null
      // was passed.
      get { return nativeSprite; }
    }
    
    /// <summary>
    /// Performs tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // This runs only after Dispose(true) returns, so an exception there leaves finalization
      // registered.
      GC.SuppressFinalize(this);
    }
  }
}
