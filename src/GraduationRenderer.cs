/*
 * Draws grid graduation lines with Direct3D 9. Draw loads the effect on first use, then rebuilds
 * the vertex buffer when the state asks for it or when the state's local-to-world matrix differs
 * from the one stored at the last call. A rebuild walks the graduations of the grid's first area,
 * adds each one's lines to a single shared list, and records a segment entry with its color,
 * transform, first line and line count. Draw sets the base world once and then, for each entry,
 * sets its color and world and draws that run as a line list. Dispose releases the buffer, the
 * declaration and the effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Direct3D9;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;
using D3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

/// <summary>
/// 3D グリッドの描画を行うクラスです。
/// </summary>
internal sealed partial class GraduationRenderer : IDisposable
{
	// 頂点 1 つ分のバイト数です。
	private const uint VertexStride = 8u;

	/// <summary>
	/// 現在の World を格納します。
	/// </summary>
	private Matrix4? _world = null;

	// Grid の描画用のエフェクトです。
	private CyteNo.TrendX.Graphics.Direct3D9.Effect _effect;

	// Grid の描画用のエフェクトの Color パラメータです。
	private EffectParameter _colorParameter;

	// Grid の描画用のエフェクトの World パラメータです。
	private EffectParameter _worldParameter;

	// 描画全体に適用する World パラメータです。
	private EffectParameter _baseWorldParameter;

	// Direct3D9 を使ったオブジェクトの描画に使用するエフェクトです。
	private EffectTechnique _technique;

	// 頂点バッファーが生成されているかどうかを示す値です。
	private bool _vertexBufferCreated = false;

	// Grid の頂点バッファーです。
	private VertexBuffer _vertexBuffer;

	// Grid の頂点の頂点宣言です。
	private VertexDeclaration _vertexDeclaration;

	// Grid の描画の命令を格納する配列です。
	private List<GraduationSegment> _drawRequests;

	// 破棄済みかどうかを示す値です。
	private bool _disposed;

	/// <summary>
	/// ファイナライザーです。
	/// </summary>
	~GraduationRenderer()
	{
		// Releases the buffer, declaration and effect if Dispose was never called; Dispose
		// suppresses this call.
		Dispose(false);
	}

	#region メソッド

	/// <summary>
	/// World が null ではない場合に、現在の World と引数の World の値が等しいかどうかを取得します。
	/// </summary>
	/// <param name="world">現在の World と比較する値を指定します。</param>
	/// <returns>現在の World と引数の World の値が等しい場合は true、そうでない場合は false。</returns>
	private bool ArgumentWorldEquals(Matrix4 world)
	{
		// Returns false while no world has been stored, so the first SetWorld always stores a
		// world and reports a change.
		if (_world != null)
		{
			var w = _world.Value;
			// All sixteen elements are compared with exact equality, so a change in any single
			// element counts as a new world and makes Draw rebuild.
			return
				w.M11 == world.M11 && w.M21 == world.M21 && w.M31 == world.M31 && w.M41 == world.M41 &&
				w.M12 == world.M12 && w.M22 == world.M22 && w.M32 == world.M32 && w.M42 == world.M42 &&
				w.M13 == world.M13 && w.M23 == world.M23 && w.M33 == world.M33 && w.M43 == world.M43 &&
				w.M14 == world.M14 && w.M24 == world.M24 && w.M34 == world.M34 && w.M44 == world.M44;
		}
		return false;
	}

	/// <summary>
	/// 引数の World を現在の World として格納します。
	/// </summary>
	/// <param name="worldPair">現在の World として格納する値を持つ行列の組を指定します。</param>
	/// <returns>現在の World と同じ値の場合 false、そうでない場合は true。</returns>
	private bool SetWorld(MatrixPair4 worldPair)
	{
		// Only the LocalToWorld half of the pair is compared and stored; WorldToLocal is not
		// looked at here.
		Matrix4 world = worldPair.LocalToWorld;
		if (ArgumentWorldEquals(world))
		{
			return false;
		}
		_world = world;
		return true;
	}

	/// <summary>
	/// エフェクトを生成します。
	/// </summary>
	/// <param name="context">エフェクトの生成に使う描画コンテキストを指定します。</param>
	private void CreateEffect(Direct3DRenderContext context)
	{
		// エフェクト作成
		if (_effect == null)
		{
			// This runs only while _effect is null, so the effect, its parameters and its
			// technique are looked up once and reused until ReleaseEffect clears them.
			Device device = context.ActiveDevice;
			Type type = GetType();
			string name = "通常_z100";
			_effect = EffectUtility.CreateEffect(device, type, name, FxFlags.NotCloneable | FxFlags.LargeAddressAware);

			EffectParameterCollection parameters = _effect.Parameters;
			EffectTechniqueCollection techniques = _effect.Techniques;

			// Draw uses these handles without further checks, so they must be set before Draw
			// reaches them.
			_colorParameter = parameters[名称.色];
			_worldParameter = parameters[名称.適用ワールド分類];
			_baseWorldParameter = parameters[名称.ワールド];
			_technique = techniques[名称.通常];
		}
	}

	/// <summary>
	/// エフェクトを破棄します。
	/// </summary>
	private void ReleaseEffect()
	{
		if (_effect != null)
		{
			_effect.Dispose();
			_effect = null;
		}
		// The handles were taken from the disposed effect, so they are cleared here and the next
		// CreateEffect fetches them again.
		_colorParameter = null;
		_worldParameter = null;
		_baseWorldParameter = null;
		_technique = null;
	}

	/// <summary>
	/// 引数に指定したグラフィック エリアの Viewport を使用して、キャンバスの World 座標の Grid グラフの World 座標への射影行列を取得します。
	/// </summary>
	/// <param name="state">射影行列を取得するためのグラフィック エリアの Viewport に関するデータを持つオブジェクトを指定します。</param>
	/// <param name="area">グラフィック エリアを指定します。</param>
	/// <param name="graduation">目盛り線を取得するための GridGraduation オブジェクトを指定します。</param>
	/// <returns>キャンバスの World 座標の Grid グラフの World 座標への射影行列。</returns>
	private Matrix4 GetGridGraphViewportMatrix(GridLayoutState state, GridArea area, GridGraduation graduation)
	{
		// Builds the graph-to-world matrix: shift by the graduation offset, rotate by the area
		// angle, move to the area origin, then apply the state's local-to-world matrix.
		var matrix = Matrix2D.Translation(graduation.Offset) * Matrix2D.Rotation(area.Angle) * Matrix2D.Translation(area.Origin);
		return (Matrix4)matrix * state.Transform.LocalToWorld;
	}

	/// <summary>
	/// 引数に指定したグラフィック エリアの Viewport を使用して、Grid グラフの World 座標からキャンバスの World 座標への逆射影行列を取得します。
	/// </summary>
	/// <param name="state">逆射影行列を取得するためのグラフィック エリアの Viewport に関するデータを持つオブジェクトを指定します。</param>
	/// <param name="area">グラフィック エリアを指定します。</param>
	/// <param name="graduation">目盛り線を取得するための GridGraduation オブジェクトを指定します。</param>
	/// <returns>Grid グラフの World 座標からキャンバスの World 座標への逆射影行列。</returns>
	private Matrix4 GetInverseGridGraphViewportMatrix(GridLayoutState state, GridArea area, GridGraduation graduation)
	{
		// Applies the negated steps in reverse order after WorldToLocal, so it undoes
		// GetGridGraphViewportMatrix and maps world bounds into the graduation's own plane.
		var matrix = Matrix2D.Translation(-area.Origin) * Matrix2D.Rotation(-area.Angle) * Matrix2D.Translation(-graduation.Offset);
		return state.Transform.WorldToLocal * (Matrix4)matrix;
	}

	/// <summary>
	/// 引数に指定したバウンディング ボックスの座標値を、キャンバスの World 座標系にあるものとして、目盛り線に使う頂点が多くなりすぎないようにするための各値を取得します。
	/// </summary>
	/// <param name="state">射影行列を取得するためのグラフィック エリアの Viewport に関するデータを持つオブジェクトを指定します。</param>
	/// <param name="area">グラフィック エリアを指定します。</param>
	/// <param name="graduation">目盛り線を取得するための GridGraduation オブジェクトを指定します。</param>
	/// <param name="graduationFrequency">目盛り線の間隔を指定します。</param>
	/// <param name="isContinuous">目盛りが無限に続くかどうかを示す値を指定します。</param>
	/// <param name="viewport">バウンディング ボックスを指定します。</param>
	/// <param name="horizontalLine">基準となる水平線を格納する引数を指定します。</param>
	/// <param name="verticalLine">基準となる垂直線を格納する引数を指定します。</param>
	/// <param name="loopCount">目盛り線の間引き数を格納する引数を指定します。</param>
	/// <param name="firstHorizontalLineIndex">一番最初の水平線数が格納される引数を指定します。</param>
	/// <param name="lastHorizontalLineIndex">一番最後の水平線数が格納される引数を指定します。</param>
	/// <param name="firstVerticalLineIndex">一番最初の垂直線数が格納される引数を指定します。</param>
	/// <param name="lastVerticalLineIndex">一番最後の垂直線数が格納される引数を指定します。</param>
	private void CalculateRectEdges(GridLayoutState state, GridArea area, GridGraduation graduation, Vector2 graduationFrequency, bool isContinuous, Rect3D viewport, out Line2D horizontalLine, out Line2D verticalLine, out int loopCount, out int firstHorizontalLineIndex, out int lastHorizontalLineIndex, out int firstVerticalLineIndex, out int lastVerticalLineIndex)
	{
		// Stays 1 in the continuous case, where at most one line is made in each direction.
		loopCount = 1;	//目盛り線の間引き数。

		Matrix4 viewportMatrix = GetInverseGridGraphViewportMatrix(state, area, graduation);

		// These bounds are in the graduation's plane, where line index k lies at k times the
		// interval; Left and Right give the u range, Front and Back the v range.
		Rect3D rect = viewport.GetTransformedBounds(viewportMatrix);

		double u1 = rect.Left;
		double u2 = rect.Right;
		double v1 = rect.Front;
		double v2 = rect.Back;

		//-infinity ~ +infinity を含む場合
		if (isContinuous)
		{
			// For infinite graduations only the axis line at index 0 is drawn, and only when the
			// bounds span 0; otherwise int.MinValue marks that direction as empty for CreateLines.
			firstHorizontalLineIndex = lastHorizontalLineIndex = (v1 <= 0.0 && v2 >= 0.0) ? 0 : int.MinValue;
			firstVerticalLineIndex = lastVerticalLineIndex = (u1 <= 0.0 && u2 >= 0.0) ? 0 : int.MinValue;
		}
		else
		{
			// Ceiling and Floor keep only the indices whose lines fall inside the bounds; for v
			// from -2.5 to 7.5 with interval 1 this gives indices -2 to 7.
			firstHorizontalLineIndex = (int)System.Math.Ceiling(v1 / graduationFrequency.Y);
			lastHorizontalLineIndex = (int)System.Math.Floor(v2 / graduationFrequency.Y);
			firstVerticalLineIndex = (int)System.Math.Ceiling(u1 / graduationFrequency.X);
			lastVerticalLineIndex = (int)System.Math.Floor(u2 / graduationFrequency.X);

			int intervalV = lastHorizontalLineIndex - firstHorizontalLineIndex + 1;
			int intervalU = lastVerticalLineIndex - firstVerticalLineIndex + 1;
			int intervalMax = System.Math.Max(intervalV, intervalU);
			// Divides the larger line count by 100, rounding up, to get the thinning step. For
			// example, 501 lines give (501 + 99) / 100 = 6, so every sixth line is kept and each
			// direction stays near 100 lines.
			loopCount = (intervalMax + 100 - 1) / 100;

			// This is below 1 only when the larger count is 0 or less, since a count of 0 gives 99
			// / 100 = 0.
			if (loopCount < 1)
			{
				loopCount = 1;
			}
			else
			{
				// Dividing turns the indices into steps of loopCount intervals, and integer
				// division truncates toward zero: -250 to 250 with step 6 becomes -41 to 41.
				// CreateLines later multiplies back by interval times loopCount.
				firstHorizontalLineIndex = firstHorizontalLineIndex / loopCount;
				lastHorizontalLineIndex = lastHorizontalLineIndex / loopCount;
				firstVerticalLineIndex = firstVerticalLineIndex / loopCount;
				lastVerticalLineIndex = lastVerticalLineIndex / loopCount;
			}
		}

		// u2 and v2 become the width and depth of the bounds, so each base line spans the whole
		// bounds at 0. CreateLines moves copies of it by changing Origin.
		u2 = u2 - u1;
		v2 = v2 - v1;
		horizontalLine = new Line2D(u1, 0.0, u2, 0.0);
		verticalLine = new Line2D(0.0, v1, 0.0, v2);
	}

	/// <summary>
	/// 目盛り線から頂点を生成します。
	/// </summary>
	/// <param name="state">射影行列を取得するためのグラフィック エリアの Viewport に関するデータを持つオブジェクトを指定します。</param>
	/// <param name="area">グラフィック エリアを指定します。</param>
	/// <param name="graduation">目盛り線を取得するための GridGraduation オブジェクトを指定します。</param>
	/// <param name="viewport">目盛り線を生成する範囲を指定します。</param>
	/// <param name="lines">生成された目盛り線を格納するコレクションを指定します。</param>
	private void CreateLines(GridLayoutState state, GridArea area, GridGraduation graduation, Rect3D viewport, List<Line2D> lines)
	{
		// グリッド目盛りが表示されていなければ生成しない。
		switch (graduation.Type)
		{
			// Skipped graduations add no segment entry and no lines.
			case GridGraduationType.None:
			case GridGraduationType.Hidden:
				return;
		}

		Vector2 interval = graduation.Interval;
		// Absolute values keep the spacing positive, so the Ceiling and Floor index range in
		// CalculateRectEdges runs upward.
		interval.X = System.Math.Abs(interval.X);
		interval.Y = System.Math.Abs(interval.Y);

		bool isContinuous = graduation.IsInfinity;

		Line2D horizontalLine;
		Line2D verticalLine;
		int loopCount;
		int firstHorizontalLineIndex;
		int lastHorizontalLineIndex;
		int firstVerticalLineIndex;
		int lastVerticalLineIndex;
		CalculateRectEdges(state, area, graduation, interval, isContinuous, viewport, out horizontalLine, out verticalLine, out loopCount, out firstHorizontalLineIndex, out lastHorizontalLineIndex, out firstVerticalLineIndex, out lastVerticalLineIndex);

		Matrix4 worldMatrix = GetGridGraphViewportMatrix(state, area, graduation);

		// The entry is added before its lines exist; it is a class, so the LineCount updates below
		// reach the instance already in _drawRequests. StartLine is the current list size, so each
		// graduation's lines form one contiguous run in the shared list.
		var request = new GraduationSegment();
		request.Color = graduation.Color;
		request.Transform = worldMatrix;
		request.StartLine = lines.Count;
		request.LineCount = 0;
		_drawRequests.Add(request);

		// 水平線の生成。-infinity ~ +infinity の場合は基準線をそのまま使う。
		if (firstHorizontalLineIndex != int.MinValue)
		{
			// The count is last - first + 1, matching the loop; in the continuous case both
			// indices are 0, so this adds one line.
			request.LineCount += lastHorizontalLineIndex - firstHorizontalLineIndex + 1;
			for (int i = firstHorizontalLineIndex; i <= lastHorizontalLineIndex; i++)
			{
				var line = horizontalLine;
				if (!isContinuous)
				{
					// Line i is placed at i times interval times loopCount along v; in the
					// continuous case the base line at 0 is used as is.
					line.Origin.Y = line.Origin.Y + (interval.Y * loopCount * i);
				}
				lines.Add(line);
			}
		}

		// 垂直線の生成。
		if (firstVerticalLineIndex != int.MinValue)
		{
			// Uses the same scheme along u, with interval.X.
			request.LineCount += lastVerticalLineIndex - firstVerticalLineIndex + 1;
			for (int i = firstVerticalLineIndex; i <= lastVerticalLineIndex; i++)
			{
				var line = verticalLine;
				if (!isContinuous)
				{
					line.Origin.X = line.Origin.X + (interval.X * loopCount * i);
				}
				lines.Add(line);
			}
		}
	}

	/// <summary>
	/// 描画の準備を行います。
	/// </summary>
	/// <param name="context">描画の準備を行う描画コンテキストを指定します。</param>
	/// <param name="state">描画対象を指定します。</param>
	private void PreDraw(Direct3DRenderContext context, GridLayoutState state)
	{
		#region 頂点バッファー
		// After a successful build the buffer is kept. Draw calls ReleaseVertexBuffer before every
		// rebuild, so this return only skips repeated builds.
		if (_vertexBufferCreated)
		{
			return;
		}

		var device = context.ActiveDevice;
		if (_drawRequests != null)
		{
			// Entries from the previous build are discarded so that the StartLine values match the
			// new lines list.
			_drawRequests.Clear();
		}
		else
		{
			_drawRequests = new List<GraduationSegment>();
		}

		List<Line2D> lines = new List<Line2D>();
		var viewport = state.Bounds;
		// Only the first area of the grid is used.
		var area = state.Grid.Areas[0];
		foreach (var graduation in area.Graduations)
		{
			CreateLines(state, area, graduation, viewport, lines);
		}
		// Each line becomes two consecutive vertices, so line n occupies vertices 2n and 2n+1.
		// Draw relies on this when it multiplies StartLine by 2.
		IEnumerable<Vector2> points = lines.SelectMany(line => new Vector2[] { line.Start, line.End });
		var v2array = points.Select(point => GeometryConverter.ToDirect3D(point)).ToArray();

		// With no lines, no buffer or declaration is created, and Draw then skips drawing
		// entirely.
		if (v2array.Length > 0)
		{
			// 新しい VertexBuffer・新しい VertexDeclaration
			VertexElement[] vertexElements = new[]
			{
				new VertexElement(0, 0, DeclarationType.Float2, DeclarationUsage.Position, 0),
			};
			// A failure while creating the buffer or the declaration is caught, and any partly
			// created resource is released, so nothing is drawn until the next rebuild.
			try
			{
				_vertexBuffer = VertexBuffer.Create<D3DVector2>(device, v2array, Usage.WriteOnly, Pool.Default);
				_vertexDeclaration = new VertexDeclaration(device, vertexElements);
				_vertexBufferCreated = true;
			}
			catch
			{
				ReleaseVertexBuffer();
			}
		}
		#endregion
	}

	/// <summary>
	/// 頂点バッファーを破棄します。
	/// </summary>
	private void ReleaseVertexBuffer()
	{
		// Clearing the flag lets the next PreDraw build again; each object is disposed and nulled,
		// so a repeated call does nothing further.
		_vertexBufferCreated = false;
		if (_vertexDeclaration != null)
		{
			_vertexDeclaration.Dispose();
			_vertexDeclaration = null;
		}
		if (_vertexBuffer != null)
		{
			_vertexBuffer.Dispose();
			_vertexBuffer = null;
		}
	}

	/// <summary>
	/// 指定した描画コンテキストに、指定したグリッドを描画します。
	/// </summary>
	/// <param name="context">描画に使用する描画コンテキストを指定します。</param>
	/// <param name="state">描画するグリッドの状態を指定します。</param>
	/// <param name="worldMatrix">読み込みたいワールド行列を４次元で指定します。</param>
	public void Draw(Direct3DRenderContext context, GridLayoutState state, Matrix4 worldMatrix)
	{
		var device = context.ActiveDevice;
		CreateEffect(context);

		// A NeedsRebuild already set by the caller is kept; otherwise SetWorld requests a rebuild
		// when LocalToWorld differs from the stored world, which includes the first call.
		if (!state.NeedsRebuild)
		{
			state.NeedsRebuild = SetWorld(state.Transform);
		}

		if (state.NeedsRebuild)
		{
			ReleaseVertexBuffer();
			PreDraw(context, state);
		}

		// _vertexDeclaration is non-null only after a successful build with at least one vertex.
		if (_vertexDeclaration != null)
		{
			device.SetStreamSource(0, _vertexBuffer, VertexStride);
			device.SetVertexDeclaration(_vertexDeclaration);
			//描画
			var world = GeometryConverter.ToDirect3D(worldMatrix);
			// The caller's worldMatrix is set once as the base world for all entries; each entry
			// then sets its own graduation transform and color.
			_baseWorldParameter.SetValue(world);

			var technique = _technique;
			_effect.Technique = technique;
			_effect.Begin();
			foreach (var drawRequest in _drawRequests)
			{
				var color = ColorConverter.ToDirect3D(drawRequest.Color);
				var drawWorld = GeometryConverter.ToDirect3D(drawRequest.Transform);
				_colorParameter.SetValue(color);
				_worldParameter.SetValue(drawWorld);
				// CommitChanges sends the per-entry values before the passes run, so each run
				// draws with its own color and transform.
				_effect.CommitChanges();

				foreach (var pass in technique.Passes)
				{
					pass.Begin();
					// Lines use two vertices each, so StartLine 3 begins at vertex 6, and
					// LineCount lines are drawn as LineCount line-list primitives.
					var startVertex = (uint)drawRequest.StartLine * 2;
					var primitiveCount = (uint)drawRequest.LineCount;
					device.DrawPrimitives(CyteNo.TrendX.Graphics.Direct3D9.PrimitiveType.LineList, startVertex, primitiveCount);
					pass.End();
				}
			}
			_effect.End();
		}
	}

	/// <summary>
	/// 使用しているリソースを破棄します。
	/// </summary>
	/// <param name="disposing">Dispose メソッドから呼ばれたかどうかを指定します。</param>
	private void Dispose(bool disposing)
	{
		// The Dispose path and the finalizer path release the same resources.
		ReleaseVertexBuffer();
		ReleaseEffect();
	}

	/// <summary>
	/// 使用しているリソースを破棄します。
	/// </summary>
	public void Dispose()
	{
		// Repeated Dispose calls return here; SuppressFinalize then keeps the finalizer from
		// releasing the resources again.
		if (_disposed)
		{
			return;
		}
		_disposed = true;
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	#endregion
}
