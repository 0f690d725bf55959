using System;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// 3D ビューの奥行きの範囲（カメラの射影の手前と奥を決める範囲、ワールド座標系）を表します。
	/// </summary>
	public sealed class DepthBounds
	{
		readonly View3D view;
		DepthBoundsMode mode;
		Rect3D bounds;

		internal DepthBounds(View3D view)
		{
			this.view = view;
		}

		/// <summary>範囲が変わったときに発生します。</summary>
		public event EventHandler<DepthBoundsChangedEventArgs> Changed;

		/// <summary>範囲を何から求めるかを取得または設定します。</summary>
		public DepthBoundsMode Mode
		{
			get { return this.mode; }
			set
			{
				if (this.mode == value)
					return;

				this.mode = value;
				this.Update(null);
			}
		}

		/// <summary>範囲（ワールド座標系）を取得します。</summary>
		public Rect3D Bounds
		{
			get { return this.bounds; }
		}

		/// <summary>ビューのモデル、ホーム領域、断面から範囲を求め直し、変化を知らせます。</summary>
		/// <param name="content">再描画する内容。<see langword="null"/> ならすべて。</param>
		internal void Update(UpdateRenderContent content)
		{
			var model = this.view.Model;
			if (model == null)
				return;

			switch (this.mode)
			{
				case DepthBoundsMode.Home:
					var home = this.view.EnabledHomeArea;
					this.bounds = home != null ? home.Rect : model.EffectiveArea;
					break;
				case DepthBoundsMode.Section:
					this.bounds = this.view.GetSectionBounds() ?? model.EffectiveArea;
					break;
				default:
					this.bounds = model.EffectiveArea;
					break;
			}

			this.Changed?.Invoke(this, new DepthBoundsChangedEventArgs(content));
		}
	}
}
