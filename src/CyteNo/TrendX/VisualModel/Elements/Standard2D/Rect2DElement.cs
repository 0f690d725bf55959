/*
 * Models an axis-aligned 2D rectangle element with a pen (thickness, dash style and color as uint
 * codes), an optional fill Material and a Rect2D geometry. Draw picks a backend by the runtime
 * type of the draw context and hands a backend-specific draw fragment to that context. The big
 * OperateCore(ElementOperation, ...) dispatcher routes editing, query and conversion operations to
 * typed overloads that read or change these three pieces of state. Some transforms turn the
 * rectangle into a rotated-rectangle, polygon or holed-area element through
 * operation.ConvertedElement. SaveCore and LoadCore persist the same state as XML attributes plus
 * a Material child element.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using XamlGeneratedNamespace;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Every handler below reads or writes the public fields PenThickness, PenDashStyle, PenColor,
    /// Material and Rect directly, and several of them pass fields by ref, so these must stay
    /// fields rather than properties.
    /// </summary>
    public class Rect2DElement : Element
    {
        /// <summary>
        /// Pen settings as raw uint codes; zero is the default, and SaveCore skips any of them that
        /// is zero while LoadCore resets all three to zero before parsing.
        /// </summary>
        public uint PenThickness , PenDashStyle , PenColor;
        /// <summary>
        /// Fill material. It may be null, and every use below guards against null before cloning,
        /// saving or printing it.
        /// </summary>
        public Material Material;
        /// <summary>
        /// Element-local rectangle. Draw, bounds, hit-test, track and dimension handlers all work
        /// from it, and it is changed in place through Origin and Size.
        /// </summary>
        public Rect2D Rect;

        #region Direct3D112D

        /// <summary>
        /// Direct3D11-on-2D path: builds a pen and a material brush in section space and queues one
        /// rect fragment, or nothing if both are null.
        /// </summary>
        void OperateCore(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            // A null pen means no outline should be drawn; the brush may also be null, and the
            // check below handles both.
            var pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor, Material);
            // The lambda gives the brush the area to fill: the rect bounds after a transform when
            // a matrix is supplied, else the raw local bounds.
            var brush = context.CreateMaterialBrush(modifier, States, Material, matrix => matrix != null ? Rect.GetTransformedBounds(matrix.Value) : Rect.Bounds);
            // With neither an outline nor a fill there is nothing to draw, so no fragment is
            // added.
            if (pen == null && brush == null) return;

            // The fragment carries the element-to-section matrix and the untransformed Rect, so
            // the transform is applied when the fragment is rendered, not here.
            var elementMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var drawFragment = new RectElementDrawFragmentDirect3D112D(brush, pen, elementMatrix, Rect);
            context.AddFragment(drawFragment);
        }

        #endregion

        #region Direct3D11

        /// <summary>
        /// Direct3D11 path: works with flat colors and a 3D world matrix instead of pen and brush
        /// objects.
        /// </summary>
        void OperateCore( ElementDrawContextDirect3D11 context , OperationElementModifier modifier )
        {
            // Material color resolved for the current States; its alpha is checked together with
            // the pen color below.
            var materialColor = context.GetMaterialColor(States, Material);
            var penColor = context.GetAssistantPenColor( Material );
            // Skips the element only when both colors are fully transparent; for example, material
            // alpha 0 with pen alpha 255 still produces an outline fragment.
            if ( materialColor.A == 0 && penColor.A == 0 ) return;

            //座標変換行列
            var matrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

            // The fragment gets the 3D world matrix and the local Rect and uses the same
            // constructor shape as the Direct3D9 fragment.
            var drawFragment = new RectElementDrawFragmentDirect3D11( materialColor , penColor , matrix , Rect , 0.0 );
            context.AddFragment( drawFragment );
        }

        #endregion

        #region Wpf2D

        /// <summary>
        /// Returns true when the context asked for a render update for this Material. In that case
        /// it reports the element's view bounds to the context, and the caller must then draw
        /// nothing in this pass.
        /// </summary>
        private bool CheckRenderCore(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            // No pending update for this material means normal drawing continues in the caller.
            if (!context.NeedsUpdateRender(Material)) return false;

            // Passing null as the local matrix makes GetBoundsCore use only the modifier's matrix.
            var viewRect = GetBoundsCore(modifier, null);
            context.UpdateRender(viewRect);
            return true;
        }

        /// <summary>
        /// WPF path: identical to the Direct3D11-on-2D path, except that it first gives
        /// CheckRenderCore a chance to consume the pass.
        /// </summary>
        void OperateCore(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            // When CheckRenderCore has just called UpdateRender, no fragment is queued in this
            // call.
            if ( CheckRenderCore( context , modifier ) ) return;

            var pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor, Material);
            var brush = context.CreateMaterialBrush(modifier, States, Material, matrix => matrix != null ? Rect.GetTransformedBounds(matrix.Value) : Rect.Bounds);
            if (pen == null && brush == null) return;

            var elementMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var drawFragment = new RectElementDrawFragmentWpf2D(brush, pen , elementMatrix , Rect);
            context.AddFragment(drawFragment);
        }

        #endregion

        #region Gdi2D

        /// <summary>
        /// GDI counterpart of the WPF CheckRenderCore, with the same contract: true means the
        /// bounds were sent to UpdateRender and drawing must stop.
        /// </summary>
        private bool CheckRenderCore(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(Material)) return false;
            var viewRect = GetBoundsCore(modifier, null);
            context.UpdateRender(viewRect);
            return true;
        }

        /// <summary>
        /// GDI path, following the same steps as the WPF path with the GDI fragment type.
        /// </summary>
        void OperateCore(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            // Returning here skips pen and brush creation entirely during an update pass.
            if ( CheckRenderCore( context , modifier ) ) return;

            var pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor, Material);
            var brush = context.CreateMaterialBrush(modifier, States, Material, matrix => matrix != null ? Rect.GetTransformedBounds(matrix.Value) : Rect.Bounds);
            if (pen == null && brush == null) return;

            var elementMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var drawFragment = new RectElementDrawFragmentGdi2D(brush, pen, elementMatrix, Rect);
            context.AddFragment(drawFragment);
        }

        #endregion

        #region Direct3D9

        /// <summary>
        /// Direct3D9 path: like Direct3D11, but the fragment also needs shared per-type GPU
        /// resources taken from the model.
        /// </summary>
        void OperateCore(ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
        {
            var model = context.Model;
            var materialColor = context.GetMaterialColor(States, Material);
            var penColor = context.GetAssistantPenColor(Material);
            // Same transparency rule as Direct3D11: both alphas must be 0 to skip.
            if (materialColor.A == 0 && penColor.A == 0) return;

            //座標変換行列
            var matrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

            // Element-type resources are looked up by type on the context's model; one common 2D
            // resource and one rect-specific resource are shared by fragments.
            var resources = model.ElementTypeResources;
            var commonResource = resources.GetItem<Common2DElementTypeResourceDirect3D9>();
            var rectResource = resources.GetItem<Rect2DElementTypeResourceDirect3D9>();
            // The resources are passed in rather than created per fragment, so the fragment only
            // refers to the resource set owned by the model.
            var drawFragment = new Rect2DElementDrawFragmentDirect3D9(commonResource, rectResource, materialColor, penColor, matrix, Rect, 0.0);
            context.AddFragment(drawFragment);
        }

        #endregion

        #region Direct2D1

        /// <summary>
        /// Direct2D1 path, which has the same pen/brush/fragment steps as the Direct3D11-on-2D path
        /// with its own fragment type.
        /// </summary>
        void OperateCore(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            var pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor, Material);
            var brush = context.CreateMaterialBrush(modifier, States, Material, matrix => matrix != null ? Rect.GetTransformedBounds(matrix.Value) : Rect.Bounds);
            if (pen == null && brush == null) return;

            var elementMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var drawFragment = new RectElementDrawFragmentDirect2D1(brush, pen, elementMatrix, Rect);
            context.AddFragment(drawFragment);
        }

        #endregion

        /// <summary>
        /// Full constructor used by CloneCore; it stores the given values as they are, with no
        /// validation.
        /// </summary>
        protected Rect2DElement(ElementFactory factory, ElementStates states, ElementHeader header, uint penThickness,uint penDashStyle, uint penColor, Material material, Rect2D rect)
            : base(factory, states, header)
        {
            PenThickness = penThickness;
            PenDashStyle = penDashStyle;
            PenColor = penColor;
            Material = material;
            Rect = rect;
        }

        /// <summary>
        /// Factory-only constructor: pens stay 0, Material null and Rect at its default value until
        /// LoadCore or a caller sets them.
        /// </summary>
        protected Rect2DElement(ElementFactory factory) : base(factory) { }

        /// <summary>
        /// Parameterless constructor used by the object initializers in other elements; it binds
        /// the shared Rect2DElementFactory.Instance.
        /// </summary>
        public Rect2DElement() : this(Rect2DElementFactory.Instance) { }

        /// <summary>
        /// Material goes through its own Clone so the copy gets a separate material object, while
        /// States, Header and Rect are handed to the constructor as they are.
        /// </summary>
        protected override Element CloneCore()
        {
            return new Rect2DElement(Factory, States, Header, PenThickness, PenDashStyle, PenColor,
                Material != null ? Material.Clone() : null, Rect);
        }

        /// <summary>
        /// 保存メソッド
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            // Base data is written first, then this element's attributes on the same XmlElement.
            base.SaveCore(storer, element);
            // Pen values of zero are omitted; LoadCore's reset to zero brings an omitted value
            // back as 0.
            if(PenThickness!= 0) element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 15), PenThickness.ToString());
            if(PenDashStyle!= 0) element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 15), PenDashStyle.ToString());
            if(PenColor!= 0) element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 15), PenColor.ToString());
            // The rectangle is always written, as the text produced by Rect2D.ToString, which
            // LoadCore reads back with Rect2D.TryParse.
            element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 15), Rect.ToString());
            // Material is written by Material.Save and only when present; LoadCore reads it back
            // from a child element, and its absence leaves Material null.
            if (Material != null) Material.Save(storer, element, GeneratedInternalTypeHelper.DecodeString("", 15)); 
        }

        /// <summary>
        /// 読み込みメソッド
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            // Resetting every field before parsing means an attribute that is missing or fails to
            // parse ends up as 0, null or a default Rect2D rather than keeping an earlier value.
            base.LoadCore(loader, element);
            PenThickness = PenDashStyle = PenColor = 0;
            Material = null;
            Rect = new Rect2D();

            // Names are fetched as atomized strings from the loader so they can be matched below
            // by reference instead of by string comparison.
            var atomizedMaterial = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 17));
            var atomizedPenColor = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 17));
            var atomizedPenDashStyle = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 17));
            var atomizedPenThickness = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 17));
            var atomizedRect = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 17));

            // Unknown attributes are ignored. If the same name appeared twice, the last parsable
            // value would win.
            foreach (XmlAttribute attr in element.Attributes)
            {
                var name = attr.Name;
                var value = attr.Value;

                // ReferenceEquals only matches when attr.Name is the very same string instance the
                // loader returned, so these names must come from the same name table the document
                // uses.
                if (ReferenceEquals(name, atomizedRect))
                {
                    Rect2D rect;
                    // A Rect value that fails TryParse is dropped silently and the default Rect2D
                    // stays.
                    if (Rect2D.TryParse(value, out rect)) Rect = rect;
                }
                else if (ReferenceEquals(name, atomizedPenThickness))
                {
                    uint penThickness;
                    // A value that is not a valid uint (negative, too large or not a number)
                    // leaves PenThickness at 0.
                    if (uint.TryParse(value, out penThickness)) PenThickness = penThickness;
                }
                else if (ReferenceEquals(name, atomizedPenDashStyle))
                {
                    uint penDashStyle;
                    if (uint.TryParse(value, out penDashStyle)) PenDashStyle = penDashStyle;
                }
                else if (ReferenceEquals(name, atomizedPenColor))
                {
                    uint penColor;
                    if (uint.TryParse(value, out penColor)) PenColor = penColor;
                }
            }

            // Material lives in a child element, not an attribute, so the child nodes are scanned
            // separately from the attributes.
            foreach (var child in element.ChildNodes.Cast<XmlNode>())
            {
                // Text, comment and other non-element nodes are skipped before the cast to
                // XmlElement.
                if (child.NodeType != XmlNodeType.Element) continue;
                
                var childElement = (XmlElement)child;
                var name = childElement.Name;
                
                if (ReferenceEquals(name, atomizedMaterial))
                {
                    // Each matching child replaces Material, so the last matching child wins.
                    Material = Material.Load(loader, childElement);
                }
            }
        }

        /// <summary>
        /// Writes a debug description: base data, then the pen triple, the rect and, only when
        /// present, a nested material section.
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph(GeneratedInternalTypeHelper.DecodeString("", 14)  , PenThickness, PenDashStyle, PenColor);
            documentator.AddParagraph(GeneratedInternalTypeHelper.DecodeString("", 14)  , Rect);
            if(Material != null) 
            {
                // BeginSection and EndSection must stay paired around the material output so the
                // nesting in the document stays balanced.
                documentator.BeginSection(GeneratedInternalTypeHelper.DecodeString("", 14));
                ((IDebuggee)Material).OutputDocument(documentator);
                documentator.EndSection();
            }
        }

        /// <summary>
        /// 描画メソッド
        /// </summary>
        public override void Draw( ElementDrawContext context, OperationElementModifier modifier)
        {
            // The base draw always runs first, before any backend-specific work.
            base.Draw(context, modifier);

            #region Direct3D112D

            // Contexts are tested in this fixed order and the first match returns, so at most one
            // backend fragment is added per call. A context of any other type draws nothing beyond
            // what the base draw did.
            if (context is ElementDrawContextDirect3D112D)
            {
                OperateCore((ElementDrawContextDirect3D112D)context, modifier);
                return;
            }

            #endregion

            #region Direct2D1

            if( context is ElementDrawContextDirect2D1 )
            {
                OperateCore( ( ElementDrawContextDirect2D1 ) context , modifier );
                return;
            }

            #endregion

            #region DirectX Next

            if (context is ElementDrawContextDirect3D11)
            {
                OperateCore((ElementDrawContextDirect3D11)context , modifier);
                return;
            }

            #endregion

            #region WPF

            if (context is ElementDrawContextWpf2D)
            {
                OperateCore((ElementDrawContextWpf2D)context, modifier);
                return;
            }

            #endregion

            #region GDI

            if (context is ElementDrawContextGdi2D)
            {
                OperateCore((ElementDrawContextGdi2D)context, modifier);
                return;
            }

            #endregion

            #region DirectX9

            if (context is ElementDrawContextDirect3D9)
            {
                OperateCore((ElementDrawContextDirect3D9) context , modifier);
                return;
            }

            #endregion

        }

        /// <summary>
        /// Bounds helper used by both the render-update checks and the 2D bounds query. It combines
        /// the modifier with an optional extra local matrix.
        /// </summary>
        private Rect2D GetBoundsCore(OperationElementModifier modifier, Matrix2D? localMatrix)
        {
            var matrix = GetBoundsElementOperation.GetMatrix2D(modifier, localMatrix);
            // With no matrix the untransformed Rect.Bounds is returned; otherwise
            // GetTransformedBounds of the rect under that matrix is returned.
            return matrix != null ? Rect.GetTransformedBounds(matrix .Value) : Rect.Bounds;
        }


        /// <summary>
        /// Reports bounds either in 3D section space or in 2D, depending on the operation's view;
        /// both branches report them for AllPurpose and return true.
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            Rect3D boundsOnSection;
            Matrix4? matrix3D;

            // 3次元空間での境界を求める
            if (operation.View !=null && (operation.View.Behavior & ViewBehavior.LogicalView) == 0)
            {
                // 境界を3次元化する
                var bounds = Rect.Bounds;
                // In the 3D branch the 2D bounds are converted to a Rect3D first, and then
                // transformed only when a 3D matrix exists; with no matrix the lifted local bounds
                // are reported.
                boundsOnSection = (Rect3D) bounds;
                matrix3D = operation.GetMatrix3D(modifier);
                if (matrix3D != null) boundsOnSection = boundsOnSection.GetTransformedBounds(matrix3D.Value);
            }

            // 2次元空間での境界を求める
            else
            {
                // A null View, or a view flagged LogicalView, takes this 2D route and applies the
                // operation's own Matrix2D on top of the modifier.
                var bounds = GetBoundsCore(modifier, operation.Matrix2D);
                operation.SetBounds(bounds, ElementBoundsPurpose.AllPurpose, true, false);

                return true;
            }

            operation.SetBounds(boundsOnSection, ElementBoundsPurpose.AllPurpose, true, false);
            return true;
        }

        /// <summary>
        /// Reports this element's pen triple to the collecting operation.
        /// </summary>
        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            operation.Add(PenThickness, PenDashStyle, PenColor);
            return true;
        }

        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            // The operation may overwrite any of the three pen fields through the refs; what it
            // changes is decided by the operation.
            operation.Apply(ref PenThickness, ref PenDashStyle, ref PenColor);
            return true;
        }

        /// <summary>
        /// Passes the possibly null Material to the enumerator as it is.
        /// </summary>
        protected bool OperateCore(EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.Act(Material);
            return true;
        }

        protected bool OperateCore(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.AddMaterial(Material);
            return true;
        }

        protected bool OperateCore(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            // Passing by ref lets the operation replace the Material reference, including with a
            // different instance.
            operation.UpdateMaterial(ref Material);
            return true;
        }

        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            // The result of Act is returned unchanged, unlike most handlers here, which always
            // return true.
            return operation.Act(modifier, Rect , true , Material);
        }

        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            // Hit testing is delegated to the shared 2D implementer with this element as the
            // target.
            return HitTest2DElementImplementer.Operate( operation , modifier , this );
        }

        /// <summary>
        /// Moves the element into another coordinate system. Depending on the transformed shape it
        /// either updates Rect in place or produces a replacement element.
        /// </summary>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            var matrix = operation.GetActualMatrix(modifier);
            // Without an actual matrix nothing is changed and false tells the caller the operation
            // was not handled.
            if (matrix == null) return false;

            // 座標系を変更する
            Rect2D rectOnScreen;
            RotatedRect2D rotatedRectOnScreen;
            Polygon2D polygonOnScreen;
            // TransformSuitably reports which out value is valid: 0 means the result is still
            // axis-aligned, 1 a rotated rectangle, 2 a general polygon.
            switch (Rect2D.TransformSuitably(Rect, matrix.Value, out rectOnScreen, out rotatedRectOnScreen,
                out polygonOnScreen))
            {
                // Case 0 keeps this element and just stores the transformed axis-aligned rect.
                case 0:
                    Rect = rectOnScreen;
                    break;
                case 1:
                    // Case 1 replaces the element with a rotated rectangle carrying the same
                    // states, header and pen, plus its own material clone; this element's Rect is
                    // left untouched.
                    operation.ConvertedElement = new RotatedRect2DElement
                    {
                        States = States,
                        Header = Header,
                        PenThickness = PenThickness,
                        PenDashStyle = PenDashStyle,
                        PenColor = PenColor,
                        Material = Material != null ? Material.Clone() : null,
                        RotatedRect = rotatedRectOnScreen
                    };
                    break;
                case 2:
                    // Case 2 does the same for a polygon result, so shear or non-uniform
                    // transforms that cannot stay rectangular keep their exact shape.
                    operation.ConvertedElement = new Polygon2DElement
                    {
                        States = States,
                        Header = Header,
                        PenThickness = PenThickness,
                        PenDashStyle = PenDashStyle,
                        PenColor = PenColor,
                        Material = Material != null ? Material.Clone() : null,
                        Polygon = polygonOnScreen
                    };
                    break;
            }
            return true;
        }

        /// <summary>
        /// Translation only shifts Origin, so Size stays the same; for example, origin (1,2) moved
        /// by (3,4) becomes (4,6).
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            var translationVector = operation.GetTranslationVector2D(modifier);
            Rect.Origin += translationVector;
            return true;
        }

        /// <summary>
        /// Scaling always leaves an axis-aligned rectangle on this element and never converts it to
        /// another element type.
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            var matrix = operation.GetScalingMatrix2D(modifier);
            // The orthogonal transform can give a rotated rectangle; its Angle is checked next.
            var orthogonalRect = Rect2D.TransformOrthogonally(Rect, matrix);
            // A rotated result is turned back into an axis-aligned one that keeps the same center
            // and size; for example, center (5,5) with size (4,2) gives origin (3,4).
            if ( orthogonalRect.Angle != 0 )
            {
                orthogonalRect.Origin = orthogonalRect.Center - orthogonalRect.Size / 2;
                orthogonalRect.Angle = 0;
            }
            // GetRect then gives the axis-aligned Rect2D that is stored.
            Rect = orthogonalRect.GetRect();
            return true;
        }

        /// <summary>
        /// General 2D transform. Whether the element may be replaced by a different element type is
        /// decided by operation.AllowsConvertElement.
        /// </summary>
        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            var matrix = operation.GetActualMatrix(modifier);

            // When conversion is not allowed, the element must stay a Rect2DElement, so any
            // rotation is removed rather than kept.
            if (!operation.AllowsConvertElement)
            {
                // 要素を変換できない場合は、軸に沿った矩形に戻す
                var rotatedRect = Rect2D.TransformOrthogonally(Rect, matrix);
                // Rotating by minus the current angle about the center cancels the rotation while
                // keeping the center and size.
                rotatedRect.RotateAt(-rotatedRect.Angle, rotatedRect.Center);
                Rect = rotatedRect.GetRect();

                return true;
            }

            // 座標系を変更する
            Rect2D rectOnScreen;
            RotatedRect2D rotatedRectOnScreen;
            Polygon2D polygonOnScreen;
            // When conversion is allowed this follows the same three-way result handling as the
            // coordinate-system change above, but with a matrix that is not checked for null.
            switch (Rect2D.TransformSuitably(Rect, matrix, out rectOnScreen, out rotatedRectOnScreen,
                out polygonOnScreen))
            {
                case 0:
                    Rect = rectOnScreen;
                    break;
                case 1:
                    operation.ConvertedElement = new RotatedRect2DElement
                    {
                        States = States,
                        Header = Header,
                        PenThickness = PenThickness,
                        PenDashStyle = PenDashStyle,
                        PenColor = PenColor,
                        Material = Material != null ? Material.Clone() : null,
                        RotatedRect = rotatedRectOnScreen
                    };
                    break;
                case 2:
                    operation.ConvertedElement = new Polygon2DElement
                    {
                        States = States,
                        Header = Header,
                        PenThickness = PenThickness,
                        PenDashStyle = PenDashStyle,
                        PenColor = PenColor,
                        Material = Material != null ? Material.Clone() : null,
                        Polygon = polygonOnScreen
                    };
                    break;
            }

            return true;
        }

        /// <summary>
        /// Adds the rect as this element's single geometry.
        /// </summary>
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            operation.Geometries.Add(Rect);
            return true;
        }

        /// <summary>
        /// Takes the next geometry from the shared list, so a sequence of elements can each take
        /// their own entry in order.
        /// </summary>
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            var geometry = operation.Geometries[0];
            // The entry is removed before its type is checked, so it is used up even when this
            // method returns false.
            operation.Geometries.RemoveAt(0);
            // A Rect2D simply replaces the current rectangle.
            if (geometry is Rect2D)
            {
                var rect = (Rect2D) geometry;
                Rect = rect;
                return true;
            }
            else if (geometry is HoledPolyCurveArea2D)
            {
                // A holed poly-curve area cannot be held by this type, so a replacement element is
                // built with the same states, header and pen and a cloned material.
                var holedPolyCurveArea2D = (HoledPolyCurveArea2D) geometry;
                var element = new HoledPolyCurveArea2DElement()
                {
                    States = States,
                    Header = Header,
                    PenThickness = PenThickness,
                    PenDashStyle = PenDashStyle,
                    PenColor = PenColor,
                    Material = Material != null ? Material.Clone() : null,
                    HoledPolyCurveArea = holedPolyCurveArea2D
                };
                operation.ConvertedElement = element;
                return true;
            }
            // Any other geometry type is rejected with false.
            return false;
        }

        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            // Rect trackers are added with 0 as the last argument, the same value passed to
            // TrackRect below.
            GetTrackers2DElementImplementer.AddRectTrackers(operation, modifier, Rect, 0);
            return true;
        }

        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            // The tracker drag writes straight into the Rect field through the ref.
            Track2DElementImplementer.TrackRect(operation, modifier, 0, ref Rect);
            return true;
        }

        /// <summary>
        /// Offers two editable length dimensions, the width with tag 0 and the height with tag 1;
        /// EditDimension switches on these same tags.
        /// </summary>
        protected bool OperateCore(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
        {
            // Both dimensions are placed in section space through the element-to-section matrix.
            var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            // Width runs from Origin along +X over Size.X. Its offset side is -Y when Size.Y is
            // zero or positive and +Y otherwise, which puts the label on the side away from the
            // rect body.
            operation.AddLineDimension(DimensionPurpose.Length, GeneratedInternalTypeHelper.DecodeString("", 3), Rect.Size.X, true,
                false, 0, matrix, Rect.Origin , Vector2.UnitX , Rect.Size.X , Rect.Size.Y >= 0 ? -Vector2.UnitY : Vector2.UnitY);
            // Height runs from Origin along +Y over Size.Y, with the offset side chosen from the
            // sign of Size.X in the same way.
            operation.AddLineDimension(DimensionPurpose.Length, GeneratedInternalTypeHelper.DecodeString("", 3), Rect.Size.Y, true,
                false, 1, matrix, Rect.Origin , Vector2.UnitY , Rect.Size.Y , Rect.Size.X >= 0 ? -Vector2.UnitX : Vector2.UnitX);

            return true;
        }

        /// <summary>
        /// Applies an edited length to the width or height. Which edge stays fixed depends on the
        /// hit-test result, and any other hit-test result keeps Origin as it is.
        /// </summary>
        protected bool OperateCore(EditDimensionElementOperation operation, OperationElementModifier modifier)
        {
            var value = operation.EditedValue;
            var tag = operation.Dimension.Tag;

            // A tag other than 0 or 1 falls through both cases and changes nothing, but the method
            // still returns true.
            switch (tag)
            {
                case 0:
                    switch (operation.HitTestResult)
                    {
                        case EditDimensionHitTestResult.StartPoint:
                            // Origin.X is taken from the current Center.X before Size.X changes,
                            // so the center stays put; for example, center 10 and value 4 gives
                            // Origin.X 8.
                            Rect.Origin.X = Rect.Center.X - value / 2;
                            break;
                        case EditDimensionHitTestResult.EndPoint:
                            // Keeps the current right edge fixed; for example, Right 20 and value
                            // 5 gives Origin.X 15.
                            Rect.Origin.X = Rect.Right - value;
                            break;
                    }
                    // Size.X is assigned last so that the Center.X and Right read above still
                    // describe the old rectangle.
                    Rect.Size.X = value;
                    break;
                case 1:
                    switch (operation.HitTestResult)
                    {
                        case EditDimensionHitTestResult.StartPoint:
                            // Keeps the vertical center fixed in the same way as the width case,
                            // using Center.Y read before Size.Y changes.
                            Rect.Origin.Y = Rect.Center.Y - value / 2;
                            break;
                        case EditDimensionHitTestResult.EndPoint:
                            // Computes Origin.Y from Top minus the new value, with Top read before
                            // Size.Y is updated; for example, Top 20 and value 5 gives Origin.Y
                            // 15.
                            Rect.Origin.Y = Rect.Top - value;
                            break;
                    }
                    Rect.Size.Y = value;
                    break;
            }

            return true;
        }

        protected bool OperateCore(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            // The material is given a bounds callback in the same form as the draw brushes:
            // transformed bounds when a matrix is supplied, raw bounds otherwise.
            operation.AddMaterial(Material, modifier,
                matrix => matrix != null ? Rect.GetTransformedBounds(matrix.Value) : Rect.Bounds);
            return true;
        }

        /// <summary>
        /// Returns itself as the disassembled element, or a clone when the operation asks for
        /// standard elements to be cloned.
        /// </summary>
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            Element element;
            // Without cloning, the caller receives this very instance, so any later change it
            // makes affects this element.
            if (operation.ClonesStandardElement)
            {
                element = Clone();
            }
            else
            {
                element = this;
            }

            operation.AddElement(element);
            return true;
        }

        /// <summary>
        /// Fills the information list: a header entry, layer, figure, the pen triple, then four
        /// formatted rect values.
        /// </summary>
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            // Two notations are used: the coordinate notation formats the origin values, and the
            // length notation formats the size values.
            var res1 = operation.GetNotation(NotationPurpose.Coordinate);
            var res2 = operation.GetNotation(NotationPurpose.Length);

            var strLeft = res1.ToString(Rect.Origin.X);
            var strTop = res1.ToString(Rect.Origin.Y);
            var strRight = res2.ToString(Rect.Size.X);
            var strBottom = res2.ToString(Rect.Size.Y);

            // The order of these Add calls sets the order in which the entries appear.
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), GeneratedInternalTypeHelper.DecodeString("", 3));
            operation.AddLayerInformation(Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(PenThickness);
            operation.AddPenDashStyleInformation(PenDashStyle);
            operation.AddPenColorInformation(PenColor);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), strLeft);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), strTop);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), strRight);
            operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 3), strBottom);

            return true;
        }

        #region obsolete

        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(EnumerateMaterials2DElementOperation,OperationElementModifier )")]
        protected bool Operate(EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetMaterial2DElementOperation,OperationElementModifier )")]
        protected bool Operate(GetMaterial2DElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetMaterial2DElementOperation,OperationElementModifier )")]
        protected bool Operate(SetMaterial2DElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )")]
        protected bool Operate(GetEditDimensionsElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )")]
        protected bool Operate(EditDimensionElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleMaterial2DElementOperation,OperationElementModifier )")]
        protected bool Operate(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// obsolete( OperateCore )
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        #endregion

        /// <summary>
        /// ElementOperationの振り分けを行います。
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            // Tries each supported operation type in turn with as-casts; the first match handles
            // it and its result is returned. Order matters only if one operation type derives from
            // another listed earlier.
            var getBounds = operation as GetBoundsElementOperation;
            if (getBounds != null) return OperateCore(getBounds, modifier);
            var getPens = operation as GetPensElementOperation;
            if (getPens != null) return OperateCore(getPens, modifier);
            var setPen = operation as SetPenElementOperation;
            if (setPen != null) return OperateCore(setPen, modifier);
            var enumerateMaterials = operation as EnumerateMaterials2DElementOperation;
            if (enumerateMaterials != null) return OperateCore(enumerateMaterials, modifier);
            var getMaterial = operation as GetMaterial2DElementOperation;
            if (getMaterial != null) return OperateCore(getMaterial, modifier);
            var setMaterial = operation as SetMaterial2DElementOperation;
            if (setMaterial != null) return OperateCore(setMaterial, modifier);
            var enumeratePrimitives = operation as EnumeratePrimitives2DElementOperation;
            if (enumeratePrimitives != null) return OperateCore(enumeratePrimitives, modifier);
            var hitTest = operation as HitTestElementOperation;
            if (hitTest != null) return OperateCore(hitTest, modifier);
            var changeCoordinateSystem = operation as ChangeCoordinateSystem2DElementOperation;
            if (changeCoordinateSystem != null) return OperateCore(changeCoordinateSystem, modifier);
            var translate = operation as TranslateElementOperation;
            if (translate != null) return OperateCore(translate, modifier);
            var scale = operation as ScaleElementOperation;
            if (scale != null) return OperateCore(scale, modifier);
            var transform = operation as Transform2DElementOperation;
            if (transform != null) return OperateCore(transform, modifier);
            var getGeometries = operation as GetGeometriesElementOperation;
            if (getGeometries != null) return OperateCore(getGeometries, modifier);
            var setGeometries = operation as SetGeometriesElementOperation;
            if (setGeometries != null) return OperateCore(setGeometries, modifier);
            var getTrackers = operation as GetTrackersElementOperation;
            if (getTrackers != null) return OperateCore(getTrackers, modifier);
            var track = operation as TrackElementOperation;
            if (track != null) return OperateCore(track, modifier);
            var getEditDimensions = operation as GetEditDimensionsElementOperation;
            if (getEditDimensions != null) return OperateCore(getEditDimensions, modifier);
            var editDimension = operation as EditDimensionElementOperation;
            if (editDimension != null) return OperateCore(editDimension, modifier);
            var disassembleMaterial = operation as DisassembleMaterial2DElementOperation;
            if (disassembleMaterial != null) return OperateCore(disassembleMaterial, modifier);
            var disassemble = operation as DisassembleElementOperation;
            if (disassemble != null) return OperateCore(disassemble, modifier);
            var getInformation = operation as GetInformationElementOperation;
            if (getInformation != null) return OperateCore(getInformation, modifier);

            // Any operation type not listed falls back to the base element's handling.
            return base.OperateCore(operation, modifier);
        }
    }
}
