/*
 * Defines a 2D element that places a symbol, chosen by a key into the model's symbol map, at a
 * point with a uniform scale factor, a rotation angle and an optional pen color. The public fields
 * are the element's whole state: the constructors set them, CloneCore copies them, SaveCore writes
 * them as XML attributes, and LoadCore resets them to defaults before reading them back.
 * Operations reach the element through the OperateCore override at the end, which type-tests each
 * operation and routes it to a typed overload. Geometric edits move only Point, and ten of the
 * fifteen handlers set SkipsChildren once they have handled the operation. The Operate overloads
 * and the Uniform, Size and GetSize members only forward to their newer counterparts.
 */
using System;

using CyteNo.TrendX.VisualModel.Base2D;

using XamlGeneratedNamespace;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using Framework;
    using Collections.Extended;
    using Data.NotationManager;

    using Math.Geometry;
    using Math.Geometry2D;

    /// <summary>
    /// シンボル要素を表します。
    /// </summary>
    public class Symbol2DElement : Element, ISymbolElement, IReferenceElement, IUniformElement, ICoordinateSystemElement
    {
        /// <summary>
        /// ペンの色の指定が可能かどうかを表す値を取得または設定します。
        /// </summary>
        public bool PenColorIsEnabled;

        /// <summary>
        /// ペンの色の指定が可能な場合に使用されるペンの色を取得または設定します。
        /// </summary>
        public uint PenColor;

        /// <summary>
        /// 使用するシンボルの管理キーを取得または設定します。
        /// </summary>
        public uint Key;

        /// <summary>
        /// シンボルを配置する位置を取得または設定します。
        /// </summary>
        public Vector2 Point;

        /// <summary>
        /// シンボルの拡大率を取得または設定します。
        /// この値は倍率です。
        /// </summary>
        public double Scale;

        /// <summary>
        /// シンボルの回転角を取得または設定します。
        /// この値には正規化された角度が使用されます。
        /// </summary>
        public double Angle;

        /// <summary>
        /// 指定したファクトリで、指定した状態、ヘッダ、およびユニフォーム情報を使用して、
        /// シンボル要素の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="factory">要素の作成に使用するファクトリ。</param>
        /// <param name="states">要素の状態。</param>
        /// <param name="header">要素のヘッダ。</param>
        /// <param name="penColorIsEnabled">
        /// ペンの色の指定が可能かどうかを表す値。
        /// 可能な場合は true、不可能な場合は false。
        /// </param>
        /// <param name="penColor">penColorIsEnabled が true の場合のペン色。</param>
        /// <param name="key">シンボルの管理キー。</param>
        /// <param name="point">シンボルを配置する位置。</param>
        /// <param name="scale">シンボルの拡大率。倍率で表します。</param>
        /// <param name="angle">シンボルの回転角。単位は「度」です。</param>
        protected Symbol2DElement(ElementFactory factory, ElementStates states, ElementHeader header, bool penColorIsEnabled, uint penColor, uint key, Vector2 point, double scale, double angle)
            : base(factory, states, header)
        {
            // Values are stored exactly as passed. CloneCore relies on this constructor to copy
            // every field, so any new field must be added to this parameter list and to CloneCore
            // together.
            this.PenColorIsEnabled = penColorIsEnabled;
            this.PenColor = penColor;
            this.Key = key;
            this.Point = point;
            this.Scale = scale;
            this.Angle = angle;
        }

        /// <summary>
        /// 指定したファクトリで、シンボル要素の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="factory">シンボル要素の作成に使用するファクトリ。</param>
        protected Symbol2DElement(ElementFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// シンボル要素の新しいインスタンスを初期化します。
        /// </summary>
        public Symbol2DElement()
            : this(Symbol2DElementFactory.Instance)
        {
        }

        #region Members(For Backward Compatibility)

        /// <summary>
        /// 非推奨： PenColorIsEnabled を使用してください。
        /// </summary>
        [Obsolete("PenColorIsEnabled")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ElementUniform Uniform
        {
            // Maps the boolean onto the flag enum. Reading gives PenColor when enabled and None
            // otherwise. Writing masks out every flag except PenColor, so assigning a value that
            // combines PenColor with other flags still just sets PenColorIsEnabled to true.
            get { return this.PenColorIsEnabled ? ElementUniform.PenColor : ElementUniform.None; }
            set { this.PenColorIsEnabled = (value & ElementUniform.PenColor) != 0; }
        }

        /// <summary>
        /// 非推奨： Scale を使用してください。
        /// </summary>
        [Obsolete("Scale")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double Size { get { return this.Scale; } set { this.Scale = value; } }

        /// <summary>
        /// 指定したモデルに存在する実際のスケールを取得します。
        /// </summary>
        /// <param name="model">モデル。</param>
        /// <returns>モデルに存在する実際のスケールを表す Double 値。</returns>
        public double GetActualScale(Model model)
        {
            // Divides the stored factor by the model's root figure scale. For example, Scale 2.0
            // with RootScale 4.0 gives 0.5. Because this is double division, a RootScale of 0
            // yields infinity, or NaN when Scale is also 0, rather than throwing.
            return this.Scale / model.FigureMap.RootScale;
        }

        /// <summary>
        /// 非推奨： GetActualScale を使用してください。
        /// </summary>
        /// <param name="model">モデル。</param>
        /// <returns>モデルに存在する実際のスケールを表す Double 値。</returns>
        [Obsolete("GetActualScale")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public double GetSize(Model model)
        {
            // Kept only for old callers; it returns exactly what GetActualScale returns.
            return this.GetActualScale(model);
        }

        /// <summary>
        /// 指定したユニフォーム、ペンの色を使用して、シンボル要素の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="factory">要素の作成に使用するファクトリ。</param>
        /// <param name="states">要素の状態。</param>
        /// <param name="header">要素のヘッダ。</param>
        /// <param name="uniform">要素のユニフォーム。</param>
        /// <param name="penColor">要素のペン色。</param>
        /// <param name="key">シンボルの管理キー。</param>
        /// <param name="point">シンボルを配置する位置。</param>
        /// <param name="scale">シンボルの拡大率。倍率で表します。</param>
        /// <param name="angle">シンボルの回転角。単位は「度」です。</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Symbol2DElement(ElementFactory,ElementStates,ElementHeader,bool,uint,uint,Vector2,double,double)")]
        protected Symbol2DElement(ElementFactory factory, ElementStates states, ElementHeader header, ElementUniform uniform, uint penColor, uint key, Vector2 point, double scale, double angle)
            : this(factory, states, header, (uniform & ElementUniform.PenColor) != 0, penColor, key, point, scale, angle)
        {
        }

        #endregion

        /// <summary>
        /// 要素を複製した新しいインスタンスを作成します。
        /// </summary>
        /// <returns>現在の要素を複製した要素。</returns>
        protected override Element CloneCore()
        {
            // Builds a new instance from the same factory, states and header plus every symbol
            // field. Point is passed by value, so the copy starts with equal values, and later
            // edits to one element's fields do not change the other's.
            return new Symbol2DElement(
                this.Factory, this.States, this.Header,
                this.PenColorIsEnabled, this.PenColor, this.Key, this.Point, this.Scale, this.Angle);
        }

        /// <summary>
        /// 指定した保存用オブジェクトに、現在のインスタンスの内容を保存します。
        /// </summary>
        /// <param name="storer">保存用オブジェクト。</param>
        /// <param name="element">現在のインスタンスに対応した保存先エレメント。</param>
        protected override void SaveCore(DocumentStorer storer, System.Xml.XmlElement element)
        {
            // The base attributes are written first, and the symbol attributes are then added to
            // the same XML element.
            base.SaveCore(storer, element);

            // PenColorIsEnabled is written only when true and PenColor only when non-zero.
            // LoadCore resets both to false and 0 before reading, so an omitted attribute
            // round-trips to the same value.
            if (this.PenColorIsEnabled) element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 7), this.PenColorIsEnabled.ToString());
            if (this.PenColor != 0u) element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 7), this.PenColor.ToString());
            // Key and Point are always written. Vector2.ToString produces the text that
            // Vector2.TryParse in LoadCore reads back.
            element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 7), this.Key.ToString());
            element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 7), this.Point.ToString());
            // Scale and Angle go through DoubleType and AngleType formatting, which pair with the
            // DoubleType.TryParse and AngleType.TryParse calls in LoadCore. Changing one side
            // without the other would break loading.
            element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 7), DoubleType.ToString(this.Scale));
            element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 7), AngleType.ToString(this.Angle));
        }

        /// <summary>
        /// 指定した読み込み用オブジェクトに保存されている内容を、現在のインスタンスに読み込みます。
        /// </summary>
        /// <param name="loader">読み込み用オブジェクト。</param>
        /// <param name="element">現在のインスタンスが保存されているエレメント。</param>
        protected override void LoadCore(DocumentLoader loader, System.Xml.XmlElement element)
        {
            // The base part of the element is loaded before the symbol fields are reset and read.
            base.LoadCore(loader, element);

            // Resetting every field first means that any attribute missing from the XML leaves its
            // default: no pen color, key 0, the origin, scale 1.0 and angle 0. Without this reset,
            // values from the instance's earlier state would survive a load.
            this.PenColorIsEnabled = false;
            this.PenColor = 0u;
            this.Key = 0u;
            this.Point = Vector2.Zero;
            this.Scale = 1.0;
            this.Angle = 0.0;

            // Each expected attribute name is obtained once through the loader's GetAtomizedName
            // before the loop, so the loop compares every attribute against the six names with ==.
            var penColorIsEnabled = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 0));
            var penColor = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 0));
            var key = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 0));
            var point = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 0));
            var scale = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 0));
            var angle = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 0));

            // Attributes are visited in document order, and a later duplicate overwrites an
            // earlier one. Unknown attribute names match no branch and are ignored.
            foreach (System.Xml.XmlAttribute attribute in element.Attributes)
            {
                var name = attribute.Name;
                var text = attribute.Value;
                // When a value fails to parse, the code skips the continue and falls through to
                // the remaining name checks. Since the name matches none of them, the field keeps
                // its reset default.
                if (name == penColorIsEnabled)
                {
                    bool result;
                    if (bool.TryParse(text, out result))
                    {
                        this.PenColorIsEnabled = result;
                        continue;
                    }
                }

                if (name == penColor)
                {
                    uint result;
                    // Parses plain unsigned decimal text, matching uint.ToString in SaveCore.
                    // Negative or out-of-range text fails, so PenColor stays 0.
                    if (uint.TryParse(text, out result))
                    {
                        this.PenColor = result;
                        continue;
                    }
                }

                if (name == key)
                {
                    uint result;
                    if (uint.TryParse(text, out result))
                    {
                        this.Key = result;
                        continue;
                    }
                }

                if (name == point)
                {
                    Vector2 result;
                    // Vector2.TryParse must accept the text that Vector2.ToString writes in
                    // SaveCore. When it fails, Point stays Vector2.Zero.
                    if (Vector2.TryParse(text, out result))
                    {
                        this.Point = result;
                        continue;
                    }
                }

                if (name == scale)
                {
                    // DoubleType.TryParse takes its result by ref rather than out, so the local
                    // must be initialized before the call.
                    double result = 0.0;
                    if (DoubleType.TryParse(text, ref result))
                    {
                        this.Scale = result;
                        continue;
                    }
                }

                if (name == angle)
                {
                    double result;
                    // AngleType parsing pairs with AngleType.ToString in SaveCore. When parsing
                    // fails, Angle stays 0.0.
                    if (AngleType.TryParse(text, out result))
                    {
                        this.Angle = result;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// 指定した文字列リスト変更オブジェクトを使用して、
        /// 現在の要素に関する情報をデバッグ用に出力します。
        /// </summary>
        /// <param name="documentator">文字列リスト変更オブジェクト。</param>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            // The base element's debug lines are written first, and the symbol lines follow them.
            base.OutputDebugDocument(documentator);

            SymbolItem item = null;
            // The symbol name is looked up only when the documentator has a model. Without a
            // model, or when the key is absent from SymbolMap, item stays null and only the number
            // is printed.
            if (documentator.Model != null)
            {
                documentator.Model.SymbolMap.TryGetValue(this.Key, out item);
            }

            string text = this.Key.ToString();
            if (item != null)
            {
                // The name is appended directly after the number with no separator. For example,
                // key 5 with a symbol named Arrow gives "5Key(Arrow)".
                text += string.Format("Key({0})", item.Name);
            }

            // Three paragraphs are written in a fixed order: the pen settings, the key text, then
            // the placement values. The angle is formatted through AngleType and the other values
            // are passed as they are.
            documentator.AddParagraph(
                GeneratedInternalTypeHelper.DecodeString("", 17),
                this.PenColorIsEnabled, this.PenColor);
            documentator.AddParagraph(
                GeneratedInternalTypeHelper.DecodeString("", 17),
                text);
            documentator.AddParagraph(
                GeneratedInternalTypeHelper.DecodeString("", 17),
                this.Point,
                this.Scale,
                AngleType.ToString(this.Angle));
        }

        #region Private

        /// <summary>
        /// The element offers no 3D coordinate system, so callers that ask through the interface
        /// always get null.
        /// </summary>
        Nullable<MatrixPair4> ICoordinateSystemElement.Matrix3D { get { return null; } }

        Nullable<MatrixPair2D> ICoordinateSystemElement.Matrix2D
        {
            get
            {
                // The symbol's local frame has its origin at Point, is rotated by Angle and is
                // scaled equally on both axes by Scale. For example, Scale 2 gives a frame whose
                // units are twice the size of the parent's units.
                var scale = new Vector2(this.Scale, this.Scale);
                var system = new CoordinateSystem2D(this.Point, this.Angle, scale);
                return system.Matrix;
            }
        }

        ElementUniform IUniformElement.Uniform
        {
            get
            {
                // The value starts from ElementUniform.All, and the PenColor flag is OR'd in when
                // the pen color is enabled.
                var uniform = ElementUniform.All;
                if (this.PenColorIsEnabled)
                    uniform |= ElementUniform.PenColor;

                return uniform;
            }
        }

        uint IUniformElement.PenColor { get { return this.PenColor; } }

        /// <summary>
        /// The reference key shown through IReferenceElement is the same Key field, so setting it
        /// through the interface changes which symbol is drawn.
        /// </summary>
        uint IReferenceElement.Key
        {
            get { return this.Key; }
            set { this.Key = value; }
        }

        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // The bounds are computed on a local copy of Point. When the operation supplies a 2D
            // matrix, the copy is transformed and the element itself is not moved.
            var pt = this.Point;
            var mx = operation.GetMatrix2D(modifier);
            if (mx.HasValue)
                pt.TransformPoint(mx.Value);

            // types1 covers figure and hit-test bounds, and types2 covers every other purpose.
            // Both receive the same zero-size rectangle at the point, and the two SetBounds calls
            // differ only in their final argument.
            var types1 = ElementBoundsPurpose.Figure | ElementBoundsPurpose.ForHitTest;
            var types2 = ElementBoundsPurpose.All & ~types1;

            var bounds = new Rect2D(pt, Vector2.Zero);
            operation.SetBounds(bounds, types1, true, false);
            operation.SetBounds(bounds, types2, true, true);
            return true;
        }

        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            // A color is reported only when the pen color is enabled, and in that case children
            // are skipped. Otherwise the method returns false and leaves SkipsChildren unchanged.
            if (this.PenColorIsEnabled)
            {
                operation.AddColor(this.PenColor);
                operation.SkipsChildren = true;
                return true;
            }

            return false;
        }

        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            // The color is applied by reference to the field whether or not PenColorIsEnabled is
            // set. A new color is therefore stored but has no effect until the flag is turned on.
            operation.ApplyColor(ref this.PenColor);
            return true;
        }

        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            // The single point is the only primitive the element hands to the operation, and the
            // operation's result is returned as it is.
            return operation.Act(modifier, this.Point);
        }

        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            // The shared 2D hit-test implementer receives the whole element. Children are always
            // skipped afterwards, whatever the result.
            var result = HitTest2DElementImplementer.Operate(operation, modifier, this);
            operation.SkipsChildren = true;
            return result;
        }

        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            // When no matrix is available, the method returns false without touching Point or
            // setting SkipsChildren.
            var matrix = operation.GetActualMatrix(modifier);
            if (matrix.HasValue == false)
                return false;

            var mx = matrix.Value;
            // Only the position is mapped into the new coordinate system. Scale and Angle are left
            // as stored.
            this.Point.TransformPoint(mx);

            operation.SkipsChildren = true;
            return true;
        }

        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            var vector = operation.GetTranslationVector2D(modifier);
            // The translation vector is added to Point directly, without any matrix step.
            this.Point += vector;

            operation.SkipsChildren = true;
            return true;
        }

        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            var scaling = operation.GetScalingMatrix2D(modifier);
            // Scaling moves the anchor point only. The Scale field is not multiplied, so the
            // symbol's size stays the same while its position scales about the operation's origin.
            this.Point.TransformPoint(scaling);

            operation.SkipsChildren = true;
            return true;
        }

        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            var matrix = operation.GetActualMatrix(modifier);
            // As with scaling, only Point is transformed. Any rotation or scale in the matrix
            // leaves Angle and Scale untouched.
            this.Point.TransformPoint(matrix);

            operation.SkipsChildren = true;
            return true;
        }

        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            // The element contributes exactly one geometry, its Point. SetGeometries consumes one
            // entry in the same order, so the two operations must stay paired one-to-one.
            operation.Geometries.Add(this.Point);

            operation.SkipsChildren = true;
            return true;
        }

        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            operation.SkipsChildren = true;

            // The first entry is removed before its type is checked, so a non-Vector2 entry is
            // still consumed and the method returns false. This keeps the shared list aligned for
            // the elements that follow.
            var geometry = operation.Geometries[0];
            operation.Geometries.RemoveAt(0);

            if (geometry is Vector2)
            {
                this.Point = (Vector2)geometry;
                return true;
            }

            return false;
        }

        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            // A single point tracker is placed at Point. It uses the element-to-section matrix so
            // that it appears in section space, and its identifier is 0.
            var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var trackerType = TrackerType.Point;
            var point = this.Point;
            operation.AddTracker(matrix, trackerType, point, 0u);

            operation.SkipsChildren = true;
            return true;
        }

        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            // The drag vector arrives in section space. When a section-to-element matrix exists,
            // it converts the vector before the vector is added to Point. Without that matrix, the
            // vector is used as given.
            var vector = (Vector2)operation.Vector;
            var matrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
            if (matrix.HasValue)
                vector.TransformVector(matrix.Value);

            this.Point += vector;
            operation.SkipsChildren = true;
            return true;
        }

        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            Element element;
            // The operation decides whether a copy or this same instance is handed over. With
            // cloning off, later edits to the added element also change this one.
            if (operation.ClonesStandardElement)
                element = this.Clone();
            else
                element = this;

            operation.AddElement(element);
            return true;
        }

        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            // Position and angle use their default notation contexts. Scale is formatted with the
            // sheet situation and the relative-size purpose, so it reads as a ratio.
            var pointNotation = operation.GetNotation(NotationPurpose.Position);
            var scaleNotation = operation.GetNotation(NotationSituations.Sheet, NotationPurpose.RelativeSize);
            var angleNotation = operation.GetNotation(NotationPurpose.Angle);

            var p = pointNotation.ToString(this.Point.X);
            var q = pointNotation.ToString(this.Point.Y);
            var s = scaleNotation.ToString(this.Scale);
            var a = angleNotation.ToString(this.Angle);

            // The SymbolMap indexer is used directly here, whereas OutputDebugDocument uses
            // TryGetValue. This method therefore relies on the key existing in the model's map.
            var symbol = operation.Model.SymbolMap[this.Key];
            var key = string.Format(
                GeneratedInternalTypeHelper.DecodeString("", 4),
                this.Key, symbol.Name);

            // Entries are added in a fixed order: a heading, the layer, the figure, the pen color
            // (only when enabled), the key with its name, X, Y, scale and angle.
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 4), GeneratedInternalTypeHelper.DecodeString("", 4));
            operation.AddLayerInformation(this.Header.Layer);
            operation.AddFigureInformation(modifier);

            if (this.PenColorIsEnabled)
            {
                operation.AddPenColorInformation(this.PenColor);
            }

            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 4), key);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 4), p);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 4), q);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 4), s);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 4), a);
            return true;
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // This overload and the ones below are obsolete aliases that each forward to the
            // matching OperateCore overload and return its result unchanged.
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// 非推奨： OperateCore を使用してください。
        /// </summary>
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// The operation is tested against each supported type in turn, and the first match wins,
        /// so the order matters if one operation type derives from another. Unmatched operations
        /// fall through to the base implementation.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            var getBounds = operation as GetBoundsElementOperation;
            if (getBounds != null) return this.OperateCore(getBounds, modifier);

            var getPens = operation as GetPensElementOperation;
            if (getPens != null) return this.OperateCore(getPens, modifier);

            var setPen = operation as SetPenElementOperation;
            if (setPen != null) return this.OperateCore(setPen, modifier);

            var enumPrims = operation as EnumeratePrimitives2DElementOperation;
            if (enumPrims != null) return this.OperateCore(enumPrims, modifier);

            var hitTest = operation as HitTestElementOperation;
            if (hitTest != null) return this.OperateCore(hitTest, modifier);

            var changeCoordSystem = operation as ChangeCoordinateSystem2DElementOperation;
            if (changeCoordSystem != null) return this.OperateCore(changeCoordSystem, modifier);

            var translate = operation as TranslateElementOperation;
            if (translate != null) return this.OperateCore(translate, modifier);

            var scale = operation as ScaleElementOperation;
            if (scale != null) return this.OperateCore(scale, modifier);

            var transform = operation as Transform2DElementOperation;
            if (transform != null) return this.OperateCore(transform, modifier);

            var getGeoms = operation as GetGeometriesElementOperation;
            if (getGeoms != null) return this.OperateCore(getGeoms, modifier);

            var setGeoms = operation as SetGeometriesElementOperation;
            if (setGeoms != null) return this.OperateCore(setGeoms, modifier);

            var getTrackers = operation as GetTrackersElementOperation;
            if (getTrackers != null) return this.OperateCore(getTrackers, modifier);

            var track = operation as TrackElementOperation;
            if (track != null) return this.OperateCore(track, modifier);

            var disassemble = operation as DisassembleElementOperation;
            if (disassemble != null) return this.OperateCore(disassemble, modifier);

            var getInfo = operation as GetInformationElementOperation;
            if (getInfo != null) return this.OperateCore(getInfo, modifier);

            // Operations that none of the typed handlers above support are left to the base
            // element's default behavior.
            return base.OperateCore(operation, modifier);
        }

        #endregion
    }
}
