namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// 単色の Direct3D 9 のブラシを表します。
	/// </summary>
	public sealed class SolidElementBrushDirect3D9 : ElementBrushDirect3D9
	{
		readonly uint color;

		/// <summary>作成元のフラグメントと 0xAARRGGBB 形式の色を指定して初期化します。</summary>
		public SolidElementBrushDirect3D9(ElementBrushFragmentDirect3D9 fragment, uint color)
			: base(fragment)
		{
			this.color = color;
		}

		/// <summary>0xAARRGGBB 形式の色を取得します。</summary>
		public uint Color
		{
			get { return this.color; }
		}
	}
}
