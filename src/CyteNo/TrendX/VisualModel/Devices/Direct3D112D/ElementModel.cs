namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	internal class ElementModel { }
}
