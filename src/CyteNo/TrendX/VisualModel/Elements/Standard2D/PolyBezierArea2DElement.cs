/*
 * Defines a drawable 2D element that fills and outlines an area bounded by Bezier curves, holding
 * pen thickness, dash style, color, an optional fill material and the curve area itself. Drawing
 * goes through Draw, which skips areas with no points or fewer than three, then picks a DrawCore
 * overload by the runtime type of the drawing context; each overload builds a pen and a material
 * brush and queues one draw fragment. Every other editing or query request arrives through the
 * ElementOperation dispatcher, which casts to each known operation type in turn and runs the
 * matching OperateCore. SaveCore and LoadCore carry the same fields through XML attributes plus a
 * material child element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Standard2DにおけるPolyBezierArea2DElement要素を提供します。
    /// </summary>
    public class PolyBezierArea2DElement : Element
    {
        /// <summary>
        /// Direct3D 11 2D path: builds a pen and a brush, quits when both are null because there
        /// would be nothing to draw, then queues one fragment carrying the element-to-section
        /// matrix. Unlike the GDI and WPF paths, it has no NeedsUpdateRender check first.
        /// </summary>
        void DrawCore(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            ElementPenFragmentDirect3D112D pen = context.CreatePen(this.States, (uint?)PenThickness, (uint?)PenDashStyle, PenColor, this.Material);
            // The brush is given a callback for the area's exact bounds: untransformed Bounds when
            // no matrix is supplied, otherwise the bounds under that matrix, so the material can
            // be fitted to the area as drawn.
            ElementBrushFragmentDirect3D112D brush = context.CreateMaterialBrush(modifier, this.States, this.Material, curMatrix => (!curMatrix.HasValue ? this.PolyBezierArea.Bounds : this.PolyBezierArea.GetTransformedBounds(curMatrix.Value)));
            if (pen == null && brush == null)
                return;
            Matrix2D? sectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolyBezierAreaElementDrawFragmentDirect3D112D drawFragment = new PolyBezierAreaElementDrawFragmentDirect3D112D(brush, pen, sectionMatrix, this.PolyBezierArea);
            context.AddFragment(drawFragment);
        }
        /// <summary>
        /// Returns true when the GDI context says the material needs its render refreshed; in that
        /// case it reports the rough, untransformed-by-caller bounds (requiresExact false, no extra
        /// matrix) through UpdateRender instead of drawing.
        /// </summary>
        bool NeedsUpdateRender(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(this.Material))
                return false;
            Rect2D boundsToRender = GetBoundsToRender(false, modifier, null);
            context.UpdateRender(boundsToRender);
            return true;
        }
        /// <summary>
        /// GDI path: on a pass where NeedsUpdateRender returned true, only the bounds are reported
        /// and nothing is queued; otherwise it follows the same pen, brush and fragment steps as
        /// the other back ends.
        /// </summary>
        void DrawCore(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            if (NeedsUpdateRender(context, modifier))
                return;
            ElementPenFragmentGdi2D pen = context.CreatePen(this.States, (uint?)PenThickness, (uint?)PenDashStyle, PenColor, this.Material);
            ElementBrushFragmentGdi2D brush = context.CreateMaterialBrush(modifier, this.States, this.Material, curMatrix => (!curMatrix.HasValue ? this.PolyBezierArea.Bounds : this.PolyBezierArea.GetTransformedBounds(curMatrix.Value)));
            if (pen == null && brush == null)
                return;
            Matrix2D? sectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolyBezierAreaElementDrawFragmentGdi2D drawFragment = new PolyBezierAreaElementDrawFragmentGdi2D(brush, pen, sectionMatrix, this.PolyBezierArea);
            context.AddFragment(drawFragment);
        }
        /// <summary>
        /// WPF counterpart of the GDI check: a true result means the bounds were handed to
        /// UpdateRender and the caller must skip drawing for this pass.
        /// </summary>
        bool NeedsUpdateRender(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(this.Material))
                return false;
            Rect2D boundsToRender = GetBoundsToRender(false, modifier, null);
            context.UpdateRender(boundsToRender);
            return true;
        }
        /// <summary>
        /// WPF path: the same order as GDI, first the render-refresh check, then pen and brush
        /// creation, the early exit when both are null, and one queued fragment.
        /// </summary>
        void DrawCore(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            if (NeedsUpdateRender(context, modifier))
                return;
            ElementPenFragmentWpf2D pen = context.CreatePen(this.States, (uint?)PenThickness, (uint?)PenDashStyle, PenColor, this.Material);
            ElementBrushFragmentWpf2D brush = context.CreateMaterialBrush(modifier, this.States, this.Material, curMatrix => (!curMatrix.HasValue ? this.PolyBezierArea.Bounds : this.PolyBezierArea.GetTransformedBounds(curMatrix.Value)));
            if (pen == null && brush == null)
                return;
            Matrix2D? sectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolyBezierAreaElementDrawFragmentWpf2D drawFragment = new PolyBezierAreaElementDrawFragmentWpf2D(brush, pen, sectionMatrix, this.PolyBezierArea);
            context.AddFragment(drawFragment);
        }
        /// <summary>
        /// Pen values are public fields rather than properties so SetPenElementOperation can change
        /// them in place through ref parameters; a value of 0 is treated as "not stored" by
        /// SaveCore.
        /// </summary>
        public uint PenThickness;
        public uint PenDashStyle;
        public uint PenColor;
        /// <summary>
        /// May be null, meaning no fill material; cloning, saving and debug output all test for
        /// null before using it.
        /// </summary>
        public Material Material;
        /// <summary>
        /// Assigned as a whole value by LoadCore and SetGeometries, and changed in place by the
        /// transform operations; its Points array is what Draw, translation and tracking work on.
        /// </summary>
        public PolyBezierArea2D PolyBezierArea;

        /// <summary>
        /// このインスタンスを初期化します。
        /// Standard2Dを使いBezierCurve囲まれ領域表示するためにPolyBezierArea2DElementクラスインスタンス初期化します。
        /// </summary>
        /// <param name="factory">PolyBezierArea2DElementを生成するファクトリー。</param>
        /// <param name="states">要素の状態。</param>
        /// <param name="header">要素のヘッダー。</param>
        /// <param name="penThickness">ペン太さ。</param>
        /// <param name="penDashStyle">ペンスタイル。</param>
        /// <param name="penColor">ペン色。</param>
        /// <param name="material">塗潰し素材。</param>
        /// <param name="polyBezierArea">PolyBezierArea。</param>
        protected PolyBezierArea2DElement(ElementFactory factory, ElementStates states, ElementHeader header, uint penThickness, uint penDashStyle, uint penColor, Material material, PolyBezierArea2D polyBezierArea)
            : base(factory, states, header)
        {
            // Stores every argument as given, with no validation; CloneCore uses this constructor
            // to build the copy.
            this.PenThickness = penThickness;
            this.PenDashStyle = penDashStyle;
            this.PenColor = penColor;
            this.Material = material;
            this.PolyBezierArea = polyBezierArea;
        }
        /// <summary>
        /// このインスタンスを初期化します。
        /// </summary>
        /// <param name="factory">PolyBezierArea2DElementを生成するファクトリー。</param>
        protected PolyBezierArea2DElement(ElementFactory factory)
            : base(factory)
        {
        }
        /// <summary>
        /// このインスタンスを初期化します。
        /// Standard2Dを使いBezierCurve囲まれ領域表示するためにPolyBezierArea2DElementクラスインスタンス初期化します。
        /// </summary>
        public PolyBezierArea2DElement()
            : this((ElementFactory) PolyBezierArea2DElementFactory.Instance)
        {
        }
        /// <summary>
        /// The copy shares Factory, States and Header with this element but receives clones of the
        /// material (when present) and of the area, so editing the copy's geometry or material
        /// leaves this element unchanged.
        /// </summary>
        protected override Element CloneCore()
        {
            return (Element) new PolyBezierArea2DElement(this.Factory, this.States, this.Header, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material == null ? (Material) null : this.Material.Clone(), this.PolyBezierArea.Clone());
        }
        /// <summary>
        /// Base attributes are written first. Each pen value is written only when nonzero, so a
        /// missing attribute on load means 0; the area is always written as its string form, and
        /// the material is written through its own Save only when present.
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            base.SaveCore(storer, element);
            if (this.PenThickness != 0U)
                element.SetAttribute((string) null, this.PenThickness.ToString());
            if (this.PenDashStyle != 0U)
                element.SetAttribute((string) null, this.PenDashStyle.ToString());
            if (this.PenColor != 0U)
                element.SetAttribute((string) null, this.PenColor.ToString());
            element.SetAttribute((string) null, this.PolyBezierArea.ToString());
            if (this.Material != null)
                this.Material.Save(storer, element, (string) null);
        }
        /// <summary>
        /// Resets every field before reading so that attributes missing from the XML leave 0, a
        /// null material and a default area rather than stale values from an earlier load.
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            base.LoadCore(loader, element);
            this.PenColor = this.PenDashStyle = this.PenThickness = 0U;
            this.Material = (Material) null;
            this.PolyBezierArea = default(PolyBezierArea2D);
            // Names are fetched from the loader as atomized objects so each attribute and child
            // name can be matched by reference instead of by string comparison.
            object materialName = loader.GetAtomizedName((string) null);
            object penColorName = loader.GetAtomizedName((string) null);
            object penDashStyleName = loader.GetAtomizedName((string) null);
            object penThicknessName = loader.GetAtomizedName((string) null);
            object polyBezierAreaName = loader.GetAtomizedName((string) null);
            // A value that fails to parse is skipped, leaving the reset default; attributes with
            // any other name are ignored here.
            foreach (XmlAttribute xmlAttribute in element.Attributes)
            {
                object name = xmlAttribute.Name;
                string s = xmlAttribute.Value;
                uint result;
                if (ReferenceEquals(name, penThicknessName))
                {
                    if (uint.TryParse(s, out result))
                        this.PenThickness = result;
                }
                else if (ReferenceEquals(name, penDashStyleName))
                {
                    if (uint.TryParse(s, out result))
                        this.PenDashStyle = result;
                }
                else if (ReferenceEquals(name, penColorName))
                {
                    if (uint.TryParse(s, out result))
                        this.PenColor = result;
                }
                else if (ReferenceEquals(name, polyBezierAreaName))
                {
                    PolyBezierArea2D polyBezierArea;
                    if (PolyBezierArea2D.TryParse(s, out polyBezierArea))
                        this.PolyBezierArea = polyBezierArea;
                }
            }
            // Only element children are examined; if more than one child carries the material
            // name, the last one loaded wins.
            foreach (XmlNode xmlNode in element.ChildNodes)
            {
                if (xmlNode.NodeType == XmlNodeType.Element)
                {
                    XmlElement childElement = (XmlElement) xmlNode;
                    object name = childElement.Name;
                    if (ReferenceEquals(name, materialName))
                        this.Material = Material.Load(loader, childElement);
                }
            }
        }
        /// <summary>
        /// Writes the pen values as one paragraph and the area as another, then nests the
        /// material's own output in a section only when a material exists.
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph((string) null, this.PenThickness, this.PenDashStyle, this.PenColor);
            documentator.AddParagraph((string) null, this.PolyBezierArea);
            if (this.Material != null)
            {
                documentator.BeginSection((string) null);
                ((IDebuggee) this.Material).OutputDocument(documentator);
                documentator.EndSection();
            }
        }
        /// <summary>
        /// Base drawing runs first. An area with a null point array, or with fewer than three
        /// points (for example two), is not drawn at all. Contexts are tested in the order Direct3D
        /// 11 2D, Direct2D 1, WPF, GDI, and a context of none of these types draws nothing.
        /// </summary>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            base.Draw(context, modifier);
            if (this.PolyBezierArea.Points == null)
                return;
            if (this.PolyBezierArea.Points.Length < 3)
                return;
            if (context is ElementDrawContextDirect3D112D)
                this.DrawCore((ElementDrawContextDirect3D112D) context, modifier);
            else if (context is ElementDrawContextDirect2D1)
                this.DrawCore((ElementDrawContextDirect2D1) context, modifier);
            else if (context is ElementDrawContextWpf2D)
                this.DrawCore((ElementDrawContextWpf2D) context, modifier);
            else if (context is ElementDrawContextGdi2D)
                this.DrawCore((ElementDrawContextGdi2D) context, modifier);
        }

        /// <summary>
        /// The caller's matrix and the modifier are combined by
        /// GetBoundsElementOperation.GetMatrix2D; with no resulting matrix the stored bounds are
        /// used directly. requiresExact picks exact bounds, otherwise rough ones: for example
        /// requiresExact false with no matrix returns RoughBounds, while true with a matrix returns
        /// GetTransformedBounds.
        /// </summary>
        Rect2D GetBoundsToRender(bool requiresExact, OperationElementModifier modifier, Matrix2D? matrix)
        {
            Matrix2D? actualMatrix = GetBoundsElementOperation.GetMatrix2D(modifier, matrix);
            if (requiresExact)
            {
                if (actualMatrix.HasValue)
                    return this.PolyBezierArea.GetTransformedBounds(actualMatrix.Value);
                else
                    return this.PolyBezierArea.Bounds;
            }
            if (actualMatrix.HasValue)
                return this.PolyBezierArea.GetTransformedRoughBounds(actualMatrix.Value);
            else
                return this.PolyBezierArea.RoughBounds;
        }

        /// <summary>
        /// Reports the same rectangle for the standard, current-section and section purposes, and
        /// passes requiresExact on so the operation knows whether exact or rough bounds were
        /// supplied.
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            bool requiresExact = operation.RequiresExact;
            Rect2D boundsToRender = this.GetBoundsToRender(requiresExact, modifier, operation.Matrix2D);
            operation.SetBounds(boundsToRender, ElementBoundsPurpose.Standard | ElementBoundsPurpose.InCurrentSection | ElementBoundsPurpose.InSection, requiresExact, false);
            return true;
        }
        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            // Reports all three pen values, each wrapped as a nullable with a value, so a zero is
            // still reported as a real value.
            operation.Add(new uint?(this.PenThickness), new uint?(this.PenDashStyle), new uint?(this.PenColor));
            return true;
        }
        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            // The operation receives the fields by reference and may overwrite any of them
            // directly.
            operation.Apply(ref this.PenThickness, ref this.PenDashStyle, ref this.PenColor);
            return true;
        }
        protected bool OperateCore(EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.Act(this.Material);
            return true;
        }
        protected bool OperateCore(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.AddMaterial(this.Material);
            return true;
        }
        protected bool OperateCore(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            // Passing the field by reference lets the operation replace the material, including
            // setting it to null.
            operation.UpdateMaterial(ref this.Material);
            return true;
        }
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            // Returns the operation's own result rather than always true, passing the area
            // together with the material; the meaning of the true flag rests with the operation.
            return operation.Act(modifier, this.PolyBezierArea, true, this.Material);
        }
        /// <summary>
        /// Hit testing is handed to the shared 2D implementer with this element, so it works from
        /// the element's own operations rather than from code here.
        /// </summary>
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return HitTest2DElementImplementer.Operate(operation, modifier, (Element) this);
        }
        /// <summary>
        /// Returns false and leaves the area untouched when the operation yields no matrix;
        /// otherwise the area is transformed in place.
        /// </summary>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D? actualMatrix = operation.GetActualMatrix(modifier);
            if (!actualMatrix.HasValue)
            {
                return false;
            }
            else
            {
                Matrix2D matrix = actualMatrix.Value;
                this.PolyBezierArea.Transform(matrix);
                return true;
            }
        }
        /// <summary>
        /// A null point array is a no-op that still reports success. Otherwise the translation
        /// vector is added to every point, moving the control points and anchors alike by the same
        /// offset.
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            if (this.PolyBezierArea.Points == null)
                return true;
            Vector2 translationVector2D = operation.GetTranslationVector2D(modifier);
            int index = 0;
            while (index < this.PolyBezierArea.Points.Length)
            {
                this.PolyBezierArea.Points[index] += translationVector2D;
                ++index;
            }
            return true;
        }
        /// <summary>
        /// Like translation, a null point array is accepted without change; otherwise the scaling
        /// matrix from the operation is applied to the whole area in place.
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            if (this.PolyBezierArea.Points == null)
            {
                return true;
            }
            else
            {
                Matrix2D scalingMatrix2D = operation.GetScalingMatrix2D(modifier);
                this.PolyBezierArea.Transform(scalingMatrix2D);
                return true;
            }
        }
        /// <summary>
        /// Applies the operation's matrix to the area in place; unlike translation and scaling,
        /// there is no test for a null point array before the call.
        /// </summary>
        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D actualMatrix = operation.GetActualMatrix(modifier);
            this.PolyBezierArea.Transform(actualMatrix);
            return true;
        }
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            // Adds a clone rather than the stored area, so changes made through the operation's
            // list do not reach this element.
            operation.Geometries.Add((object) this.PolyBezierArea.Clone());
            return true;
        }
        /// <summary>
        /// Consumes the first entry of the geometry list, so the list must hold at least one item;
        /// removing it lets each element in turn take the next geometry. The entry is removed even
        /// when its type is not accepted and false is returned.
        /// </summary>
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            object geometry = operation.Geometries[0];
            operation.Geometries.RemoveAt(0);
            if (geometry is PolyBezierArea2D)
            {
                this.PolyBezierArea = (PolyBezierArea2D) geometry;
                return true;
            }
            // A holed curve area cannot be held by this element, so a replacement
            // HoledPolyCurveArea2DElement is built that copies states, header and pen values,
            // takes a cloned material, and is handed back as ConvertedElement; this element's own
            // area is left unchanged.
            if (geometry is HoledPolyCurveArea2D)
            {
                HoledPolyCurveArea2D item = (HoledPolyCurveArea2D) geometry;
                HoledPolyCurveArea2DElement outerBorderElement = new HoledPolyCurveArea2DElement();
                outerBorderElement.States = this.States;
                outerBorderElement.Header = this.Header;
                outerBorderElement.PenThickness = this.PenThickness;
                outerBorderElement.PenDashStyle = this.PenDashStyle;
                outerBorderElement.PenColor = this.PenColor;
                outerBorderElement.Material = this.Material == null ? (Material) null : this.Material.Clone();
                outerBorderElement.HoledPolyCurveArea = item;
                operation.ConvertedElement = (Element) outerBorderElement;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Trackers are built by the shared PolyBezier2DElement helper from the point array and the
        /// area's edges, with the same true flag that Track also passes.
        /// </summary>
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            return PolyBezier2DElement.AddTrackers(operation, modifier, this.PolyBezierArea.Points, (IEnumerable<Bezier2D>) this.PolyBezierArea.Edges, true);
        }
        /// <summary>
        /// Dragging a tracker is delegated to the same helper, which works on the Points array
        /// itself, so moved points change this element's area directly.
        /// </summary>
        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            return PolyBezier2DElement.Track(operation, modifier, this.PolyBezierArea.Points, true);
        }
        protected bool OperateCore(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            // The material is given a bounds callback, as when drawing, that returns exact bounds,
            // transformed when a matrix is supplied.
            operation.AddMaterial(this.Material, modifier, matrix => (!matrix.HasValue ? this.PolyBezierArea.Bounds : this.PolyBezierArea.GetTransformedBounds(matrix.Value)));
            return true;
        }
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            // When the operation asks for clones, a copy made through CloneCore is added;
            // otherwise this very instance is added, and later edits to it affect the result.
            Element element = operation.ClonesStandardElement ? this.Clone() : (Element) this;
            operation.AddElement(element);
            return true;
        }
        /// <summary>
        /// Builds a fixed sequence of entries: type name, layer, figure, the three pen values, edge
        /// count, then the first point's X and Y formatted by the information notation. With a null
        /// point array, the count and coordinates stay null; with an empty array, only the
        /// coordinates stay null.
        /// </summary>
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            OutputNotation notation = operation.GetNotation(NotationPurpose.Information);
            string length = null;
            string _x = null;
            string _y = null;
            if (this.PolyBezierArea.Points != null)
            {
                length = this.PolyBezierArea.Edges.Count<Bezier2D>().ToString();
                if (this.PolyBezierArea.Points.Length > 0)
                {
                    Vector2 vector2 = this.PolyBezierArea.Points[0];
                    _x = notation.ToString((object) vector2.X);
                    _y = notation.ToString((object) vector2.Y);
                }
            }
            // The same text serves as both key and value for the type entry and as the key for the
            // count and coordinate entries.
            string index = "BezierArea2D";
            operation.AddInformation(index, index);
            operation.AddLayerInformation(new uint?(this.Header.Layer));
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(this.PenThickness);
            operation.AddPenDashStyleInformation(this.PenDashStyle);
            operation.AddPenColorInformation(this.PenColor);
            operation.AddInformation(index, length);
            operation.AddInformation(index, _x);
            operation.AddInformation(index, _y);
            return true;
        }
        /// <summary>
        /// Each of the hidden, obsolete Operate overloads below only forwards to the OperateCore
        /// overload with the same operation type and returns its result.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(EnumerateMaterials2DElementOperation,OperationElementModifier )")]
        protected bool Operate(EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetMaterial2DElementOperation,OperationElementModifier )")]
        protected bool Operate(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetMaterial2DElementOperation,OperationElementModifier )")]
        protected bool Operate(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleMaterial2DElementOperation,OperationElementModifier )")]
        protected bool Operate(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }
        /// <summary>
        /// Tries each supported operation type with an as-cast in a fixed order and runs the first
        /// overload that matches; an operation matching none of them goes to the base class, which
        /// decides the result.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            GetBoundsElementOperation getBoundsEo = operation as GetBoundsElementOperation;
            if (getBoundsEo != null)
                return this.OperateCore(getBoundsEo, modifier);
            GetPensElementOperation getPensEo = operation as GetPensElementOperation;
            if (getPensEo != null)
                return this.OperateCore(getPensEo, modifier);
            SetPenElementOperation setPenEo = operation as SetPenElementOperation;
            if (setPenEo != null)
                return this.OperateCore(setPenEo, modifier);
            EnumerateMaterials2DElementOperation enumerateMaterials2DEo = operation as EnumerateMaterials2DElementOperation;
            if (enumerateMaterials2DEo != null)
                return this.OperateCore(enumerateMaterials2DEo, modifier);
            GetMaterial2DElementOperation getMaterial2DEo = operation as GetMaterial2DElementOperation;
            if (getMaterial2DEo != null)
                return this.OperateCore(getMaterial2DEo, modifier);
            SetMaterial2DElementOperation setMaterial2DEo = operation as SetMaterial2DElementOperation;
            if (setMaterial2DEo != null)
                return this.OperateCore(setMaterial2DEo, modifier);
            EnumeratePrimitives2DElementOperation enumeratePrimitives2DEo = operation as EnumeratePrimitives2DElementOperation;
            if (enumeratePrimitives2DEo != null)
                return this.OperateCore(enumeratePrimitives2DEo, modifier);
            HitTestElementOperation hitTestEo = operation as HitTestElementOperation;
            if (hitTestEo != null)
                return this.OperateCore(hitTestEo, modifier);
            ChangeCoordinateSystem2DElementOperation changeCoordinateSystemEo = operation as ChangeCoordinateSystem2DElementOperation;
            if (changeCoordinateSystemEo != null)
                return this.OperateCore(changeCoordinateSystemEo, modifier);
            TranslateElementOperation transEo = operation as TranslateElementOperation;
            if (transEo != null)
                return this.OperateCore(transEo, modifier);
            ScaleElementOperation scaleEo = operation as ScaleElementOperation;
            if (scaleEo != null)
                return this.OperateCore(scaleEo, modifier);
            Transform2DElementOperation transformEo = operation as Transform2DElementOperation;
            if (transformEo != null)
                return this.OperateCore(transformEo, modifier);
            GetGeometriesElementOperation getGeometriesEo = operation as GetGeometriesElementOperation;
            if (getGeometriesEo != null)
                return this.OperateCore(getGeometriesEo, modifier);
            SetGeometriesElementOperation setGeometriesEo = operation as SetGeometriesElementOperation;
            if (setGeometriesEo != null)
                return this.OperateCore(setGeometriesEo, modifier);
            GetTrackersElementOperation getTrackersEo = operation as GetTrackersElementOperation;
            if (getTrackersEo != null)
                return this.OperateCore(getTrackersEo, modifier);
            TrackElementOperation trackEo = operation as TrackElementOperation;
            if (trackEo != null)
                return this.OperateCore(trackEo, modifier);
            DisassembleMaterial2DElementOperation disassembleMaterial2DEo = operation as DisassembleMaterial2DElementOperation;
            if (disassembleMaterial2DEo != null)
                return this.OperateCore(disassembleMaterial2DEo, modifier);
            DisassembleElementOperation disassembleEo = operation as DisassembleElementOperation;
            if (disassembleEo != null)
                return this.OperateCore(disassembleEo, modifier);
            GetInformationElementOperation getInformationEo = operation as GetInformationElementOperation;
            if (getInformationEo != null)
                return this.OperateCore(getInformationEo, modifier);
            return base.OperateCore(operation, modifier);
        }

        /// <summary>
        /// Direct2D 1 path: builds a pen and a brush like the others, with no render-refresh check,
        /// and returns early when both are null. The fragment is cast to the Direct2D 1 base
        /// fragment type to match what AddFragment takes.
        /// </summary>
        void DrawCore(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            ElementPenFragmentDirect2D1 pen = context.CreatePen(this.States, (uint?)this.PenThickness, (uint?)this.PenDashStyle, this.PenColor, this.Material);
            ElementBrushFragmentDirect2D1 brush = context.CreateMaterialBrush(modifier, this.States, this.Material, curMatrix => (!curMatrix.HasValue ? this.PolyBezierArea.Bounds : this.PolyBezierArea.GetTransformedBounds(curMatrix.Value)));
            if (pen == null && brush == null)
                return;
            Matrix2D? sectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolyBezierAreaElementDrawFragmentDirect2D1 drawFragment = new PolyBezierAreaElementDrawFragmentDirect2D1(brush, pen, sectionMatrix, this.PolyBezierArea);
            context.AddFragment((ElementDrawFragmentDirect2D1) drawFragment);
        }
    }
}
