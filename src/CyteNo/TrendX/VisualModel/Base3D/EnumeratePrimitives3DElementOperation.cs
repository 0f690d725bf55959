namespace CyteNo.TrendX.VisualModel.Base3D
{
	using System;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.Math.Geometry3D;

	/// <summary>
	/// 三次元の要素が示す形状を、列挙された形状 (<see cref="EnumeratedPrimitive3D"/>) にして動作に渡す操作
	/// です。動作は形状と、要素の座標からワールドへの行列 (無変換のとき null) を受け取ります。
	/// </summary>
	public class EnumeratePrimitives3DElementOperation : ElementOperation
	{
		// 直方体の 12 の三角形。頂点の番号は Rect3D.Points の並び (ビット 0, 1, 2 が X, Y, Z) です。
		private static readonly uint[] BoxIndices = {
			0, 2, 1, 1, 2, 3,
			4, 5, 6, 5, 7, 6,
			0, 1, 4, 1, 5, 4,
			2, 6, 3, 3, 6, 7,
			0, 4, 2, 2, 4, 6,
			1, 3, 5, 3, 7, 5,
		};

		private readonly View3D view;
		private readonly Action<EnumeratePrimitives3DElementOperation, Matrix4?, EnumeratedPrimitive3D> action;

		/// <summary>ビューと、形状ごとに呼ばれる動作を指定して操作を初期化します。</summary>
		public EnumeratePrimitives3DElementOperation(View3D view, Action<EnumeratePrimitives3DElementOperation, Matrix4?, EnumeratedPrimitive3D> action)
			: base(true, false, false, false)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			this.view = view;
			this.action = action;
		}

		/// <summary>ビューを取得します。</summary>
		public View3D View
		{
			get { return this.view; }
		}

		private bool Act(OperationElementModifier modifier, Matrix4? matrix, EnumeratedPrimitive3D primitive)
		{
			Matrix4? elementToWorld = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
			if (matrix.HasValue)
				elementToWorld = elementToWorld.HasValue ? matrix.Value * elementToWorld.Value : matrix;
			this.action(this, elementToWorld, primitive);
			return !this.Aborts;
		}

		/// <summary>点を渡します。</summary>
		/// <returns>走査を続けるとき true、動作が止めたとき false。</returns>
		public bool Act(OperationElementModifier modifier, Vector3 point)
		{
			return this.Act(modifier, null, new PointEnumeratedPrimitive3D(point));
		}

		/// <summary>線分を渡します。</summary>
		public bool Act(OperationElementModifier modifier, Line3D line)
		{
			return this.Act(modifier, null, new LineEnumeratedPrimitive3D(line));
		}

		/// <summary>線分の集まりを渡します。</summary>
		public bool Act(OperationElementModifier modifier, Line3D[] lines)
		{
			return this.Act(modifier, null, new LinesEnumeratedPrimitive3D(lines));
		}

		/// <summary>
		/// 底面が矩形で、高さが <paramref name="height"/> の直方体 (Z が 0 から高さまで) を渡します。
		/// </summary>
		public bool Act(OperationElementModifier modifier, Matrix4? matrix, Rect2D rect, double height, bool hasEdge, bool hasFrontFace, bool hasBackFace)
		{
			var box = new Rect3D(rect.Origin.X, rect.Origin.Y, 0.0, rect.Size.X, rect.Size.Y, height);
			return this.Act(modifier, matrix, box, hasEdge, hasFrontFace, hasBackFace);
		}

		/// <summary>直方体を、12 の三角形のメッシュにして渡します。</summary>
		public bool Act(OperationElementModifier modifier, Matrix4? matrix, Rect3D rect, bool hasEdge, bool hasFrontFace, bool hasBackFace)
		{
			var mesh = new Mesh3D(rect.Points, null, null, (uint[])BoxIndices.Clone());
			return this.Act(modifier, matrix, mesh, hasEdge, hasFrontFace, hasBackFace);
		}

		/// <summary>メッシュを渡します。</summary>
		public bool Act(OperationElementModifier modifier, Matrix4? matrix, Mesh3D mesh, bool hasEdge, bool hasFrontFace, bool hasBackFace)
		{
			return this.Act(modifier, matrix, new MeshEnumeratedPrimitive3D(mesh, hasEdge, hasFrontFace, hasBackFace));
		}
	}
}
