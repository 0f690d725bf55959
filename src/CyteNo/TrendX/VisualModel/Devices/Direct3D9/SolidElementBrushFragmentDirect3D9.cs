namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// 単色のブラシのフラグメントを表します。
	/// </summary>
	public sealed class SolidElementBrushFragmentDirect3D9 : ElementBrushFragmentDirect3D9
	{
		readonly uint color;

		/// <summary>手触りと 0xAARRGGBB 形式の色を指定して初期化します。</summary>
		public SolidElementBrushFragmentDirect3D9(MaterialFeel feel, uint color)
			: base(feel)
		{
			this.color = color;
		}

		/// <summary>0xAARRGGBB 形式の色を取得します。</summary>
		public uint Color
		{
			get { return this.color; }
		}

		/// <summary>単色のブラシを作成します。</summary>
		public override ElementBrushDirect3D9 CreateBrush(ElementDrawFragmentContextDirect3D9 context)
		{
			return new SolidElementBrushDirect3D9(this, this.color);
		}

		/// <summary>色も等しい単色のブラシのフラグメントかどうかを調べます。</summary>
		public override bool Equals(object obj)
		{
			return base.Equals(obj) && ((SolidElementBrushFragmentDirect3D9)obj).color == this.color;
		}

		/// <summary>ハッシュ値を返します。</summary>
		public override int GetHashCode()
		{
			return base.GetHashCode() ^ (int)this.color;
		}
	}
}
