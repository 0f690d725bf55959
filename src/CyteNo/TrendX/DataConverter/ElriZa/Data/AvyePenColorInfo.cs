namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	/// <summary>
	/// ペン色
	/// </summary>
	public class AvyePenColorInfo : NativeMetaObject
	{
		public uint Color;
	}
}
