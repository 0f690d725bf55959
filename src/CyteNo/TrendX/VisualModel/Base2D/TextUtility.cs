namespace CyteNo.TrendX.VisualModel.Base2D
{
	public static class TextUtility
	{
	}
}
