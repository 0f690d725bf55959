/*
 * Represents a 2D ellipse that can be drawn, edited and saved, made of pen values, an optional
 * Material and an Ellipse2D shape. Every request reaches the element as an ElementOperation
 * through the general OperateCore override, which tests the runtime type and forwards to a typed
 * handler that reads or changes those fields. Draw does the same for the rendering back ends: it
 * picks a routine by the type of draw context, and that routine builds a pen and a material brush
 * and adds a back-end specific ellipse fragment. GetTrackers hands out handles whose type and tag
 * TrackElement later reads back to decide how a drag reshapes the ellipse. SaveCore and LoadCore
 * keep the fields as XML attributes plus an optional material child element.
 */
using System;
using System.ComponentModel;
using System.Xml;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.UI2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// All state lives in the public fields below, and the operation handlers change them in place.
    /// CloneCore, SaveCore and LoadCore must be updated together whenever a field is added.
    /// </summary>
    public class Ellipse2DElement : Element
    {
        /// <summary>
        /// Pen width as a raw unsigned value passed straight to the draw contexts and operations; a
        /// value of 0 is not written on save and is restored as 0 on load.
        /// </summary>
        public uint PenThickness;
        /// <summary>
        /// Dash style code, handled like PenThickness: 0 is left out of the saved XML, and LoadCore
        /// resets it to 0 before reading.
        /// </summary>
        public uint PenDashStyle;
        /// <summary>
        /// Packed pen colour value, omitted from the saved XML when it is 0, like the other pen
        /// fields.
        /// </summary>
        public uint PenColor;
        /// <summary>
        /// Optional fill material; it may be null, and CloneCore, SaveCore, the geometry conversion
        /// and OutputDebugDocument each test for null before using it.
        /// </summary>
        public Material Material;
        /// <summary>
        /// Shape data (Center, Radius, Angle) that the transform, tracker and dimension handlers
        /// edit directly on this field.
        /// </summary>
        public Ellipse2D Ellipse;
        /// <summary>
        /// Both a pen and a brush are requested; the element is drawn as long as at least one
        /// exists, so an ellipse with a pen but no material still gets an outline.
        /// </summary>
        private void drawDirect3D112D(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            ElementPenFragmentDirect3D112D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor, Material);
            // The lambda gives the brush the exact ellipse bounds, either untransformed when no
            // matrix is passed or mapped through the given matrix.
            ElementBrushFragmentDirect3D112D brush = context.CreateMaterialBrush(modifier, States, Material,
                matrix2D => (matrix2D == null) ? Ellipse.Bounds : Ellipse.GetTransformedBounds(matrix2D.Value));
            if (pen == null && brush == null)
                return;
            // The element-to-section matrix may be absent; it is passed to the fragment unchanged,
            // and the fragment receives the untransformed Ellipse.
            var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            EllipseElementDrawFragmentDirect3D112D element =
                new EllipseElementDrawFragmentDirect3D112D(brush, pen, matrix, Ellipse);
            context.AddFragment(element);
        }
        /// <summary>
        /// Returns true when the GDI context reports that Material needs a render update; the
        /// caller then stops drawing for this pass. When that happens, only the rough bounds are
        /// sent to UpdateRender.
        /// </summary>
        private bool updateRenderGdi2D(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(Material))
                return false;
            // The operation argument is null here, so only the modifier's matrix is used, and
            // requiresExact false picks the cheaper RoughBounds.
            Rect2D bounds = operateGetBoundsElementCore(null, modifier, requiresExact: false);
            context.UpdateRender(bounds);
            return true;
        }
        /// <summary>
        /// An update-render pass and a normal draw never happen in the same call: if
        /// updateRenderGdi2D handled it, no pen, brush or fragment is created.
        /// </summary>
        private void drawGdi2D(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            if (updateRenderGdi2D(context, modifier))
                return;
            ElementPenFragmentGdi2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor, Material);
            ElementBrushFragmentGdi2D brush = context.CreateMaterialBrush(modifier, States, Material,
                matrix2D => (matrix2D == null) ? Ellipse.Bounds : Ellipse.GetTransformedBounds(matrix2D.Value));
            if (pen == null && brush == null)
                return;
            // Unlike the Direct2D1 and Direct3D112D routines, the GDI and WPF routines run the
            // update-render check first; after that the steps are the same.
            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            EllipseElementDrawFragmentGdi2D element =
                new EllipseElementDrawFragmentGdi2D(brush, pen, matrix, Ellipse);
            context.AddFragment(element);
        }
        /// <summary>
        /// Same rule as updateRenderGdi2D for the WPF context: true means UpdateRender has already
        /// received the rough bounds and the drawing is skipped.
        /// </summary>
        private bool updateRenderWpf2D(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(Material))
                return false;
            Rect2D bounds = operateGetBoundsElementCore(null, modifier, requiresExact: false);
            context.UpdateRender(bounds);
            return true;
        }
        /// <summary>
        /// Follows the same order as drawGdi2D: update-render check, then pen and brush, then an
        /// early exit when both are null, then the fragment.
        /// </summary>
        private void drawWpf2D(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            if (updateRenderWpf2D(context, modifier))
                return;
            ElementPenFragmentWpf2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor, Material);
            ElementBrushFragmentWpf2D brush = context.CreateMaterialBrush(modifier, States, Material,
                matrix2D => (matrix2D == null) ? Ellipse.Bounds : Ellipse.GetTransformedBounds(matrix2D.Value));
            if (pen == null && brush == null)
                return;
            Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            EllipseElementDrawFragmentWpf2D element =
                new EllipseElementDrawFragmentWpf2D(brush, pen, matrix, Ellipse);
            context.AddFragment(element);
        }
        /// <summary>
        /// Shared bounds routine that combines the modifier's matrix with the operation's Matrix2D.
        /// A null operation contributes no matrix. requiresExact chooses between Bounds and
        /// RoughBounds, in their transformed forms when a combined matrix exists.
        /// </summary>
        private Rect2D operateGetBoundsElementCore(GetBoundsElementOperation operation, OperationElementModifier modifier, bool requiresExact)
        {
            // When neither the modifier nor the operation supplies a matrix, matrix has no value
            // and the untransformed bounds are returned.
            Matrix2D? matrix = GetBoundsElementOperation.GetMatrix2D(modifier, (operation == null) ? default(Matrix2D?) : operation.Matrix2D);
            if (requiresExact)
            {
                return !matrix.HasValue ? Ellipse.Bounds : Ellipse.GetTransformedBounds(matrix.Value);
            }
            else
            {
                return !matrix.HasValue ? Ellipse.RoughBounds : Ellipse.GetTransformedRoughBounds(matrix.Value);
            }
        }
        /// <summary>
        /// The bounds are reported as DrawnInObject, with the same exactness flag the operation
        /// asked for, so a caller that asked for rough bounds is told it received rough ones.
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            bool requiresExact = operation.RequiresExact;
            var bounds = operateGetBoundsElementCore(operation, modifier, requiresExact);
            operation.SetBounds(bounds, ElementBoundsPurpose.DrawnInObject, requiresExact, false);
            return true;
        }
        /// <summary>
        /// Reports the single pen this element has; other element types may add more than one.
        /// </summary>
        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            operation.Add(PenThickness, PenDashStyle, PenColor);
            return true;
        }
        /// <summary>
        /// Apply receives the three pen fields by ref and may overwrite any of them.
        /// </summary>
        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            operation.Apply(ref PenThickness, ref PenDashStyle, ref PenColor);
            return true;
        }
        /// <summary>
        /// Material is passed even when it is null; the operation decides what to do with a null.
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
        /// <summary>
        /// UpdateMaterial may replace or clear the Material field through the ref parameter.
        /// </summary>
        protected bool OperateCore(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.UpdateMaterial(ref Material);
            return true;
        }
        /// <summary>
        /// The handler's result is whatever Act returns, unlike most handlers here, which always
        /// return true.
        /// </summary>
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return operation.Act(modifier, Ellipse, true, Material);
        }
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }
        /// <summary>
        /// Returns false and leaves Ellipse untouched when the operation gives no matrix for this
        /// modifier; otherwise the whole shape is transformed.
        /// </summary>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D? matrix = operation.GetActualMatrix(modifier);
            if (matrix == null)
                return false;
            var matrix2D = matrix.Value;
            Ellipse.Transform(matrix2D);
            return true;
        }
        /// <summary>
        /// Only Center moves; Radius and Angle stay as they were, because a translation does not
        /// change size or orientation.
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            Vector2 translationVector = operation.GetTranslationVector2D(modifier);
            Ellipse.Center += translationVector;
            return true;
        }
        /// <summary>
        /// Scaling goes through Ellipse.Transform with a matrix built by the operation, so Center,
        /// Radius and Angle all depend on how Ellipse2D applies that matrix.
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D matrix = operation.GetScalingMatrix2D(modifier);
            Ellipse.Transform(matrix);
            return true;
        }
        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D matrix = operation.GetActualMatrix(modifier);
            Ellipse.Transform(matrix);
            return true;
        }
        /// <summary>
        /// Adds the current shape to the operation's list so that SetGeometries can later hand back
        /// an edited one.
        /// </summary>
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            operation.Geometries.Add(Ellipse);
            return true;
        }
        /// <summary>
        /// Takes and removes the first entry of operation.Geometries. The entry is removed even
        /// when the handler returns false because the geometry type is not supported.
        /// </summary>
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            var geometry1 = operation.Geometries[0];
            operation.Geometries.RemoveAt(0);
            // When the same kind of geometry comes back, it simply replaces the shape, and this
            // element stays in use.
            if (geometry1 is Ellipse2D)
            {
                Ellipse = (Ellipse2D)geometry1;
                return true;
            }
            else if (geometry1 is HoledPolyCurveArea2D)
            {
                var area = (HoledPolyCurveArea2D)geometry1;
                var polygpn = new HoledPolyCurveArea2DElement()
                {
                    States = States,
                    Header = Header,
                    PenThickness = PenThickness,
                    PenDashStyle = PenDashStyle,
                    PenColor = PenColor,
                    Material = (Material == null) ? null : Material.Clone(),
                    HoledPolyCurveArea = area,
                };
                operation.ConvertedElement = polygpn;
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Produces six handles: four Move handles tagged 0 to 3, one Layout handle at the centre
        /// and one MoveByReference handle. TrackElement depends on this type and tag layout.
        /// </summary>
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D? matrix;
            // The handle points are worked out in the ellipse's unrotated frame, so a non-zero
            // Angle adds a rotation about the Center that carries them onto the drawn outline.
            if (Ellipse.Angle != 0.0)
                matrix = Matrix2D.RotationAt(Ellipse.Angle, Ellipse.Center);
            else
                matrix = null;
            Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            // When both matrices exist, the rotation is multiplied with the element-to-section
            // matrix, so the rotation comes first and the mapping to the section second. If only
            // one exists, that one is used, and if neither exists the result is null.
            matrix = matrix.HasValue && elementToSection.HasValue ? matrix.Value * elementToSection.Value : matrix ?? elementToSection;
            uint i = 0;
            var type = TrackerType.Move;
            Vector2 point;
            // Tags 0 to 3 sit at +X, +Y, -X and -Y of the centre. For example, Center (10,20) and
            // Radius (6,3) give (16,20), (10,23), (4,20) and (10,17) before rotation.
            point = Ellipse.Center;
            point.X += Ellipse.Radius.X;
            operation.AddTracker(matrix, type, point, i++);
            point = Ellipse.Center;
            point.Y += Ellipse.Radius.Y;
            operation.AddTracker(matrix, type, point, i++);
            point = Ellipse.Center;
            point.X -= Ellipse.Radius.X;
            operation.AddTracker(matrix, type, point, i++);
            point = Ellipse.Center;
            point.Y -= Ellipse.Radius.Y;
            operation.AddTracker(matrix, type, point, i++);
            // The counter restarts at 0 because the handle type changes, so a tag only has meaning
            // together with its TrackerType.
            type = TrackerType.Layout;
            point = Ellipse.Center;
            i = 0;
            operation.AddTracker(matrix, type, point, i++);
            // The rotation handle sits a third of RadiusX to the right of the centre, at (12,20)
            // in the example above, and uses the centre as its reference point.
            type = TrackerType.MoveByReference;
            var referenceType = TrackerReferenceType.Layout;
            point = Ellipse.Center;
            Vector2 referencePoint = point;
            point.X += Ellipse.Radius.X / 3d;
            i = 0;
            operation.AddTracker(matrix, type, point, i++, referencePoint, referenceType);
            return true;
        }
        /// <summary>
        /// Applies one drag of a handle from GetTrackers. It returns false for an unknown tracker
        /// type, or when a resize would leave a radius tiny; in that case Ellipse keeps its old
        /// value.
        /// </summary>
        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            Vector2 trackPoint = (Vector2)operation.Tracker.Point;
            Vector2 vector = (Vector2)operation.Vector;
            // The handle point and the drag vector arrive in section space and are moved back into
            // element space before any geometry is compared.
            Matrix2D? matrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
            if (matrix != null)
            {
                trackPoint.TransformPoint(matrix.Value);
                vector.TransformVector(matrix.Value);
            }
            // Rotating the dragged point by minus Angle about the Center undoes the rotation from
            // GetTrackers, so the radius cases below can compare plain X and Y offsets.
            Vector2 point = trackPoint + vector;
            point.RotateAt(-Ellipse.Angle, Ellipse.Center);
            switch (operation.Tracker.Type)
            {
                case TrackerType.Move:
                    {
                        // Changes are made on the local ellipse and written back to the field only
                        // after both radius checks pass.
                        var ellipse = Ellipse;
                        uint tag = operation.Tracker.Tag;
                        switch (tag)
                        {
                            // Right-hand handle: dragging it past the centre gives a negative
                            // offset, so Angle is turned by Pi and the absolute value is kept. For
                            // example, Center (0,0) and an unrotated point at (-3,1) give Radius.X
                            // 3 and Angle plus Pi.
                            case 0:
                                ellipse.Radius.X = (point - ellipse.Center).X;
                                if (ellipse.Radius.X < 0.0)
                                    ellipse.Angle = AngleType.Regulate(ellipse.Angle + AngleType.Pi);
                                ellipse.Radius.X = System.Math.Abs(ellipse.Radius.X);
                                break;
                            // Top and bottom handles only take the absolute offset and leave Angle
                            // as it is; an ellipse is symmetric about its X axis, so flipping Y
                            // needs no turn.
                            case 1:
                                ellipse.Radius.Y = (point - ellipse.Center).Y;
                                ellipse.Radius.Y = System.Math.Abs(ellipse.Radius.Y);
                                break;
                            // Left-hand handle: the sign test is the mirror of case 0. A point at
                            // (-5,0) leaves Angle unchanged with Radius.X 5, while a drag past the
                            // centre to (2,0) turns Angle by Pi.
                            case 2:
                                ellipse.Radius.X = (point - ellipse.Center).X;
                                if (ellipse.Radius.X > 0.0)
                                    ellipse.Angle = AngleType.Regulate(ellipse.Angle + AngleType.Pi);
                                ellipse.Radius.X = System.Math.Abs(ellipse.Radius.X);
                                break;
                            case 3:
                                ellipse.Radius.Y = (point - ellipse.Center).Y;
                                ellipse.Radius.Y = System.Math.Abs(ellipse.Radius.Y);
                                break;
                        }
                        // A handle dragged onto the centre line would collapse the ellipse, so the
                        // edit is rejected instead of storing a near-zero radius.
                        if (RealType.IsTiny(ellipse.Radius.X))
                            return false;
                        if (RealType.IsTiny(ellipse.Radius.Y))
                            return false;
                        Ellipse = ellipse;
                        return true;
                    }
                // Moves the centre by the element-space drag vector alone; the handle's own
                // position is not used.
                case TrackerType.Layout:
                    {
                        Ellipse.Center += vector;
                        return true;
                    }
                // The new Angle is the direction from the centre to the dragged point, using the
                // unrotated trackPoint plus the vector rather than the de-rotated point above.
                case TrackerType.MoveByReference:
                    {
                        Ellipse.Angle = (trackPoint + vector - Ellipse.Center).Angle;
                        return true;
                    }
            }
            return false;
        }
        /// <summary>
        /// Offers three editable dimensions: the two radii, drawn as lines along the ellipse's
        /// edges, and the angle, shown at the end of the X radius.
        /// </summary>
        protected bool OperateCore(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
        {
            var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var vectorX = Ellipse.RadiusXVector;
            var vectorY = Ellipse.RadiusYVector;
            var radiusXSize = vectorX.Length;
            var radiusYSize = vectorY.Length;

            // The direction vectors come from the radius vectors themselves, so a tiny radius
            // would give a useless direction. In that case it is replaced by a perpendicular of
            // the other radius vector, and both directions fall back to the unit axes when both
            // radii are tiny.
            bool isRadiusXTiny = RealType.IsTiny(radiusXSize);
            bool isRadiusYTiny = RealType.IsTiny(radiusYSize);
            Vector2 direction1, direction2;
            // For example, RadiusXVector (4,0) with a tiny RadiusYVector gives direction1 (4,0)
            // and direction2 (-0,4), that is (0,4).
            if (!isRadiusXTiny && isRadiusYTiny)
            {
                direction1 = vectorX;
                direction2 = new Vector2(-vectorX.Y, vectorX.X);
            }
            else if (isRadiusXTiny && !isRadiusYTiny)
            {
                direction1 = new Vector2(-vectorY.Y, vectorY.X);
                direction2 = vectorY;
            }
            else if (isRadiusXTiny && isRadiusYTiny)
            {
                direction1 = Vector2.UnitX;
                direction2 = Vector2.UnitY;
            }
            else
            {
                direction1 = vectorX;
                direction2 = vectorY;
            }

            // Both radius dimensions use DimensionPurpose.RadiusX and are told apart only by tag,
            // 0 for Radius.X and 1 for Radius.Y. EditDimensionElementOperation matches on exactly
            // that pair.
            operation.AddLineDimension(DimensionPurpose.RadiusX, null, Ellipse.Radius.X, false, false, 0, matrix, Ellipse.Center - vectorY, direction1, radiusXSize, -vectorY);
            operation.AddLineDimension(DimensionPurpose.RadiusX, null, Ellipse.Radius.Y, false, false, 1, matrix, Ellipse.Center - vectorX, direction2, radiusYSize, -vectorX);

            vectorX = Ellipse.RadiusXVector;
            // The angle dimension has tag 0 under DimensionPurpose.Angle. It is anchored at Center
            // plus RadiusXVector, with that vector as its direction.
            operation.AddPointDimension(DimensionPurpose.Angle, null, Ellipse.Angle, true, true, 0, matrix, Ellipse.Center + vectorX, vectorX);

            return true;
        }
        /// <summary>
        /// Writes the edited value straight into the matching part of Ellipse, with no range or
        /// sign check. Unknown purposes or tags leave the shape unchanged, yet the handler still
        /// returns true.
        /// </summary>
        protected bool OperateCore(EditDimensionElementOperation operation, OperationElementModifier modifier)
        {
            var purpose = operation.Dimension.Purpose;
            switch (purpose)
            {
                case DimensionPurpose.RadiusX:
                    {
                        uint tag = operation.Dimension.Tag;
                        switch (tag)
                        {
                            case 0:
                                Ellipse.Radius.X = operation.EditedValue;
                                break;
                            case 1:
                                Ellipse.Radius.Y = operation.EditedValue;
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                case DimensionPurpose.Angle:
                    {
                        Ellipse.Angle = operation.EditedValue;
                        break;
                    }
                default:
                    break;
            }
            return true;
        }
        /// <summary>
        /// The bounds lambda gives the material the exact ellipse bounds, mapped through the matrix
        /// when one is supplied.
        /// </summary>
        protected bool OperateCore(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.AddMaterial(Material, modifier, (matrix) => (matrix == null) ? Ellipse.Bounds : Ellipse.GetTransformedBounds(matrix.Value));
            return true;
        }
        /// <summary>
        /// The operation chooses whether a clone or this instance itself is added as the
        /// disassembled result.
        /// </summary>
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            Element element = (operation.ClonesStandardElement)? Clone() : this;
            operation.AddElement(element);
            return true;
        }
        /// <summary>
        /// Center X and Y are both formatted with the notation for NotationPurpose.X, the radii
        /// with the Length notation and Angle with the Angle notation. All entries are added in a
        /// fixed order, starting with a fixed element-kind label and the text "ellipse2d".
        /// </summary>
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            var lengthNotation1 = operation.GetNotation(NotationPurpose.X);
            var lengthNotation2 = operation.GetNotation(NotationPurpose.Length);
            var angleNotation = operation.GetNotation(NotationPurpose.Angle);
            var xText = lengthNotation1.ToString(Ellipse.Center.X);
            var yText = lengthNotation1.ToString(Ellipse.Center.Y);
            var angleText = angleNotation.ToString(Ellipse.Angle);
            var radiusXText = lengthNotation2.ToString(Ellipse.Radius.X);
            var radiusYText = lengthNotation2.ToString(Ellipse.Radius.Y);
            operation.AddInformation("要素", "ellipse2d");
            operation.AddLayerInformation(Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(PenThickness);
            operation.AddPenDashStyleInformation(PenDashStyle);
            operation.AddPenColorInformation(PenColor);
            operation.AddInformation("X", xText);
            operation.AddInformation("Y", yText);
            operation.AddInformation("Angle", angleText);
            operation.AddInformation("RadiusX", radiusXText);
            operation.AddInformation("RadiusY", radiusYText);
            return true;
        }
        /// <summary>
        /// Each obsolete Operate overload below only forwards to the OperateCore overload of the
        /// same operation type and adds no behaviour of its own.
        /// </summary>
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(EnumerateMaterials2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetMaterial2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(SetMaterial2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(EditDimensionElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(DisassembleMaterial2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        /// <summary>
        /// Checks the operation's runtime type against each supported operation type in turn, and
        /// the first match is handled by its typed overload. Any other operation goes to the base
        /// class.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            if
                (operation is GetBoundsElementOperation geboeo) { return OperateCore(geboeo, modifier); }
            else if
                (operation is GetPensElementOperation gpeoeo) { return OperateCore(gpeoeo, modifier); }
            else if
                (operation is SetPenElementOperation speoeo) { return OperateCore(speoeo, modifier); }
            else if
                (operation is EnumerateMaterials2DElementOperation em2deoeo) { return OperateCore(em2deoeo, modifier); }
            else if
                (operation is GetMaterial2DElementOperation gm2deoeo) { return OperateCore(gm2deoeo, modifier); }
            else if
                (operation is SetMaterial2DElementOperation sm2deoeo) { return OperateCore(sm2deoeo, modifier); }
            else if
                (operation is EnumeratePrimitives2DElementOperation ep2deoeo) { return OperateCore(ep2deoeo, modifier); }
            else if
                (operation is HitTestElementOperation hteoeo) { return OperateCore(hteoeo, modifier); }
            else if
                (operation is ChangeCoordinateSystem2DElementOperation cc2deoeo) { return OperateCore(cc2deoeo, modifier); }
            else if
                (operation is TranslateElementOperation teoeo) { return OperateCore(teoeo, modifier); }
            else if
                (operation is ScaleElementOperation seoeo) { return OperateCore(seoeo, modifier); }
            else if
                (operation is Transform2DElementOperation t2deoeo) { return OperateCore(t2deoeo, modifier); }
            else if
                (operation is GetGeometriesElementOperation ggeoeo) { return OperateCore(ggeoeo, modifier); }
            else if
                (operation is SetGeometriesElementOperation sgeoeo) { return OperateCore(sgeoeo, modifier); }
            else if
                (operation is GetTrackersElementOperation gteoeo) { return OperateCore(gteoeo, modifier); }
            else if
                (operation is TrackElementOperation toeo) { return OperateCore(toeo, modifier); }
            else if
                (operation is GetEditDimensionsElementOperation gedeoeo) { return OperateCore(gedeoeo, modifier); }
            else if
                (operation is EditDimensionElementOperation youeo) { return OperateCore(youeo, modifier); }
            else if
                (operation is DisassembleMaterial2DElementOperation dm2deoeo) { return OperateCore(dm2deoeo, modifier); }
            else if
                (operation is DisassembleElementOperation deoeo) { return OperateCore(deoeo, modifier); }
            else if
                (operation is GetInformationElementOperation gieoeo) { return OperateCore(gieoeo, modifier); }
            else
                return base.OperateCore(operation, modifier);
        }
        /// <summary>
        /// Sets every field from the arguments as given; CloneCore uses this constructor to build
        /// copies.
        /// </summary>
        protected Ellipse2DElement(ElementFactory factory, ElementStates states, ElementHeader header,
            uint penThickness, uint penDashStyle, uint penColor, Material material, Ellipse2D ellipse)
            : base(factory, states, header)
        {
            PenThickness = penThickness;
            PenDashStyle = penDashStyle;
            PenColor = penColor;
            Material = material;
            Ellipse = ellipse;
        }
        /// <summary>
        /// Leaves the pen values at 0 and Material at null. Ellipse keeps the field's default value
        /// until a caller or LoadCore assigns one.
        /// </summary>
        protected Ellipse2DElement(ElementFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// The public default constructor ties new instances to the shared
        /// Ellipse2DElementFactory.Instance.
        /// </summary>
        public Ellipse2DElement()
            : this(Ellipse2DElementFactory.Instance)
        {
        }
        /// <summary>
        /// The pen values and shape are passed across as they are, while Material is cloned when
        /// present, so the clone and the original never share the same Material object.
        /// </summary>
        protected override Element CloneCore()
        {
            var factory = Factory;
            var states = States;
            var header = Header;
            uint penThickness = PenThickness;
            uint penDashStyle = PenDashStyle;
            uint penColor = PenColor;
            var material = (Material == null) ? null : Material.Clone();
            var ellipse = Ellipse;
            var clone = new Ellipse2DElement(factory,
                states, header,
                penThickness, penDashStyle, penColor, material, ellipse
                );
            return clone;
        }
        /// <summary>
        /// Zero pen values are left out so that LoadCore, which resets them to 0, gives the same
        /// values back. The ellipse attribute is written every time, and Material is saved under
        /// the name "material".
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, System.Xml.XmlElement element)
        {
            base.SaveCore(storer, element);
            if (PenThickness != 0)
                element.SetAttribute("penThickness", PenThickness.ToString());
            if (PenDashStyle != 0)
                element.SetAttribute("penDashStyle", PenDashStyle.ToString());
            if (PenColor != 0)
                element.SetAttribute("penColor", PenColor.ToString());
            element.SetAttribute("ellipse", Ellipse.ToString());
            if (Material != null)
                Material.Save(storer, element, "material");
        }
        /// <summary>
        /// All fields are reset first, so an attribute that is missing or cannot be parsed leaves
        /// its default rather than a value from an earlier state of this instance.
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, System.Xml.XmlElement element)
        {
            base.LoadCore(loader, element);
            PenThickness = 0;
            PenDashStyle = 0;
            PenColor = 0;
            Material = null;
            Ellipse = default(Ellipse2D);
            // Names are compared by reference, so the match relies on GetAtomizedName returning
            // the same string instances that the XML attribute and element names use.
            object penThicknessName = loader.GetAtomizedName("penThickness");
            object penDashStyleName = loader.GetAtomizedName("penDashStyle");
            object penColorName = loader.GetAtomizedName("penColor");
            object materialName = loader.GetAtomizedName("material");
            object ellipseName = loader.GetAtomizedName("ellipse");
            foreach (XmlAttribute attribute in element.Attributes)
            {
                object name = attribute.Name;
                string valueString = attribute.Value;
                uint value;
                if (ReferenceEquals(name, penThicknessName))
                {
                    // An unparseable value skips only that attribute, and loading continues with
                    // the rest.
                    if (!uint.TryParse(valueString, out value))
                        continue;
                    PenThickness = value;
                }
                else if (ReferenceEquals(name, penDashStyleName))
                {
                    if (!uint.TryParse(valueString, out value))
                        continue;
                    PenDashStyle = value;
                }
                else if (ReferenceEquals(name, penColorName))
                {
                    if (!uint.TryParse(valueString, out value))
                        continue;
                    PenColor = value;
                }
                else if (ReferenceEquals(name, ellipseName))
                {
                    Ellipse2D curve;
                    // An ellipse string that Ellipse2D.TryParse rejects leaves Ellipse at its
                    // default value.
                    if (!Ellipse2D.TryParse(valueString, out curve))
                        continue;
                    Ellipse = curve;
                }
            }
            // Material is read from child elements rather than attributes; if more than one child
            // is named "material", the last one wins.
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                if (!(node is XmlElement))
                    continue;
                XmlElement xmlElement = (XmlElement)node;
                object name = xmlElement.Name;
                if (ReferenceEquals(name, materialName))
                {
                    Material = Material.Load(loader, xmlElement);
                }
            }
        }
        /// <summary>
        /// The pen values and the ellipse always appear in the debug output, while the material
        /// section is added only when Material is not null.
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph("pen", PenThickness, PenDashStyle, PenColor);
            documentator.AddParagraph("ellipse", Ellipse);
            if (Material != null)
            {
                documentator.BeginSection("material");
                ((IDebuggee)Material).OutputDocument(documentator);
                documentator.EndSection();
            }
        }
        /// <summary>
        /// The base class draws first, then the context type picks the back-end routine.
        /// Direct3D112D is tested first, and a context matching none of the four draws nothing more
        /// here.
        /// </summary>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            base.Draw(context, modifier);
            if (context is ElementDrawContextDirect3D112D)
                drawDirect3D112D((ElementDrawContextDirect3D112D)context, modifier);
            else if (context is ElementDrawContextDirect2D1)
                drawDirect2D1((ElementDrawContextDirect2D1)context, modifier);
            else if (context is ElementDrawContextWpf2D)
                drawWpf2D((ElementDrawContextWpf2D)context, modifier);
            else if (context is ElementDrawContextGdi2D)
                drawGdi2D((ElementDrawContextGdi2D)context, modifier);
        }
        /// <summary>
        /// Has no update-render step, unlike the GDI and WPF routines; it builds the pen, brush and
        /// fragment directly and returns early when both pen and brush are null.
        /// </summary>
        private void drawDirect2D1(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            var pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor, Material);
            var brush = context.CreateMaterialBrush(modifier, States, Material,
                matrix2D => (matrix2D == null) ? Ellipse.Bounds : Ellipse.GetTransformedBounds(matrix2D.Value));
            if (pen == null && brush == null)
                return;
            var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            var element = new EllipseElementDrawFragmentDirect2D1(brush, pen, matrix, Ellipse);
            context.AddFragment(element);
        }
    }
}
