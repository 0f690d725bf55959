using System.Collections.Generic;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// すべてのコマンドに共通する補助機能（ヒットテストの範囲、スナップの設定、選択された要素の情報）を表します。
	/// </summary>
	public class CommandSupport : CommandSupportBase
	{
		readonly List<double> snapAngles = new List<double>();
		readonly SelectionWatcher pensWatcher = new SelectionWatcher(true);
		GetPensElementOperation selectedPens;
		UniformValue<uint> selectedFigure;

		/// <summary>既定の設定で補助機能を初期化します。</summary>
		public CommandSupport()
		{
			this.PointHitTestRangeInDevice = 4.0;
			this.MasterSnapType0 = SnapType.Free | SnapType.Ruler | SnapType.RulerGrid | SnapType.GridBase | SnapType.PointGroup;
			this.MasterSnapType2 = SnapType.Element | SnapType.ElementTerminal | SnapType.ElementCenter | SnapType.ElementDivision
				| SnapType.ElementEdge | SnapType.ElementFace | SnapType.ElementIntersection | SnapType.ElementGroup;
			this.MasterSnapType = this.MasterSnapType0 | this.MasterSnapType2;
			this.SnapType = this.MasterSnapType;
		}

		/// <summary>点によるヒットテストの範囲（デバイスのピクセル）を取得または設定します。</summary>
		public double PointHitTestRangeInDevice { get; set; }

		/// <summary>入力位置を合わせる（スナップする）対象を取得または設定します。</summary>
		public SnapType SnapType { get; set; }

		/// <summary>2D の入力位置を合わせる対象（グリッド領域など）を取得または設定します。</summary>
		public SnapType2D SnapType2D { get; set; }

		/// <summary>スナップの対象の全体の設定（グループのボタンが選ぶ対象の元）を取得または設定します。</summary>
		public SnapType MasterSnapType { get; set; }

		/// <summary>位置のスナップの組の設定を取得または設定します。</summary>
		public SnapType MasterSnapType0 { get; set; }

		/// <summary>要素のスナップの組の設定を取得または設定します。</summary>
		public SnapType MasterSnapType2 { get; set; }

		/// <summary>挿入する要素のレイヤーとペンの設定を取得します。</summary>
		public ElementCommandParameter ElementParameter
		{
			get { return this.GetParameter<ElementCommandParameter>(); }
		}

		/// <summary>挿入する要素の素材の設定を取得します。</summary>
		public MaterialCommandParameter MaterialParameter
		{
			get { return this.GetParameter<MaterialCommandParameter>(); }
		}

		/// <summary>選択された要素のレイヤーを取得します (要素がないか、レイヤーが異なるときの値は null)。</summary>
		public UniformValue<uint?> SelectedLayer
		{
			get
			{
				var result = new UniformValue<uint?>();
				foreach (var element in this.GetSelectedElements())
					result.Add(element.Header.Layer);
				return result;
			}
		}

		/// <summary>選択された要素のレイヤーの用途を取得します (要素がないか、用途が異なるときの値は null)。</summary>
		public UniformValue<LayerPurpose?> SelectedLayerPurpose
		{
			get
			{
				var result = new UniformValue<LayerPurpose?>();
				foreach (var element in this.GetSelectedElements())
				{
					var item = this.Model.LayerMap[element.Header.Layer];
					result.Add(item != null ? item.Purpose : LayerPurpose.Normal);
				}
				return result;
			}
		}

		GetPensElementOperation GetSelectedPens()
		{
			if (this.pensWatcher.IsChanged || this.selectedPens == null)
			{
				this.pensWatcher.IsChanged = false;
				var operation = new GetPensElementOperation(null, null, null, false);
				if (this.Model != null)
					this.Model.OperateSelections(false, operation);
				this.selectedPens = operation;
			}
			return this.selectedPens;
		}

		/// <summary>選択された要素のペンの色を取得します。</summary>
		public UniformValue<uint> SelectedPenColor
		{
			get { return this.GetSelectedPens().Color; }
		}

		/// <summary>選択された要素のペンの線種を取得します。</summary>
		public UniformValue<uint> SelectedPenDashStyle
		{
			get { return this.GetSelectedPens().DashStyle; }
		}

		/// <summary>選択された要素のペンの太さを取得します。</summary>
		public UniformValue<uint> SelectedPenThickness
		{
			get { return this.GetSelectedPens().Thickness; }
		}

		/// <summary>選択された要素の 2D の素材（すべて同じ型の場合の最初の素材の複製）を取得します。そろわない場合は <see langword="null"/>。</summary>
		public Material SelectedMaterial2D
		{
			get
			{
				var operation = new GetMaterial2DElementOperation(false);
				if (this.Model == null)
					return null;
				this.Model.OperateSelections(false, operation);
				return operation.CreateMaterial();
			}
		}

		/// <summary>コマンドマネージャに加えられたとき、選択の変化を見張り始めます。</summary>
		protected override void OnManagerAttached()
		{
			base.OnManagerAttached();
			this.Model.AddSelectionWatcher(this.pensWatcher);
		}

		IEnumerable<Element> GetSelectedElements()
		{
			var model = this.Model;
			if (model == null)
				yield break;

			var iterator = new ElementIterator(model.ElementBlocks.Main);
			iterator.Filter = ElementIteratorFilter.Selected;
			while (iterator.SeekNext())
				yield return iterator.Element;
		}

		/// <summary>
		/// コマンドの UI 項目の組の名前を取得します。コマンドを始めた命令を持つコマンドの組の名前で、ない場合は <see langword="null"/> です。
		/// </summary>
		/// <param name="command">コマンド。</param>
		public string GetActiveSetName(Command command)
		{
			if (command == null || command.Factory == null)
				return null;

			foreach (var pair in this.Manager.CommandSets)
				foreach (var item in pair.Value.Items)
					if (item.Command == command.Factory && Equals(item.CommandParameter, command.FactoryParameter))
						return pair.Key;
			return null;
		}

		/// <summary>派生クラスで、選択のコマンドの UI 項目を作成します。既定では項目を持ちません。</summary>
		/// <param name="setName">UI 項目の組の名前。</param>
		public virtual ICommandUIItem[] CreateSelectUIItems(string setName)
		{
			return null;
		}

		/// <summary>派生クラスで、編集のコマンドの UI 項目を作成します。既定では項目を持ちません。</summary>
		/// <param name="setName">UI 項目の組の名前。</param>
		public virtual ICommandUIItem[] CreateEditUIItems(string setName)
		{
			return null;
		}

		/// <summary>派生クラスで、属性のコマンドの UI 項目を作成します。既定では項目を持ちません。</summary>
		/// <param name="setName">UI 項目の組の名前。</param>
		public virtual ICommandUIItem[] CreatePropertyUIItems(string setName)
		{
			return null;
		}

		/// <summary>派生クラスで、確認のコマンドの UI 項目を作成します。既定では項目を持ちません。</summary>
		/// <param name="setName">UI 項目の組の名前。</param>
		public virtual ICommandUIItem[] CreateReviewUIItems(string setName)
		{
			return null;
		}

		/// <summary>入力の向きを決まった角度に合わせるかどうかを取得または設定します。</summary>
		public bool SnapsToAngle { get; set; }

		/// <summary>入力の向きを <see cref="SnapAngles"/> の角度に制限するかどうかを取得または設定します。偽なら入力ごとに決まる 1 つの角度に合わせます。</summary>
		public bool SystemRestricts { get; set; }

		/// <summary>入力の向きを合わせる角度（ラジアン）を取得します。</summary>
		public IList<double> SnapAngles
		{
			get { return this.snapAngles; }
		}

		/// <summary>選択された要素の図形のキーを取得または設定します。選択された要素の図形がそろわない場合は値を持ちません。</summary>
		public UniformValue<uint> SelectedFigure
		{
			get { return this.selectedFigure ?? (this.selectedFigure = new UniformValue<uint>()); }
			set { this.selectedFigure = value; }
		}
	}
}
