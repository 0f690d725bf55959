namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	public class DumbRenderTargetDirect3D112D : RenderTargetDirect3D112D { }
}
