/*
 * Abstract contract for drawing an image resource into a rotated rectangle at a given alpha, built
 * on a fragment context.
 */
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;

abstract class Image2DDrawFragment : DrawFragmentBase
{
    public abstract void Draw(Image2DElementResourceDirect3D112D resource, double alpha, CyteNo.TrendX.Math.Geometry2D.RotatedRect2D area);

    protected Image2DDrawFragment(ElementDrawFragmentContextDirect3D112D context)
        : base(context)
    {
    }
}
