namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	public abstract class RenderTargetDirect3D112D : CyteNo.TrendX.VisualModel.Base2D.RenderTarget2D { }
}
