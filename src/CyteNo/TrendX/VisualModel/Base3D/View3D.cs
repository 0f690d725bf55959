namespace CyteNo.TrendX.VisualModel.Base3D
{
	public class View3D : View
	{
	}
}
