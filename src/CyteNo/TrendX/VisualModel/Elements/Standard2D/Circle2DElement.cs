/*
 * Represents a 2D circle element that holds pen settings, an optional material and a Circle2D, and
 * saves them to XML attributes plus a Material child element. Draw picks one of six
 * device-specific DrawCore overloads by the runtime type of the draw context. Each overload builds
 * a pen and brush, or colors, and adds a draw fragment, or returns early when there is nothing to
 * draw. Edit and query requests arrive as ElementOperation objects through the OperateCore
 * dispatcher, which sends each known type to a typed overload and leaves the rest to the base
 * class. Transforms or geometry replacements that cannot keep a circle build a replacement element
 * and return it through ConvertedElement, leaving this element's fields unchanged.
 */
using System;
using System.Xml;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Its fields are public and several operations pass them by ref, so operation objects can
    /// overwrite them directly without going through this class.
    /// </summary>
    public class Circle2DElement : Element
    {
        /// <summary>
        /// For this and the next two pen fields, zero acts as the default. SaveCore omits the
        /// attribute when the value is zero, and LoadCore resets the field to zero before reading,
        /// so a zero value round-trips as a missing attribute.
        /// </summary>
        public uint PenThickness;
        public uint PenDashStyle;
        public uint PenColor;
        /// <summary>
        /// May be null. SaveCore then writes no Material child, CloneCore and the conversion paths
        /// copy null, and the draw and material operations receive null as is.
        /// </summary>
        public Material Material;
        /// <summary>
        /// Used as the element's geometry in element coordinates. Bounds, trackers, dimensions and
        /// fragments are all derived from its Center and Radius.
        /// </summary>
        public Circle2D Circle;

        /// <summary>
        /// Full constructor used by CloneCore to rebuild an element from existing values. It
        /// assigns each argument without validation.
        /// </summary>
        protected Circle2DElement(
            ElementFactory factory, ElementStates states, ElementHeader header,
            uint penThickness, uint penDashStyle, uint penColor, Material material,
            Circle2D circle) :
            base(factory, states, header)
        {
            this.PenThickness = penThickness;
            this.PenDashStyle = penDashStyle;
            this.PenColor = penColor;
            this.Material = material;
            this.Circle = circle;
        }

        /// <summary>
        /// Leaves every field at its default (zero pens, null material, default circle), the same
        /// starting state LoadCore resets to.
        /// </summary>
        protected Circle2DElement(ElementFactory factory) :
            base(factory)
        {
        }

        /// <summary>
        /// Public entry point that binds the element to the shared Circle2DElementFactory instance.
        /// </summary>
        public Circle2DElement() :
            this(Circle2DElementFactory.Instance)
        {
        }

        /// <summary>
        /// Only Material is cloned; States, Header and Circle are passed as they are. A null
        /// material stays null instead of failing on Clone.
        /// </summary>
        protected override Element CloneCore()
        {
            return new Circle2DElement(
                this.Factory, this.States, this.Header,
                this.PenThickness, this.PenDashStyle, this.PenColor,
                this.Material != null ? this.Material.Clone() : null,
                this.Circle);
        }

        /// <summary>
        /// Calls the base first so that shared header data is written before the circle-specific
        /// attributes on the same XML element.
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            base.SaveCore(storer, element);
            if (this.PenThickness != 0)
                element.SetAttribute("PenThickness", this.PenThickness.ToString());
            if (this.PenDashStyle != 0)
                element.SetAttribute("PenDashStyle", this.PenDashStyle.ToString());
            if (this.PenColor != 0)
                element.SetAttribute("PenColor", this.PenColor.ToString());
            // Always written, even for a default circle. LoadCore reads it back with
            // Circle2D.TryParse, so the text produced by ToString and the text TryParse accepts
            // must stay compatible.
            element.SetAttribute("Circle", this.Circle.ToString());
            // Material.Save is given the name "Material". LoadCore recognises the material only as
            // a child element with exactly that name.
            if (this.Material != null)
                this.Material.Save(storer, element, "Material");
        }

        /// <summary>
        /// Fills this element from XML written by SaveCore. Attributes and children it does not
        /// recognise are ignored, and values that cannot be parsed fall back to the defaults set at
        /// the start.
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            base.LoadCore(loader, element);
            // Reset before reading so that a missing attribute or child, or a value that fails to
            // parse, leaves a known default rather than whatever the element held before.
            this.PenThickness = this.PenDashStyle = this.PenColor = 0;
            this.Material = null;
            this.Circle = new Circle2D();
            // Names are compared by reference further down, so these atomized strings must be the
            // same instances the XML document uses for its names; a name that is equal but not
            // atomized would never match.
            object penThicknessName = loader.GetAtomizedName("PenThickness");
            object penDashStyleName = loader.GetAtomizedName("PenDashStyle");
            object penColorName = loader.GetAtomizedName("PenColor");
            object materialName = loader.GetAtomizedName("Material");
            object circleName = loader.GetAtomizedName("Circle");
            // Attributes are taken in document order. Each one matches at most one of the known
            // names, and attributes already consumed by the base LoadCore fall through to the
            // final break.
            foreach (XmlAttribute attribute in element.Attributes)
            {
                object name = attribute.Name;
                string value = attribute.Value;
                // The do-while(false) block is a breakable scope. Each branch leaves with break,
                // whether parsing succeeds or fails, so the later name checks never run for an
                // attribute that has already matched.
                do
                {
                    if (object.ReferenceEquals(name, penThicknessName))
                    {
                        uint penThickness;
                        // A value such as "-1" or "abc" fails uint.TryParse, so the break leaves
                        // PenThickness at the zero set earlier. The dash style and color branches
                        // below behave the same way.
                        if (!uint.TryParse(value, out penThickness))
                            break;
                        this.PenThickness = penThickness;
                        break;
                    }

                    if (object.ReferenceEquals(name, penDashStyleName))
                    {
                        uint penDashStyle;
                        if (!uint.TryParse(value, out penDashStyle))
                            break;
                        this.PenDashStyle = penDashStyle;
                        break;
                    }

                    if (object.ReferenceEquals(name, penColorName))
                    {
                        uint penColor;
                        if (!uint.TryParse(value, out penColor))
                            break;
                        this.PenColor = penColor;
                        break;
                    }

                    if (object.ReferenceEquals(name, circleName))
                    {
                        Circle2D circle;
                        // If parsing fails, Circle keeps the new Circle2D assigned at the top of
                        // this method.
                        if (!Circle2D.TryParse(value, out circle))
                            break;
                        this.Circle = circle;
                        break;
                    }

                    break;
                }
                while (false);
            }

            // Only element nodes are considered, so text, comments and whitespace between children
            // are skipped. If several Material children are present, each one is loaded in turn
            // and the last one wins.
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                XmlElement childElement = (XmlElement)node;
                object name = childElement.Name;
                do
                {
                    if (object.ReferenceEquals(name, materialName))
                    {
                        this.Material = Material.Load(loader, childElement);
                        break;
                    }

                    break;
                }
                while (false);
            }
        }

        /// <summary>
        /// The three pen values go into a single paragraph labelled "PenThickness". The material
        /// gets its own section only when one is set.
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph("PenThickness",
                this.PenThickness, this.PenDashStyle, this.PenColor);
            documentator.AddParagraph("Circle",
                this.Circle);
            if (this.Material != null)
            {
                documentator.BeginSection("Material");
                ((IDebuggee)this.Material).OutputDocument(documentator);
                documentator.EndSection();
            }
        }

        /// <summary>
        /// The base Draw runs first. The type checks then run in this order and the first match
        /// wins, so if one context type derives from another, reordering the checks would change
        /// which DrawCore runs. A context of any other type gets nothing drawn here.
        /// </summary>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            base.Draw(context, modifier);
            if (context is ElementDrawContextDirect3D112D)
            {
                this.DrawCore(
                    (ElementDrawContextDirect3D112D)context, modifier);
            }
            else
            if (context is ElementDrawContextDirect2D1)
            {
                this.DrawCore(
                    (ElementDrawContextDirect2D1)context, modifier);
            }
            else
            if (context is ElementDrawContextDirect3D11)
            {
                this.DrawCore(
                    (ElementDrawContextDirect3D11)context, modifier);
            }
            else
            if (context is ElementDrawContextWpf2D)
            {
                this.DrawCore(
                    (ElementDrawContextWpf2D)context, modifier);
            }
            else
            if (context is ElementDrawContextGdi2D)
            {
                this.DrawCore(
                    (ElementDrawContextGdi2D)context, modifier);
            }
            else
            if (context is ElementDrawContextDirect3D9)
            {
                this.DrawCore(
                    (ElementDrawContextDirect3D9)context, modifier);
            }
        }

        #region private draw methods
        /// <summary>
        /// The brush receives a bounds callback: with no matrix it returns the untransformed circle
        /// bounds, and with a matrix it returns the exact transformed bounds, presumably so the
        /// material can be fitted to the area it fills.
        /// </summary>
        private void DrawCore(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            var pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material);
            var brush = context.CreateMaterialBrush(modifier, this.States, this.Material,
                delegate(Matrix2D? curMatrix)
                {
                    if (!curMatrix.HasValue) return Circle.Bounds;
                    return this.Circle.GetTransformedBounds(curMatrix.Value);
                });
            // If neither a pen nor a brush was produced, there is nothing to stroke or fill, so no
            // fragment is added.
            if (pen == null && brush == null) return;
            var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var fragment = new CircleElementDrawFragmentDirect3D112D(brush, pen, elementToSectionMatrix, Circle);
            context.AddFragment(fragment);
        }

        /// <summary>
        /// This path works with colors and the element-to-world 3D matrix instead of pen and brush
        /// objects.
        /// </summary>
        private void DrawCore(ElementDrawContextDirect3D11 context, OperationElementModifier modifier)
        {
            var materialColor = context.GetMaterialColor(this.States, this.Material);
            var assistantColor = context.GetAssistantPenColor(this.Material);
            // A fragment is added only when at least one of the two colors has a nonzero alpha, so
            // a circle whose colors are both fully transparent is skipped.
            if (materialColor.A == 0 && assistantColor.A == 0) return;
            var elementToWorldMatrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
            var fragment = new CircleElementDrawFragmentDirect3D11(materialColor, assistantColor, elementToWorldMatrix, Circle);
            context.AddFragment(fragment);
        }

        /// <summary>
        /// When the context reports that the material needs a render update, this asks for one over
        /// the rough 2D bounds (exact false, no extra matrix) and returns true. The caller then
        /// stops drawing for this pass.
        /// </summary>
        private bool UpdateRender(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(this.Material))
                return false;
            Rect2D rect = this.GetBounds2D(false, modifier, null);
            context.UpdateRender(rect);
            return true;
        }

        private void DrawCore(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            // The loop runs its body at most once and acts as a breakable block: break continues
            // to normal drawing, and return ends drawing because a render update was requested
            // instead.
            for (; ; )
            {
                if (!this.UpdateRender(context, modifier))
                    break;
                return;
            }
            // The pen, brush and fragment steps match the Direct3D11 2D path, except that the
            // fragment type is specific to GDI.
            var pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material);
            var brush = context.CreateMaterialBrush(modifier, this.States, this.Material,
                delegate(Matrix2D? curMatrix)
                {
                    if (!curMatrix.HasValue) return Circle.Bounds;
                    return this.Circle.GetTransformedBounds(curMatrix.Value);
                });
            if (pen == null && brush == null) return;
            var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var fragment = new CircleElementDrawFragmentGdi2D(brush, pen, elementToSectionMatrix, Circle);
            context.AddFragment(fragment);
        }

        /// <summary>
        /// Same logic as the GDI overload, applied to the WPF context.
        /// </summary>
        private bool UpdateRender(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(this.Material))
                return false;
            Rect2D rect = this.GetBounds2D(false, modifier, null);
            context.UpdateRender(rect);
            return true;
        }

        private void DrawCore(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            // Single-pass loop: normal drawing continues only when no render update was needed.
            for (; ; )
            {
                if (!this.UpdateRender(context, modifier))
                    break;
                return;
            }
            var pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material);
            var brush = context.CreateMaterialBrush(modifier, this.States, this.Material,
                delegate(Matrix2D? curMatrix)
                {
                    if (!curMatrix.HasValue) return Circle.Bounds;
                    return this.Circle.GetTransformedBounds(curMatrix.Value);
                });
            if (pen == null && brush == null) return;
            var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var fragment = new CircleElementDrawFragmentWpf2D(brush, pen, elementToSectionMatrix, Circle);
            context.AddFragment(fragment);
        }

        /// <summary>
        /// Same steps as the Direct3D11 2D path, with no render-update step before them.
        /// </summary>
        private void DrawCore(ElementDrawContextDirect2D1 context,
            OperationElementModifier modifier)
        {
            var pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material);
            var brush = context.CreateMaterialBrush(modifier, this.States, this.Material,
                delegate(Matrix2D? curMatrix)
                {
                    if (!curMatrix.HasValue) return Circle.Bounds;
                    return this.Circle.GetTransformedBounds(curMatrix.Value);
                });
            if (pen == null && brush == null) return;
            var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var fragment = new CircleElementDrawFragmentDirect2D1(brush, pen, elementToSectionMatrix, Circle);
            context.AddFragment(fragment);
        }

        /// <summary>
        /// Follows the Direct3D11 3D path, and also fetches the shared 2D resource and the
        /// circle-specific resource from the model's resource store so that the fragment can use
        /// them.
        /// </summary>
        private void DrawCore(ElementDrawContextDirect3D9 context,
            OperationElementModifier modifier)
        {
            var model = context.Model;
            var view = context.View;
            var materialColor = context.GetMaterialColor(this.States, this.Material);
            var assistantColor = context.GetAssistantPenColor(this.Material);
            // Skipped when both colors are fully transparent, before any resources are looked up.
            if (materialColor.A == 0 && assistantColor.A == 0) return;
            var elementToWorldMatrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
            var resources = model.ElementTypeResources;
            var common2DResource = resources.GetItem<Common2DElementTypeResourceDirect3D9>();
            var resource = resources.GetItem<Circle2DElementTypeResourceDirect3D9>();
            var fragment = new Circle2DElementDrawFragmentDirect3D9(common2DResource, resource,
                materialColor, assistantColor, elementToWorldMatrix, Circle);
            context.AddFragment(fragment);
        }
        #endregion

        #region CalcBounds2DCore
        /// <summary>
        /// Combines the modifier with the optional extra matrix through
        /// GetBoundsElementOperation.GetMatrix2D. exact selects the exact bounds, and false selects
        /// the rough variants. Without a combined matrix, the untransformed bounds are returned.
        /// </summary>
        private Rect2D GetBounds2D(bool exact,
            OperationElementModifier modifier, Matrix2D? matrix)
        {
            Matrix2D? matrix2D = GetBoundsElementOperation.GetMatrix2D(modifier, matrix);
            if (exact)
            {
                if (matrix2D.HasValue)
                    return this.Circle.GetTransformedBounds(matrix2D.Value);
                return this.Circle.Bounds;
            }
            if (matrix2D.HasValue)
                return this.Circle.GetTransformedRoughBounds(matrix2D.Value);
            return this.Circle.RoughBounds;
        }
        #endregion

        #region OperateCore
        /// <summary>
        /// Reports the element's bounds in one of two forms. With a view that is not a logical
        /// view, it gives 3D bounds; otherwise it gives 2D bounds whose exactness follows
        /// RequiresExact.
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation,
            OperationElementModifier modifier)
        {
            if (operation.View != null &&
                (operation.View.Behavior & ViewBehavior.LogicalView) == 0)
            {
                // The 2D bounds are widened to a Rect3D and then passed through the 3D matrix, if
                // there is one. The third SetBounds argument is true here, while the 2D branch
                // passes the operation's RequiresExact.
                Rect3D rect3D = (Rect3D)this.Circle.Bounds;
                Matrix4? matrix3D = operation.GetMatrix3D(modifier);
                if (matrix3D != null)
                    rect3D = rect3D.GetTransformedBounds(matrix3D.Value);
                operation.SetBounds(rect3D,
                    ElementBoundsPurpose.Intact | ElementBoundsPurpose.Normal, true, false);
                return true;
            }
            bool fetch = operation.RequiresExact;
            Rect2D rect = this.GetBounds2D(fetch, modifier, operation.Matrix2D);
            operation.SetBounds(rect,
                ElementBoundsPurpose.Intact | ElementBoundsPurpose.Normal, fetch, false);
            return true;
        }

        /// <summary>
        /// Reports the three current pen values as one entry.
        /// </summary>
        protected bool OperateCore(GetPensElementOperation operation,
            OperationElementModifier modifier)
        {
            operation.Add(this.PenThickness, this.PenDashStyle, this.PenColor);
            return true;
        }

        /// <summary>
        /// Passing the fields by ref lets the operation overwrite any of the three pen values in
        /// place.
        /// </summary>
        protected bool OperateCore(SetPenElementOperation operation,
            OperationElementModifier modifier)
        {
            operation.Apply(ref this.PenThickness, ref this.PenDashStyle, ref this.PenColor);
            return true;
        }

        /// <summary>
        /// Hands over the material, which may be null.
        /// </summary>
        protected bool OperateCore(EnumerateMaterials2DElementOperation operation,
            OperationElementModifier modifier)
        {
            operation.Act(this.Material);
            return true;
        }

        protected bool OperateCore(GetMaterial2DElementOperation operation,
            OperationElementModifier modifier)
        {
            operation.AddMaterial(this.Material);
            return true;
        }

        /// <summary>
        /// By ref, so the operation can replace the material or set it to null directly.
        /// </summary>
        protected bool OperateCore(SetMaterial2DElementOperation operation,
            OperationElementModifier modifier)
        {
            operation.UpdateMaterial(ref this.Material);
            return true;
        }

        /// <summary>
        /// Unlike most overloads here, the result comes from the operation itself rather than
        /// always being true.
        /// </summary>
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return operation.Act(modifier, Circle, true, this.Material);
        }

        /// <summary>
        /// Hit testing is delegated to the shared 2D implementer, which receives this element.
        /// </summary>
        protected bool OperateCore(HitTestElementOperation operation,
            OperationElementModifier modifier)
        {
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }

        /// <summary>
        /// Returns false and changes nothing when no actual matrix is available. Otherwise
        /// TransformSuitably reports 0 when the result is still a circle, which replaces Circle in
        /// place, or 1 when only an ellipse fits. Any other result leaves the element unchanged and
        /// still returns true.
        /// </summary>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation,
            OperationElementModifier modifier)
        {
            Matrix2D? matrix2D = operation.GetActualMatrix(modifier);
            if (matrix2D == null)
                return false;
            Matrix2D matrix = matrix2D.Value;
            Circle2D transformedCircle;
            Ellipse2D transformedEllipse;
            int convertType = Circle2D.TransformSuitably(Circle, matrix,
                out transformedCircle, out transformedEllipse);
            switch (convertType)
            {
                case 0:
                    {
                        this.Circle = transformedCircle;
                        break;
                    }

                case 1:
                    {
                        // The ellipse element copies States, Header, the pen values and a clone of
                        // the material, so the replacement looks the same. This element is not
                        // modified and is only replaced by whatever consumes ConvertedElement.
                        Ellipse2DElement ellipseElement = new Ellipse2DElement();
                        ellipseElement.States = this.States;
                        ellipseElement.Header = this.Header;
                        ellipseElement.PenThickness = this.PenThickness;
                        ellipseElement.PenDashStyle = this.PenDashStyle;
                        ellipseElement.PenColor = this.PenColor;
                        Ellipse2DElement nonstandardEllipseElement = ellipseElement;
                        nonstandardEllipseElement.Material = this.Material != null ? this.Material.Clone() : null;
                        nonstandardEllipseElement.Ellipse = transformedEllipse;
                        operation.ConvertedElement = nonstandardEllipseElement;
                        break;
                    }
            }
            return true;
        }

        /// <summary>
        /// Moves the center by the translation vector and keeps the radius. For example, center (1,
        /// 2) plus vector (3, -1) gives center (4, 1).
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation,
            OperationElementModifier modifier)
        {
            Vector2 vector2 = operation.GetTranslationVector2D(modifier);
            this.Circle.Center += vector2;
            return true;
        }

        /// <summary>
        /// The circle is transformed with TransformOrthogonally. This overload has no ellipse
        /// conversion path.
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation,
            OperationElementModifier modifier)
        {
            Matrix2D matrix2D = operation.GetScalingMatrix2D(modifier);
            this.Circle.TransformOrthogonally(matrix2D);
            return true;
        }

        /// <summary>
        /// The matrix is not nullable here. When the operation allows conversion, the method
        /// behaves like the coordinate-system change: it updates in place for result 0 or produces
        /// an ellipse element for result 1.
        /// </summary>
        protected bool OperateCore(Transform2DElementOperation operation,
            OperationElementModifier modifier)
        {
            Matrix2D matrix2D = operation.GetActualMatrix(modifier);
            if (operation.AllowsConvertElement)
            {
                Circle2D transformedCircle;
                Ellipse2D transformedEllipse;
                int convertType = Circle2D.TransformSuitably(
                    this.Circle, matrix2D,
                    out transformedCircle, out transformedEllipse);
                switch (convertType)
                {
                    case 0:
                        this.Circle = transformedCircle;
                        break;

                    case 1:
                        Ellipse2DElement ellipse2DElement = new Ellipse2DElement();
                        ellipse2DElement.States = this.States;
                        ellipse2DElement.Header = this.Header;
                        ellipse2DElement.PenThickness = this.PenThickness;
                        ellipse2DElement.PenDashStyle = this.PenDashStyle;
                        ellipse2DElement.PenColor = this.PenColor;
                        Ellipse2DElement nonstandardEllipseElement = ellipse2DElement;
                        nonstandardEllipseElement.Material = this.Material != null ? this.Material.Clone() : null;
                        nonstandardEllipseElement.Ellipse = transformedEllipse;
                        operation.ConvertedElement = nonstandardEllipseElement;
                        break;
                }
                return true;
            }
            // When conversion is not allowed, the element must stay a circle, so
            // TransformOrthogonally is used whatever the matrix.
            this.Circle.TransformOrthogonally(matrix2D);
            return true;
        }

        /// <summary>
        /// Appends the circle to the operation's list, so several elements can add to a shared list
        /// in turn.
        /// </summary>
        protected bool OperateCore(GetGeometriesElementOperation operation,
            OperationElementModifier modifier)
        {
            operation.Geometries.Add(this.Circle);
            return true;
        }

        /// <summary>
        /// Takes the first geometry from the list and removes it, so elements processed one after
        /// another each take the next entry. The removal happens before the type check, so an
        /// unsupported geometry is also taken off the list when false is returned.
        /// </summary>
        protected bool OperateCore(SetGeometriesElementOperation operation,
            OperationElementModifier modifier)
        {
            var geometry = operation.Geometries[0];
            operation.Geometries.RemoveAt(0);
            if (geometry is Circle2D)
            {
                this.Circle = (Circle2D)geometry;
                return true;
            }
            // A holed poly-curve area cannot be stored in a circle, so an element of that type is
            // built with the same States, Header, pens and a cloned material, and is returned
            // through ConvertedElement.
            if (geometry is HoledPolyCurveArea2D)
            {
                HoledPolyCurveArea2D holedPolyCurveArea = (HoledPolyCurveArea2D)geometry;
                HoledPolyCurveArea2DElement holedPolyCurveAreaElement = new HoledPolyCurveArea2DElement();
                holedPolyCurveAreaElement.States = this.States;
                holedPolyCurveAreaElement.Header = this.Header;
                holedPolyCurveAreaElement.PenThickness = this.PenThickness;
                holedPolyCurveAreaElement.PenDashStyle = this.PenDashStyle;
                holedPolyCurveAreaElement.PenColor = this.PenColor;
                holedPolyCurveAreaElement.Material = this.Material != null ? this.Material.Clone() : null;
                holedPolyCurveAreaElement.HoledPolyCurveArea = holedPolyCurveArea;
                operation.ConvertedElement = holedPolyCurveAreaElement;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds four radius trackers at +X, +Y, -X and -Y from the center, tagged 0 to 3, then a
        /// free-translate tracker at the center. For example, center (10, 5) and radius 2 give (12,
        /// 5), (10, 7), (8, 5) and (10, 3).
        /// </summary>
        protected bool OperateCore(GetTrackersElementOperation operation,
            OperationElementModifier modifier)
        {
            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            TrackerType type = TrackerType.Circle;
            Vector2 point;
            uint tag = 0;
            point = Circle.Center;
            point.X += Circle.Radius;
            // Points are in element coordinates, and the element-to-section matrix is passed with
            // each point to convert it.
            operation.AddTracker(matrix, type, point, tag++);
            point = Circle.Center;
            point.Y += Circle.Radius;
            operation.AddTracker(matrix, type, point, tag++);
            point = Circle.Center;
            point.X -= Circle.Radius;
            operation.AddTracker(matrix, type, point, tag++);
            point = Circle.Center;
            point.Y -= Circle.Radius;
            operation.AddTracker(matrix, type, point, tag++);
            type = TrackerType.FreeTranslate;
            point = Circle.Center;
            // Tags restart at 0 for the translate tracker, so a tag is unique only together with
            // its tracker type.
            tag = 0;
            operation.AddTracker(matrix, type, point, tag++);
            return true;
        }

        /// <summary>
        /// The tracker point and drag vector arrive in section coordinates and are moved into
        /// element coordinates first. This keeps the center and radius in the same space as the
        /// tracker point, even when the element is placed under a transform.
        /// </summary>
        protected bool OperateCore(TrackElementOperation operation,
            OperationElementModifier modifier)
        {
            Vector2 point = (Vector2)operation.Tracker.Point;
            Vector2 vector = (Vector2)operation.Vector;
            Matrix2D? matrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
            if (matrix != null)
            {
                point.TransformPoint(matrix.Value);
                vector.TransformVector(matrix.Value);
            }
            switch (operation.Tracker.Type)
            {
                case TrackerType.Circle:
                    {
                        // Every Circle tracker resizes the circle the same way: the new radius is
                        // the distance from the center to the dragged point. For example, center
                        // (0, 0), tracker (2, 0) and drag (1, 1) give point (3, 1) and radius √10
                        // ≈ 3.16.
                        Vector2 vector3 = (point + vector) - Circle.Center;
                        double radius = vector3.Length;
                        // A near-zero radius is rejected. Leaving the switch then returns false
                        // with the radius unchanged.
                        if (RealType.IsTiny(radius))
                            break;
                        Circle.Radius = radius;
                        return true;
                    }

                case TrackerType.FreeTranslate:
                    {
                        // Moves the center by the converted drag vector and keeps the radius.
                        Circle.Center += vector;
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Offers one radius dimension. The measured line starts directly below the center at
        /// distance Radius and runs Radius along +X, with -UnitY as the offset direction. For
        /// example, center (0, 0) and radius 5 give origin (0, -5) and vector (5, 0).
        /// </summary>
        protected bool OperateCore(GetEditDimensionsElementOperation operation,
            OperationElementModifier modifier)
        {
            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            Line2D line = new Line2D(Circle.Center, Vector2.Zero);
            line.Origin.Y -= Circle.Radius;
            line.Vector.X = Circle.Radius;
            operation.AddLineDimension(DimensionPurpose.Radius,
                null, Circle.Radius, false, false, 0,
                matrix, line, -Vector2.UnitY);
            return true;
        }

        /// <summary>
        /// Only the radius dimension is offered, so the edited value is always assigned to Radius.
        /// This method itself applies no range check.
        /// </summary>
        protected bool OperateCore(EditDimensionElementOperation operation,
            OperationElementModifier modifier)
        {
            Circle.Radius = operation.EditedValue;
            return true;
        }

        /// <summary>
        /// The bounds callback matches the one given to the draw brushes, so the material is given
        /// the same area here as when the element is drawn.
        /// </summary>
        protected bool OperateCore(DisassembleMaterial2DElementOperation operation,
            OperationElementModifier modifier)
        {
            operation.AddMaterial(this.Material, modifier,
                delegate(Matrix2D? matrix)
                {
                    if (!matrix.HasValue) return Circle.Bounds;
                    return this.Circle.GetTransformedBounds(matrix.Value);
                });
            return true;
        }

        /// <summary>
        /// Depending on ClonesStandardElement, the operation receives either a clone or this very
        /// instance, which later changes would affect.
        /// </summary>
        protected bool OperateCore(DisassembleElementOperation operation,
            OperationElementModifier modifier)
        {
            Element element;
            if (operation.ClonesStandardElement)
            {
                element = this.Clone();
            }
            else
            {
                element = this;
            }
            operation.AddElement(element);
            return true;
        }

        /// <summary>
        /// Both center coordinates are formatted with the LengthX notation, while the radius uses
        /// the Radius notation. The entries are added in the order shown after the type, layer,
        /// figure and pen entries.
        /// </summary>
        protected bool OperateCore(GetInformationElementOperation operation,
            OperationElementModifier modifier)
        {
            OutputNotation coordinateNotation = operation.GetNotation(NotationPurpose.LengthX);
            OutputNotation sizeNotation = operation.GetNotation(NotationPurpose.Radius);
            string xText = coordinateNotation.ToString(this.Circle.Center.X);
            string yText = coordinateNotation.ToString(this.Circle.Center.Y);
            string rText = sizeNotation.ToString(this.Circle.Radius);
            operation.AddInformation("Type", "Circle");
            operation.AddLayerInformation(this.Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(this.PenThickness);
            operation.AddPenDashStyleInformation(this.PenDashStyle);
            operation.AddPenColorInformation(this.PenColor);
            operation.AddInformation("Center X", xText);
            operation.AddInformation("Center Y", yText);
            operation.AddInformation("Radius", rText);
            return true;
        }

        /// <summary>
        /// This and each following Operate overload are hidden from the editor and marked obsolete.
        /// Each one only forwards to the OperateCore overload with the same operation type and adds
        /// no behavior of its own.
        /// </summary>
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetBoundsElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetPensElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(SetPenElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(EnumerateMaterials2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(EnumerateMaterials2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetMaterial2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetMaterial2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetMaterial2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(SetMaterial2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(HitTestElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(TranslateElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(ScaleElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(Transform2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetGeometriesElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(SetGeometriesElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetTrackersElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(TrackElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetEditDimensionsElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(EditDimensionElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(DisassembleMaterial2DElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(DisassembleMaterial2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(DisassembleElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(GetInformationElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// Tries each known operation type with an as cast, in the order listed, and the first
        /// match handles the operation. If one listed operation type derives from another, moving
        /// the checks would change which overload runs.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation,
            OperationElementModifier modifier)
        {
            {
                GetBoundsElementOperation castedOperation = operation as GetBoundsElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                GetPensElementOperation castedOperation = operation as GetPensElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                SetPenElementOperation castedOperation = operation as SetPenElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                EnumerateMaterials2DElementOperation castedOperation = operation as EnumerateMaterials2DElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                GetMaterial2DElementOperation castedOperation = operation as GetMaterial2DElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                SetMaterial2DElementOperation castedOperation = operation as SetMaterial2DElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                EnumeratePrimitives2DElementOperation castedOperation = operation as EnumeratePrimitives2DElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                HitTestElementOperation castedOperation = operation as HitTestElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                ChangeCoordinateSystem2DElementOperation castedOperation = operation as ChangeCoordinateSystem2DElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                TranslateElementOperation castedOperation = operation as TranslateElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                ScaleElementOperation castedOperation = operation as ScaleElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                Transform2DElementOperation castedOperation = operation as Transform2DElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                GetGeometriesElementOperation castedOperation = operation as GetGeometriesElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                SetGeometriesElementOperation castedOperation = operation as SetGeometriesElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                GetTrackersElementOperation castedOperation = operation as GetTrackersElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                TrackElementOperation castedOperation = operation as TrackElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                GetEditDimensionsElementOperation castedOperation = operation as GetEditDimensionsElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                EditDimensionElementOperation castedOperation = operation as EditDimensionElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                DisassembleMaterial2DElementOperation castedOperation = operation as DisassembleMaterial2DElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                DisassembleElementOperation castedOperation = operation as DisassembleElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            {
                GetInformationElementOperation castedOperation = operation as GetInformationElementOperation;
                if (castedOperation != null)
                    return this.OperateCore(castedOperation, modifier);
            }
            // Operation types not listed above are left to the base element class.
            return base.OperateCore(operation, modifier);
        }
        #endregion
    }
}
