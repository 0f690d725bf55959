using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// <see cref="ViewControl"/> の画面へ WPF で描く描画先を表します。
	/// </summary>
	/// <remarks>
	/// <see cref="BaseRenderTargetWpf2D.Drawing"/> には背景、要素ブロックごとの描画面、コマンドの描く要素の順に重なります。
	/// </remarks>
	public sealed class ControlRenderTargetWpf2D : BaseRenderTargetWpf2D, IControlRenderTarget2D
	{
		readonly DrawingGroup backgroundDrawing = new DrawingGroup();
		readonly Dictionary<ElementBlock, ControlRenderBinding> bindings = new Dictionary<ElementBlock, ControlRenderBinding>();
		EnvironmentRenderer2D environmentRenderer;

		/// <summary>新しい描画先を初期化します。</summary>
		public ControlRenderTargetWpf2D()
		{
			this.Drawing.Children.Insert(0, this.backgroundDrawing);
		}

		/// <summary>新しい描画先を作成します。</summary>
		public override RenderTarget CreateInstance()
		{
			return new ControlRenderTargetWpf2D();
		}

		/// <summary>コマンドが変わったとき、コマンドの描く要素を描き直します。</summary>
		/// <param name="cursorDepth">コマンドの座標系の深さ。</param>
		public void OnActiveCommandChanged(int? cursorDepth)
		{
			var parameter = new UpdateRenderParameter();
			parameter.Add(UpdateRenderContent.Command);
			this.UpdateRender(parameter);
		}

		ControlRenderBinding GetBinding(ElementBlock block)
		{
			ControlRenderBinding binding;
			if (!this.bindings.TryGetValue(block, out binding))
			{
				binding = new ControlRenderBinding(this, block);
				this.bindings.Add(block, binding);
				// 要素ブロックの描画面は、背景の上、コマンドの描く要素の下に重ねます。
				this.Drawing.Children.Insert(this.bindings.Count, binding.LazyState.Drawing);
			}
			return binding;
		}

		/// <summary>通常の描画と直接の描画では、描画断片をブロックの描画面へ渡す描画コンテキストを返します。</summary>
		protected override ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock)
		{
			switch (method)
			{
				case ElementDrawMethod.Normal:
				case ElementDrawMethod.Drawing:
					if (referentialBlock == null)
						return null;
					return new PassthroughDrawContext(this, this.GetBinding(referentialBlock).LazyState);
				default:
					return base.GetElementDrawContextCore(method, referentialBlock);
			}
		}

		/// <summary>要求された内容を描き直します。</summary>
		/// <param name="parameter">描き直す内容。</param>
		protected override void UpdateRenderCore(UpdateRenderParameter parameter)
		{
			if (parameter.Contains(UpdateRenderContent.Background))
			{
				if (this.environmentRenderer == null)
					this.environmentRenderer = new EnvironmentRenderer2D(this);
				using (var context = this.backgroundDrawing.Open())
					this.environmentRenderer.RenderBackground(context);
			}
			if (parameter.Contains(UpdateRenderContent.Element))
			{
				foreach (var block in this.Model.ElementBlocks.Visibles.Where(b => !b.IsCursor).ToArray())
					this.GetBinding(block).LazyState.Render(block);
			}
			base.UpdateRenderCore(parameter);
		}

		/// <summary>ビューから切り離されるとき、要素ブロックの描画面を消します。</summary>
		protected override void OnViewDetaching()
		{
			foreach (var binding in this.bindings.Values)
				this.Drawing.Children.Remove(binding.LazyState.Drawing);
			this.bindings.Clear();
			base.OnViewDetaching();
		}
	}
}
