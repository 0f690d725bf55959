using CyteNo.TrendX.Graphics.Direct3D9;
using Direct3DVector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// テクスチャを貼る Direct3D 9 のブラシを表します。
	/// </summary>
	public sealed class TextureElementBrushDirect3D9 : ElementBrushDirect3D9
	{
		readonly Texture texture;
		readonly uint color;
		readonly Direct3DVector3 unitU;
		readonly Direct3DVector3 unitV;
		readonly TextureAddress addressU;
		readonly TextureAddress addressV;

		/// <summary>作成元のフラグメント、テクスチャ、色、テクスチャ座標の係数と、範囲外の座標の扱いを指定して初期化します。</summary>
		public TextureElementBrushDirect3D9(ElementBrushFragmentDirect3D9 fragment, Texture texture, uint color, Direct3DVector3 unitU, Direct3DVector3 unitV, TextureAddress addressU, TextureAddress addressV)
			: base(fragment)
		{
			this.texture = texture;
			this.color = color;
			this.unitU = unitU;
			this.unitV = unitV;
			this.addressU = addressU;
			this.addressV = addressV;
		}

		/// <summary>テクスチャを取得します。</summary>
		public Texture Texture
		{
			get { return this.texture; }
		}

		/// <summary>0xAARRGGBB 形式の色を取得します。</summary>
		public uint Color
		{
			get { return this.color; }
		}

		/// <summary>U 座標の係数 (X、Y の係数と定数項) を取得します。</summary>
		public Direct3DVector3 UnitU
		{
			get { return this.unitU; }
		}

		/// <summary>V 座標の係数 (X、Y の係数と定数項) を取得します。</summary>
		public Direct3DVector3 UnitV
		{
			get { return this.unitV; }
		}

		/// <summary>範囲外の U 座標の扱いを取得します。</summary>
		public TextureAddress AddressU
		{
			get { return this.addressU; }
		}

		/// <summary>範囲外の V 座標の扱いを取得します。</summary>
		public TextureAddress AddressV
		{
			get { return this.addressV; }
		}
	}
}
