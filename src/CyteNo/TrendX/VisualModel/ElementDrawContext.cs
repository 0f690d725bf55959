using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素が自分を描画するときに、描画先、ビュー、描画の方法と、色の決め方を提供します。
	/// </summary>
	public abstract class ElementDrawContext
	{
		readonly Model model;
		readonly RenderTarget renderTarget;
		readonly ElementDrawMethod method;
		ElementBlock referentialBlock;

		/// <summary>モデルを指定して、描画先を持たない（形状や境界を集めるための）描画コンテキストを初期化します。</summary>
		/// <param name="model">描画するモデル。</param>
		/// <param name="method">描画の方法。</param>
		protected ElementDrawContext(Model model, ElementDrawMethod method)
		{
			this.model = model;
			this.method = method;
		}

		/// <summary>描画先を指定して、描画コンテキストを初期化します。</summary>
		/// <param name="renderTarget">描画先。</param>
		/// <param name="method">描画の方法。</param>
		protected ElementDrawContext(RenderTarget renderTarget, ElementDrawMethod method)
		{
			this.renderTarget = renderTarget;
			this.method = method;
		}

		/// <summary>描画するモデルを取得します。</summary>
		public Model Model
		{
			get { return this.renderTarget != null ? this.renderTarget.Model : this.model; }
		}

		/// <summary>描画するビューを取得します。描画先を持たない場合は <see langword="null"/>。</summary>
		public View View
		{
			get { return this.renderTarget != null ? this.renderTarget.View : null; }
		}

		/// <summary>描画先を取得します。</summary>
		public RenderTarget RenderTarget
		{
			get { return this.renderTarget; }
		}

		/// <summary>描画の方法を取得します。</summary>
		public ElementDrawMethod Method
		{
			get { return this.method; }
		}

		/// <summary>描画している要素ブロックを取得します。</summary>
		public ElementBlock ReferentialBlock
		{
			get { return this.referentialBlock ?? (this.Model != null ? this.Model.ElementBlocks.Main : null); }
			internal set { this.referentialBlock = value; }
		}

		Rect3D? clipRect;

		/// <summary>描画の範囲（断面座標系）を取得します。範囲がない場合は <see langword="null"/>（ビュー全体）。</summary>
		public Rect3D? ClipRect
		{
			get { return this.clipRect; }
			protected internal set
			{
				this.clipRect = value;
				if (value.HasValue)
					this.ApplyClip(value.Value);
			}
		}

		/// <summary>派生クラスで、描画の範囲が決まったときに、描画をその範囲に限ります。既定では何もしません。</summary>
		/// <param name="clipRect">描画の範囲（断面座標系）。</param>
		protected virtual void ApplyClip(Rect3D clipRect)
		{
		}

		/// <summary>プレビューのための描画かどうかを取得します。</summary>
		public bool IsPreview { get; protected internal set; }

		/// <summary>描画している要素が実際に属するレイヤーのキーを取得します。</summary>
		public uint? ActualLayer { get; protected internal set; }

		/// <summary>描画している要素が実際に属するユーザーレイヤー 0 のキーを取得します。</summary>
		public uint? ActualUserLayer0 { get; protected internal set; }

		/// <summary>描画している要素が実際に属するユーザーレイヤー 1 のキーを取得します。</summary>
		public uint? ActualUserLayer1 { get; protected internal set; }

		/// <summary>要素のペンの色の代わりに使うペンの色のキーを取得します。ない場合は <see langword="null"/>。</summary>
		public uint? UniformPenColor { get; protected internal set; }

		/// <summary>要素の描画が必要になる範囲を記録します。</summary>
		/// <param name="element">描画した要素。</param>
		/// <param name="modifier">要素の操作修飾子。</param>
		protected abstract void AddImmediateBounds(Element element, OperationElementModifier modifier);

		internal void AddDrawnBounds(Element element, OperationElementModifier modifier)
		{
			this.AddImmediateBounds(element, modifier);
		}

		/// <summary>要素の塗りの色を、状態とビューの表示設定に合わせて求めます。</summary>
		/// <param name="states">要素の状態。</param>
		/// <param name="color">0xAARRGGBB 形式の色。</param>
		/// <param name="tintsSelection">選択された要素の色を選択色にする場合は <see langword="true"/>（選択を別の色で重ねない描画）。</param>
		public Color GetBrushColor(ElementStates states, uint color, bool tintsSelection)
		{
			var view = this.View;
			var c = ColorType.ArgbToColor(color);
			if (view == null)
				return c;

			if (!this.ReferentialBlock.IsVisible)
				return view.EnabledBackground.Color;

			var tools = view.EnabledEditTools;
			if (tintsSelection && (states & ElementStates.Selected) != 0 && tools.SelectionIsVisible)
				return tools.GetElementDrawColor(c);
			if ((view.Behavior & (ViewBehavior.Underlay | ViewBehavior.UnderlayContents)) != 0)
				return tools.GetUnderlayElementDrawColor(c);

			return view.EnabledBackground.GetElementDrawColor(c);
		}

		/// <summary>要素に重ねて描く状態の色（0xAARRGGBB）を求めます。重ねる色がない場合は 0。</summary>
		/// <param name="states">要素の状態。</param>
		public uint GetStateColor(ElementStates states)
		{
			var view = this.View;
			if (view == null || !this.ReferentialBlock.IsVisible)
				return 0;

			var tools = view.EnabledEditTools;
			if ((states & ElementStates.Highlighted) != 0)
				return tools.HighlightedStateColor;
			if ((states & ElementStates.Selected) != 0 && tools.SelectionIsVisible)
				return tools.SelectedStateColor;
			return 0;
		}

		/// <summary>要素の塗りの不透明度を求めます。無効な要素は薄く描きます。</summary>
		/// <param name="states">要素の状態。</param>
		public double GetBrushOpacity(ElementStates states)
		{
			var view = this.View;
			if (view == null)
				return 1.0;
			return (states & ElementStates.Disabled) != 0 ? view.EnabledEditTools.DisabledOpacity : 1.0;
		}

		/// <summary>補助要素のペンの色を取得します。</summary>
		public Color GetAssistantPenColor()
		{
			return this.View != null ? this.View.EnabledEditTools.AssistantElementPenColor : Colors.Transparent;
		}

		/// <summary>強調表示された要素のペンの色を取得します。</summary>
		public Color GetHighlightedPenColor()
		{
			return this.View != null ? this.View.EnabledEditTools.HighlightedElementPenColor : Colors.Transparent;
		}
	}
}
