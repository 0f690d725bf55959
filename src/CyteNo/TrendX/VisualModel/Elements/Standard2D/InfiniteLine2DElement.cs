using System.Windows.Markup;
using System.ComponentModel;
using System.Xml;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using XamlGeneratedNamespace;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>2次元無限直線要素を示します。</summary>
    public class InfiniteLine2DElement : Element
    {
        /// <summary>始点のトラッカーを識別するタグです。</summary>
        private const uint StartTrackerTag = 0u;

        /// <summary>終点のトラッカーを識別するタグです。</summary>
        private const uint EndTrackerTag = 1u;

        /// <summary>中点のトラッカーを識別するタグです。</summary>
        private const uint CenterTrackerTag = 2u;

        /// <summary>線の太さをピクセル単位で示します。</summary>
        public uint PenThickness;

        /// <summary>描画するときに使用するペンのダッシュスタイルを示します。</summary>
        public uint PenDashStyle;

        /// <summary>線の色を示します。</summary>
        public uint PenColor;

        /// <summary>仮想配置座標系での要素の輪郭を示します。</summary>
        public InfiniteLine2D InfiniteLine;

        #region Draw
        /// <summary>要素の操作結果から必要な描画フラグメントを生成し、
        ///   描画コンテキストに加えます。</summary>
        /// <param name="context">描画フラグメントの描画先である描画コンテキストを
        ///   指定します。</param>
        /// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
        ///   型 OperationElementModifier クラスで指定します。
        ///   要素の現在の位置と属性を組み込んだ操作であれば
        ///   OperationElementModifier.Current、
        ///   要素の初期の座標系や初期の属性のみを使用した操作であれば
        ///   OperationElementModifier.Origin を指定してください。</param>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
			// The base drawing runs before the device-specific overload. A context that matches
			// none of the four tested types receives nothing from this element beyond the base
			// call.
			base.Draw(context, modifier);
			if (context is ElementDrawContextDirect3D112D)
				Draw((ElementDrawContextDirect3D112D)context, modifier);
			else if (context is ElementDrawContextDirect2D1)
				Draw((ElementDrawContextDirect2D1)context, modifier);
			else if (context is ElementDrawContextWpf2D)
				Draw((ElementDrawContextWpf2D)context, modifier);
			else if (context is ElementDrawContextGdi2D)
				Draw((ElementDrawContextGdi2D)context, modifier);
        }

		/// <summary>
		/// All four device overloads follow the same steps. Each creates a pen, then gets the
		/// clipped segment from GetLine, and adds a line fragment only when both exist; the second
		/// fragment argument is always null here.
		/// </summary>
		private void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier)
		{
			// The pen is built from the element's States together with its three pen fields. A
			// null result leaves nothing to stroke, so the method returns before computing any
			// geometry.
			var penFragment = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (penFragment == null)
				return;
			// GetLine returns null when the transformed line does not cross the clip rectangle,
			// and then no fragment is added.
			var line = this.GetLine(context, modifier);
			if (line == null)
				return;
			context.AddFragment(new LineElementDrawFragmentWpf2D(
				penFragment, null, line.Value));
		}

		/// <summary>
		/// This is the GDI variant of the WPF steps above; only the context and fragment types
		/// differ.
		/// </summary>
		private void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier)
		{
			var penFragment = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (penFragment == null)
				return;
			var line = this.GetLine(context, modifier);
			if (line == null)
				return;
			context.AddFragment(new LineElementDrawFragmentGdi2D(
				penFragment, null, line.Value));
		}

		/// <summary>
		/// This is the Direct2D variant of the same pen, clip and add sequence.
		/// </summary>
		private void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
			var penFragment = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (penFragment == null)
				return;
			var line = this.GetLine(context, modifier);
			if (line == null)
				return;
			context.AddFragment(new LineElementDrawFragmentDirect2D1(
				penFragment, null, line.Value));
        }

		/// <summary>
		/// This is the Direct3D-backed 2D variant of the same pen, clip and add sequence.
		/// </summary>
		private void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
		{
			var penFragment = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (penFragment == null)
				return;
			var line = this.GetLine(context, modifier);
			if (line == null)
				return;
			context.AddFragment(new LineElementDrawFragmentDirect3D112D(
				penFragment, null, line.Value));
		}

        #endregion

        #region Accept

        #region GetInformationElementOperation
        /// <summary>情報を要求する操作が要素に渡された時に呼び出されます。</summary>
        /// <param name="operation">要素のハンドラを呼び出す操作を型
        ///   GetInformationElementOperation クラスで指定します。</param>
        /// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
        ///   型 OperationElementModifier クラスで指定します。
        ///   要素の現在の位置と属性を組み込んだ操作であれば
        ///   OperationElementModifier.Current、
        ///   要素の初期の座標系や初期の属性のみを使用した操作であれば
        ///   OperationElementModifier.Origin を指定してください。</param>
        /// <returns>てこのハンドラを発生した場合は、
        ///   真を返します。</returns>
		protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
		{
			var start = InfiniteLine.Start;
			var end = InfiniteLine.End;
			var angle = InfiniteLine.Vector.Angle;

			//要素の情報を加える
			var lengthNotation = operation.GetNotation(NotationPurpose.Length);
			// Lengths and angles are formatted by separate notations, which the operation looks up
			// by purpose.
			var angleNotation = operation.GetNotation(NotationPurpose.Angle);

			var start_X = lengthNotation.ToString(start.X);
			var start_Y = lengthNotation.ToString(start.Y);
			var end_X = lengthNotation.ToString(end.X);
			var end_Y = lengthNotation.ToString(end.Y);
			var angle_S = angleNotation.ToString(angle);

			var underInfinity = null as string;
			if (InfiniteLine.StartIsInfinite)
				underInfinity += GeneratedInternalTypeHelper.DecodeString("", 18);
			if (InfiniteLine.EndIsInfinite)
			{
				// The extra piece is inserted only when the start piece was already appended. With
				// both ends infinite the result has three pieces; with only the end infinite it
				// has one.
				if (underInfinity != null)
					underInfinity += GeneratedInternalTypeHelper.DecodeString("", 18);
				underInfinity += GeneratedInternalTypeHelper.DecodeString("", 18);
			}

			// Entries are added in a fixed order: a leading entry, then layer, figure, pen
			// thickness, dash style and color, then the coordinates, the angle and the infinity
			// text.
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 18), GeneratedInternalTypeHelper.DecodeString("", 18));
			operation.AddLayerInformation(this.Header.Layer);
			operation.AddFigureInformation(modifier);
			operation.AddPenThicknessInformation(this.PenThickness);
			operation.AddPenDashStyleInformation(this.PenDashStyle);
			operation.AddPenColorInformation(this.PenColor);
			
            // The four coordinate strings use the length notation and the angle string uses the
            // angle notation, all prepared above.
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 18), start_X);
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 18), start_Y);
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 18), end_X);
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 18), end_Y);
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 18), angle_S);

			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 18), underInfinity);
			// This handler always reports success, even when the infinity text is null.
			return true;
		}
		#endregion

		#region GetBoundsElementOperation
		/// <summary>領域を要求する操作が要素に渡された時に呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   GetBoundsElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			// When the operation supplies a matrix for the modifier, the line is transformed into
			// that coordinate system before clipping. When it supplies none, the stored
			// coordinates are used as they are.
			var infiniteLine = InfiniteLine;
			var actualMatrix = operation.GetMatrix2D(modifier);
			if (actualMatrix != null)
				infiniteLine.Transform(actualMatrix.Value);//直線を指定された座標系で変換する
			// The element contributes to every bounds purpose except Symbols. For example, a
			// request whose RequiredPurpose is Symbols alone shares no bit with this mask, so the
			// handler returns false without setting bounds.
			var purpose = ElementBoundsPurpose.All & ~ElementBoundsPurpose.Symbols;
			if ((operation.RequiredPurpose & purpose) == 0)
				return false;
			// An unbounded line has no finite extent, so it is clipped to the model's effective
			// area first. If no part of it lies inside that area, the element reports no bounds.
			var rect = (Rect2D)operation.Model.EffectiveArea;
			if (!infiniteLine.ClipWith(rect))//直線を図面の有効範囲に制限する
				return false;
			// The reported bounds belong to the clipped segment, so they grow or shrink with the
			// model's effective area rather than with the line's stored origin and vector.
			var bounds = infiniteLine.Bounds;
			operation.SetBounds(bounds.Value, purpose, true, false);
			return true;
		}
		#endregion

		#region SetPenElementOperation
		/// <summary>要素の見た目を決める筆致を変更する操作を
		///   要素が受け付けた時に呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///    SetPenElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
		{
			// The fields are passed by reference so that the operation can overwrite any of the
			// three pen values directly on this element.
			operation.Apply(ref this.PenThickness, ref this.PenDashStyle, ref this.PenColor);
			return true;
		}
		#endregion

		#region GetPensElementOperation
		/// <summary>要素の見た目を決める筆致を取り出す操作を
		///   要素が受け付けた時に呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   GetPensElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
		{
			// The current pen triple is handed over unchanged, and the handler always returns
			// true.
			operation.Add(this.PenThickness, this.PenDashStyle, this.PenColor);
			return true;
		}
		#endregion

		#region EnumeratePrimitives2DElementOperation
		/// <summary>形態情報を取得する操作が要素に渡された時に呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   EnumeratePrimitives2DElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
		{
			// The result is whatever Act returns for the stored line and the given modifier.
			return operation.Act(modifier, InfiniteLine);
		}
		#endregion

		#region HitTestElementOperation
		/// <summary>要素にヒットテストする操作が渡された時にこの関数が実行されます。</summary>
		/// <param name="operation">要素にヒットテストを行う操作を型
		///   HitTestElementOperation クラスで指定します。</param>
		/// <returns>ヒットテストを行った要素である場合に真を返します。</returns>
		protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			// Hit testing is delegated to the shared 2D implementer, which receives this element.
			return HitTest2DElementImplementer.Operate(operation, modifier, this);
		}
		#endregion

		#region ChangeCoordinateSystem2DElementOperation
		/// <summary>座標変換を求める操作を要素が受け付けた時に
		///   呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   ChangeCoordinateSystem2DElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
		{
			// When no matrix is known for the modifier, the handler returns false and leaves the
			// line untouched. Otherwise it transforms the stored line in place.
			var actualMatrix = operation.GetActualMatrix(modifier);
			if (actualMatrix == null)//要素へ加えられる任意の射影変換が不明の時は偽を返します
				return false;
			var matrix = actualMatrix.Value;
			this.InfiniteLine.Transform(matrix);
			return true;
		}
		#endregion

		#region TranslateElementOperation
		/// <summary>加えられた平行移動ベクトルだけ要素を移動する操作を
		///   要素が受け付けた時に呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   TranslateElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			// Only Origin moves, so the line's direction and Vector length are kept. For example,
			// origin (1,2) moved by (3,0) becomes (4,2), with Vector unchanged.
			var vector = operation.GetTranslationVector2D(modifier);
			this.InfiniteLine.Origin += vector;
			return true;
		}
		#endregion

		#region ScaleElementOperation
		/// <summary>加えられた拡大比率と伸展座標系で要素を縮尺する操作を
		///   要素が受け付けた時に呼び出されます。</summary>
		/// <param name="operation">呼び出す操作を型
		///   ScaleElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			// The scaling matrix for the modifier is applied through the same Transform used for
			// the other coordinate changes.
			var matrix = operation.GetScalingMatrix2D(modifier);
			this.InfiniteLine.Transform(matrix);
			return true;
		}
		#endregion

		#region Transform2DElementOperation
		/// <summary>要素を加えられた行列で座標変換する操作を
		///   要素が受け付けた時に呼び出されます。</summary>
		/// <param name="operation">状態を変換する操作を型
		///   Transform2DElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
		{
			// The operation's matrix for the modifier is applied directly to the stored line.
			var matrix = operation.GetActualMatrix(modifier);
			this.InfiniteLine.Transform(matrix);
			return true;
		}
		#endregion

		#region GetGeometriesElementOperation
		/// <summary>GetGeometriesElementOperation操作が渡された時に、
		///   要素の図形的条件を戻して呼ぶ為にハンドラが要求し、
		///   要素が呼ばれた時にこの関数が実行されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   GetGeometriesElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>ハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			// The stored line itself is exposed as the element's only geometry.
			operation.Geometries.Add(this.InfiniteLine);
			return true;
		}
		#endregion

		#region SetGeometriesElementOperation
		/// <summary>要素の属性を上書きするためにハンドラが要求し、
		///   要素が呼ばれた時にこの関数が実行されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   SetGeometriesElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>要素の属性を上書きした時は、
		///   真を返します。</returns>
		protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			// The first geometry is removed from the list whether or not it is accepted, so each
			// element consumes exactly one entry. A geometry of another type returns false and
			// keeps the current line.
			var geometry = operation.Geometries[0];
			operation.Geometries.RemoveAt(0);
			
			if (geometry is InfiniteLine2D)
			{
				this.InfiniteLine = (InfiniteLine2D)geometry;
				return true;
			}
			return false;
		}
		#endregion

		#region GetTrackersElementOperation
		/// <summary>Trackerを要求する操作が要素に渡された時に呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   GetTrackersElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			// Start and end get Vector-type trackers, and the midpoint of the finite segment gets
			// a Point tracker. All of them are mapped from element to section coordinates, and
			// their tags are read back in TrackElementOperation.
			var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

			//シンボルをトラッキング可能にする
			operation.AddTracker(matrix,
				TrackerType.Vector, InfiniteLine.Start, StartTrackerTag, true);
			operation.AddTracker(matrix,
				TrackerType.Vector, InfiniteLine.End, EndTrackerTag, true);
			operation.AddTracker(matrix,
			   TrackerType.Point, InfiniteLine.GetLine().Center, CenterTrackerTag);
			return true;
		}
		#endregion

		#region TrackElementOperation
		/// <summary>要素の配置や形状上のTrackerを
		///   変形する操作が要素に渡された時に呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   TrackElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
		{
			// The drag vector arrives in section coordinates and is mapped back into element
			// coordinates when an inverse matrix exists. Without one, it is used as it is.
			var vector = (Vector2)operation.Vector;
			var matrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
			if (matrix != null)
				vector.TransformVector(matrix.Value);

			// Vector trackers edit one end of the line. The Point tracker moves the whole line.
			// Any other tracker type is rejected.
			switch (operation.Tracker.Type)
			{
				case TrackerType.Vector:
					var movement = vector;
					// When restricted, the drag is projected onto the unit direction of the line.
					// For example, with Vector (4,0) the direction is (1,0); a drag of (3,5) has a
					// dot product of 3, so the movement becomes (3,0) and the line keeps its
					// direction.
					if (operation.Restricts)
					{
						//移動を直線の方向に制限する
						var direction = InfiniteLine.Vector;
						direction.Normalize();
						movement = direction * Vector2.DotProduct(movement, direction);
					}
					switch (operation.Tracker.Tag)
					{
						// Moving Origin by the movement and reducing Vector by the same amount
						// leaves Origin + Vector unchanged. For example, origin (0,0), vector
						// (10,0) and movement (2,0) give origin (2,0) and vector (8,0), and the
						// sum is still (10,0).
						case StartTrackerTag:
							InfiniteLine.Origin += movement;
							InfiniteLine.Vector -= movement;
							return true;
						// Only Vector changes, so Origin stays fixed. For example, vector (10,0)
						// with movement (0,3) becomes (10,3), which changes both the length and
						// the angle.
						case EndTrackerTag:
							InfiniteLine.Vector += movement;
							return true;
					}
					// A Vector tracker whose tag is neither start nor end is not handled.
					return false;
				case TrackerType.Point:
					// The center tracker moves the whole line by the unprojected drag. Restricts
					// is not consulted on this path.
					InfiniteLine.Origin += vector;
					return true;
				default:
					return false;
			}
		}
		#endregion

		#region GetEditDimensionsElementOperation
		/// <summary>寸法を要求する操作が要素に渡された時に呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   GetEditDimensionsElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>要素が呼ばれた時は、
		///   真を返します。</returns>
		protected bool OperateCore(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
		{
			// Two dimensions are offered. Length is the length of Vector, measured along the
			// finite segment. Angle is the angle of Vector, placed at End along Vector. Both are
			// mapped to section coordinates by the same matrix.
			var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			operation.AddLineDimension(DimensionPurpose.Length, null, InfiniteLine.Vector.Length,
				false, false, 0, matrix, 
				InfiniteLine.GetLine());
			operation.AddPointDimension(DimensionPurpose.Angle, null, InfiniteLine.Vector.Angle,
				true, true, 0, matrix,
				InfiniteLine.End, InfiniteLine.Vector);
			return true;
		}

		#endregion 寸法
		#region EditDimensionElementOperation
		/// <summary>要素を寸法の測定値に従って変更する操作が渡された時に
		///   この関数が実行されます。</summary>
		/// <param name="operation">要素の寸法を変更する操作を型
		///   EditDimensionElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>要素の寸法を変更した時に、
		///   真を返します。</returns>
		protected bool OperateCore(EditDimensionElementOperation operation, OperationElementModifier modifier)
		{
			// The handler starts from the current length and angle and replaces one of them with
			// the edited value. Any other purpose leaves both as they were, so the rebuilt vector
			// matches the old one.
			var hitTestResult = operation.HitTestResult;
			var length = InfiniteLine.Vector.Length;
			var angle = InfiniteLine.Vector.Angle;
			var purpoes = operation.Dimension.Purpose;
			switch (purpoes)
			{
				case DimensionPurpose.Angle:
					// Editing the angle forces the End case, which falls through the switch below
					// and keeps Origin fixed, so the line rotates about its origin.
					hitTestResult = EditDimensionHitTestResult.End;
					angle = operation.EditedValue;
					break;
				case DimensionPurpose.Length:
					length = operation.EditedValue;
					break;
			}
			// The new vector is rebuilt from polar form. For example, length 6 and angle 0 give
			// (6,0).
			var vector = Vector2.PolarVector(length, angle);
			switch (hitTestResult)
			{
				case EditDimensionHitTestResult.Start:
					InfiniteLine.Origin = InfiniteLine.End - vector;
					break;
				case EditDimensionHitTestResult.Center:
					InfiniteLine.Origin = InfiniteLine.GetLine().Center - vector / 2.0;
					break;
			}
			// For End and any other hit result, Origin is left alone and only Vector changes.
			InfiniteLine.Vector = vector;
			return true;
		}
		#endregion

		#region DisassembleElementOperation
		/// <summary>要素の図形的要素を分解する操作が要素に渡された時に
		///   呼び出されます。</summary>
		/// <param name="operation">要素のハンドラを呼び出す操作を型
		///   DisassembleElementOperation クラスで指定します。</param>
		/// <param name="modifier">操作（計算・描画）の結果を得る要素の階層を
		///   型 OperationElementModifier クラスで指定します。
		///   要素の現在の位置と属性を組み込んだ操作であれば
		///   OperationElementModifier.Current、
		///   要素の初期の座標系や初期の属性のみを使用した操作であれば
		///   OperationElementModifier.Origin を指定してください。</param>
		/// <returns>てこのハンドラを発生した場合は、
		///   真を返します。</returns>
		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			// The operation decides whether disassembly yields a clone or this same instance.
			// Either way, exactly one element is added.
			Element element = operation.ClonesStandardElement ?
				Clone() :
				this;

			operation.AddElement(element);
			return true;
		}
		#endregion
        #endregion

        /// <summary>
        /// The clip rectangle is the context's ClipRect widened by a tenth of its size, or the
        /// model's effective area when no ClipRect is set. For example, a 200×100 clip rectangle is
        /// inflated by 20×10. The line is first mapped from element to section coordinates, so
        /// clipping happens in the same space as the rectangle.
        /// </summary>
        private Line2D? GetLine(ElementDrawContext2D context, OperationElementModifier modifier)
        {
            var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			var clipRect = ((ElementDrawContext)context).ClipRect;
			Rect2D rect;
			if (clipRect == null)
				rect = (Rect2D)((View)context.View).Model.EffectiveArea;
			else
			{
				rect = (Rect2D)clipRect.Value;
				rect.Inflate(rect.Size / 10.0);//クリップ領域を一割広げる
			}
            var infiniteLine = InfiniteLine;
			if (matrix != null)
				infiniteLine.Transform(matrix.Value);
            // A line that misses the rectangle yields null, and the draw overloads then skip the
            // element.
            if (!infiniteLine.ClipWith(rect))
                return null;
            // The finite segment returned here is what the fragments actually stroke.
            return infiniteLine.GetLine();
        }

        #region Save and Load
        /// <summary>ハンドラが
        ///   XMLファイルに文書要素を保存するために呼び出されます。</summary>
        /// <param name="storer">文書をXMLファイルに直列化した情報を
        ///   いったん蓄えるための一時記憶装置を指す
        ///   型 DocumentStorer クラスを指定します。</param>
        /// <param name="element">XMLファイルに要素の情報を記憶するための
        ///   型 XmlElement クラスを指定します。</param>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            base.SaveCore(storer, element);

            // Pen values of zero are not written. This pairs with LoadCore resetting all fields to
            // zero, so an omitted attribute loads back as zero. The line attribute is always
            // written.
            if (PenThickness != 0)
                element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 5), this.PenThickness.ToString());
			if (PenDashStyle != 0)
				element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 5), this.PenDashStyle.ToString());
			if (PenColor != 0)
				element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 5), this.PenColor.ToString());
			element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 5), this.InfiniteLine.ToString());
        }
        /// <summary>ハンドラが
        ///   XMLファイルから文書要素を読み込む時に呼び出されます。</summary>
        /// <param name="loader">XMLファイルから文書を復元するための
        ///   一時記憶装置を指す
        ///   型 DocumentLoader クラスを指定します。</param>
        /// <param name="element">XMLファイルから要素の情報を読み込むための
        ///   型 XmlElement クラスを指定します。</param>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            base.LoadCore(loader, element);
            // Every field is reset before the attributes are read. Any attribute that is absent or
            // fails to parse therefore leaves zero pen values or a default line.
            this.PenColor = this.PenDashStyle = this.PenThickness = 0;
            this.InfiniteLine = default(InfiniteLine2D);

			// These atomized names are later matched against attribute names by reference rather
			// than by string comparison. Matching therefore depends on both coming from the same
			// name table.
			object geometry = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 17)),
				penColor = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 17)),
				penDashStyle = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 17)),
				penThikness = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 17));
			// Attributes with other names are ignored. A value that fails to parse is skipped and
			// leaves the reset value in place.
			foreach (XmlAttribute attribute in element.Attributes)//ロードする
			{
				object name = attribute.Name;
				var value = attribute.Value;
				uint v;
				if (ReferenceEquals(name, penThikness))
				{
					if (!uint.TryParse(value, out v)) continue;
					PenThickness = v;
				}
				else if (ReferenceEquals(name, penDashStyle))
				{
					if (!uint.TryParse(value, out v)) continue;
					PenDashStyle = v;
				}
				else if (ReferenceEquals(name, penColor))
				{
					if (!uint.TryParse(value, out v)) continue;
					PenColor = v;
				}
				else if (ReferenceEquals(name, geometry))
				{
					InfiniteLine2D l;
					if (!InfiniteLine2D.TryParse(value, out l)) continue;
					InfiniteLine = l;
				}
			}
		}
		#endregion
		#region CloneCore
		/// <summary>要素を複製するための操作が要素に渡された時に
		///   呼び出される仮想メソッドです。</summary>
		/// <returns>複製された新しい要素のインスタンスを
		///   返します。
		///   操作をロールバックすると、
		///   破棄されて自動的に解放されます。</returns>
		protected override Element CloneCore()
		{
			// The clone receives the current factory, states, header, pen values and line through
			// the full constructor.
			return new InfiniteLine2DElement(this.Factory, this.States, this.Header, this.PenThickness, this.PenDashStyle, this.PenColor, this.InfiniteLine);
		}
		#endregion
		#region ハンドラ
		#region OperateCore()
		/// <summary>
		/// The operation's type is tested in the order written and the first match wins. Operations
		/// of any other type go to the base class, whose result is returned unchanged.
		/// </summary>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			if (operation is GetBoundsElementOperation)
				return OperateCore((GetBoundsElementOperation)operation, modifier);
			else if (operation is GetPensElementOperation)
				return OperateCore((GetPensElementOperation)operation, modifier);
			else if (operation is SetPenElementOperation)
				return OperateCore((SetPenElementOperation)operation, modifier);
			else if (operation is EnumeratePrimitives2DElementOperation)
				return OperateCore((EnumeratePrimitives2DElementOperation)operation, modifier);
			else if (operation is HitTestElementOperation)
				return OperateCore((HitTestElementOperation)operation, modifier);
			else if (operation is ChangeCoordinateSystem2DElementOperation)
				return OperateCore((ChangeCoordinateSystem2DElementOperation)operation, modifier);
			else if (operation is TranslateElementOperation)
				return OperateCore((TranslateElementOperation)operation, modifier);
			else if (operation is ScaleElementOperation)
				return OperateCore((ScaleElementOperation)operation, modifier);
			else if (operation is Transform2DElementOperation)
				return OperateCore((Transform2DElementOperation)operation, modifier);
			else if (operation is GetGeometriesElementOperation)
				return OperateCore((GetGeometriesElementOperation)operation, modifier);
			else if (operation is SetGeometriesElementOperation)
				return OperateCore((SetGeometriesElementOperation)operation, modifier);
			else if (operation is GetTrackersElementOperation)
				return OperateCore((GetTrackersElementOperation)operation, modifier);
			else if (operation is TrackElementOperation)
				return OperateCore((TrackElementOperation)operation, modifier);
			else if (operation is GetEditDimensionsElementOperation)
				return OperateCore((GetEditDimensionsElementOperation)operation, modifier);
			else if (operation is EditDimensionElementOperation)
				return OperateCore((EditDimensionElementOperation)operation, modifier);
			else if (operation is DisassembleElementOperation)
				return OperateCore((DisassembleElementOperation)operation, modifier);
			else if (operation is GetInformationElementOperation)
				return OperateCore((GetInformationElementOperation)operation, modifier);
			else
				return base.OperateCore(operation, modifier);
		}
		#endregion
		#region Operate
		/// <summary>
		/// These hidden wrappers only forward to the OperateCore overload of the same operation
		/// type and add no behavior of their own.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
		protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
		protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
		protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
		protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
		protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
		protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
		protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
		protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
		protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
		protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
		protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
		protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )")]
		protected bool Operate(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )")]
		protected bool Operate(EditDimensionElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
		protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}
		#endregion
		#endregion
		#region OutputDebugDocument
		/// <summary>
		/// The debug output writes the base content first, then one paragraph with the pen triple
		/// and one with the line.
		/// </summary>
		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph(GeneratedInternalTypeHelper.DecodeString("", 7), PenThickness, PenDashStyle, PenColor);
			documentator.AddParagraph(GeneratedInternalTypeHelper.DecodeString("", 7), InfiniteLine);
		}
		#endregion
		
		#region Actor
		#region Traits
		#region Constructor
		/// <summary>
		/// This constructor sets every element field, and it is the one CloneCore uses.
		/// </summary>
		protected InfiniteLine2DElement(ElementFactory factory, ElementStates states, ElementHeader header, uint penThickness, uint penDashStyle, uint penColor, InfiniteLine2D infiniteLine) : base(factory, states, header)
		{
            this.PenThickness = penThickness;
			this.PenDashStyle = penDashStyle;
			this.PenColor = penColor;
			this.InfiniteLine = infiniteLine;
		}

		/// <summary>
		/// With only a factory, all pen values stay zero and the line stays at its default. The
		/// public parameterless constructor reaches this constructor through the factory's
		/// Instance.
		/// </summary>
		protected InfiniteLine2DElement(ElementFactory factory):base(factory)
		{
		}

		/// <summary>型 InfiniteLine2DElement クラスの作成を初期化します。</summary>
		public InfiniteLine2DElement() : this(InfiniteLine2DElementFactory.Instance)
		{
		}
		#endregion
		#endregion
		#endregion
	}
}
