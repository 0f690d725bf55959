/*
 * Provides command support for the 2D editor by caching the text settings gathered from the
 * selected figure elements. The cache is refreshed only when a selection watcher, registered with
 * the model on manager attachment, reports a change. It also picks the active coordinate system
 * for new input, starting from the active figure (the selected one, or the insert parameter's
 * figure key). When the active view and the snap settings allow grid areas, that choice switches
 * to a grid area, scaled by the figure's transform. Typed insert parameters are exposed by
 * forwarding to GetParameter.
 */
using System;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Types;
using CyteNo.TrendX.VisualModel.Base2D.Interpreter;

namespace CyteNo.TrendX.VisualModel.Base2D {
	/// <summary>
	/// 2D系表示エディタ用のコマンドサポート機能を記述するクラスです。
	/// </summary>
	public class CommandSupport2D : CommandSupportBase {
		#region 一時変数

		//選択要素文字列
		UniformString singleLineText, multilineText;
		/// <summary>
		/// These four fields cache the last SearchSelectionText result and are meant to be read
		/// through the Selected properties, which refresh them first.
		/// </summary>
		UniformValue<bool> fitsAlignmentRect;
		UniformValue<TextAlignment> alignment;

		//選択要素文字列を計算します。
		void SearchSelectionText() {
			// The recomputation is lazy: while the watcher reports no change since the last run,
			// every Selected property returns the cached values unchanged.
			if(!selectionWatcher.IsChanged) {
				return;
			}
			// The flag is cleared before recomputing, so later reads reuse the cache until the
			// watcher is set again.
			selectionWatcher.IsChanged = false;

			var log = new TimeLogger("選択要素テキスト監視");
			log.Start();


			// One GetTextElementOperation is applied over the selections, and its four results
			// replace the whole cache together.
			var op = new GetTextElementOperation(null);
			Model.OperateSelections(false, op);
			singleLineText = op.SingleLineText;
			multilineText = op.MultilineText;
			fitsAlignmentRect = op.FitsAlignmentRect;
			alignment = op.Alignment;

			log.Stop();
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 選択された図形要素の単一行テキスト設定の値を取得します。
		/// </summary>
		public UniformString SelectedSingleLineText {
			get {
				SearchSelectionText();
				return singleLineText;
			}
		}

		/// <summary>
		/// 選択された図形要素の複数行テキスト設定の値を取得します。
		/// </summary>
		public UniformString SelectedMultilineText {
			get {
				SearchSelectionText();
				return multilineText;
			}
		}

		/// <summary>
		/// 選択された図形要素のテキスト自動収納設定の値を取得します。
		/// </summary>
		public UniformValue<bool> SelectedFitsAlignmentRect {
			get {
				SearchSelectionText();
				return fitsAlignmentRect;
			}
		}

		/// <summary>
		/// 選択された図形要素のテキスト初期配置設定の値を取得します。
		/// </summary>
		public UniformValue<TextAlignment> SelectedAlignment {
			get {
				SearchSelectionText();
				return alignment;
			}
		}

		#endregion

		#region 選択要素文字列監視

		/// <summary>
		/// This watcher is registered with the model in OnManagerAttached, and its IsChanged flag
		/// drives the cache refresh in SearchSelectionText.
		/// </summary>
		readonly SelectionWatcher selectionWatcher = new SelectionWatcher(false);

		//選択要素文字列の監視を追加します。
		void AppendSelectionWatcher() {
			Model.AddSelectionWatcher(selectionWatcher);
		}

		#endregion

		#region オーバーライド


		/// <summary>
		/// 指定されたオブジェクトにアタッチされていることを示す通知メソッドを呼び出します。
		/// </summary>
		protected override void OnManagerAttached() {
			base.OnManagerAttached();
			AppendSelectionWatcher();
		}

		#endregion

		#region GetActiveCoordinateSystem2D

		/// <summary>
		/// 挿入要素に変化が起きたときに現在アクティブな図形要素のキーを取得します。
		/// </summary>
		public UInt32? ActiveFigureKey {
			get {
				//本来状態に依存すべきですが、利用する場所が定かでないので、このままにしときます。
				UInt32? key;
				// The figure selected in CommandSupport takes priority. When it is null or IsNone,
				// the key falls back to the insert parameter's FigureKey, which may itself be
				// null.
				var modal = this.Manager.GetSupport<CommandSupport>();
				var activeFigureKey = modal.SelectedFigure;
				if(activeFigureKey == null || activeFigureKey.IsNone) {
					key = InsertParameter.FigureKey;
				} else {
					key = activeFigureKey.Value;
				}
				return key;
			}
		}

		/// <summary>
		/// 挿入要素に変化が起きたときに現在アクティブなグリッドエリアキーを取得します。
		/// </summary>
		GridArea InspectEnablingGrid2D(Vector2? point) {
			var modal = this.Manager.GetSupport<CommandSupport>();
			var command = this.Manager.ActiveCommand;
			var model = command.View;

			// Returns null unless the active command's view has the FitGridArea behavior and the
			// CommandSupport snap type includes GridArea.
			if((model.Behavior & ViewBehavior.FitGridArea) == 0) {
				return null;
			}
			if((modal.SnapType2D & SnapType2D.GridArea) == 0) {
				return null;
			}

			var activeGrid = model.EnabledGrid;
			GridArea activeArea = null;

			// With a point, the area containing it is used; without one, the enabled grid's first
			// area is used, or null when the grid has no areas.
			if(point != null) {
				activeArea = activeGrid.GetAreaFromPoint(point.Value);
			} else if(activeGrid.Areas.Count >= 1) {
				activeArea = activeGrid.Areas[0];
			}
			return activeArea;
		}

		/// <summary>
		/// 現在のカレント座標系を取得します。
		/// </summary>
		protected override CoordinateSystem2D? GetActiveCoordinateSystem2D(Vector2? point) {
			//本来状態に依存すべきですが、利用する場所が定かでないので、このままにしときます。
			CoordinateSystem2D? baseCoordinateSystem2D = null;
			var key = this.ActiveFigureKey;
			if(key != null) {
				var figure = this.Model.FigureMap[key.Value];
				// A figure's coordinate system becomes the base only when it is not identity.
				if(figure != null && !figure.CoordinateSystem.IsIdentity) {
					baseCoordinateSystem2D = figure.CoordinateSystem;
				}
			}

			var activeGrid = InspectEnablingGrid2D(point);
			if(activeGrid == null) {
				// Without a grid area, the figure's coordinate system, or null, is returned as it
				// is.
				return baseCoordinateSystem2D;
			}

			var origin = activeGrid.Origin;
			var angle = activeGrid.Angle;
			var rate = 1d;
			// rate is the reciprocal of the length of a unit vector at the grid angle after
			// TransformVector with the base world-to-local matrix; for example, a resulting length
			// of 2 gives a rate of 0.5.
			if(baseCoordinateSystem2D != null) {
				var vector = Vector2.PolarVector(1d, angle);
				vector.TransformVector(baseCoordinateSystem2D.Value.WorldToLocalMatrix);
				rate = 1d / vector.Length;
			}

			// Once a grid area is found, the result comes from the grid alone, with the figure's
			// system only shaping rate. An origin of (0,0), angle 0 and rate 1 yields null instead
			// of an identity system.
			if(origin.X == 0d && origin.Y == 0d && angle == 0d && rate == 1d) {
				return null;
			}
			return new CoordinateSystem2D(origin, angle, rate);
		}

		#endregion

		#region 新規挿入パラメータ

		/// <summary>
		/// 2D系の寸法挿入パラメータを取得します。
		/// </summary>
		public Dimension2DCommandParameter DimensionParameter {
			get {
				// Each insert parameter property forwards to GetParameter with its own parameter
				// type.
				return GetParameter<Dimension2DCommandParameter>();
			}
		}
		/// <summary>
		/// 2D系の点挿入パラメータを取得します。
		/// </summary>
		public Dot2DCommandParameter DotParameter {
			get {
				return GetParameter<Dot2DCommandParameter>();
			}
		}
		/// <summary>
		/// 2D系の汎用要素挿入パラメータを取得します。
		/// </summary>
		public Insert2DCommandParameter InsertParameter {
			get {
				return GetParameter<Insert2DCommandParameter>();
			}
		}
		/// <summary>
		/// 2D系のマーカー挿入パラメータを取得します。
		/// </summary>
		public Marker2DCommandParameter MarkerParameter {
			get {
				return GetParameter<Marker2DCommandParameter>();
			}
		}
		/// <summary>
		/// 2D系のテキスト挿入パラメータを取得します。
		/// </summary>
		public Text2DCommandParameter TextParameter {
			get {
				return GetParameter<Text2DCommandParameter>();
			}
		}
		/// <summary>
		/// 2D系のシンボルパラメータ挿入パラメータを取得します。
		/// </summary>
		public Symbol2DCommandParameter SymbolParameter {
			get {
				return GetParameter<Symbol2DCommandParameter>();
			}
		}
		/// <summary>
		/// 2D系の部品挿入パラメータを取得します。
		/// </summary>
		public Part2DCommandParameter PartParameter {
			get {
				return GetParameter<Part2DCommandParameter>();
			}
		}
		/// <summary>
		/// 2D系の画像挿入パラメータを取得します。
		/// </summary>
		public Image2DCommandParameter ImageParameter {
			get {
				return GetParameter<Image2DCommandParameter>();
			}
		}

		/// <summary>
		/// 指定されたセット名にふさわしい挿入パレットを作成するメソッドを示します。
		/// このインスタンスは<c>null</c>である場合は項目を構築しません。
		/// </summary>
		/// <param name="setName">挿入パレット項目セット名。</param>
		public virtual ICommandUIItem[] CreateInsertUIItems(string setName) {
			// The base implementation returns null, so no palette items are built unless a
			// subclass overrides it.
			return null;
		}

		#endregion
	}
}
