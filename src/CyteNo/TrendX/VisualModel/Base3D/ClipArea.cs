/*
 * Keeps an observable list of optional 3D planes that can be copied.
 */
using System.Collections.ObjectModel;

namespace CyteNo.TrendX.VisualModel.Base3D
{
using Math.Geometry3D;

  public sealed class ClipArea
      : ObservableCollection<Plane3D?>
  {
    public
    ClipArea( )
    {
    }

    public
    ClipArea( ObservableCollection< Plane3D? > source )
        : base( source )
    {
    }

    public ClipArea
    Clone( )
    {
      // The copy owns a separate list, so adding or removing entries in one leaves the other
      // unchanged.
      return new ClipArea( this );
    }
  }
}
