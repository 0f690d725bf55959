namespace CyteNo.TrendX.DataConverter.ElriZa.Data
{
	/// <summary>
	/// レイヤー
	/// </summary>
	public class AvyeLayer : NativeMetaObject
	{
		public string Name;
		public uint Color;
		public bool IsVisible;
		/// <summary>A frozen layer can be neither snapped to nor searched.</summary>
		public bool IsFrozen;
		public bool IsTouchable;
	}
}
