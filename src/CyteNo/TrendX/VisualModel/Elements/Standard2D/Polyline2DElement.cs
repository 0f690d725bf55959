/*
 * Draws a two-dimensional polyline with a pen given as three integer codes (thickness, dash style,
 * color), and lets it take part in the element framework. The public Draw picks a device-specific
 * overload by the runtime type of the draw context, and OperateCore routes each element operation
 * to a typed handler. Saving writes the nonzero pen codes and the polyline as XML attributes, and
 * loading resets every field before reading them back. Editing works through trackers: AddTrackers
 * tags point trackers with an index and edge trackers with the same index plus the high bit, and
 * Track decodes that tag to move a point or an edge, optionally keeping the directions of the
 * adjacent edges. The Direct3D9 path caches one resource per element until DisposeResource
 * releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml;
using CyteNo.TrendX.Collections.Extended;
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
using CyteNo.TrendX.VisualModel.UI;



namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Geometry and pen are public fields so SetPenElementOperation can write the pen codes by
    /// reference and the static tracking helpers can edit the polyline's point array in place.
    /// </summary>
    public class Polyline2DElement : Element
    {
        /// <summary>
        /// Pen codes are stored as raw unsigned values; each device context's CreatePen interprets
        /// them together with States, and 0 is the value SaveCore leaves out and LoadCore assumes
        /// when an attribute is absent.
        /// </summary>
        public uint PenThickness;
        public uint PenDashStyle;
        public uint PenColor;
        /// <summary>
        /// Points are kept in element coordinates: Track converts drag vectors from section to
        /// element space before editing them, and ChangeCoordinateSystem bakes the element-to-world
        /// matrix into them.
        /// </summary>
        public Polyline2D Polyline;

        /// <summary>
        /// Created lazily by GetResourceDirect3D9 and held with Keep until DisposeResourceDirect3D9
        /// calls Unkeep and clears it; null means no resource exists yet.
        /// </summary>
        private Polyline2DElementResourceDirect3D9 resourceDirect3D9;

        // Draw
        private void Draw(ElementDrawContextDirect3D11 context,
            OperationElementModifier modifier)
        {
            // Retrieve the assistant pen color
            // The drawing is skipped when it is fully transparent
            Color assistantPenColor = context.GetAssistantPenColor();
            // Direct3D11 draws with the context's assistant pen color instead of the element's own
            // pen codes, so with zero alpha nothing would be visible and no fragment is added.
            if (assistantPenColor.A == 0)
            {
                return;
            }

            // Retrieve the matrix from the element to the world
            Matrix4? elementToWorld = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

            // Regist a drawing fragment
            PolylineElementDrawFragmentDirect3D11 fragment =
                new PolylineElementDrawFragmentDirect3D11(
                assistantPenColor, elementToWorld, Polyline);
            // The fragment receives the assistant color, the optional matrix and the polyline; a
            // missing element-to-world matrix is passed on as null.
            context.AddFragment(fragment);
        }

        private void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            // Retrieve the pen
            ElementPenFragmentDirect3D112D pen =
                context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
            // A null pen from CreatePen ends the draw without registering a fragment; the Wpf2D,
            // Gdi2D and Direct2D1 overloads follow the same pattern.
            if (pen == null)
            {
                return;
            }

            // Retrieve the matrix from the element to the section
            Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            // Regist a drawing fragment
            PolylineElementDrawFragmentDirect3D112D fragment =
                new PolylineElementDrawFragmentDirect3D112D(pen, elementToSection, Polyline);
            // The fragment is given the pen, the nullable element-to-section matrix and the
            // polyline itself; a missing matrix is passed through as null rather than replaced.
            context.AddFragment(fragment);
        }

        private void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            ElementPenFragmentWpf2D pen;
            // Retrieve the pen
            {
                pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
                if (pen == null)
                {
                    return;
                }
            }

            // Retrieve the matrix from the element to the section
            Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            // Regist a drawing fragment
            PolylineElementDrawFragmentWpf2D fragment =
                new PolylineElementDrawFragmentWpf2D(pen, elementToSection, Polyline);
            context.AddFragment(fragment);
        }
        private void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            ElementPenFragmentGdi2D pen;
            // Retrieve the pen
            {
                pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
                if (pen == null)
                {
                    return;
                }
            }

            // Retrieve the matrix from the element to the section
            Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            // Regist a drawing fragment
            PolylineElementDrawFragmentGdi2D fragment =
                new PolylineElementDrawFragmentGdi2D(pen, elementToSection, Polyline);
            context.AddFragment(fragment);
        }

        #region Element

        // Constructors
        protected Polyline2DElement(
                ElementFactory factory, ElementStates states, ElementHeader header,
                uint penThickness, uint penDashStyle, uint penColor, Polyline2D polyline) :
            base(factory, states, header)
        {
            // The polyline is stored as given, without cloning; CloneCore supplies a fresh copy
            // when the element is duplicated.
            this.PenThickness = penThickness;
            this.PenDashStyle = penDashStyle;
            this.PenColor = penColor;
            this.Polyline = polyline;
        }

        /// <summary>
        /// Leaves the pen codes at 0 and Polyline at its default, the same state LoadCore starts
        /// from before it reads attributes.
        /// </summary>
        protected Polyline2DElement(ElementFactory factory) : base(factory) { }

        /// <summary>
        /// Public parameterless construction binds the shared Polyline2DElementFactory instance.
        /// </summary>
        public Polyline2DElement() :
            this(Polyline2DElementFactory.Instance)
        {
        }

        // Clone
        protected override Element CloneCore()
        {
            // Polyline is cloned so the copy's points can be tracked, translated or transformed
            // without moving this element's points; the pen codes are plain values and are copied
            // directly.
            return new Polyline2DElement(
                Factory, States, Header,
                PenThickness, PenDashStyle, PenColor, Polyline.Clone());
        }

        public override void DisposeResource(ResourceDisposeContext context, bool completely)
        {
            // Only a dispose request matching the Direct3D9 render target releases the cached
            // Direct3D9 resource; every request still goes on to the base class afterwards.
            if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D9)))
            {
                DisposeResourceDirect3D9(completely);
            }

            base.DisposeResource(context, completely);
        }

        #endregion
        #region Exchanger

        // Save
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            // Base attributes are written first, then this element's own.
            base.SaveCore(storer, element);

            // Zero pen codes are not written, which keeps the XML short; LoadCore resets the
            // fields to 0 first, so a missing attribute reads back as the same value.
            if (PenThickness != 0)
            {
                element.SetAttribute("PenThickness", PenThickness.ToString());
            }
            if (PenDashStyle != 0)
            {
                element.SetAttribute("PenDashStyle", PenDashStyle.ToString());
            }
            if (PenColor != 0)
            {
                element.SetAttribute("PenColor", PenColor.ToString());
            }
            // Polyline is always written, in its ToString form, which LoadCore reads back with
            // Polyline2D.TryParse.
            element.SetAttribute("Polyline", Polyline.ToString());
        }

        // Load
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            // Base attributes are loaded first; this element's fields are then reset and read.
            base.LoadCore(loader, element);

            // Initialize
            PenThickness = PenDashStyle = PenColor = 0;
            // Resetting before the loop makes every field start from its default, so an absent or
            // unparsable attribute leaves that default rather than a value from earlier use of
            // this instance.
            Polyline = default(Polyline2D);

            // Attribute names
            object thicknessName = loader.GetAtomizedName("PenThickness");
            object dashStyleName = loader.GetAtomizedName("PenDashStyle");
            object colorName = loader.GetAtomizedName("PenColor");
            object polylineName = loader.GetAtomizedName("Polyline");

            // Read the attributes
            uint @uint;
            foreach (XmlAttribute attribute in element.Attributes)
            {
                object name = attribute.Name;
                string value = attribute.Value;

                // Reference comparison instead of string comparison; attributes not named here,
                // such as those the base class reads, fall through every branch and are ignored.
                if (object.ReferenceEquals(name, thicknessName))
                {
                    // Text that does not parse as an unsigned integer, for example a negative
                    // number or an empty value, leaves the field at 0; the same holds for the
                    // other two pen codes.
                    if (uint.TryParse(value, out @uint))
                    {
                        PenThickness = @uint;
                    }
                }
                else if (object.ReferenceEquals(name, dashStyleName))
                {
                    if (uint.TryParse(value, out @uint))
                    {
                        PenDashStyle = @uint;
                    }
                }
                else if (object.ReferenceEquals(name, colorName))
                {
                    if (uint.TryParse(value, out @uint))
                    {
                        PenColor = @uint;
                    }
                }
                else if (object.ReferenceEquals(name, polylineName))
                {
                    Polyline2D polyline;
                    // If parsing fails, Polyline keeps the default assigned before the loop.
                    if (Polyline2D.TryParse(value, out polyline))
                    {
                        Polyline = polyline;
                    }
                }
            }
        }

        #endregion
        #region DebuggeeDebugger

        // Output the debug document
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);

            // The three pen codes are written as one paragraph, followed by the polyline.
            documentator.AddParagraph(
                "Pen", PenThickness, PenDashStyle, PenColor);
            documentator.AddParagraph("Polyline", Polyline);
        }

        #endregion
        #region Task

        // Draw
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            // base.Draw runs first for every context, even when the polyline is then skipped.
            base.Draw(context, modifier);

            // A polyline needs at least two points
            if (Polyline.Points == null)
            {
                return;
            }
            // Null points or fewer than two points, for example a single point, produce no device
            // fragment because there is no edge to stroke.
            if (Polyline.Points.Length < 2)
            {
                return;
            }

            // Dispatch to the device-specific drawing
            {
                // The first matching cast wins, so a context that passes more than one test is
                // drawn only by the earliest branch; an unrecognised context type gets nothing
                // beyond base.Draw.
                ElementDrawContextDirect3D112D contextDirect3D112D = context as ElementDrawContextDirect3D112D;
                if (contextDirect3D112D != null)
                {
                    Draw(contextDirect3D112D, modifier);
                    return;
                }

                ElementDrawContextDirect2D1 contextDirect2D1 = context as ElementDrawContextDirect2D1;
                if (contextDirect2D1 != null)
                {
                    Draw(contextDirect2D1, modifier);
                    return;
                }

                ElementDrawContextDirect3D11 contextDirect3D11 = context as ElementDrawContextDirect3D11;
                if (contextDirect3D11 != null)
                {
                    Draw(contextDirect3D11, modifier);
                    return;
                }

                ElementDrawContextWpf2D contextWpf2D = context as ElementDrawContextWpf2D;
                if (contextWpf2D != null)
                {
                    Draw(contextWpf2D, modifier);
                    return;
                }

                ElementDrawContextGdi2D contextGdi2D = context as ElementDrawContextGdi2D;
                if (contextGdi2D != null)
                {
                    Draw(contextGdi2D, modifier);
                    return;
                }

                ElementDrawContextDirect3D9 contextDirect3D9 = context as ElementDrawContextDirect3D9;
                if (contextDirect3D9 != null)
                {
                    Draw(contextDirect3D9, modifier);
                    return;
                }
            }
        }

        // Bounds
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            Rect2D bounds2D;
            Rect3D bounds3D;

            // A non-null view without the LogicalView flag gets three-dimensional bounds; a null
            // view or a logical view gets two-dimensional bounds in the operation's target space.
            if (operation.View != null &&
                (operation.View.Behavior & ViewBehavior.LogicalView) == ViewBehavior.None)
            {
                // Three-dimensional bounds
                bounds2D = Polyline.Bounds;
                // The flat 2D bounds are lifted to a 3D box and transformed as a box, and the
                // result is reported with the exact flag set.
                bounds3D = (Rect3D)bounds2D;
                Matrix4? transform3D = operation.GetMatrix3D(modifier);
                if (transform3D.HasValue)
                {
                    // Without a 3D matrix the untransformed box is reported.
                    bounds3D = bounds3D.GetTransformedBounds(transform3D.Value);
                }

                operation.SetBounds(bounds3D, ElementBoundsPurpose.DesignUserInterface, true, false);
            }
            else
            {
                // Two-dimensional bounds
                Matrix2D? elementToTarget;

                elementToTarget = operation.GetMatrix2D(modifier);

                // Exact bounds come from Bounds or GetTransformedBounds, rough ones from
                // RoughBounds or GetTransformedRoughBounds, and the same flag is passed to
                // SetBounds so the operation knows which kind it received.
                bool requiresExact = operation.RequiresExact;

                if (requiresExact)
                {
                    if (elementToTarget.HasValue)
                    {
                        bounds2D = Polyline.GetTransformedBounds(elementToTarget.Value);
                    }
                    else
                    {
                        bounds2D = Polyline.Bounds;
                    }
                }
                else
                {
                    if (elementToTarget.HasValue)
                    {
                        bounds2D = Polyline.GetTransformedRoughBounds(elementToTarget.Value);
                    }
                    else
                    {
                        bounds2D = Polyline.RoughBounds;
                    }
                }

                operation.SetBounds(bounds2D, ElementBoundsPurpose.DesignUserInterface, requiresExact, false);
            }

            return true;
        }

        // Get the pens
        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            // Adds this element's one pen triple to the operation and always succeeds.
            operation.Add(PenThickness, PenDashStyle, PenColor);
            return true;
        }

        // Set the pen
        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            // Passing the fields by reference lets the operation overwrite any of the three codes
            // in place, which is why they are fields rather than properties.
            operation.Apply(ref PenThickness, ref PenDashStyle, ref PenColor);
            return true;
        }

        // Enumerate the primitives
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            // The polyline itself is handed over as the primitive, and the operation's result
            // becomes this handler's result.
            return operation.Act(modifier, Polyline);
        }

        // Hit test
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            // Hit testing is delegated to the shared 2D implementer, given this element.
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }

        // Change the coordinate system
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            // Without an element-to-world matrix the change is refused and the points stay as they
            // are; otherwise the matrix is applied to the points so the element's transform is
            // baked into them.
            Matrix2D? elementToWorld = operation.GetActualMatrix(modifier);
            if (!elementToWorld.HasValue)
            {
                return false;
            }

            Matrix2D transform = elementToWorld.Value;
            Polyline.Transform(transform);
            return true;
        }

        // Translate
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            // Null points leave nothing to move, and this still counts as success.
            if (Polyline.Points == null)
            {
                return true;
            }

            Vector2 vector = operation.GetTranslationVector2D(modifier);

            // Each point is shifted in place by the same vector; for example (1,2) moved by (3,-1)
            // becomes (4,1).
            for (int i = 0; i < Polyline.Points.Length; i++)
            {
                Polyline.Points[i] += vector;
            }
            return true;
        }

        // Scale
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            // As with translation, null points succeed without any change.
            if (Polyline.Points == null)
            {
                return true;
            }

            Matrix2D transform = operation.GetScalingMatrix2D(modifier);
            Polyline.Transform(transform);
            return true;
        }

        // Transform
        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D transform = operation.GetActualMatrix(modifier);

            Polyline.Transform(transform);
            return true;
        }

        // Get the geometries
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            // A clone is added so the caller can modify the returned geometry without affecting
            // this element.
            operation.Geometries.Add(Polyline.Clone());
            return true;
        }

        // Set the geometries
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            // Consumes the first entry of the shared list, removing it so the following entry
            // becomes first for the next consumer; the list must hold at least one entry.
            Object geometry = operation.Geometries[0];
            operation.Geometries.RemoveAt(0);

            // An entry of another type is still consumed but rejected with false, leaving Polyline
            // unchanged; an accepted entry is stored without cloning.
            if (geometry is Polyline2D)
            {
                Polyline = (Polyline2D)geometry;
                return true;
            }

            return false;
        }

        // Disassemble
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            // Output a copy when standard elements are to be cloned
            Element element = operation.ClonesStandardElement ? Clone() : this;
            // The output is this element itself unless ClonesStandardElement asks for a copy.
            operation.AddElement(element);
            return true;
        }

        // Get the information
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            OutputNotation notation = operation.GetNotation(NotationPurpose.Standard);
            string x = null;
            string y = null;
            string points = null;
            // With null points the Points, X and Y entries are all added with null values; with an
            // empty array only X and Y stay null.
            if (Polyline.Points != null)
            {
                if (Polyline.Points.Length > 0)
                {
                    // X and Y describe only the first point, formatted with the standard notation.
                    Vector2 value = Polyline.Points[0];
                    x = notation.ToString(value.X);
                    y = notation.ToString(value.Y);
                }

                // The value reported under "Points" is the number of items Polyline.Edges
                // enumerates, found by walking the whole enumeration.
                int count = Polyline.Edges.Count();
                points = count.ToString();
            }

            // Entries are added in a fixed order: type, layer, figure, the three pen codes, then
            // the count and the first-point coordinates.
            operation.AddInformation("Type", "Polyline2DElement");
            operation.AddLayerInformation(Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(PenThickness);
            operation.AddPenDashStyleInformation(PenDashStyle);
            operation.AddPenColorInformation(PenColor);
            operation.AddInformation("Points", points);
            operation.AddInformation("X", x);
            operation.AddInformation("Y", y);

            return true;
        }

        // Add the trackers of the points and the edges
        protected internal static bool AddTrackers(GetTrackersElementOperation operation, OperationElementModifier modifier,
            Vector2[] points, IEnumerable<Line2D> edges, bool isClosed)
        {
            // Null points return false, while an empty array succeeds without adding any tracker.
            if (points == null)
            {
                return false;
            }

            if (points.Length == 0)
            {
                return true;
            }

            // Matrix from the element to the section
            Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            // Tracker type of the points
            TrackerType relationTrackerType = TrackerType.FigureRelation;

            // Tracker type of the edges
            TrackerType scaleTrackerType = TrackerType.FigureScale;

            // Tag flag of the edge trackers
            uint scaleTag = 0x80000000u;

            // Tracker tag
            uint index = 0;

            // A single point
            if (points.Length == 1)
            {
                Vector2 point = points[0];

                // A single point has no edges, so it gets only one point tracker, tagged 0.
                operation.AddTracker(elementToSection, relationTrackerType, point, index++);

                return true;
            }

            // Start point and center of each edge
            foreach (Line2D edge in edges)
            {
                Vector2 start = edge.Start;
                Vector2 center = edge.Center;

                // Point trackers carry the edge index as their tag and edge-center trackers the
                // same index with the high bit set, which Track strips with int.MaxValue to
                // recover the index; for an open polyline with two edges the tags here are 0,
                // 0x80000000, 1, 0x80000001, and the end point then gets 2.
                operation.AddTracker(elementToSection, relationTrackerType, start, index, true);

                operation.AddTracker(elementToSection, scaleTrackerType, center, index | scaleTag, true);

                index++;
            }

            // A closed polyline has no separate end point
            if (isClosed)
            {
                // Closed input ends here; only an open polyline adds a tracker for its last point,
                // tagged with the index after the last edge.
                return true;
            }

            // End point
            Vector2 tailPoint = points[points.Length - 1];
            operation.AddTracker(elementToSection, relationTrackerType, tailPoint, index++, true);

            return true;
        }

        // Normalize an index into the points, or -1 when out of range on an open polyline
        private static int GetSimpleIndex(Vector2[] points, bool isClosed, int index)
        {
            // In-range indices pass through; outside the range an open polyline yields -1 and a
            // closed one wraps, for example with 4 points index -1 becomes 3 and index 4 becomes
            // 0. Only one length is added for negatives, which suffices for callers that step by
            // one.
            if (index >= 0 && index < points.Length)
            {
                return index;
            }

            if (!isClosed)
            {
                return -1;
            }

            // Reached only for a closed polyline with an index just outside the range.
            if (index < 0)
            {
                index += points.Length;
            }
            return index % points.Length;
        }

        // Move a single point
        private static bool TranslatePoint(
                Vector2[] points, int index, Vector2 vector)
        {
            // Moves one point without adjusting its neighbours; Track uses it directly and as the
            // fallback when TrackPoint fails.
            points[index] += vector;
            return true;
        }

        // Move both points of an edge
        private static bool TranslateSegment(
                Vector2[] points, bool isClosed, int index, Vector2 target)
        {
            // Moves the edge from index to the next point, wrapping on a closed polyline, by the
            // same vector, which keeps that edge's direction but may change the directions of the
            // adjacent edges.
            int leftIndex = index;
            int rightIndex = GetSimpleIndex(points, isClosed, index + 1);

            points[leftIndex] += target;
            points[rightIndex] += target;

            return true;
        }

        // Intersect the adjacent edge with the base line
        private static Vector2? DecideVector(
            Vector2[] points, bool isClosed, int startIndex, int endIndex, InfiniteLine2D basement)
        {
            // Finds where an end point lands when its edge line is shifted onto basement: the
            // point slides along the line from points[startIndex] through points[endIndex], and
            // the result is null when Intersect returns no point.
            InfiniteLine2D line;

            // No adjacent edge: use the perpendicular through the point
            if (endIndex < 0)
            {
                // With no adjacent point, as at an open end where the index is -1, the point
                // slides along the perpendicular to basement instead; turning the direction (x, y)
                // into (-y, x) rotates it by 90 degrees.
                line = new InfiniteLine2D(
                    points[startIndex], new Vector2(-basement.Vector.Y, basement.Vector.X));
            }
            else
            {
                line = InfiniteLine2D.FromStartEnd(points[startIndex], points[endIndex]);
            }

            return basement.Intersect(line);
        }

        // Move a point while keeping the directions of the adjacent edges
        private static bool TrackPoint(
                Vector2[] points, bool isClosed, int index, Vector2 vector)
        {
            // Shifts the two edges at the point in parallel by vector and moves each neighbour
            // along its own adjacent edge, so every edge keeps its direction. With open points
            // (0,0), (10,0), (10,10), index 1 and vector (2,3): the previous edge becomes y=3 and
            // point 0 slides on the vertical through it to (0,3); the next edge becomes x=12 and
            // point 2 slides on the horizontal through it to (12,10); point 1 becomes (12,3).
            int pointIndex = index;
            int previousIndex = GetSimpleIndex(points, isClosed, index - 1);
            int nextIndex = GetSimpleIndex(points, isClosed, index + 1);

            Vector2? previousVector = null;
            Vector2? nextVector = null;

            // New position of the previous point
            if (previousIndex >= 0)
            {
                InfiniteLine2D line = InfiniteLine2D.FromStartEnd(
                    points[pointIndex], points[previousIndex]);
                // Moving the line's origin by vector shifts the edge line in parallel without
                // changing its direction.
                line.Origin += vector;

                int beforePreviousIndex = GetSimpleIndex(
                    points, isClosed, previousIndex - 1);

                previousVector = DecideVector(
                    points, isClosed, previousIndex, beforePreviousIndex, line);
            }

            // New position of the next point
            if (nextIndex >= 0)
            {
                InfiniteLine2D line = InfiniteLine2D.FromStartEnd(
                    points[pointIndex], points[nextIndex]);
                line.Origin += vector;

                int afterNextIndex =
                    GetSimpleIndex(points, isClosed, nextIndex + 1);

                nextVector = DecideVector(
                    points, isClosed, nextIndex, afterNextIndex, line);
            }

            // When neither neighbour can be placed, or there are none, as for a single point on an
            // open polyline, nothing has been written yet, so Track's fallback starts from the
            // original points.
            if (!previousVector.HasValue && !nextVector.HasValue)
            {
                return false;
            }

            // New position of the point itself
            if (previousIndex >= 0 && !previousVector.HasValue)
            {
                // A neighbour that exists but could not be placed stays where it is, so the point
                // instead slides along the unchanged edge to it, ending where that line meets the
                // shifted other edge through the new neighbour position. nextVector has a value
                // here because the case with both null returned above.
                InfiniteLine2D edgeLine = InfiniteLine2D.FromStartEnd(
                    points[pointIndex], points[previousIndex]);
                InfiniteLine2D movedLine = InfiniteLine2D.FromStartEnd(
                    points[pointIndex] + vector, nextVector.Value);
                Vector2? point = edgeLine.Intersect(movedLine);
                if (!point.HasValue)
                {
                    // No intersection leaves all points unchanged and reports failure.
                    return false;
                }
                points[pointIndex] = point.Value;
            }
            else if (nextIndex >= 0 && !nextVector.HasValue)
            {
                InfiniteLine2D edgeLine = InfiniteLine2D.FromStartEnd(
                    points[pointIndex], points[nextIndex]);
                InfiniteLine2D movedLine = InfiniteLine2D.FromStartEnd(
                    points[pointIndex] + vector, previousVector.Value);
                Vector2? point = edgeLine.Intersect(movedLine);
                if (!point.HasValue)
                {
                    return false;
                }
                points[pointIndex] = point.Value;
            }
            else
            {
                // Both neighbours placed, or the missing ones lie beyond an open end: the point
                // simply moves by vector.
                points[pointIndex] += vector;
            }

            // Neighbours are written last, after every computation above has read the original
            // coordinates.
            if (previousVector.HasValue)
            {
                points[previousIndex] = previousVector.Value;
            }

            if (nextVector.HasValue)
            {
                points[nextIndex] = nextVector.Value;
            }

            return true;
        }

        // Move an edge in parallel while keeping the directions of the adjacent edges
        private static bool TrackSegment(
                Vector2[] points, bool isClosed, int index, Vector2 vector)
        {
            // Shifts the edge from index to index+1 in parallel by vector and slides each end
            // along its adjacent edge, or along the perpendicular at an open end. With points
            // (0,0), (10,0), (10,10), edge 0 and vector (0,4): the edge line becomes y=4, the
            // start slides on x=0 to (0,4) and the end slides on x=10 to (10,4). Both ends are
            // computed before either is written, so a failure leaves the points unchanged.
            int startIndex = index;
            int endIndex = GetSimpleIndex(points, isClosed, index + 1);

            InfiniteLine2D line = InfiniteLine2D.FromStartEnd(
                points[startIndex], points[endIndex]);
            line.Origin += vector;

            int previousIndex = GetSimpleIndex(points, isClosed, startIndex - 1);
            int nextIndex = GetSimpleIndex(points, isClosed, endIndex + 1);

            Vector2? startVector = DecideVector(
                points, isClosed, startIndex, previousIndex, line);
            if (!startVector.HasValue)
            {
                return false;
            }

            Vector2? endVector = DecideVector(
                points, isClosed, endIndex, nextIndex, line);
            if (!endVector.HasValue)
            {
                return false;
            }

            // Both results exist, so the two ends are written together.
            points[startIndex] = startVector.Value;
            points[endIndex] = endVector.Value;

            return true;
        }

        // Track a point or an edge
        protected internal static bool Track(TrackElementOperation operation, OperationElementModifier modifier,
            Vector2[] points, bool isClosed)
        {
            // Null and empty point arrays both fail here, unlike AddTrackers, which accepts an
            // empty array.
            if (points == null)
            {
                return false;
            }

            if (points.Length == 0)
            {
                return false;
            }

            Tracker tracker = operation.Tracker;
            uint tag = tracker.Tag;
            // Masking with int.MaxValue clears the high bit that AddTrackers sets on edge
            // trackers, so tag 0x80000002 yields edge index 2 and a point tag yields the point
            // index directly; indices beyond the array are rejected.
            int index = (int)tag & int.MaxValue;
            if (index < 0 || index >= points.Length)
            {
                return false;
            }

            // Movement in the element coordinates
            Vector2 vector = (Vector2)operation.Vector;
            // The drag vector is converted from section to element space, the coordinates in which
            // the points are stored.
            Matrix2D? sectionToElement = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
            if (sectionToElement.HasValue)
            {
                vector.TransformVector(sectionToElement.Value);
            }

            switch (tracker.Type)
            {
                case TrackerType.FigureRelation:
                    // With Restricts set, the direction-keeping TrackPoint is tried first; if it
                    // fails it has changed nothing, and the point is moved plainly instead.
                    if (operation.Restricts && TrackPoint(points, isClosed, index, vector))
                    {
                        return true;
                    }
                    return TranslatePoint(points, index, vector);

                case TrackerType.FigureScale:
                    // Likewise for an edge: TrackSegment first when restricted, and otherwise or
                    // on failure both points of the edge move by vector.
                    if (operation.Restricts && TrackSegment(points, isClosed, index, vector))
                    {
                        return true;
                    }
                    return TranslateSegment(points, isClosed, index, vector);
            }

            // Tracker types other than the two this element creates are refused.
            return false;
        }

        // Get the trackers
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            // This element's polyline is always treated as open, so an end-point tracker is added.
            return AddTrackers(operation, modifier, Polyline.Points, Polyline.Edges, false);
        }

        // Track
        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            // Tracking also treats the polyline as open, so index steps past either end give -1
            // instead of wrapping.
            return Track(operation, modifier, Polyline.Points, false);
        }

        #endregion


        #region Obsolete

        /// <summary>
        /// The obsolete Operate overloads in these regions only forward to the matching OperateCore
        /// handler and are hidden from the editor.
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
        
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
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

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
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

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
#endregion

        #region Obsolete (Trackers)

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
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

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        #endregion

        /// <summary>
        /// Tests the operation's runtime type against each supported operation in turn and passes
        /// anything unmatched to the base class; the first successful cast wins, so an operation
        /// type matching more than one test goes to the earlier handler.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            // Bounds
            GetBoundsElementOperation @getBounds = operation as GetBoundsElementOperation;
            if (@getBounds != null)
            {
                return OperateCore(@getBounds, modifier);
            }

            // Get the pens
            GetPensElementOperation getPens = operation as GetPensElementOperation;
            if (getPens != null)
            {
                return OperateCore(getPens, modifier);
            }

            // Set the pen
            SetPenElementOperation setPen = operation as SetPenElementOperation;
            if (setPen != null)
            {
                return OperateCore(setPen, modifier);
            }

            // Enumerate the primitives
            EnumeratePrimitives2DElementOperation enumeratePrimitives = operation as EnumeratePrimitives2DElementOperation;
            if (enumeratePrimitives != null)
            {
                return OperateCore(enumeratePrimitives, modifier);
            }

            // Hit test
            HitTestElementOperation hitTest = operation as HitTestElementOperation;
            if (hitTest != null)
            {
                return OperateCore(hitTest, modifier);
            }

            // Change the coordinate system
            ChangeCoordinateSystem2DElementOperation changeCoordinateSystem = operation as ChangeCoordinateSystem2DElementOperation;
            if (changeCoordinateSystem != null)
            {
                return OperateCore(changeCoordinateSystem, modifier);
            }

            // Translate
            TranslateElementOperation translateElementOperation = operation as TranslateElementOperation;
            if (translateElementOperation != null)
            {
                return OperateCore(translateElementOperation, modifier);
            }

            // Scale
            ScaleElementOperation scaleElementOperation = operation as ScaleElementOperation;
            if (scaleElementOperation != null)
            {
                return OperateCore(scaleElementOperation, modifier);
            }

            // Transform
            Transform2DElementOperation transform2DElementOperation = operation as Transform2DElementOperation;
            if (transform2DElementOperation != null)
            {
                return OperateCore(transform2DElementOperation, modifier);
            }

            // Get the geometries
            GetGeometriesElementOperation getGeometriesElementOperation = operation as GetGeometriesElementOperation;
            if (getGeometriesElementOperation != null)
            {
                return OperateCore(getGeometriesElementOperation, modifier);
            }

            // Set the geometries
            SetGeometriesElementOperation setGeometriesElementOperation = operation as SetGeometriesElementOperation;
            if (setGeometriesElementOperation != null)
            {
                return OperateCore(setGeometriesElementOperation, modifier);
            }

            // Disassemble
            DisassembleElementOperation disassembleElementOperation = operation as DisassembleElementOperation;
            if (disassembleElementOperation != null)
            {
                return OperateCore(disassembleElementOperation, modifier);
            }

            // Get the information
            GetInformationElementOperation getInformationElementOperation = operation as GetInformationElementOperation;
            if (getInformationElementOperation != null)
            {
                return OperateCore(getInformationElementOperation, modifier);
            }

            // Get the trackers
            GetTrackersElementOperation getTrackersElementOperation = operation as GetTrackersElementOperation;
            if (getTrackersElementOperation != null)
            {
                return OperateCore(getTrackersElementOperation, modifier);
            }

            // Track
            TrackElementOperation trackElementOperation = operation as TrackElementOperation;
            if (trackElementOperation != null)
            {
                return OperateCore(trackElementOperation, modifier);
            }

            return base.OperateCore(operation, modifier);
        }
        
        #region Direct3D9

        // Retrieve the resource
        private Polyline2DElementResourceDirect3D9 GetResourceDirect3D9(ElementDrawContextDirect3D9 context)
        {
            // Already created
            if (resourceDirect3D9 != null)
            {
                // Returns the cached resource; it is not rebuilt here when Polyline changes, only
                // after DisposeResourceDirect3D9 clears the field.
                return resourceDirect3D9;
            }

            // Create the resource
            this.resourceDirect3D9 = new Polyline2DElementResourceDirect3D9(
                context, Polyline);
            // This Keep is balanced by the Unkeep in DisposeResourceDirect3D9.
            resourceDirect3D9.Keep();

            return resourceDirect3D9;
        }

        // Dispose the resource
        private void DisposeResourceDirect3D9(bool completely)
        {
            // Clearing the field lets the next Direct3D9 draw create a fresh resource from the
            // current Polyline; with no resource held this does nothing.
            Polyline2DElementResourceDirect3D9 staleResource = resourceDirect3D9;
            if (staleResource != null)
            {
                staleResource.Unkeep();
                this.resourceDirect3D9 = null;
            }
        }

        // Draw
        private void Draw(ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
        {
            // Like Direct3D11, this path draws with the context's assistant pen color and the
            // element-to-world matrix rather than the element's pen codes, combining the
            // model-level common 2D resource with this element's cached resource.
            Model model = context.Model;

            // Assistant pen color
            Color assistantPenColor = context.GetAssistantPenColor();

            // Matrix from the element to the world
            Matrix4? elementToWorld = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

            // Common resource of the element type
            ElementTypeResourceCollection elementTypeResources =  model.ElementTypeResources;
            // The common resource is looked up by type in the model's element-type resources, so
            // it is held at model level rather than per element.
            Common2DElementTypeResourceDirect3D9 common2D =
                elementTypeResources.GetItem<Common2DElementTypeResourceDirect3D9>();

            // Resource of this element
            Polyline2DElementResourceDirect3D9 resource = GetResourceDirect3D9(context);

            // Regist a drawing fragment
            Polyline2DElementDrawFragmentDirect3D9 fragment = new Polyline2DElementDrawFragmentDirect3D9(
                common2D, resource, assistantPenColor, elementToWorld);
            context.AddFragment(fragment);
        }

        #endregion

        #region Direct2D1

        private void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            ElementPenFragmentDirect2D1 pen;
            {
                // As in the Wpf2D and Gdi2D overloads, a null pen stops the draw before any
                // fragment is added.
                pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
                if (pen == null)
                {
                    return;
                }
            }

            Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            PolylineElementDrawFragmentDirect2D1 fragment =
                new PolylineElementDrawFragmentDirect2D1(
                pen, elementToSection, Polyline);
            context.AddFragment(fragment);
        }

        #endregion
    }
}
