using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// ブラシのフラグメントから描画のたびに作られる、Direct3D 11 のブラシを表します。
	/// </summary>
	public abstract class ElementBrushDirect3D11
	{
		readonly ElementBrushFragmentDirect3D11 fragment;

		/// <summary>作成元のブラシのフラグメントを指定して初期化します。</summary>
		/// <param name="fragment">ブラシのフラグメント。</param>
		protected ElementBrushDirect3D11(ElementBrushFragmentDirect3D11 fragment)
		{
			this.fragment = fragment;
		}

		/// <summary>素材の手触りを取得します。</summary>
		public MaterialFeel Feel
		{
			get { return this.fragment.Feel; }
		}

		/// <summary>透明な部分だけを描画する (深度を書き込まない) かどうかを取得します。</summary>
		public bool DrawsTransparent
		{
			get { return this.fragment.Condition == ElementDrawCondition3D.Transparency; }
		}
	}
}
