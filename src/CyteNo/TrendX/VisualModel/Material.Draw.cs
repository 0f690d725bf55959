namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.VisualModel.Elements.Materials;
	using CyteNo.TrendX.Math.Geometry;

	public abstract partial class Material
	{
		/// <summary>
		/// 二次元で模様を描く向きを返します。要素からセクションへの行列が X 軸を回す角度です。
		/// </summary>
		/// <param name="model">要素のモデル。</param>
		/// <param name="modifier">要素の修正。ない場合は null。</param>
		/// <param name="direction">模様に加える向き (ラジアン)。</param>
		public void GetDrawParameters2D(Model model, OperationElementModifier modifier, out double direction)
		{
			double scale, pitchScale;
			this.GetDrawParameters2D(model, modifier, out direction, out scale, out pitchScale);
		}

		/// <summary>
		/// 二次元で模様を描く向きと倍率を返します。
		/// </summary>
		/// <param name="model">要素のモデル。ない場合は null (縮尺 1)。</param>
		/// <param name="modifier">要素の修正。ない場合は null。</param>
		/// <param name="direction">要素からセクションへの行列が X 軸を回す角度。</param>
		/// <param name="scale">要素からセクションへの行列が X 軸を伸ばす倍率。</param>
		/// <param name="pitchScale">
		/// 模様の大きさと間隔に掛ける倍率。ワールドの縮尺に従う模様 (<see cref="IsWorldScale2D"/>) では 1、
		/// 用紙の上の大きさで決める模様では図面の縮尺 (<see cref="FigureMap.RootScale"/>) の逆数。
		/// </param>
		public void GetDrawParameters2D(Model model, OperationElementModifier modifier, out double direction, out double scale, out double pitchScale)
		{
			double scaleX = 1, scaleY = 1;
			direction = 0;
			this.GetParameters2D(OperationElementModifier.GetElementToSectionMatrix2D(modifier), ref direction, ref scaleX, ref scaleY);
			scale = System.Math.Abs(scaleX);
			pitchScale = this.IsWorldScale2D || model == null ? 1.0 : 1.0 / model.FigureMap.RootScale;
		}

		/// <summary>
		/// 三次元でマテリアルを描く条件 (不透明な部分、透ける部分があるか) を返します。既定では不透明です。
		/// </summary>
		public virtual MaterialDrawCondition3D GetDrawCondition3D()
		{
			return new MaterialDrawCondition3D(true, false);
		}

		/// <summary>
		/// 派生クラスで、このマテリアルの型の値を集めるもの (<see cref="GetMaterialElementOperation.Content"/>) を作ります。
		/// 既定では作りません。
		/// </summary>
		protected virtual GetMaterialElementOperationContent CreateGetElementOperationContent(GetMaterialElementOperation operation)
		{
			return null;
		}

		internal GetMaterialElementOperationContent CreateContent(GetMaterialElementOperation operation)
		{
			return this.CreateGetElementOperationContent(operation);
		}
	}
}
