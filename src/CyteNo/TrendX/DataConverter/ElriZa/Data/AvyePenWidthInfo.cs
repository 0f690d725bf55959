namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	/// <summary>
	/// ペン幅
	/// </summary>
	public class AvyePenWidthInfo : NativeMetaObject
	{
		public double Width;
	}
}
