/*
 * Provides concrete WPF 2D draw contexts and a fragment batch. DumbDrawContextWpf2D always uses
 * SystemDumbTagging with simple drawing on and passes each fragment straight to its dumb render
 * target. SurfaceDrawContextWpf2D holds a draw surface for subclasses and turns simple drawing
 * off. FragmentBatchWpf2D keeps fragments in insertion order along with an optional offset that
 * builds up until it is taken.
 */
using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

internal sealed class DumbDrawContextWpf2D : ElementDrawContextWpf2D
{
  /// <summary>
  /// Constructor
  /// </summary>
  /// <param name="renderTarget">描画先のレンダーターゲット参照設定</param>
  public DumbDrawContextWpf2D( DumbRenderTargetWpf2D renderTarget ) : base( renderTarget, ElementDrawMethod.SystemDumbTagging, true )
  {
  }
  
  #region RenderTarget
  private DumbRenderTargetWpf2D ThisRenderTarget {
    get 
    {
      // The cast holds because the only constructor accepts a DumbRenderTargetWpf2D.
      return (DumbRenderTargetWpf2D)RenderTarget;
    }
  }
  #endregion

  /// <summary>
  /// Add fragment
  /// </summary>
  /// <param name="fragment">fragment</param>
  public override void AddFragment( ElementDrawFragmentWpf2D fragment )
  {
    // Fragments are not stored in this context; each one goes to the render target as soon as it
    // is added.
    ThisRenderTarget.AddFragment( fragment );
  }
}

internal abstract class SurfaceDrawContextWpf2D : ElementDrawContextWpf2D
{
  private readonly ElementDrawSurfaceWpf2D drawSurface;

  protected ElementDrawSurfaceWpf2D DrawSurface {
    get
    {
      return drawSurface;
    }
  }

  public SurfaceDrawContextWpf2D( RenderTarget2D renderTarget, ElementDrawMethod method, ElementDrawSurfaceWpf2D drawSurface ) : base( renderTarget, method, false )
  {
    this.drawSurface = drawSurface;
  }
}

/// <summary>
/// FragmentBatch
/// </summary>
internal sealed class FragmentBatchWpf2D : IEnumerable<ElementDrawFragmentWpf2D>
{
  private readonly List<ElementDrawFragmentWpf2D> list = new List<ElementDrawFragmentWpf2D>();

  #region Offset
  /// <summary>
  /// オフセットがあるかどうか？
  /// </summary>
  /// <returns>true:データがある, false:データがない</returns>
  public bool HasOffset
  {
    get
    {
      return offset != null;
    }
  }

  /// <summary>
  /// Null means no offset has been added since the last TakeOffset, which HasOffset reports.
  /// </summary>
  private Vector2? offset;

  /// <summary>
  /// オフセットに加算する
  /// </summary>
  /// <param name="vector">ベクター</param>
  public void AccumulateOffset( Vector2 vector )
  {
    // The first vector sets the offset and later ones add to it; for example (1,2) then (3,-1)
    // gives (4,1).
    if ( offset == null )
    {
      offset = vector;
    }
    else
    {
      offset = offset.Value + vector;
    }
  }

  /// <summary>
  /// オフセットを取り出す
  /// </summary>
  /// <returns>ベクター</returns>
  public Vector2? TakeOffset()
  {
    // Taking clears the stored offset, so a second call without a new AccumulateOffset returns
    // null.
    var vector = offset;
    offset = null;
    return vector;
  }
  #endregion

  public int Count
  {
    get
    {
      return list.Count;
    }
  }

  [System.Runtime.CompilerServices.IndexerName("Item")]
  public ElementDrawFragmentWpf2D this[int index] {
    get
    {
      return list[index];
    }
  }
  
  /// <summary>
  /// Clear
  /// </summary>
  public void Clear()
  {
    list.Clear();
  }
  
  /// <summary>
  /// MoveAllTo
  /// </summary>
  /// <param name="collection">移動先</param>
  public void MoveAllTo( FragmentBatchWpf2D collection )
  {
    // Appends in order after the target's existing fragments, then empties this batch.
    collection.list.AddRange( list );
    list.Clear();
  }

  /// <summary>
  /// Add
  /// </summary>
  /// <param name="fragment">Fragment</param>
  public void Add( ElementDrawFragmentWpf2D fragment )
  {
    list.Add( fragment );
  }

  #region IEnumerable<ElementDrawFragmentWpf2D>
  IEnumerator<ElementDrawFragmentWpf2D> IEnumerable<ElementDrawFragmentWpf2D>.GetEnumerator()
  {
    return list.GetEnumerator();
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    // The non-generic enumerator uses the same list enumerator.
    return ( (IEnumerable<ElementDrawFragmentWpf2D>)this ).GetEnumerator();
  }
  #endregion
}
