/*
 * Draws an editable dimension annotation as an assistant overlay, for four rendering backends, and
 * works out where its text and arrow handles go. The public Draw checks the view flags and then
 * calls the backend-specific abstract Draw that matches the context's runtime type; subclasses do
 * the drawing, using GetDrawTools for the pen and brushes. The text component is created lazily
 * per view and is cached for one MediaToSectionScaling value. The arrow rectangles are derived
 * from that component's alignment rectangle, and GetArrows picks which arrows to show from the
 * dimension purpose and the hit-test result. Cloning, saving and loading all throw
 * NotSupportedException.
 */
using System;
using System.Windows.Media;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using ElementDrawContextDirect2D1 = CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementDrawContextDirect2D1;
using ElementDrawContextDirect3D112D = CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementDrawContextDirect3D112D;
using ElementDrawContextGdi2D = CyteNo.TrendX.VisualModel.Devices.Gdi2D.ElementDrawContextGdi2D;
using ElementDrawContextWpf2D = CyteNo.TrendX.VisualModel.Devices.Wpf2D.ElementDrawContextWpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 寸法要素図のクラスです。
    /// </summary>
    public abstract class EditDimension2DElement : Element
    {
        /// <summary>
        /// 線の太さを表す定数です。
        /// </summary>
        private const double PenWidth = 1.25;
        /// <summary>
        /// 半径の長さを表す定数です。
        /// </summary>
        private const double RadiusSize = 7.5;
        /// <summary>
        /// 矢印の長さを表す定数です。
        /// </summary>
        private const double ArrowSize = 10.0;
        /// <summary>
        /// テキストがアラインメント矩形に影響を与えないだけの確保幅を表す定数です。
        /// </summary>
        private const double AlignmentRectMaxEffectiveTextWidth = 12.5;

        /// <summary>
        /// 寸法オブジェクトを取得します。
        /// </summary>
        public EditDimension Dimension;
        /// <summary>
        /// テキストコンポーネントの有効性を示す値を取得します。
        /// </summary>
        private bool _textComponentAvailable;
        /// <summary>
        /// テキストコンポーネントを作成したスケーリングを取得します。
        /// </summary>
        private double _textComponentScaling;
        /// <summary>
        /// テキストコンポーネントを取得します。
        /// </summary>
        private Text2DElementComponent _text;

        /// <summary>
        /// 寸法図の描画を行います。
        /// </summary>
        /// <param name="context">図形要素ごとの描画コンテキストを指定します。</param>
        /// <param name="modifier">操作要素による変更を指定します。</param>
        protected abstract void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier);
        /// <summary>
        /// 寸法図の描画を行います。
        /// </summary>
        /// <param name="context">図形要素ごとの描画コンテキストを指定します。</param>
        /// <param name="modifier">操作要素による変更を指定します。</param>
        protected abstract void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier);
        /// <summary>
        /// 寸法図の描画を行います。
        /// </summary>
        /// <param name="context">図形要素ごとの描画コンテキストを指定します。</param>
        /// <param name="modifier">操作要素による変更を指定します。</param>
        protected abstract void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier);
        /// <summary>
        /// 寸法図の描画を行います。
        /// </summary>
        /// <param name="context">図形要素ごとの描画コンテキストを指定します。</param>
        /// <param name="modifier">操作要素による変更を指定します。</param>
        protected abstract void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier);
        /// <summary>
        /// テキストコンポーネントを作成します。
        /// </summary>
        /// <param name="view">ビューを指定します。作成するコンポーネントはこのビューのユーザ座標系で作成されます。</param>
        /// <returns>テキストコンポーネントを返します。</returns>
        protected abstract Text2DElementComponent CreateTextComponent(View2D view);
        /// <summary>
        /// 指定したポイントに対する当たり判定を行います。
        /// </summary>
        /// <param name="view">ビューを指定します。</param>
        /// <param name="point">ポイントを指定します。ポイントは図形がある基本座系で表現されます。</param>
        /// <returns>当たり判定が行われた寸法図の要素を表す値を返します。</returns>
        public abstract EditDimensionHitTestResult HitTest(View2D view, Vector2 point);

        /// <summary>
        /// 寸法図の描画に用いる描画ツールを取得します。
        /// </summary>
        /// <param name="context">描画コンテキストを指定します。</param>
        /// <param name="fgColor">前景色を受け取る変数を指定します。</param>
        /// <param name="bgBrush">
        /// 背景色用ブラシを受け取る変数を指定します。
        /// 白色のアルファ値を下げたものをブラシの色とします。
        /// </param>
        /// <param name="fgBrush">
        /// 前景色用ブラシを受け取る変数を指定します。
        /// 通常は<paramref name="context"/>の<see cref="ElementDrawContext.GetAssistantPenColor"/>メソッドで取得したペン色をブラシの色とします。
        /// </param>
        /// <param name="pen">
        /// 前景色用ペンを受け取る変数を指定します。
        /// ペンの配色は<paramref name="context"/>の<see cref="ElementDrawContext.GetAssistantPenColor"/>メソッドで取得したペン色を基本にします。
        /// 描画ツールの取得に失敗すると、<see langword="null"/>が返されることがあります。
        /// 呼び出し元は<see langword="null"/>に対するチェックを行っておく必要があります。
        /// </param>
        /// <returns>寸法図の描画に用いる描画ツールを取得できた場合は<see langword="true"/>を、何らかの理由により取得できなかった場合は<see langword="false"/>を返します。</returns>
        protected bool GetDrawTools(ElementDrawContextDirect3D112D context, out Color fgColor, out Devices.Direct3D112D.ElementBrushFragmentDirect3D112D bgBrush, out Devices.Direct3D112D.ElementBrushFragmentDirect3D112D fgBrush, out Devices.Direct3D112D.ElementPenFragmentDirect3D112D pen)
        {
            // Every out parameter must be assigned before the early return below, so the brushes
            // start as null and are only set once a pen exists.
            bgBrush = fgBrush = null;

            // ペン取得
            fgColor = context.GetAssistantPenColor();
            // Pen, foreground brush and the returned fgColor all share this one assistant colour,
            // so lines, arrow fills and text match.
            pen = context.CreateSystemPen(fgColor);
            // With no pen the method returns false and both brushes stay null; callers must check
            // the result before using any of the outputs.
            if (pen == null)
                return false;

            // 配色の作成
            var bgColor = Colors.White;
            // Alpha 160 of 255 makes the white background brush about 63% opaque, so it lightens
            // whatever lies behind the label without fully hiding it.
            bgColor.A = 160;
            bgBrush = context.CreateSolidBrush(bgColor);
            fgBrush = context.CreateSolidBrush(fgColor);
            return true;
        }
        /// <summary>
        /// 寸法図の描画に用いる描画ツールを取得します。
        /// </summary>
        /// <param name="context">描画コンテキストを指定します。</param>
        /// <param name="fgColor">前景色を受け取る変数を指定します。</param>
        /// <param name="bgBrush">
        /// 背景色用ブラシを受け取る変数を指定します。
        /// 白色のアルファ値を下げたものをブラシの色とします。
        /// </param>
        /// <param name="fgBrush">
        /// 前景色用ブラシを受け取る変数を指定します。
        /// 通常は<paramref name="context"/>の<see cref="ElementDrawContext.GetAssistantPenColor"/>メソッドで取得したペン色をブラシの色とします。
        /// </param>
        /// <param name="pen">
        /// 前景色用ペンを受け取る変数を指定します。
        /// ペンの配色は<paramref name="context"/>の<see cref="ElementDrawContext.GetAssistantPenColor"/>メソッドで取得したペン色を基本にします。
        /// 描画ツールの取得に失敗すると、<see langword="null"/>が返されることがあります。
        /// 呼び出し元は<see langword="null"/>に対するチェックを行っておく必要があります。
        /// </param>
        /// <returns>寸法図の描画に用いる描画ツールを取得できた場合は<see langword="true"/>を、何らかの理由により取得できなかった場合は<see langword="false"/>を返します。</returns>
        protected bool GetDrawTools(ElementDrawContextGdi2D context, out Color fgColor, out Devices.Gdi2D.ElementBrushFragmentGdi2D bgBrush, out Devices.Gdi2D.ElementBrushFragmentGdi2D fgBrush, out Devices.Gdi2D.ElementPenFragmentGdi2D pen)
        {
            // Same order as the Direct3D11 overload: the brushes are nulled first so that a failed
            // pen creation still leaves every out parameter assigned.
            bgBrush = fgBrush = null;

            // ペン取得
            fgColor = context.GetAssistantPenColor();
            pen = context.CreateSystemPen(fgColor);
            if (pen == null)
                return false;

            // 配色の作成
            var bgColor = Colors.White;
            // The semi-transparent white backdrop uses the same 160 alpha as the other backends,
            // so labels look alike on each device.
            bgColor.A = 160;
            bgBrush = context.CreateSolidBrush(bgColor);
            fgBrush = context.CreateSolidBrush(fgColor);
            return true;
        }
        /// <summary>
        /// 寸法図の描画に用いる描画ツールを取得します。
        /// </summary>
        /// <param name="context">描画コンテキストを指定します。</param>
        /// <param name="fgColor">前景色を受け取る変数を指定します。</param>
        /// <param name="bgBrush">
        /// 背景色用ブラシを受け取る変数を指定します。
        /// 白色のアルファ値を下げたものをブラシの色とします。
        /// </param>
        /// <param name="fgBrush">
        /// 前景色用ブラシを受け取る変数を指定します。
        /// 通常は<paramref name="context"/>の<see cref="ElementDrawContext.GetAssistantPenColor"/>メソッドで取得したペン色をブラシの色とします。
        /// </param>
        /// <param name="pen">
        /// 前景色用ペンを受け取る変数を指定します。
        /// ペンの配色は<paramref name="context"/>の<see cref="ElementDrawContext.GetAssistantPenColor"/>メソッドで取得したペン色を基本にします。
        /// 描画ツールの取得に失敗すると、<see langword="null"/>が返されることがあります。
        /// 呼び出し元は<see langword="null"/>に対するチェックを行っておく必要があります。
        /// </param>
        /// <returns>寸法図の描画に用いる描画ツールを取得できた場合は<see langword="true"/>を、何らかの理由により取得できなかった場合は<see langword="false"/>を返します。</returns>
        protected bool GetDrawTools(ElementDrawContextWpf2D context, out Color fgColor, out Devices.Wpf2D.ElementBrushFragmentWpf2D bgBrush, out Devices.Wpf2D.ElementBrushFragmentWpf2D fgBrush, out Devices.Wpf2D.ElementPenFragmentWpf2D pen)
        {
            // WPF variant of the same steps; on failure it returns false with pen and both brushes
            // null.
            bgBrush = fgBrush = null;

            // ペン取得
            fgColor = context.GetAssistantPenColor();
            pen = context.CreateSystemPen(fgColor);
            if (pen == null)
                return false;

            // 配色の作成
            var bgColor = Colors.White;
            bgColor.A = 160;
            bgBrush = context.CreateSolidBrush(bgColor);
            fgBrush = context.CreateSolidBrush(fgColor);
            return true;
        }

        /// <summary>
        /// クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="factory">図形要素ファクトリを指定します。</param>
        protected EditDimension2DElement(ElementFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// 寸法線の両端の終端記号を取得します。編集する寸法は両端とも塗りつぶした矢印で示します。
        /// </summary>
        /// <param name="startTerminal">始点側の終端記号を受け取る変数を指定します。</param>
        /// <param name="endTerminal">終点側の終端記号を受け取る変数を指定します。</param>
        protected void GetConnectionTerminals(out TerminalType startTerminal, out TerminalType endTerminal)
        {
            // Both ends are always filled arrows, whatever the dimension purpose.
            startTerminal = TerminalType.FilledArrow;
            endTerminal = TerminalType.FilledArrow;
        }

        /// <summary>
        /// 指定した寸法オブジェクトからクラスの新しいインスタンスを作成します。
        /// </summary>
        /// <param name="dimension">寸法オブジェクトを指定します。</param>
        /// <returns>クラスの新しいインスタンスを返します。</returns>
        public static EditDimension2DElement CreateFromDimension(EditDimension dimension)
        {
            // Picks the concrete element from the runtime type of the dimension and stores the
            // dimension in the new element's public field.
            if (dimension is PointEditDimension)
                return new PointEditDimension2DElement { Dimension = dimension };
            if (dimension is LineEditDimension)
                return new LineEditDimension2DElement { Dimension = dimension };
            if (dimension is ArcEditDimension)
                return new ArcEditDimension2DElement { Dimension = dimension };
            // Any other dimension type, including null (an is-test on null is false), ends up
            // here.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// テキストを描画すべき矩形を取得します。
        /// </summary>
        /// <param name="view">ビューを指定します。</param>
        /// <param name="textRect">テキスト矩形を指定します。</param>
        /// <param name="alignment">テキストアラインメントを指定します。</param>
        /// <returns>アラインメントに基づいたテキスト回転矩形を返します。</returns>
        protected static RotatedRect2D GetTextAlignmentRect(View2D view, RotatedRect2D textRect, TextAlignment alignment)
        {
            // Every size below is a fixed constant converted into section units by the view's
            // scaling. At scaling 1: f = 12.5, th = 1.25, b = 7.5.
            var s = view.MediaToSectionScaling;
            var f = AlignmentRectMaxEffectiveTextWidth * s;
            var th = PenWidth * s;
            var b = RadiusSize * s;
            var size = textRect.Size;
            // Adds one pen width on each side, so a 20-wide text becomes 22.5.
            size.X += th * 2.0;
            // Enforces a minimum width. At scaling 1 a text 8 wide gives 8 + 2.5 = 10.5, which is
            // raised to 12.5, so short labels still get a usable rectangle.
            if (size.X < f)
                size.X = f;
            // Only the width has been adjusted; the height stays that of textRect.
            var a = TextUtility.GetTextRect(textRect, size, alignment);
            // Widens only in X, by RadiusSize minus PenWidth (6.25 at scaling 1), and leaves the
            // height unchanged.
            a.Inflate(b - th, 0);
            return a;
        }

        /// <summary>
        /// 指定したビューが必要とするテキストコンポーネントを取得します。
        /// </summary>
        /// <param name="view">ビューを指定します。</param>
        private void EnsureTextComponent(View2D view)
        {
            // The cache key is the view's scaling alone. Two views with equal scaling share the
            // same component.
            var scl = view.MediaToSectionScaling;
            if (_textComponentAvailable)
            {
                // Exact double comparison: any change in scaling, however small, rebuilds the
                // component.
                if (_textComponentScaling == scl)
                    return;
                // The old component's resources are released before it is replaced. The
                // availability flag is set again on the next line whatever the dispose call did to
                // it.
                DisposeTextComponent(null, false);
            }
            // Both the flag and the scaling are recorded before CreateTextComponent runs, so the
            // cache state is updated even if the subclass returns a component built differently.
            _textComponentAvailable = true;
            _textComponentScaling = scl;
            _text = CreateTextComponent(view);
        }

        /// <summary>
        /// テキストコンポーネントを処理します。
        /// </summary>
        /// <param name="context">コンテキストを指定します。</param>
        /// <param name="completely">完全な処理を行うかを指定します。</param>
        private void DisposeTextComponent(ResourceDisposeContext context, bool completely)
        {
            // The cache is marked invalid only when the context matches everything, so a partial
            // dispose leaves the component to be reused on the next GetText.
            if (ResourceDisposeContext.MatchesAll(context))
                _textComponentAvailable = false;
            // This uses _text without creating it first, so it relies on GetText having run at
            // least once for this element.
            _text.DisposeResource(context, completely);
        }
        /// <summary>
        /// テキストコンポーネントを取得します。
        /// </summary>
        protected Text2DElementComponent GetText(View2D view)
        {
            // Every access goes through the cache check, so callers always get the component for
            // this view's current scaling.
            EnsureTextComponent(view);
            return _text;
        }

        /// <summary>
        /// 矢印コンポーネントの矩形を取得します。
        /// </summary>
        /// <param name="view">ビューを指定します。</param>
        /// <param name="rect0">
        /// 第 1 の矢印の矩形を受け取る変数を指定します。
        /// </param>
        /// <param name="rect1">
        /// 第 2 の矢印の矩形を受け取る変数を指定します。
        /// 矢印 1 の回転角は矢印 0 を反転したものになり、位置を表す原点は矢印 0 よりテキストに対して反対側になります。
        /// </param>
        protected void GetArrowRects(View2D view, out RotatedRect2D rect0, out RotatedRect2D rect1)
        {
            // This can create or rebuild the text component as a side effect.
            var text = GetText(view);

            var fv = view.MediaToSectionScaling;
            // At scaling 2 each arrow rectangle is 20 section units wide.
            var ss = ArrowSize * fv;
            // The diagonal runs from the alignment rectangle's origin to its opposite corner, and
            // it is taken before the width is shortened below.
            var v = text.AlignmentRect.DiagonalVector;
            // Both arrows start as copies of the alignment rectangle, with its height, origin and
            // angle. Only their widths are then set to the arrow length.
            rect0 = rect1 = text.AlignmentRect;
            rect0.Size.X = rect1.Size.X = ss;
            // The second arrow is moved to the far corner of the alignment rectangle, so the two
            // arrows sit on opposite sides of the text.
            rect1.Origin = rect1.Origin + v;
            // A half turn makes the second arrow point the opposite way; Regulate keeps the summed
            // angle in the range AngleType uses.
            rect1.Angle = AngleType.Regulate(rect1.Angle + AngleType.Pi);
        }
        /// <summary>
        /// 矢印コンポーネントを取得します。
        /// </summary>
        /// <param name="view">ビューを指定します。</param>
        /// <param name="hitTestResult">当たり判定の結果を指定します。</param>
        public EditDimensionArrow2DElement[] GetArrows(View2D view, EditDimensionHitTestResult hitTestResult)
        {
            // Only None gives null. Every other result yields an array, which may be empty.
            if (hitTestResult == EditDimensionHitTestResult.None)
                return null;

            var withArrow0 = false;
            var withArrow1 = false;
            // The purpose decides which arrow rectangles (rect0 first arrow, rect1 second) are
            // offered as drag handles.
            switch (Dimension.Purpose)
            {
                // Axis-aligned line dimensions show only the first arrow, whatever part was hit.
                case DimensionPurpose.LineX:
                case DimensionPurpose.LineY:
                    withArrow0 = true;
                    break;
                case DimensionPurpose.LineZ:
                case DimensionPurpose.Line2D:
                case DimensionPurpose.Radius:
                    // For these purposes the hit part chooses: text shows both arrows, an arrow
                    // shows the first, the alignment area shows the second. Any other hit value
                    // shows none and gives an empty array.
                    switch (hitTestResult)
                    {
                        case EditDimensionHitTestResult.Text:
                            withArrow0 = withArrow1 = true;
                            break;
                        case EditDimensionHitTestResult.Arrow:
                            withArrow0 = true;
                            break;
                        case EditDimensionHitTestResult.TextAlignment:
                            withArrow1 = true;
                            break;
                    }
                    break;
                // Diameter and the 2D/X/Y point purposes show only the second arrow.
                case DimensionPurpose.Diameter:
                case DimensionPurpose.Point2D:
                case DimensionPurpose.PointX:
                case DimensionPurpose.PointY:
                    withArrow1 = true;
                    break;
                // A Z point shows both arrows. Purposes not listed leave both flags false and give
                // an empty array.
                case DimensionPurpose.PointZ:
                    withArrow0 = withArrow1 = true;
                    break;
            }

            RotatedRect2D rect0, rect1;
            // The rectangles are computed even when no arrow will be returned, so this still runs
            // GetText and may build the text component.
            GetArrowRects(view, out rect0, out rect1);

            // The array is sized first so that it holds exactly the chosen arrows: 0, 1 or 2.
            var i = 0;
            if (withArrow0)
                ++i;
            if (withArrow1)
                ++i;
            // When both are chosen, index 0 holds rect0 and index 1 holds rect1. When only one is
            // chosen, it is at index 0.
            var arrows = new EditDimensionArrow2DElement[i];
            i = 0;
            if (withArrow0)
            {
                arrows[i] = new EditDimensionArrow2DElement();
                arrows[i].Rect = rect0;
                ++i;
            }
            if (withArrow1)
            {
                arrows[i] = new EditDimensionArrow2DElement();
                arrows[i].Rect = rect1;
                ++i;
            }
            return arrows;
        }

        /// <summary>
        /// 要素のクローンを作成します。
        /// </summary>
        protected override Element CloneCore()
        {
            // This element is never cloned. Callers of Clone get NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 保持するリソースを解放します。
        /// </summary>
        /// <param name="context">リソース解放コンテキストを指定します。</param>
        /// <param name="completely">完全な処理を行うかを指定します。</param>
        public override void DisposeResource(ResourceDisposeContext context, bool completely)
        {
            // The cached text component is released before the base resources. Its availability
            // flag is cleared only for a context that matches everything.
            DisposeTextComponent(context, completely);
            base.DisposeResource(context, completely);
        }

        /// <summary>
        /// 要素の保存処理を実行します。
        /// </summary>
        /// <param name="storer">保存先を指定します。</param>
        /// <param name="element">保持する要素を指定します。</param>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            // Dimension elements are not written to documents. Any attempt to save one throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 要素の読み込み処理を実行します。
        /// </summary>
        /// <param name="loader">読み込み元を指定します。</param>
        /// <param name="element">保持する要素を指定します。</param>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            // Loading throws for the same reason, so these elements exist only at runtime and are
            // created through CreateFromDimension.
            throw new NotSupportedException();
        }

        /// <summary>
        /// デバッグ用ドキュメントを出力します。
        /// </summary>
        /// <param name="documentator">出力先を指定します。</param>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);

            documentator.BeginSection("Dimension");
            // Writes the dimension's own debug output inside a named section after the base
            // element's output. This needs Dimension to be set.
            Dimension.OutputDebugDocument(documentator);
            documentator.EndSection();
        }

        /// <summary>
        /// オペレーションを処理します。
        /// </summary>
        /// <param name="operation">操作を指定します。</param>
        /// <param name="modifier">操作要素による変更を指定します。
        /// <see langword="null"/> を指定した場合は、修正が全く行われません。</param>
        /// <returns>要素が保持するオペレーションを処理したら <see langword="true"/> を、処理しなかったら <see langword="false"/> を返します。</returns>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            // Bounds requests go to the dedicated overload; every other operation falls through to
            // the base class.
            var getBoundsEO = operation as GetBoundsElementOperation;
            if (getBoundsEO != null)
                return OperateCore(getBoundsEO, modifier);
            return base.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 描画処理を実行します。
        /// </summary>
        /// <param name="context">コンテキストを指定します。</param>
        /// <param name="modifier">操作要素による変更を指定します。</param>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            // The base drawing runs first. The skip check below only suppresses the dimension
            // overlay.
            base.Draw(context, modifier);

            // Views flagged to skip assistants draw no dimension, because the whole dimension is
            // drawn as an assistant.
            if ((context.View.Behavior & ViewBehavior.SkipAssistants) != ViewBehavior.None)
                return;

            // Dispatch is by runtime type, tried in this order. A context of any other type draws
            // nothing and raises no error.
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
        /// オペレーションを処理します。
        /// </summary>
        /// <param name="operation">操作を指定します。</param>
        /// <param name="modifier">操作要素による変更を指定します。
        /// <see langword="null"/> を指定した場合は、修正が全く行われません。</param>
        /// <returns>要素が保持するオペレーションを処理したら <see langword="true"/> を、処理しなかったら <see langword="false"/> を返します。</returns>
        protected virtual bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // By default no bounds are reported and the operation counts as not handled.
            // Subclasses override this to supply bounds.
            return false;
        }
        /// <summary>
        /// オペレーションを処理します。
        /// </summary>
        /// <param name="operation">操作を指定します。</param>
        /// <param name="modifier">操作要素による変更を指定します。
        /// <see langword="null"/> を指定した場合は、修正が全く行われません。</param>
        /// <returns>要素が保持するオペレーションを処理したら <see langword="true"/> を、処理しなかったら <see langword="false"/> を返します。</returns>
        [System.Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier)")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected virtual bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // Kept only as a hidden forwarder, so that old callers reach the same bounds logic
            // through OperateCore.
            return OperateCore(operation, modifier);
        }

        /// <summary>
        /// 寸法図の描画に用いる描画ツールを取得します。
        /// </summary>
        /// <param name="context">描画コンテキストを指定します。</param>
        /// <param name="fgColor">前景色を受け取る変数を指定します。</param>
        /// <param name="bgBrush">
        /// 背景色用ブラシを受け取る変数を指定します。
        /// 白色のアルファ値を下げたものをブラシの色とします。
        /// </param>
        /// <param name="fgBrush">
        /// 前景色用ブラシを受け取る変数を指定します。
        /// 通常は<paramref name="context"/>の<see cref="ElementDrawContext.GetAssistantPenColor"/>メソッドで取得したペン色をブラシの色とします。
        /// </param>
        /// <param name="pen">
        /// 前景色用ペンを受け取る変数を指定します。
        /// ペンの配色は<paramref name="context"/>の<see cref="ElementDrawContext.GetAssistantPenColor"/>メソッドで取得したペン色を基本にします。
        /// 描画ツールの取得に失敗すると、<see langword="null"/>が返されることがあります。
        /// 呼び出し元は<see langword="null"/>に対するチェックを行っておく必要があります。
        /// </param>
        /// <returns>寸法図の描画に用いる描画ツールを取得できた場合は<see langword="true"/>を、何らかの理由により取得できなかった場合は<see langword="false"/>を返します。</returns>
        protected bool GetDrawTools(ElementDrawContextDirect2D1 context, out Color fgColor, out Devices.Direct2D1.ElementBrushFragmentDirect2D1 bgBrush, out Devices.Direct2D1.ElementBrushFragmentDirect2D1 fgBrush, out Devices.Direct2D1.ElementPenFragmentDirect2D1 pen)
        {
            // Direct2D variant; like the others, it assigns all outputs before it can return
            // false.
            bgBrush = fgBrush = null;

            // ペン取得
            fgColor = context.GetAssistantPenColor();
            pen = context.CreateSystemPen(fgColor);
            if (pen == null)
                return false;

            // 配色の作成
            var bgColor = Colors.White;
            // The same 160 alpha white backdrop as the other three backends.
            bgColor.A = 160;
            bgBrush = context.CreateSolidBrush(bgColor);
            fgBrush = context.CreateSolidBrush(fgColor);
            return true;
        }
    }
}
