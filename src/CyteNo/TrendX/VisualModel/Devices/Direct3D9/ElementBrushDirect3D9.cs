using System;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// ブラシのフラグメントから描画のたびに作られる、Direct3D 9 のブラシを表します。描画が済んだら破棄します。
	/// </summary>
	public abstract class ElementBrushDirect3D9 : IDisposable
	{
		readonly ElementBrushFragmentDirect3D9 fragment;

		/// <summary>作成元のブラシのフラグメントを指定して初期化します。</summary>
		protected ElementBrushDirect3D9(ElementBrushFragmentDirect3D9 fragment)
		{
			this.fragment = fragment;
		}

		/// <summary>素材の手触りを取得します。</summary>
		public MaterialFeel Feel
		{
			get { return this.fragment.Feel; }
		}

		/// <summary>ブラシが描画のために持つ資源を解放します。</summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>派生クラスで、ブラシが描画のために持つ資源を解放します。</summary>
		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
