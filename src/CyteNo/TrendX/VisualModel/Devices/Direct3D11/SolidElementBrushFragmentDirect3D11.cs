using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// 単色のブラシのフラグメントを表します。
	/// </summary>
	public sealed class SolidElementBrushFragmentDirect3D11 : ElementBrushFragmentDirect3D11
	{
		readonly uint color;

		/// <summary>描画条件、手触りと 0xAARRGGBB 形式の色を指定して初期化します。</summary>
		public SolidElementBrushFragmentDirect3D11(ElementDrawCondition3D condition, MaterialFeel feel, uint color)
			: base(condition, feel)
		{
			this.color = color;
		}

		/// <summary>描画条件、手触りと色を指定して初期化します。</summary>
		public SolidElementBrushFragmentDirect3D11(ElementDrawCondition3D condition, MaterialFeel feel, Color color)
			: this(condition, feel, ColorType.ToArgb(color))
		{
		}

		/// <summary>単色のブラシを作成します。</summary>
		public override ElementBrushDirect3D11 CreateBrush(ElementDrawFragmentContextDirect3D11 context)
		{
			return new SolidElementBrushDirect3D11(this, this.color);
		}

		/// <summary>色も等しい単色のブラシのフラグメントかどうかを調べます。</summary>
		public override bool Equals(object obj)
		{
			return base.Equals(obj) && ((SolidElementBrushFragmentDirect3D11)obj).color == this.color;
		}

		/// <summary>ハッシュ値を返します。</summary>
		public override int GetHashCode()
		{
			return base.GetHashCode() ^ (int)this.color;
		}
	}
}
