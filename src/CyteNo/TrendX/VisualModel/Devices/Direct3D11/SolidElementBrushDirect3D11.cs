namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// 単色の Direct3D 11 のブラシを表します。
	/// </summary>
	public sealed class SolidElementBrushDirect3D11 : ElementBrushDirect3D11
	{
		readonly uint color;

		/// <summary>作成元のフラグメントと 0xAARRGGBB 形式の色を指定して初期化します。</summary>
		public SolidElementBrushDirect3D11(ElementBrushFragmentDirect3D11 fragment, uint color)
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
