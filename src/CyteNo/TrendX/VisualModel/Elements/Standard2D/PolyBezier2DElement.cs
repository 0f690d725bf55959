/*
 * Holds a pen (thickness, dash style, color) and a chain of cubic Bézier segments, and turns them
 * into drawing fragments, bounds, trackers and edits. Draw checks the point count and picks one of
 * four DrawCore methods by draw-context type; each builds a pen and adds a fragment. The
 * OperateCore(ElementOperation) switch sends each known operation type to its typed handler and
 * every other type to the base class. Most geometry handlers change PolyBezier in place.
 * AddTrackers tags each tracker with its index into PolyBezier.Points, and Track reads that tag
 * back as an array index, so both must share the point layout. SaveCore and LoadCore use the same
 * attribute names, and a zero pen value is left out on save and read back as zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public class PolyBezier2DElement : Element
    {
        #region Public Fields

        /// <summary>
        /// Raw pen values, passed unchanged to CreatePen, GetPens and SetPen; zero is the value
        /// SaveCore leaves out and LoadCore assumes when the attribute is absent.
        /// </summary>
        public uint PenThickness;
        public uint PenDashStyle;
        public uint PenColor;
        /// <summary>
        /// Points follow the layout AddTrackers assumes: start, control0, control1, then an end
        /// that is also the next segment's start, so n segments use 3n + 1 points.
        /// </summary>
        public PolyBezier2D PolyBezier;

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a backend pen from the element states and pen fields; a null pen means this
        /// backend has nothing to draw, so no fragment is added. The fragment gets the optional
        /// element-to-section matrix with the geometry, and the backend applies the transform
        /// rather than this element.
        /// </summary>
        private void DrawCore(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            ElementPenFragmentDirect3D112D pen = context.CreatePen(
                this.States,
                this.PenThickness,
                this.PenDashStyle,
                this.PenColor);
            if (pen == null)
                return;

            Matrix2D? elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolyBezierElementDrawFragmentDirect3D112D fragment =
                new PolyBezierElementDrawFragmentDirect3D112D(pen, elementToSectionMatrix, this.PolyBezier);

            context.AddFragment(fragment);
        }

        /// <summary>
        /// Follows the same pen, null check and fragment steps as the Direct3D112D path, with GDI
        /// types.
        /// </summary>
        private void DrawCore(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            ElementPenFragmentGdi2D pen = context.CreatePen(
                this.States,
                this.PenThickness,
                this.PenDashStyle,
                this.PenColor);
            if (pen == null) return;

            Matrix2D? elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolyBezierElementDrawFragmentGdi2D fragment =
                new PolyBezierElementDrawFragmentGdi2D(pen, elementToSectionMatrix, this.PolyBezier);

            context.AddFragment(fragment);
        }

        /// <summary>
        /// Follows the same pen, null check and fragment steps as the Direct3D112D path, with WPF
        /// types.
        /// </summary>
        private void DrawCore(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            ElementPenFragmentWpf2D pen = context.CreatePen(
                this.States,
                this.PenThickness,
                this.PenDashStyle,
                this.PenColor);
            if (pen == null) return;

            Matrix2D? elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolyBezierElementDrawFragmentWpf2D fragment =
                new PolyBezierElementDrawFragmentWpf2D(pen, elementToSectionMatrix, this.PolyBezier);

            context.AddFragment(fragment);
        }

        #endregion

        #region Protected Constructors

        /// <summary>
        /// Stores the given pen values and geometry as passed; CloneCore uses it to build a copy
        /// that keeps factory, states and header.
        /// </summary>
        protected PolyBezier2DElement(
            ElementFactory factory,
            ElementStates states,
            ElementHeader header,
            uint penThickness,
            uint penDashStyle,
            uint penColor,
            PolyBezier2D polyBezier)
            : base(factory, states, header)
        {
            this.PenThickness = penThickness;
            this.PenDashStyle = penDashStyle;
            this.PenColor = penColor;
            this.PolyBezier = polyBezier;
        }

        /// <summary>
        /// Leaves the pen fields at zero and PolyBezier at its default value, the same state
        /// LoadCore sets before it reads attributes.
        /// </summary>
        protected PolyBezier2DElement(ElementFactory factory)
            : base(factory)
        {
        }

        #endregion

        #region Public Constructors

        /// <summary>
        /// Binds new elements to the shared PolyBezier2DElementFactory instance.
        /// </summary>
        public PolyBezier2DElement()
            : this(PolyBezier2DElementFactory.Instance)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The geometry goes through PolyBezier.Clone rather than being handed over as the field,
        /// so later in-place edits to the copy's points go to its own geometry object.
        /// </summary>
        protected override Element CloneCore()
        {
            return new PolyBezier2DElement(
                this.Factory, 
                this.States, 
                this.Header,
                this.PenThickness,
                this.PenDashStyle,
                this.PenColor,
                this.PolyBezier.Clone());
        }

        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            base.SaveCore(storer, element);
            // Zero pen values are skipped to keep the XML short; LoadCore's reset to zero makes a
            // missing attribute read back as the same value. PolyBezier is always written, using
            // its ToString form, which PolyBezier2D.TryParse reads in LoadCore.
            if (0u != this.PenThickness)
                element.SetAttribute(nameof(this.PenThickness), this.PenThickness.ToString());
            if (0u != this.PenDashStyle)
                element.SetAttribute(nameof(this.PenDashStyle), this.PenDashStyle.ToString());
            if (0u != this.PenColor)
                element.SetAttribute(nameof(this.PenColor), this.PenColor.ToString());
            element.SetAttribute(nameof(this.PolyBezier), this.PolyBezier.ToString());
        }

        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            const string __localName1 = "PenThickness";
            const string __localName2 = "PenDashStyle";
            const string __localName3 = "PenColor";
            const string __localName4 = "PolyBezier";

            // All four fields are reset before the attribute loop, so any attribute that is absent
            // or fails to parse leaves zero or the default geometry rather than a value from
            // before the load.
            base.LoadCore(loader, element);
            this.PenColor = 0u;
            this.PenDashStyle = 0u;
            this.PenThickness = 0u;
            this.PolyBezier = default(PolyBezier2D);

            // Attribute names are matched below with ReferenceEquals, not string equality, so the
            // loader must hand out the same name instances that appear as XmlAttribute.Name;
            // unknown attributes are skipped.
            var textXmlName3 = loader.GetAtomizedName(__localName3);
            var textXmlName2 = loader.GetAtomizedName(__localName2);
            var textXmlName1 = loader.GetAtomizedName(__localName1);
            var textXmlName4 = loader.GetAtomizedName(__localName4);

            foreach (XmlAttribute xmlAttribute in element.Attributes)
            {
                object nameAtom = xmlAttribute.Name;
                string text = xmlAttribute.Value;
                uint value;
                if (ReferenceEquals(nameAtom, textXmlName1))
                {
                    // A value that does not parse as an unsigned 32-bit integer is ignored and the
                    // field stays zero; if an attribute appears twice, the last valid one wins.
                    if (UInt32.TryParse(text, out value))
                        this.PenThickness = value;
                }
                else if (ReferenceEquals(nameAtom, textXmlName2))
                {
                    if (UInt32.TryParse(text, out value))
                        this.PenDashStyle = value;
                }
                else if (ReferenceEquals(nameAtom, textXmlName3))
                {
                    if (UInt32.TryParse(text, out value))
                        this.PenColor = value;
                }
                else if (ReferenceEquals(nameAtom, textXmlName4))
                {
                    PolyBezier2D polyBezier;
                    // A geometry string that fails to parse leaves PolyBezier at its default
                    // value, and the element then draws nothing, because Draw needs Points.
                    if (PolyBezier2D.TryParse(text, out polyBezier))
                        this.PolyBezier = polyBezier;
                }
            }
        }

        #endregion

        #region Public Methods

        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            // Both paragraphs use the same identifier: the first lists the pen values and the
            // second the geometry.
            const string __uid = "PolyBezier2D_manual_01478b25-4b59-41e5-8015-4f9e816c049c";
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph(
                __uid, 
                PenThickness, PenDashStyle, PenColor);
            documentator.AddParagraph(
                __uid, 
                PolyBezier);
        }

        public override void Draw(
            ElementDrawContext context, OperationElementModifier modifier)
        {
            // Fewer than four points cannot form even one segment (start, two controls, end), so
            // nothing is drawn for a null or too-short point array.
            base.Draw(context, modifier);
            if (PolyBezier.Points == null)
                return;
            if (PolyBezier.Points.Length < 4)
                return;

            // The context types are tested in this order and the first match returns. A context of
            // any other type draws nothing beyond what base.Draw did.
            if (context is ElementDrawContextDirect3D112D)
            {
                DrawCore((ElementDrawContextDirect3D112D)context, modifier);
                return;
            }
            if (context is ElementDrawContextDirect2D1)
            {
                DrawCore(
                    (ElementDrawContextDirect2D1)context,
                    modifier);
                return;
            }
            if (context is ElementDrawContextWpf2D)
            {
                DrawCore(
                    (ElementDrawContextWpf2D)context, modifier);
                return;
            }
            if (context is ElementDrawContextGdi2D)
            {
                DrawCore(
                    (ElementDrawContextGdi2D)context, modifier);
            }
        }

        /// <summary>
        /// Exact bounds come from Bounds or GetTransformedBounds; otherwise the cheaper RoughBounds
        /// forms are used. Either way the matrix from the operation is applied when present. The
        /// box is reported for visible solid bounds and for measuring, moving and resizing the
        /// interior, with the exact flag passed through.
        /// </summary>
        protected bool OperateCore(
            GetBoundsElementOperation operation,
            OperationElementModifier modifier)
        {
            bool isExact = operation.RequiresExact;
            Matrix2D? matrix2D = operation.GetMatrix2D(modifier);
            Rect2D bounds;
            if (isExact)
            {
                if (matrix2D.HasValue)
                    bounds = PolyBezier.GetTransformedBounds(matrix2D.Value);
                else
                    bounds = PolyBezier.Bounds;
            }
            else
            {
                if (matrix2D.HasValue)
                    bounds = PolyBezier.GetTransformedRoughBounds(matrix2D.Value);
                else
                    bounds = PolyBezier.RoughBounds;
            }
            operation.SetBounds(
                bounds,
                (ElementBoundsPurpose.GetVisibleSolidBounds |
                ElementBoundsPurpose.MeasureInterior |
                ElementBoundsPurpose.MoveInterior | ElementBoundsPurpose.ResizeInterior),
                isExact,
                false);
            return true;
        }

        /// <summary>
        /// Reports the three pen values so callers can gather the pens in use.
        /// </summary>
        protected bool OperateCore(
            GetPensElementOperation operation,
            OperationElementModifier modifier)
        {
            operation.Add(
                this.PenThickness,
                this.PenDashStyle,
                this.PenColor);
            return true;
        }

        /// <summary>
        /// Passes the pen fields by reference, so the operation itself decides which of them to
        /// overwrite.
        /// </summary>
        protected bool OperateCore(
            SetPenElementOperation operation,
            OperationElementModifier modifier)
        {
            operation.Apply(
                ref this.PenThickness,
                ref this.PenDashStyle, ref this.PenColor);
            return true;
        }

        protected bool OperateCore(
            EnumeratePrimitives2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return operation.Act(
                modifier, this.PolyBezier);
        }

        /// <summary>
        /// Hit testing goes to the shared HitTest2DElementImplementer with this element as the
        /// target.
        /// </summary>
        protected bool OperateCore(
            HitTestElementOperation operation,
            OperationElementModifier modifier)
        {
            return HitTest2DElementImplementer.Operate(
                operation, modifier, this);
        }

        protected bool OperateCore(
            ChangeCoordinateSystem2DElementOperation operation,
            OperationElementModifier modifier)
        {
            // Without an actual matrix the change is refused and false is returned, leaving the
            // points untouched.
            Matrix2D? matrix = operation.GetActualMatrix(modifier);
            if (matrix == null) return false;
            Matrix2D tmp_matrix = matrix.Value;
            this.PolyBezier.Transform(tmp_matrix);
            return true;
        }

        /// <summary>
        /// Adds the same vector to every point, vertices and control points alike, so the curve's
        /// shape does not change. A null point array counts as success with nothing to move.
        /// </summary>
        protected bool OperateCore(
            TranslateElementOperation operation,
            OperationElementModifier modifier)
        {
            if (this.PolyBezier.Points == null)
                return true;
            Vector2 translationVector =
                operation.GetTranslationVector2D(modifier);
            for (int i = 0; i < this.PolyBezier.Points.Length; ++i)
            {
                this.PolyBezier.Points[i] += translationVector;
            }
            return true;
        }

        protected bool OperateCore(
            ScaleElementOperation operation,
            OperationElementModifier modifier)
        {
            if (this.PolyBezier.Points == null)
                return true;
            // Scaling is done as a matrix transform of the whole geometry; a null point array
            // counts as success with nothing changed.
            Matrix2D matrix =
                operation.GetScalingMatrix2D(modifier);
            this.PolyBezier.Transform(matrix);
            return true;
        }

        protected bool OperateCore(
            Transform2DElementOperation operation,
            OperationElementModifier modifier)
        {
            // Unlike translation and scaling, this handler applies the matrix without first
            // checking Points.
            Matrix2D matrix = operation.GetActualMatrix(modifier);
            this.PolyBezier.Transform(matrix);
            return true;
        }

        protected bool OperateCore(
            GetGeometriesElementOperation operation,
            OperationElementModifier modifier)
        {
            // Hands out a clone, so a caller that edits the listed geometry does not change this
            // element's points.
            operation.Geometries.Add(this.PolyBezier.Clone());
            return true;
        }

        protected bool OperateCore(
            SetGeometriesElementOperation operation,
            OperationElementModifier modifier)
        {
            // The first geometry is always removed, matched or not, so elements that read the
            // shared list in turn each take the next entry. A non-PolyBezier2D entry is used up
            // but yields false, and the current geometry stays.
            object geometry = operation.Geometries[0];
            operation.Geometries.RemoveAt(0);
            if (geometry is PolyBezier2D)
            {
                PolyBezier2D polyBezier = (PolyBezier2D)geometry;
                this.PolyBezier = polyBezier;
                return true;
            }
            return false;
        }

        protected bool OperateCore(
            DisassembleElementOperation operation,
            OperationElementModifier modifier)
        {
            Element elementToAdd;
            // The operation decides whether disassembly yields a copy or this same instance.
            if (operation.ClonesStandardElement)
                elementToAdd = Clone();
            else
                elementToAdd = this;
            operation.AddElement(elementToAdd);
            return true;
        }

        protected bool OperateCore(
            GetInformationElementOperation operation,
            OperationElementModifier modifier)
        {
            // Edge count and start coordinates stay null when there are no points. Start
            // coordinates also need at least one point, and they are formatted through the
            // notation, not ToString, so they follow its number format.
            OutputNotation notation = operation.GetNotation(default(NotationPurpose));
            string edgeCount = null;
            string startX = null;
            string startY = null;
            if (PolyBezier.Points != null)
            {
                edgeCount = PolyBezier.Edges.Count().ToString();
                if (PolyBezier.Points.Length > 0)
                {
                    Vector2 start = PolyBezier.Points[0];
                    startX = notation.ToString((object)start.X);
                    startY = notation.ToString((object)start.Y);
                }
            }
            operation.AddInformation("ElementType", "PolyBezier2D");
            operation.AddLayerInformation(Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(PenThickness);
            operation.AddPenDashStyleInformation(PenDashStyle);
            operation.AddPenColorInformation(PenColor);
            operation.AddInformation("EdgeCount", edgeCount);
            operation.AddInformation("StartX", startX);
            operation.AddInformation("StartY", startY);
            return true;
        }

        protected bool OperateCore(
            GetTrackersElementOperation operation,
            OperationElementModifier modifier)
        {
            // The geometry is open, so the end trackers of the outer control points are hidden and
            // a separate tracker is added for the last vertex.
            return AddTrackers(operation, modifier, PolyBezier.Points, PolyBezier.Edges, false);
        }

        protected bool OperateCore(
            TrackElementOperation operation,
            OperationElementModifier modifier)
        {
            // Passes Points itself, not a copy, so Track moves this element's points in place.
            return Track(operation, modifier, PolyBezier.Points, false);
        }

        protected internal static bool AddTrackers(
            GetTrackersElementOperation operation,
            OperationElementModifier modifier,
            Vector2[] points,
            IEnumerable<Bezier2D> edges,
            bool isClosed)
        {
            // A null or empty point list yields no trackers and returns false.
            if (points == null)
                return false;
            if (points.Length == 0)
                return false;

            Matrix2D? elementToSectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            TrackerType vertexType = TrackerType.Vertex;
            TrackerType controlType = TrackerType.ControlPoint;
            TrackerReferenceType referenceType = TrackerReferenceType.Line;
            uint tag = 0u;

            // A single point can form no segment, so it gets one vertex tracker with tag 0.
            if (points.Length == 1)
            {
                operation.AddTracker(elementToSectionMatrix, vertexType, points[0], tag++);
                return true;
            }

            bool added = false;
            // Tags follow point indices: each segment adds control0 at tag + 1, control1 at tag +
            // 2 and its start vertex at tag, then moves on by 3. With 7 points (two segments),
            // tags 0 to 5 come from the loop and the last vertex gets 6, which is points.Length -
            // 1.
            foreach (Bezier2D edge in edges)
            {
                Vector2 start = edge.Start;
                Vector2 control0 = edge.Control0;
                Vector2 control1 = edge.Control1;
                Vector2 end = edge.End;
                // For an open chain the first segment's control0 (tag 1) is hidden. The last
                // segment's control1 is hidden too: its index tag + 2 equals points.Length - 2,
                // for example 5 when there are 7 points. Each control tracker is given its own
                // segment end as the reference point for a line.
                bool isControl0Visible = isClosed || tag != 0u;
                bool isControl1Visible = isClosed || tag + 2u != points.Length - 2;
                operation.AddTracker(elementToSectionMatrix, controlType, control0, tag + 1u, isControl0Visible, start, start, referenceType);
                operation.AddTracker(elementToSectionMatrix, controlType, control1, tag + 2u, isControl1Visible, end, end, referenceType);
                operation.AddTracker(elementToSectionMatrix, vertexType, start, tag);
                tag += 3u;
                added = true;
            }

            // Open chains need the final vertex added apart from the loop, because each loop pass
            // adds only its segment's start vertex.
            if (!isClosed)
            {
                Vector2 last = points[points.Length - 1];
                operation.AddTracker(elementToSectionMatrix, vertexType, last, tag++);
                added = true;
            }
            return added;
        }

        protected internal static bool Track(
            TrackElementOperation operation,
            OperationElementModifier modifier,
            Vector2[] points,
            bool isClosed)
        {
            // A null or empty point list, or a tag outside the array, is refused with false,
            // because the tag is used directly as a point index.
            if (points == null)
                return false;
            if (points.Length == 0)
                return false;

            Tracker tracker = operation.Tracker;
            int index = (int)tracker.Tag;
            if (index < 0)
                return false;
            if (index >= points.Length)
                return false;

            // The drag vector arrives in section coordinates and is turned into element
            // coordinates, when that matrix exists, before any point is moved.
            Vector2 vector = (Vector2)operation.Vector;
            Matrix2D? sectionToElementMatrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
            if (sectionToElementMatrix.HasValue)
                vector.TransformVector(sectionToElementMatrix.Value);

            // A vertex drag moves the vertex and its neighbours. A control-point drag first tries
            // the mirrored move when the operation restricts movement. If that is not restricted,
            // or MoveControlPoint returns false for an index that is a multiple of 3, only the
            // dragged point moves. Other tracker types are refused.
            switch (tracker.Type)
            {
                case TrackerType.Vertex:
                    return MoveVertex(points, isClosed, index, vector);
                case TrackerType.ControlPoint:
                    if (operation.Restricts && MoveControlPoint(points, isClosed, index, vector))
                        return true;
                    return MovePoint(points, isClosed, index, vector);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Indices already in range come back unchanged. Out of range, open chains give -1, and
        /// closed chains wrap around: with 7 points, -1 becomes 6 and 7 becomes 0.
        /// </summary>
        private static int NormalizeIndex(Vector2[] points, bool isClosed, int index)
        {
            if (index >= 0 && index < points.Length)
                return index;
            if (!isClosed)
                return -1;
            if (index < 0)
                index += points.Length;
            return index % points.Length;
        }

        /// <summary>
        /// Moving the vertex with the points on either side keeps the control points next to it in
        /// the same place relative to it. At the ends of an open chain, the missing neighbour is
        /// skipped through the -1 from NormalizeIndex.
        /// </summary>
        private static bool MoveVertex(Vector2[] points, bool isClosed, int index, Vector2 vector)
        {
            points[index] += vector;
            int previous = NormalizeIndex(points, isClosed, index - 1);
            int next = NormalizeIndex(points, isClosed, index + 1);
            if (previous >= 0)
                points[previous] += vector;
            if (next >= 0)
                points[next] += vector;
            return true;
        }

        private static bool MovePoint(Vector2[] points, bool isClosed, int index, Vector2 vector)
        {
            points[index] += vector;
            return true;
        }

        /// <summary>
        /// Index % 3 tells the role of the point. At 1 it is control0, whose anchor is the start
        /// vertex just before it and whose opposite is the previous segment's control1. At 2 it is
        /// control1, anchored on the vertex after it, with the next segment's control0 opposite.
        /// After the move the opposite point is mirrored through the anchor: with the anchor at
        /// (0,0) and the control at (2,1), the opposite becomes (-2,-1). A multiple of 3 is a
        /// vertex, and false is returned without moving anything.
        /// </summary>
        private static bool MoveControlPoint(Vector2[] points, bool isClosed, int index, Vector2 vector)
        {
            int anchor;
            int opposite;
            switch (index % 3)
            {
                case 1:
                    anchor = NormalizeIndex(points, isClosed, index - 1);
                    opposite = NormalizeIndex(points, isClosed, index - 2);
                    break;
                case 2:
                    anchor = NormalizeIndex(points, isClosed, index + 1);
                    opposite = NormalizeIndex(points, isClosed, index + 2);
                    break;
                default:
                    return false;
            }
            points[index] += vector;
            points[opposite] = points[anchor] - (points[index] - points[anchor]);
            return true;
        }

        /// <summary>
        /// These hidden, obsolete Operate overloads each just forward to the OperateCore overload
        /// of the same operation type, with no extra logic.
        /// </summary>
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            GetBoundsElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            GetPensElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            SetPenElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            EnumeratePrimitives2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            HitTestElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            ChangeCoordinateSystem2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            TranslateElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            ScaleElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            Transform2DElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            GetGeometriesElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            SetGeometriesElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            GetTrackersElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            TrackElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            DisassembleElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(
            GetInformationElementOperation operation,
            OperationElementModifier modifier)
        {
            return this.OperateCore(operation, modifier);
        }

        /// <summary>
        /// Cases are tested from top to bottom and the first type that matches wins, so an
        /// operation type that derives from another listed type must appear above it. Types not
        /// listed fall through to base.OperateCore.
        /// </summary>
        protected override bool OperateCore(
            ElementOperation operation, OperationElementModifier modifier)
        {
            switch (operation)
            {
                case GetBoundsElementOperation BoundsOperation:
                    return this.OperateCore(BoundsOperation, modifier);
                case GetPensElementOperation pensOperation:
                    return this.OperateCore(pensOperation, modifier);
                case SetPenElementOperation penOperation:
                    return this.OperateCore(penOperation, modifier);
                case EnumeratePrimitives2DElementOperation
                    enumeratePrimitivesOperation:
                    return this.OperateCore(enumeratePrimitivesOperation, modifier);
                case HitTestElementOperation hitTestOperation:
                    return this.OperateCore(hitTestOperation, modifier);
                case ChangeCoordinateSystem2DElementOperation
                    changeOperation:
                    return this.OperateCore(changeOperation, modifier);
                case TranslateElementOperation translateOperation:
                    return this.OperateCore(translateOperation, modifier);
                case ScaleElementOperation scaleOperation:
                    return this.OperateCore(scaleOperation, modifier);
                case Transform2DElementOperation Transform2DOperation:
                    return this.OperateCore(Transform2DOperation, modifier);
                case GetGeometriesElementOperation geometriesOperation:
                    return this.OperateCore(geometriesOperation, modifier);
                case SetGeometriesElementOperation
                    setGeometriesOperation:
                    return this.OperateCore(setGeometriesOperation, modifier);
                case GetTrackersElementOperation trackersOperation:
                    return this.OperateCore(trackersOperation, modifier);
                case TrackElementOperation trackOperation:
                    return this.OperateCore(trackOperation, modifier);
                case DisassembleElementOperation disassembleOperation:
                    return this.OperateCore(
                        disassembleOperation, modifier);
                case GetInformationElementOperation
                    informationOperation:
                    return this.OperateCore(informationOperation, modifier);
                default:
                    return base.OperateCore(operation, modifier);
            }
        }

        /// <summary>
        /// Follows the same pen, null check and fragment steps as the other backends, with
        /// Direct2D1 types; Draw reaches it second, after the Direct3D112D check.
        /// </summary>
        private void DrawCore(
            ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            ElementPenFragmentDirect2D1 pen =
                context.CreatePen(
                    States, PenThickness, PenDashStyle,
                    PenColor);
            if (pen == null)
                return;
            Matrix2D? elementToSectionMatrix =
                OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolyBezierElementDrawFragmentDirect2D1 fragment =
                new PolyBezierElementDrawFragmentDirect2D1(
                    pen, elementToSectionMatrix, PolyBezier);
            context.AddFragment(fragment);
        }

        #endregion
    }
}
