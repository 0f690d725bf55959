/*
 * Defines a 2D drawing element made of a filled poly-curve area outlined by a pen. The pen is
 * described by three unsigned values, the fill by an optional Material, and the shape by a
 * PolyCurveArea2D. Drawing starts in the public Draw override, which skips shapes with fewer than
 * two points and then hands off by context type to one of four backend Draw overloads. Each
 * backend builds pen and brush fragments and queues one draw fragment holding the geometry and the
 * element-to-section matrix. All other behaviour, such as bounds, editing, tracking, saving and
 * loading, comes in through the OperateCore dispatcher at the end, which routes each operation to
 * a typed handler reading or changing these same public fields.
 */
using System;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public class PolyCurveArea2DElement : Element
    {
        /// <summary>
        /// Pen thickness. A value of zero is the default: SaveCore omits it and LoadCore resets to
        /// it, so zero round-trips without writing an attribute.
        /// </summary>
        public uint PenThickness;
        /// <summary>
        /// Pen dash style, stored the same way as PenThickness, with zero omitted on save and
        /// restored on load.
        /// </summary>
        public uint PenDashStyle;
        /// <summary>
        /// Pen color, also stored the same way, with zero left out of the saved attributes.
        /// </summary>
        public uint PenColor;
        /// <summary>
        /// Fill material. It may be null, and CloneCore, SaveCore, OutputDebugDocument and the
        /// holed conversion each check for that before using it.
        /// </summary>
        public Material Material;
        /// <summary>
        /// The shape being drawn and edited. Translate, Scale, Transform and ChangeCoordinateSystem
        /// change this field in place rather than replacing it.
        /// </summary>
        public PolyCurveArea2D PolyCurveArea;

        private void
        Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            ElementPenFragmentDirect3D112D penFragment;
             penFragment = context.CreatePen(States,
                        PenThickness, PenDashStyle, PenColor, Material);
            ElementBrushFragmentDirect3D112D brushFragment;
            brushFragment = context.CreateMaterialBrush(modifier, States, Material,
                        (curMatrix) => (curMatrix == null) ?
                        PolyCurveArea.Bounds : PolyCurveArea.GetTransformedBounds(curMatrix.Value));
            // With neither a pen nor a brush there is nothing visible to draw, so no fragment is
            // queued.
            if (penFragment == null && brushFragment == null)
                  return;

            // The element-to-section matrix is stored in the fragment, so the geometry itself
            // stays in element coordinates.
            var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            var polyCurveAreaElementDrawFragment = new PolyCurveAreaElementDrawFragmentDirect3D112D(
                        brushFragment, penFragment, elementToSectionMatrix, PolyCurveArea);

            context.AddFragment(polyCurveAreaElementDrawFragment);
        }
        private void
        Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            ElementPenFragmentDirect2D1 penFragment;
            penFragment = context.CreatePen(States,
                        PenThickness, PenDashStyle, PenColor, Material);
            ElementBrushFragmentDirect2D1 brushFragment;
            brushFragment = context.CreateMaterialBrush(modifier, States, Material,
                        (curMatrix) => (curMatrix == null) ?
                        PolyCurveArea.Bounds : PolyCurveArea.GetTransformedBounds(curMatrix.Value));
            // Skips queuing when neither fragment was created, for example when there is no pen
            // and no material brush.
            if (penFragment == null && brushFragment == null)
                  return;

            var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            var polyCurveAreaElementDrawFragment = new PolyCurveAreaElementDrawFragmentDirect2D1(
                        brushFragment, penFragment, elementToSectionMatrix, PolyCurveArea);

            context.AddFragment(polyCurveAreaElementDrawFragment);
        }
        private bool
        NeedsUpdateRenderTarget(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
             if (!context.NeedsUpdateRender(Material))
                  return false;
            // Rough bounds (mostAccurate false) are enough here and avoid the exact bounds
            // computation.
            var bounds = GetBounds(false, modifier, null);
            context.UpdateRender(bounds);
            return true;
        }
        private void
        Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            ElementPenFragmentGdi2D penFragment;
            ElementBrushFragmentGdi2D brushFragment;

            // When the render target is being updated, this pass stops before creating any pen or
            // brush.
            if (NeedsUpdateRenderTarget(context, modifier))
                  return;
            penFragment = context.CreatePen(States,
                        PenThickness, PenDashStyle, PenColor, Material);
            brushFragment = context.CreateMaterialBrush(modifier, States, Material,
                        (curMatrix) => (curMatrix == null) ?
                        PolyCurveArea.Bounds : PolyCurveArea.GetTransformedBounds(curMatrix.Value));
            // Nothing is queued when the element has neither an outline nor a fill to show.
            if (penFragment == null && brushFragment == null)
                  return;

             var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            var polyCurveAreaElementDrawFragment = new PolyCurveAreaElementDrawFragmentGdi2D(
                        brushFragment, penFragment, elementToSectionMatrix, PolyCurveArea);

            context.AddFragment(polyCurveAreaElementDrawFragment);
        }
        private bool
        NeedsUpdateRenderTarget(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(Material))
                return false;
           var bounds = GetBounds(false, modifier, null);
            context.UpdateRender(bounds);
             return true;
        }
        private void
        Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
             ElementPenFragmentWpf2D penFragment;
            ElementBrushFragmentWpf2D brushFragment;
            // A render-target update takes the place of drawing in this pass.
            if (NeedsUpdateRenderTarget(context, modifier))
                  return;
             penFragment = context.CreatePen(States,
                        PenThickness, PenDashStyle, PenColor, Material);
            brushFragment = context.CreateMaterialBrush(modifier, States, Material,
                        (curMatrix) => (curMatrix == null) ?
                        PolyCurveArea.Bounds : PolyCurveArea.GetTransformedBounds(curMatrix.Value));
            // When both the pen and the brush are null, no WPF fragment is created.
            if (penFragment == null && brushFragment == null)
                  return;

            var elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

             var polyCurveAreaElementDrawFragment = new PolyCurveAreaElementDrawFragmentWpf2D(
                        brushFragment, penFragment, elementToSectionMatrix, PolyCurveArea);

            context.AddFragment(polyCurveAreaElementDrawFragment);
        }
        /// <summary>
        /// Stores the given values directly in the fields without cloning them, so the caller hands
        /// ownership of material and polyCurveArea to the new element.
        /// </summary>
        protected PolyCurveArea2DElement(ElementFactory factory, ElementStates states, ElementHeader header,
                    uint penThickness, uint penDashStyle, uint penColor, Material material,
                    PolyCurveArea2D polyCurveArea) : base(factory, states, header)
                {
                    PenThickness = penThickness;
                    PenDashStyle = penDashStyle;
                    PenColor = penColor;
                    Material = material;
                    PolyCurveArea = polyCurveArea;
                }
        /// <summary>
        /// Leaves every field of this class at its default: zero pen values, a null Material and a
        /// default PolyCurveArea.
        /// </summary>
        protected PolyCurveArea2DElement(ElementFactory factory) : base(factory)
        {
        }
        /// <summary>
        /// Parameterless constructor that binds the element to the shared
        /// PolyCurveArea2DElementFactory instance.
        /// </summary>
        public
        PolyCurveArea2DElement() :
                this((ElementFactory)PolyCurveArea2DElementFactory.Instance)
        {
        }
        protected override Element
        CloneCore()
        {
            return new PolyCurveArea2DElement(
                        Factory, States, Header,
                        PenThickness, PenDashStyle, PenColor, (Material == null) ? null : Material.Clone(), PolyCurveArea.Clone());
        }
        protected override void
        SaveCore(DocumentStorer storer, XmlElement element)
        {
             base.SaveCore(storer, element);
            if (PenThickness != 0)
                 element.SetAttribute("PenThickness", PenThickness.ToString());
            if (PenDashStyle != 0)
                  element.SetAttribute("PenDashStyle", PenDashStyle.ToString());
             if (PenColor != 0)
                  element.SetAttribute("PenColor", PenColor.ToString());
             // LoadCore reads this text back with PolyCurveArea2D.TryParse, so ToString and
             // TryParse have to stay in agreement for a saved element to reload its shape.
             element.SetAttribute("PolyCurveArea", PolyCurveArea.ToString());
            if (Material != null)
                  Material.Save(storer, element, "Material");
        }
        protected override void
        LoadCore(DocumentLoader loader, XmlElement element)
        {
            base.LoadCore(loader, element);
            // Resets every field first, so any attribute that is missing or fails to parse leaves
            // its default value. This mirrors SaveCore, which omits zero pen values.
            PenThickness = PenDashStyle = PenColor = 0;
            Material = null;
            PolyCurveArea = default(PolyCurveArea2D);
            uint penThickness = 0, penDashStyle = 0, penColor = 0;
              PolyCurveArea2D polyCurveArea;
              // The ReferenceEquals tests below match only when GetAtomizedName returns the same
              // string instance that the XML reader used for attribute and element names.
              var penThicknessAtom = loader.GetAtomizedName("PenThickness");
            var penDashStyleAtom = loader.GetAtomizedName("PenDashStyle");
             var penColorAtom = loader.GetAtomizedName("PenColor");
            var polyCurveAreaAtom = loader.GetAtomizedName("PolyCurveArea");
             var materialAtom = loader.GetAtomizedName("Material");
              // Unrecognised attributes are skipped here. When an attribute appears more than
              // once, the last one that parses wins.
              foreach (XmlAttribute attribute in element.Attributes)
             {
                  var atom = attribute.Name;
                  var value = attribute.Value;
                  if (ReferenceEquals(atom, penThicknessAtom))
                  {
                       if (uint.TryParse(value, out penThickness))
                            PenThickness = penThickness;
                  }
                else if (ReferenceEquals(atom, penDashStyleAtom))
                  {
                        if (uint.TryParse(value, out penDashStyle))
                            PenDashStyle = penDashStyle;
                 }
                 else if (ReferenceEquals(atom, penColorAtom))
                {
                    if (uint.TryParse(value, out penColor))
                           PenColor = penColor;
                  }
                else if (ReferenceEquals(atom, polyCurveAreaAtom))
                {
                     // If the geometry text does not parse, PolyCurveArea stays at the default set
                     // above, and Draw then skips the element when its Points is null.
                     if (PolyCurveArea2D.TryParse(value, out polyCurveArea))
                        PolyCurveArea = polyCurveArea;
                 }
              }
               // Only element nodes are examined, so text, comments and whitespace children are
               // ignored. If several Material children exist, the last one loaded replaces the
               // earlier ones.
               foreach (XmlNode node in element.ChildNodes)
               {
                if (node.NodeType != XmlNodeType.Element)
                  continue;
                 var child = (XmlElement)node;
                 var atom = child.Name;
                if (ReferenceEquals(atom, materialAtom))
                   {
                        Material = Material.Load(loader, child);
                    }
               }
          }
         public override void
        OutputDebugDocument(DebuggeeDocumentator documentator)
                {
                    string debugSectionType = "PolyCurveArea2D";
                            base.OutputDebugDocument(documentator);
                            documentator.AddParagraph(debugSectionType,
                                                                                    PenThickness, PenDashStyle, PenColor);
                                     documentator.AddParagraph(debugSectionType,
                                         PolyCurveArea);
                    if (Material != null)
                             {
                                 documentator.BeginSection("Material");
                                 ((IDebuggee)Material).OutputDocument(documentator);
                                 documentator.EndSection();
                             }
                }
        public override void
        Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            base.Draw(context, modifier);
            if (PolyCurveArea.Points == null)
                  return;
             if (PolyCurveArea.Points.Length < 2)
                  return;
            // The backend is chosen by testing the context type in a fixed order: GDI, WPF,
            // Direct3D 11, then Direct2D 1. The first match handles the draw, and a context of any
            // other type gets only the base drawing.
            if (context is ElementDrawContextGdi2D)
            {
                 Draw((ElementDrawContextGdi2D)context, modifier);
                return;
            }
            if (context is ElementDrawContextWpf2D)
            {
                Draw((ElementDrawContextWpf2D)context, modifier);
                return;
            }
            if (context is ElementDrawContextDirect3D112D)
                {
                      Draw((ElementDrawContextDirect3D112D)context, modifier);
                    return;
                  }
                if (context is ElementDrawContextDirect2D1)
                    {
                        Draw((ElementDrawContextDirect2D1)context, modifier);
                         return;
                    }
        }
        private Rect2D
        GetBounds(bool mostAccurate, OperationElementModifier modifier, Matrix2D? m)
        {
             var matrix = GetBoundsElementOperation.GetMatrix2D(modifier, m);
             if (!mostAccurate)
             {
                  if (matrix == null)
                 {
                     return PolyCurveArea.RoughBounds;
                  }
                else
                {
                    return PolyCurveArea.GetTransformedRoughBounds(matrix.Value);
                }
            }
            else
            {
                if (matrix == null)
                {
                   return PolyCurveArea.Bounds;
                 }
               else
                 {
                     return PolyCurveArea.GetTransformedBounds(matrix.Value);
                  }
             }
        }
        protected bool
        OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            var mostAccurate = operation.RequiresExact;
            var rect = GetBounds(mostAccurate, modifier, operation.Matrix2D);
            operation.SetBounds(rect, ElementBoundsPurpose.AvailablePreMatrix2D, mostAccurate);
            return true;
        }
        protected bool
        OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            // Reports this element's single pen so callers can collect the pens in use.
            operation.Add(PenThickness, PenDashStyle, PenColor);
            return true;
        }
        protected bool
        OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
             // The operation receives the three pen fields by reference and may overwrite any of
             // them directly.
             operation.Apply(ref PenThickness, ref PenDashStyle, ref PenColor);
            return true;
        }
        protected bool
        OperateCore(EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier)
        {
            // Passes the material to the operation even when it is null, leaving the null handling
            // to the operation.
            operation.Act(Material);
            return true;
        }
        protected bool
        OperateCore(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
             // Reports the current material, which may be null.
             operation.AddMaterial(Material);
            return true;
        }
        protected bool
        OperateCore(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            // Material is passed by reference, so the operation can replace it or set it to null.
            operation.UpdateMaterial(ref Material);
            return true;
        }
        protected bool
        OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
           // Hands the geometry and material to the enumerator with a flag value of true, and
           // returns the enumerator's own result instead of always returning true.
           return operation.Act(modifier, PolyCurveArea, true, Material);
        }
        protected bool
        OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            // Hit testing is delegated to the shared 2D implementer, which receives this element.
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }
        protected bool
        OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            // When no matrix is available, the handler returns false and leaves the geometry
            // unchanged.
            var nullableMatrix = operation.GetActualMatrix(modifier);
             if (nullableMatrix == null)
                 return false;
             var matrix = nullableMatrix.Value;
            PolyCurveArea.Transform(matrix);
             return true;
        }
        protected bool
        OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
               // Moves each point's Position by the same vector, and no other per-point data is
               // touched. An element with a null Points array reports success without doing
               // anything. Example: a vector of (5, -2) moves a point at (10, 10) to (15, 8).
               var v = operation.GetTranslationVector2D(modifier);
               if (PolyCurveArea.Points == null)
                   return true;
              for (int i = 0; i < PolyCurveArea.Points.Length; i++)
              {
                  PolyCurveArea.Points[i].Position += v;
              }
             return true;
        }
        protected bool
        OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            // Scaling is applied as a matrix transform of the geometry in place.
            var matrix = operation.GetScalingMatrix2D(modifier);
             PolyCurveArea.Transform(matrix);
            return true;
        }
        protected bool
        OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            // Applies the operation's actual matrix to the geometry in place.
            var matrix = operation.GetActualMatrix(modifier);
            PolyCurveArea.Transform(matrix);
            return true;
        }
        protected bool
        OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
             // Adds a clone so that callers who edit the returned geometry do not change this
             // element.
             operation.Geometries.Add(PolyCurveArea.Clone());
           return true;
        }
        protected bool
        OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
             // Consumes the first geometry in the list by removing it, whether or not its type is
             // accepted below.
             var geometry = operation.Geometries[0];
             operation.Geometries.RemoveAt(0);
             // A plain poly-curve area replaces the geometry directly, and the removed list entry
             // is stored without being cloned.
             if (geometry is PolyCurveArea2D)
             {
                 PolyCurveArea = (PolyCurveArea2D)geometry;
                 return true;
            }
             else if (geometry is HoledPolyCurveArea2D)
            {
                 var holedPolyCurveArea = (HoledPolyCurveArea2D)geometry;
                 var holedPolyCurveAreaElement = new HoledPolyCurveArea2DElement();
                 holedPolyCurveAreaElement.States = States;
                 holedPolyCurveAreaElement.Header = Header;
                 holedPolyCurveAreaElement.PenThickness = PenThickness;
                 holedPolyCurveAreaElement.PenDashStyle = PenDashStyle;
                 holedPolyCurveAreaElement.PenColor = PenColor;
                  holedPolyCurveAreaElement.Material = (Material == null) ? null : Material.Clone();
                holedPolyCurveAreaElement.HoledPolyCurveArea = holedPolyCurveArea;
                operation.ConvertedElement = holedPolyCurveAreaElement;
                return true;
             }
             // Any other geometry type is rejected, even though its list entry has already been
             // removed.
             return false;
         }
        protected bool 
        OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            int pointIndex = 0;
            return PolyCurve2DElement.AddTrackers(operation, modifier,
                        PolyCurveArea.Points, PolyCurveArea.Edges, true, pointIndex);
        }
        protected bool
        OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            int pointIndex = 0;
             return PolyCurve2DElement.Track(operation, modifier,
                        PolyCurveArea.Points, true, pointIndex);
        }
        protected bool
        OperateCore(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.AddMaterial(Material, modifier, (matrix) => (matrix != null) ?
                        PolyCurveArea.GetTransformedBounds(matrix.Value) : PolyCurveArea.Bounds);
            return true;
        }
        protected bool
        OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
             Element element;
             // Adds either a clone or this instance itself, depending on ClonesStandardElement. In
             // the second case later changes to the added element also affect this one.
             element = operation.ClonesStandardElement ? Clone() : this;
             operation.AddElement(element);
            return true;
        }
        protected bool
        OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
             var notation = operation.GetNotation(NotationPurpose.OutputUserInformation);
             string countText = null;
            string xText = null;
            string yText = null;

             if (PolyCurveArea.Points != null)
            {
                // Edges are counted through LINQ enumeration, so the count reflects whatever
                // sequence Edges yields at the moment it is called.
                var edges = PolyCurveArea.Edges.Count();
                 countText = edges.ToString();
                 if (PolyCurveArea.Points.Length > 0)
                 {
                     var point = PolyCurveArea.Points[0].Position;
                     xText = notation.ToString(point.X);
                     yText = notation.ToString(point.Y);
                 }
              }
            operation.AddInformation("OperationElementType", "PolyCurveArea2D");
            operation.AddLayerInformation(Header.Layer);
              operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(PenThickness);
            operation.AddPenDashStyleInformation(PenDashStyle);
              operation.AddPenColorInformation(PenColor);
             operation.AddInformation("EdgeCount", countText);
            operation.AddInformation("StartX", xText);
            operation.AddInformation("StartY", yText);
              return true;
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        protected bool
        Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        protected bool
        Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        protected bool
        Operate(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(EnumerateMaterials2DElementOperation,OperationElementModifier )")]
        protected bool
        Operate(EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetMaterial2DElementOperation,OperationElementModifier )")]
        protected bool
        Operate(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetMaterial2DElementOperation,OperationElementModifier )")]
        protected bool
        Operate(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        protected bool
        Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        protected bool
        Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        protected bool
        Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        protected bool
        Operate(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        protected bool
        Operate(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        protected bool
        Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        protected bool
        Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        protected bool
        Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        protected bool
        Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        protected bool
        Operate(TrackElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleMaterial2DElementOperation,OperationElementModifier )")]
        protected bool
        Operate(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        protected bool
        Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        protected bool
        Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        protected override bool
        OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            var getBoundsElementOperation = operation as GetBoundsElementOperation;
             if (getBoundsElementOperation != null)
                  return OperateCore(getBoundsElementOperation, modifier);
            var getPensElementOperation = operation as GetPensElementOperation;
            if (getPensElementOperation != null)
                  return OperateCore(getPensElementOperation, modifier);
            var setPenElementOperation = operation as SetPenElementOperation;
             if (setPenElementOperation != null)
                  return OperateCore(setPenElementOperation, modifier);
           var enumerateMaterials2DElementOperation = operation as EnumerateMaterials2DElementOperation;
            if (enumerateMaterials2DElementOperation != null)
                  return OperateCore(enumerateMaterials2DElementOperation, modifier);
            var getMaterial2DElementOperation = operation as GetMaterial2DElementOperation;
             if (getMaterial2DElementOperation != null)
                  return OperateCore(getMaterial2DElementOperation, modifier);
            var setMaterial2DElementOperation = operation as SetMaterial2DElementOperation;
            if (setMaterial2DElementOperation != null)
                  return OperateCore(setMaterial2DElementOperation, modifier);
            var enumeratePrimitives2DElementOperation = operation as EnumeratePrimitives2DElementOperation;
             if (enumeratePrimitives2DElementOperation != null)
                  return OperateCore(enumeratePrimitives2DElementOperation, modifier);
             var hitTestElementOperation = operation as HitTestElementOperation;
            if (hitTestElementOperation != null)
                  return OperateCore(hitTestElementOperation, modifier);
            var changeCoordinateSystem2DElementOperation = operation as ChangeCoordinateSystem2DElementOperation;
             if (changeCoordinateSystem2DElementOperation != null)
                  return OperateCore(changeCoordinateSystem2DElementOperation, modifier);
            var translateElementOperation = operation as TranslateElementOperation;
             if (translateElementOperation != null)
                  return OperateCore(translateElementOperation, modifier);
            var scaleElementOperation = operation as ScaleElementOperation;
             if (scaleElementOperation != null)
                  return OperateCore(scaleElementOperation, modifier);
            var transform2DElementOperation = operation as Transform2DElementOperation;
             if (transform2DElementOperation != null)
                  return OperateCore(transform2DElementOperation, modifier);
            var getGeometriesElementOperation = operation as GetGeometriesElementOperation;
             if (getGeometriesElementOperation != null)
                  return OperateCore(getGeometriesElementOperation, modifier);
             var setGeometriesElementOperation = operation as SetGeometriesElementOperation;
              if (setGeometriesElementOperation != null)
                  return OperateCore(setGeometriesElementOperation, modifier);
            var getTrackersElementOperation = operation as GetTrackersElementOperation;
             if (getTrackersElementOperation != null)
                  return OperateCore(getTrackersElementOperation, modifier);
             var trackElementOperation = operation as TrackElementOperation;
             if (trackElementOperation != null)
                  return OperateCore(trackElementOperation, modifier);
             var disassembleMaterial2DElementOperation = operation as DisassembleMaterial2DElementOperation;
              if (disassembleMaterial2DElementOperation != null)
                  return OperateCore(disassembleMaterial2DElementOperation, modifier);
            var disassembleElementOperation = operation as DisassembleElementOperation;
              if (disassembleElementOperation != null)
                  return OperateCore(disassembleElementOperation, modifier);
           var getInformationElementOperation = operation as GetInformationElementOperation;
             if (getInformationElementOperation != null)
                  return OperateCore(getInformationElementOperation, modifier);
             // Any operation this element does not handle itself falls through to the base Element
             // implementation.
             return base.OperateCore(operation, modifier);
         }
    }
}
