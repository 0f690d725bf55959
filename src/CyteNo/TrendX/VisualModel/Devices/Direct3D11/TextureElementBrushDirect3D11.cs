using CyteNo.TrendX.VisualModel.Elements.Materials;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Direct3DVector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// テクスチャを貼る Direct3D 11 のブラシを表します。
	/// </summary>
	public sealed class TextureElementBrushDirect3D11 : ElementBrushDirect3D11
	{
		readonly ShaderResourceView texture;
		readonly uint color;
		readonly TextureTileType tileType;
		readonly Direct3DVector3 unitU;
		readonly Direct3DVector3 unitV;

		/// <summary>作成元のフラグメント、テクスチャ、色、並べ方と、平面の座標からテクスチャ座標を求める二つの係数を指定して初期化します。</summary>
		/// <param name="fragment">作成元のブラシのフラグメント。</param>
		/// <param name="texture">テクスチャ。</param>
		/// <param name="color">0xAARRGGBB 形式の色。</param>
		/// <param name="tileType">テクスチャの並べ方。</param>
		/// <param name="unitU">U 座標の係数 (X、Y の係数と定数項)。</param>
		/// <param name="unitV">V 座標の係数 (X、Y の係数と定数項)。</param>
		public TextureElementBrushDirect3D11(ElementBrushFragmentDirect3D11 fragment, ShaderResourceView texture, uint color, TextureTileType tileType, Direct3DVector3 unitU, Direct3DVector3 unitV)
			: base(fragment)
		{
			this.texture = texture;
			this.color = color;
			this.tileType = tileType;
			this.unitU = unitU;
			this.unitV = unitV;
		}

		/// <summary>テクスチャを取得します。</summary>
		public ShaderResourceView Texture
		{
			get { return this.texture; }
		}

		/// <summary>0xAARRGGBB 形式の色を取得します。</summary>
		public uint Color
		{
			get { return this.color; }
		}

		/// <summary>テクスチャの並べ方を取得します。</summary>
		public TextureTileType TileType
		{
			get { return this.tileType; }
		}

		/// <summary>U 座標の係数を取得します。</summary>
		public Direct3DVector3 UnitU
		{
			get { return this.unitU; }
		}

		/// <summary>V 座標の係数を取得します。</summary>
		public Direct3DVector3 UnitV
		{
			get { return this.unitV; }
		}
	}
}
