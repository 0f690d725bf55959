/*
 * Implements a straight 2D dimension: a dimension line with an optional terminal at each end, two
 * reference lines and a text label, each switched on by its own bit in Component. Draw picks one
 * of four DrawCore variants by the runtime type of the draw context. Each variant turns a
 * transformed Line plus the terminal settings into one terminal-line fragment, then lets the
 * references and the text draw themselves. Every other request comes through the general
 * OperateCore, which tests the operation's type in a fixed order and hands it to a typed overload
 * or to the base class. Terminals are stored as fractions of Line, so moving or transforming the
 * element updates Line, both references and Text and leaves the terminals alone. Tracker tags and
 * the order of the geometry list tie GetTrackers to Track and GetGeometries to SetGeometries.
 */
using System;
using CyteNo.TrendX.VisualModel.Base2D;
using System.Xml;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Base;
using CyteNo.TrendX.VisualModel.Base3D;
using System.ComponentModel;


namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Dimension element built on Dimension2DElement, which receives the pen settings, purpose and
    /// Component flags through the constructor and provides GetTerminalSize. Apart from Draw, every
    /// request reaches this class through the OperateCore dispatcher near the end.
    /// </summary>
    public class LineDimension2DElement : Dimension2DElement
    {
        /// <summary>
        /// The dimension line, kept as an origin plus a vector. Both terminal positions are derived
        /// from it. Tracker tags 90 and 91 and the geometry edits change origin and vector together
        /// so that only one end moves.
        /// </summary>
        public Line2D Line;
        /// <summary>
        /// Start-side terminal. Its Position is a fraction of Line.Vector measured from the origin,
        /// so 0.1 on a 50-unit line puts it 5 units in. It is drawn, bounded and enumerated only
        /// when Component has Terminal0.
        /// </summary>
        public DimensionTerminal2DElementComponent Terminal0;
        /// <summary>
        /// End-side terminal. Its Position is measured back from the far end: the point is Origin +
        /// Vector * (1 - Position), so 0.1 on the same 50-unit line lands at 45 units.
        /// </summary>
        public DimensionTerminal2DElementComponent Terminal1;
        /// <summary>
        /// Reference on the start side. Trackers and primitive enumeration add its Line origin to
        /// its Point to get the free end. Tracker tags 10 and 90 and start-geometry edits move it.
        /// </summary>
        public DimensionReference2DElementComponent Reference0;
        /// <summary>
        /// Reference on the end side, handled like Reference0 through tracker tags 11 and 91 and
        /// through end-geometry edits.
        /// </summary>
        public DimensionReference2DElementComponent Reference1;
        /// <summary>
        /// Label component. Besides the Text bit in Component, the tracker and bounds code also
        /// skip it when its Text string is null or empty.
        /// </summary>
        public Text2DElementComponent Text;

        /// <summary>
        /// Builds the fragments for an ElementDrawContextDirect3D112D context. The terminal line
        /// and both references are emitted only when the context's condition includes Normal. The
        /// text is drawn whenever Component has Text, whatever the condition. A null pen from
        /// CreatePen drops only the terminal-line fragment; the references and text still draw.
        /// </summary>
        private void DrawCore(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            Model model = ((ElementDrawContext)context).Model;
            // Null when the modifier supplies no element-to-section mapping; element coordinates
            // are then used as they are.
            Matrix2D? elementToSectionMatrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            if ((((ElementDrawContext2D)context).Condition & ElementDrawCondition2D.Normal) != 0)
            {
                ElementPenFragmentDirect3D112D elementPenFragment = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor);
                if (elementPenFragment != null)
                {
                    // The line is moved into section coordinates before any terminal position or
                    // angle is derived, so everything passed to the fragment is in section space.
                    Line2D line = this.Line;
                    if (elementToSectionMatrix2D.HasValue)
                    {
                        line.Transform(elementToSectionMatrix2D.Value);
                    }

                    Vector2? reference0Position;
                    Vector2? reference1Position;
                    // GetLinePositions turns the two terminal fractions into optional spans along
                    // the line. For each value it returns, X is used as the start fraction and Y
                    // as the length fraction. With X = 0.2 and Y = 0.6 on a line with origin (0,0)
                    // and vector (10,0), the extended line starts at (2,0) with vector (6,0).
                    GetLinePositions(this.Terminal0.Position, this.Terminal1.Position, out reference0Position, out reference1Position);
                    // Both stay null when GetLinePositions returns no value for that side, and are
                    // passed to the fragment as null.
                    Line2D? extendedLine0 = null;
                    Line2D? extendedLine1 = null;
                    if (reference0Position.HasValue)
                    {
                        extendedLine0 = new Line2D(line.Origin + line.Vector * reference0Position.Value.X, line.Vector * reference0Position.Value.Y);
                    }
                    if (reference1Position.HasValue)
                    {
                        extendedLine1 = new Line2D(line.Origin + line.Vector * reference1Position.Value.X, line.Vector * reference1Position.Value.Y);
                    }

                    // Defaults for a terminal whose bit is off: type None, zero position, size and
                    // angle. The fragment constructor always receives all eleven arguments.
                    TerminalType terminalType0 = TerminalType.None;
                    TerminalType terminalType1 = TerminalType.None;
                    Vector2 terminalPosition0 = Vector2.Zero;
                    Vector2 terminalPosition1 = Vector2.Zero;
                    double terminalSize0 = 0.0;
                    double terminalSize1 = 0.0;
                    double terminalAngle0 = 0.0;
                    double terminalAngle1 = 0.0;
                    // Angle of the transformed vector, so the terminals follow any rotation
                    // carried by the element-to-section matrix.
                    double lineAngle = line.Vector.Angle;

                    if ((this.Component & DimensionComponents2D.Terminal0) != DimensionComponents2D.None)
                    {
                        // The size is looked up through Dimension2DElement.GetTerminalSize with
                        // the model, not read from Terminal0.Size directly.
                        terminalSize0 = Dimension2DElement.GetTerminalSize(model, this.Terminal0);
                        terminalPosition0 = line.Origin + line.Vector * this.Terminal0.Position;
                        // The start terminal's angle is the line angle plus AngleType.Pi, the end
                        // terminal's is the line angle itself. For a line pointing along +X, the
                        // start terminal therefore points along -X.
                        terminalAngle0 = lineAngle + AngleType.Pi;
                        terminalType0 = this.Terminal0.Type;
                    }
                    if ((this.Component & DimensionComponents2D.Terminal1) != DimensionComponents2D.None)
                    {
                        terminalSize1 = Dimension2DElement.GetTerminalSize(model, this.Terminal1);
                        // Position is measured back from the far end, as described at Terminal1.
                        terminalPosition1 = line.Origin + line.Vector * (1.0 - this.Terminal1.Position);
                        terminalAngle1 = lineAngle;
                        terminalType1 = this.Terminal1.Type;
                    }

                    context.AddFragment(new TerminalLineElementDrawFragmentDirect3D112D(elementPenFragment, extendedLine0, extendedLine1, terminalType0, terminalPosition0, terminalSize0, terminalAngle0, terminalType1, terminalPosition1, terminalSize1, terminalAngle1));
                }

                if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
                {
                    // References use this element's PenColor and receive the element-to-section
                    // matrix itself rather than the transformed line, so they apply the mapping on
                    // their own.
                    this.Reference0.Draw(context, this.States, this.PenColor, elementToSectionMatrix2D);
                }
                if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
                {
                    this.Reference1.Draw(context, this.States, this.PenColor, elementToSectionMatrix2D);
                }
            }

            // This block is outside the Normal-condition test, so the text is submitted under
            // every draw condition as long as the Text bit is set.
            if ((this.Component & DimensionComponents2D.Text) != DimensionComponents2D.None)
            {
                this.Text.Draw(context, modifier, this.States, true);
            }
        }

        /// <summary>
        /// Registers drag handles whose tags the TrackElementOperation overload decodes.
        /// 0x80000000u is the text origin, and 10 and 11 are the free ends of the references. The
        /// line ends get 20 and 21 when either reference is enabled, with the reference points then
        /// tagged 90 and 91. Without references, the line ends get 90 and 91 themselves. So 90
        /// always moves the start side and 91 the end side, while 20 and 21 shift the line
        /// sideways.
        /// </summary>
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            var elementToSectionMatrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            // The text handle is added only when the Text bit is set and the label string is not
            // null or empty.
            if ((this.Component & DimensionComponents2D.Text) != DimensionComponents2D.None && !String.IsNullOrEmpty(this.Text.Text))
            {
                Text.AddOriginTracker(operation, modifier, 0x80000000u);
            }

            var trackerType = TrackerType.Ex | TrackerType.EndPoint;
            if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
            {
                // The handle sits at the reference's Point plus its line origin, in element
                // coordinates. The matrix passed along maps it into section space.
                operation.AddTracker(elementToSectionMatrix2D, trackerType, this.Reference0.Point + this.Reference0.Line.Origin, 10U);
            }
            if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
            {
                operation.AddTracker(elementToSectionMatrix2D, trackerType, this.Reference1.Point + this.Reference1.Line.Origin, 11U);
            }

            uint trackerTag;
            // Both branches use the same tracker type; only the tag differs, and that decides
            // whether dragging a line end slides the whole line (20/21) or moves that end (90/91).
            if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None
                || (this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
            {
                trackerType = TrackerType.Ex | TrackerType.EndPoint;
                trackerTag = 20U;
            }
            else
            {
                trackerType = TrackerType.Ex | TrackerType.EndPoint;
                trackerTag = 90U;
            }
            operation.AddTracker(elementToSectionMatrix2D, trackerType, this.Line.Start, trackerTag);
            // trackerTag + 1 gives 21 or 91 for the far end, matching the paired cases in Track.
            operation.AddTracker(elementToSectionMatrix2D, trackerType, this.Line.End, trackerTag + 1);

            // Reference points are plain point handles. Their tags 90 and 91 only occur here when
            // a reference is enabled, which is exactly when the line ends took 20 and 21 instead.
            trackerType = TrackerType.Point;
            if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
            {
                operation.AddTracker(elementToSectionMatrix2D, trackerType, this.Reference0.Point, 90U);
            }
            if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
            {
                operation.AddTracker(elementToSectionMatrix2D, trackerType, this.Reference1.Point, 91U);
            }
            return true;
        }

        /// <summary>
        /// Applies a drag to the handle with the tag that GetTrackers assigned. The drag is first
        /// mapped into element coordinates. The text component then gets the first chance and
        /// claims its own tag. Any tag not listed below returns false and changes nothing.
        /// </summary>
        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            // The line as read on entry. The reference updates below are given this value and its
            // Start or End as their anchor.
            Line2D line = this.Line;
            Vector2 buff = (Vector2)operation.Vector;
            Matrix2D? sectionToElementMatrix2D = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
            if (sectionToElementMatrix2D.HasValue)
            {
                // The drag is mapped with the section-to-element matrix through TransformVector,
                // as a displacement rather than a position.
                buff.TransformVector(sectionToElementMatrix2D.Value);
            }
            if (this.Text.Track(operation, modifier, 0x80000000u))
            {
                return true;
            }

            switch (operation.Tracker.Tag)
            {
                case 10U:
                    {
                        Vector2 vector = this.Reference0.GetVector();
                        // Projects the drag onto the reference direction so the free end only
                        // slides along it. With a reference vector of (0,1) and a drag of (3,4),
                        // the offset becomes (0,4).
                        vector *= Vector2.DotProduct(buff, vector);
                        // Line.Start is the anchor handed to Reference0; Reference1 gets Line.End
                        // in the next case.
                        this.Reference0.TrackLineEnd(vector, line, line.Start);
                        return true;
                    }
                case 11U:
                    {
                        Vector2 vector = this.Reference1.GetVector();
                        vector *= Vector2.DotProduct(buff, vector);
                        this.Reference1.TrackLineEnd(vector, line, line.End);
                        return true;
                    }
                case 20U:
                case 21U:
                    {
                        // Picks the direction in which to push the whole line: the longer of the
                        // enabled references. Ties go to Reference0 because the comparison is
                        // strict.
                        Vector2 direction0 = Vector2.Zero;
                        Vector2 direction1 = Vector2.Zero;
                        double length0 = 0.0;
                        double length1 = 0.0;
                        if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
                        {
                            direction0 = this.Reference0.GetVector(out length0);
                        }
                        if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
                        {
                            direction1 = this.Reference1.GetVector(out length1);
                        }
                        if (length1 > length0)
                        {
                            length0 = length1;
                            direction0 = direction1;
                        }
                        // No enabled reference, or only zero-length ones: fall back to the unit
                        // normal of the line. For a vector (10,0), (-Y, X) is (0,10), normalised
                        // to (0,1), so a drag of (3,4) moves the line by (0,4).
                        if (length0 == 0.0)
                        {
                            direction0 = new Vector2(-line.Vector.Y, line.Vector.X);
                            direction0.Normalize();
                        }
                        // Keeps only the part of the drag along the chosen direction.
                        direction0 *= Vector2.DotProduct(buff, direction0);
                        // Line, text and both references shift by the same offset. TrackTerminal
                        // is called on both references whether or not their Component bits are
                        // set.
                        this.Line.Origin += direction0;
                        this.Text.AlignmentRect.Origin += direction0;
                        this.Reference0.TrackTerminal(direction0, line, line.Start);
                        this.Reference1.TrackTerminal(direction0, line, line.End);
                        return true;
                    }
                case 90U:
                    // Moves the start only. Adding the drag to the origin and subtracting it from
                    // the vector leaves origin plus vector unchanged: origin (0,0), vector (10,0)
                    // and drag (1,2) give origin (1,2) and vector (9,-2), and the far end stays at
                    // (10,0). Reference0's point follows the same drag.
                    this.Line.Origin += buff;
                    this.Line.Vector -= buff;
                    this.Reference0.Point += buff;
                    return true;
                case 91U:
                    // Moves only the far end, by lengthening the vector, and Reference1's point
                    // with it; the origin is untouched.
                    this.Line.Vector += buff;
                    this.Reference1.Point += buff;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same steps as the ElementDrawContextDirect3D112D variant, using the GDI pen and
        /// TerminalLineElementDrawFragmentGdi2D. Any change to terminal placement, angles or the
        /// extended-line arithmetic has to be repeated in all four DrawCore variants to keep the
        /// backends in step.
        /// </summary>
        private void DrawCore(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            Model model = ((ElementDrawContext)context).Model;
            Matrix2D? elementToSectionMatrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            if ((((ElementDrawContext2D)context).Condition & ElementDrawCondition2D.Normal) != 0)
            {
                ElementPenFragmentGdi2D elementPenFragment = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor);
                if (elementPenFragment != null)
                {
                    Line2D line = this.Line;
                    if (elementToSectionMatrix2D.HasValue)
                    {
                        line.Transform(elementToSectionMatrix2D.Value);
                    }

                    Vector2? reference0Position;
                    Vector2? reference1Position;
                    GetLinePositions(this.Terminal0.Position, this.Terminal1.Position, out reference0Position, out reference1Position);
                    Line2D? extendedLine0 = null;
                    Line2D? extendedLine1 = null;
                    if (reference0Position.HasValue)
                    {
                        extendedLine0 = new Line2D(line.Origin + line.Vector * reference0Position.Value.X, line.Vector * reference0Position.Value.Y);
                    }
                    if (reference1Position.HasValue)
                    {
                        extendedLine1 = new Line2D(line.Origin + line.Vector * reference1Position.Value.X, line.Vector * reference1Position.Value.Y);
                    }

                    TerminalType terminalType0 = TerminalType.None;
                    TerminalType terminalType1 = TerminalType.None;
                    Vector2 terminalPosition0 = Vector2.Zero;
                    Vector2 terminalPosition1 = Vector2.Zero;
                    double terminalSize0 = 0.0;
                    double terminalSize1 = 0.0;
                    double terminalAngle0 = 0.0;
                    double terminalAngle1 = 0.0;
                    double lineAngle = line.Vector.Angle;

                    if ((this.Component & DimensionComponents2D.Terminal0) != DimensionComponents2D.None)
                    {
                        terminalSize0 = Dimension2DElement.GetTerminalSize(model, this.Terminal0);
                        terminalPosition0 = line.Origin + line.Vector * this.Terminal0.Position;
                        terminalAngle0 = lineAngle + AngleType.Pi;
                        terminalType0 = this.Terminal0.Type;
                    }
                    if ((this.Component & DimensionComponents2D.Terminal1) != DimensionComponents2D.None)
                    {
                        terminalSize1 = Dimension2DElement.GetTerminalSize(model, this.Terminal1);
                        terminalPosition1 = line.Origin + line.Vector * (1.0 - this.Terminal1.Position);
                        terminalAngle1 = lineAngle;
                        terminalType1 = this.Terminal1.Type;
                    }

                    context.AddFragment(new TerminalLineElementDrawFragmentGdi2D(elementPenFragment, extendedLine0, extendedLine1, terminalType0, terminalPosition0, terminalSize0, terminalAngle0, terminalType1, terminalPosition1, terminalSize1, terminalAngle1));
                }

                if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
                {
                    this.Reference0.Draw(context, this.States, this.PenColor, elementToSectionMatrix2D);
                }
                if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
                {
                    this.Reference1.Draw(context, this.States, this.PenColor, elementToSectionMatrix2D);
                }
            }

            if ((this.Component & DimensionComponents2D.Text) != DimensionComponents2D.None)
            {
                this.Text.Draw(context, modifier, this.States, true);
            }
        }

        /// <summary>
        /// Same steps as the other DrawCore variants, with the WPF pen and
        /// TerminalLineElementDrawFragmentWpf2D, and with the same rule that text draws outside the
        /// Normal-condition block.
        /// </summary>
        private void DrawCore(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            Model model = ((ElementDrawContext)context).Model;
            Matrix2D? elementToSectionMatrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            if ((((ElementDrawContext2D)context).Condition & ElementDrawCondition2D.Normal) != 0)
            {
                ElementPenFragmentWpf2D elementPenFragment = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor);
                if (elementPenFragment != null)
                {
                    Line2D line = this.Line;
                    if (elementToSectionMatrix2D.HasValue)
                    {
                        line.Transform(elementToSectionMatrix2D.Value);
                    }

                    Vector2? reference0Position;
                    Vector2? reference1Position;
                    GetLinePositions(this.Terminal0.Position, this.Terminal1.Position, out reference0Position, out reference1Position);
                    Line2D? extendedLine0 = null;
                    Line2D? extendedLine1 = null;
                    if (reference0Position.HasValue)
                    {
                        extendedLine0 = new Line2D(line.Origin + line.Vector * reference0Position.Value.X, line.Vector * reference0Position.Value.Y);
                    }
                    if (reference1Position.HasValue)
                    {
                        extendedLine1 = new Line2D(line.Origin + line.Vector * reference1Position.Value.X, line.Vector * reference1Position.Value.Y);
                    }

                    TerminalType terminalType0 = TerminalType.None;
                    TerminalType terminalType1 = TerminalType.None;
                    Vector2 terminalPosition0 = Vector2.Zero;
                    Vector2 terminalPosition1 = Vector2.Zero;
                    double terminalSize0 = 0.0;
                    double terminalSize1 = 0.0;
                    double terminalAngle0 = 0.0;
                    double terminalAngle1 = 0.0;
                    double lineAngle = line.Vector.Angle;

                    if ((this.Component & DimensionComponents2D.Terminal0) != DimensionComponents2D.None)
                    {
                        terminalSize0 = Dimension2DElement.GetTerminalSize(model, this.Terminal0);
                        terminalPosition0 = line.Origin + line.Vector * this.Terminal0.Position;
                        terminalAngle0 = lineAngle + AngleType.Pi;
                        terminalType0 = this.Terminal0.Type;
                    }
                    if ((this.Component & DimensionComponents2D.Terminal1) != DimensionComponents2D.None)
                    {
                        terminalSize1 = Dimension2DElement.GetTerminalSize(model, this.Terminal1);
                        terminalPosition1 = line.Origin + line.Vector * (1.0 - this.Terminal1.Position);
                        terminalAngle1 = lineAngle;
                        terminalType1 = this.Terminal1.Type;
                    }

                    context.AddFragment(new TerminalLineElementDrawFragmentWpf2D(elementPenFragment, extendedLine0, extendedLine1, terminalType0, terminalPosition0, terminalSize0, terminalAngle0, terminalType1, terminalPosition1, terminalSize1, terminalAngle1));
                }

                if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
                {
                    this.Reference0.Draw(context, this.States, this.PenColor, elementToSectionMatrix2D);
                }
                if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
                {
                    this.Reference1.Draw(context, this.States, this.PenColor, elementToSectionMatrix2D);
                }
            }

            if ((this.Component & DimensionComponents2D.Text) != DimensionComponents2D.None)
            {
                this.Text.Draw(context, modifier, this.States, true);
            }
        }

        /// <summary>
        /// Same steps as the other DrawCore variants, with the ElementDrawContextDirect2D1 pen and
        /// TerminalLineElementDrawFragmentDirect2D1.
        /// </summary>
        private void DrawCore(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            Model model = ((ElementDrawContext)context).Model;
            Matrix2D? elementToSectionMatrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

            if ((((ElementDrawContext2D)context).Condition & ElementDrawCondition2D.Normal) != 0)
            {
                ElementPenFragmentDirect2D1 elementPenFragment = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor);
                if (elementPenFragment != null)
                {
                    Line2D line = this.Line;
                    if (elementToSectionMatrix2D.HasValue)
                    {
                        line.Transform(elementToSectionMatrix2D.Value);
                    }

                    Vector2? reference0Position;
                    Vector2? reference1Position;
                    GetLinePositions(this.Terminal0.Position, this.Terminal1.Position, out reference0Position, out reference1Position);
                    Line2D? extendedLine0 = null;
                    Line2D? extendedLine1 = null;
                    if (reference0Position.HasValue)
                    {
                        extendedLine0 = new Line2D(line.Origin + line.Vector * reference0Position.Value.X, line.Vector * reference0Position.Value.Y);
                    }
                    if (reference1Position.HasValue)
                    {
                        extendedLine1 = new Line2D(line.Origin + line.Vector * reference1Position.Value.X, line.Vector * reference1Position.Value.Y);
                    }

                    TerminalType terminalType0 = TerminalType.None;
                    TerminalType terminalType1 = TerminalType.None;
                    Vector2 terminalPosition0 = Vector2.Zero;
                    Vector2 terminalPosition1 = Vector2.Zero;
                    double terminalSize0 = 0.0;
                    double terminalSize1 = 0.0;
                    double terminalAngle0 = 0.0;
                    double terminalAngle1 = 0.0;
                    double lineAngle = line.Vector.Angle;

                    if ((this.Component & DimensionComponents2D.Terminal0) != DimensionComponents2D.None)
                    {
                        terminalSize0 = Dimension2DElement.GetTerminalSize(model, this.Terminal0);
                        terminalPosition0 = line.Origin + line.Vector * this.Terminal0.Position;
                        terminalAngle0 = lineAngle + AngleType.Pi;
                        terminalType0 = this.Terminal0.Type;
                    }
                    if ((this.Component & DimensionComponents2D.Terminal1) != DimensionComponents2D.None)
                    {
                        terminalSize1 = Dimension2DElement.GetTerminalSize(model, this.Terminal1);
                        terminalPosition1 = line.Origin + line.Vector * (1.0 - this.Terminal1.Position);
                        terminalAngle1 = lineAngle;
                        terminalType1 = this.Terminal1.Type;
                    }

                    context.AddFragment(new TerminalLineElementDrawFragmentDirect2D1(elementPenFragment, extendedLine0, extendedLine1, terminalType0, terminalPosition0, terminalSize0, terminalAngle0, terminalType1, terminalPosition1, terminalSize1, terminalAngle1));
                }

                if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
                {
                    this.Reference0.Draw(context, this.States, this.PenColor, elementToSectionMatrix2D);
                }
                if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
                {
                    this.Reference1.Draw(context, this.States, this.PenColor, elementToSectionMatrix2D);
                }
            }

            if ((this.Component & DimensionComponents2D.Text) != DimensionComponents2D.None)
            {
                this.Text.Draw(context, modifier, this.States, true);
            }
        }

        /// <summary>
        /// Full constructor, used by CloneCore. Factory, states, header, purpose, component bits
        /// and pen settings go to the base class; the line and the five components are stored as
        /// given.
        /// </summary>
        protected LineDimension2DElement(ElementFactory factory, ElementStates states, ElementHeader header, DimensionPurpose purpose, DimensionComponents2D component, uint penThickness, uint penDashStyle, uint penColor, Line2D line, DimensionTerminal2DElementComponent terminal0, DimensionTerminal2DElementComponent terminal1, DimensionReference2DElementComponent reference0, DimensionReference2DElementComponent reference1, Text2DElementComponent text) : base(factory, states, header, purpose, component, penThickness, penDashStyle, penColor)
        {
            Line = line;
            Terminal0 = terminal0;
            Terminal1 = terminal1;
            Reference0 = reference0;
            Reference1 = reference1;
            Text = text;
        }

        /// <summary>
        /// Sets only the factory. The six fields keep their default values until something assigns
        /// them, such as LoadCore.
        /// </summary>
        protected LineDimension2DElement(ElementFactory factory) : base(factory)
        {
        }

        /// <summary>
        /// Public parameterless constructor that binds LineDimension2DElementFactory.Instance as
        /// the factory.
        /// </summary>
        public LineDimension2DElement() : this(LineDimension2DElementFactory.Instance)
        {
        }

        /// <summary>
        /// Only Text goes through Clone. Line, both terminals and both references are passed to the
        /// new element as they are, along with this element's base-class properties.
        /// </summary>
        protected override Element CloneCore()
        {
            Text2DElementComponent text = Text.Clone();
            return (LineDimension2DElement)new LineDimension2DElement(Factory, States, Header, Purpose, Component, PenThickness, PenDashStyle, PenColor, Line, Terminal0, Terminal1, Reference0, Reference1, text);
        }

        /// <summary>
        /// Copies the text's resources from the source. The source must be a
        /// LineDimension2DElement, or the cast throws InvalidCastException.
        /// </summary>
        protected override void CloneResource(Element source)
        {
            LineDimension2DElement lineDimension2DElement = (LineDimension2DElement)source;
            Text.CloneResource(lineDimension2DElement.Text);
            return;
        }

        /// <summary>
        /// The text's resources are released before the base class releases its own, with the same
        /// context and completeness flag.
        /// </summary>
        public override void DisposeResource(ResourceDisposeContext context, bool completely)
        {
            Text.DisposeResource(context, completely);
            base.DisposeResource(context, completely);
            return;
        }

        /// <summary>
        /// Writes the base data first, then Line as a string attribute and each component as a
        /// named child. LoadCore looks for these exact names, so renaming one here also needs the
        /// matching name changed there.
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, System.Xml.XmlElement element)
        {
            base.SaveCore(storer, element);
            element.SetAttribute("Line", Line.ToString());
            Terminal0.WriteXml(storer, element, "Terminal0");
            Terminal1.WriteXml(storer, element, "Terminal1");
            Reference0.SaveToDocument(storer, element, "Reference0");
            Reference1.SaveToDocument(storer, element, "Reference1");
            Text.Save(storer, element, "Text");
            return;
        }

        /// <summary>
        /// Reads base data first, then resets all six fields so that anything missing from the XML
        /// stays default instead of keeping an earlier value.
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, System.Xml.XmlElement element)
        {
            base.LoadCore(loader, element);
            Line = default(Line2D);
            Terminal0 = default(DimensionTerminal2DElementComponent);
            Terminal1 = default(DimensionTerminal2DElementComponent);
            Reference0 = default(DimensionReference2DElementComponent);
            Reference1 = default(DimensionReference2DElementComponent);
            Text = default(Text2DElementComponent);
            // Matching below uses object.ReferenceEquals. A name matches only when it is the same
            // string instance as the loader's atomized one; an equal string from another source
            // would not match.
            object atomizedName = loader.GetAtomizedName("Line");
            object atomizedName2 = loader.GetAtomizedName("Terminal0");
            object atomizedName3 = loader.GetAtomizedName("Terminal1");
            object atomizedName4 = loader.GetAtomizedName("Reference0");
            object atomizedName5 = loader.GetAtomizedName("Reference1");
            object atomizedName6 = loader.GetAtomizedName("Text");
            // Only the Line attribute is read here; any other attribute is left to the base class
            // or ignored.
            foreach (object obj in element.Attributes)
            {
                XmlAttribute xmlAttribute = (XmlAttribute)obj;
                object name = xmlAttribute.Name;
                string value = xmlAttribute.Value;
                if (object.ReferenceEquals(name, atomizedName))
                {
                    Line2D line2D;
                    // A Line value that fails to parse is skipped, and Line stays at its default.
                    if (Line2D.TryParse(value, out line2D))
                    {
                        Line = line2D;
                    }
                }
            }
            // Components are read from child elements. Comments, text nodes and unknown names are
            // skipped. A repeated name is read again into a freshly reset component, so the last
            // occurrence wins.
            foreach (object obj2 in element.ChildNodes)
            {
                XmlNode xmlNode = (XmlNode)obj2;
                if (xmlNode.NodeType == XmlNodeType.Element)
                {
                    XmlElement xmlElement = (XmlElement)xmlNode;
                    object name2 = xmlElement.Name;
                    if (object.ReferenceEquals(name2, atomizedName2))
                    {
                        Terminal0 = default(DimensionTerminal2DElementComponent);
                        Terminal0.ReadXml(loader, xmlElement);
                    }
                    else if (object.ReferenceEquals(name2, atomizedName3))
                    {
                        Terminal1 = default(DimensionTerminal2DElementComponent);
                        Terminal1.ReadXml(loader, xmlElement);
                    }
                    else if (object.ReferenceEquals(name2, atomizedName4))
                    {
                        Reference0 = default(DimensionReference2DElementComponent);
                        Reference0.LoadFromDocument(loader, xmlElement);
                    }
                    else if (object.ReferenceEquals(name2, atomizedName5))
                    {
                        Reference1 = default(DimensionReference2DElementComponent);
                        Reference1.LoadFromDocument(loader, xmlElement);
                    }
                    else if (object.ReferenceEquals(name2, atomizedName6))
                    {
                        Text = default(Text2DElementComponent);
                        Text.Load(loader, xmlElement);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Adds the base information, then the line as one paragraph and each component inside its
        /// own named section. BeginSection and EndSection are paired for each one.
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph("Line", new object[]
            {
                Line
            });
            documentator.BeginSection("Terminal0");
            Terminal0.WriteDebugParagraph(documentator);
            documentator.EndSection();
            documentator.BeginSection("Terminal1");
            Terminal1.WriteDebugParagraph(documentator);
            documentator.EndSection();
            documentator.BeginSection("Reference0");
            Reference0.AddDebugParagraphs(documentator);
            documentator.EndSection();
            documentator.BeginSection("Reference1");
            Reference1.AddDebugParagraphs(documentator);
            documentator.EndSection();
            documentator.BeginSection("Text");
            Text.OutputDebugDocument(documentator);
            documentator.EndSection();
        }

        /// <summary>
        /// Base drawing runs first. Then one DrawCore is chosen by the runtime type of the context,
        /// tested in the order ElementDrawContextDirect3D112D, ElementDrawContextDirect2D1,
        /// ElementDrawContextWpf2D, ElementDrawContextGdi2D. The first match wins, and any other
        /// context type gets only the base drawing.
        /// </summary>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            base.Draw(context, modifier);
            if (context is ElementDrawContextDirect3D112D)
            {
                this.DrawCore((ElementDrawContextDirect3D112D)context, modifier);
                return;
            }
            if (context is ElementDrawContextDirect2D1)
            {
                this.DrawCore((ElementDrawContextDirect2D1)context, modifier);
                return;
            }
            if (context is ElementDrawContextWpf2D)
            {
                this.DrawCore((ElementDrawContextWpf2D)context, modifier);
                return;
            }
            if (context is ElementDrawContextGdi2D)
            {
                this.DrawCore((ElementDrawContextGdi2D)context, modifier);
            }
        }

        /// <summary>
        /// Reports two rectangles. Both start from the transformed line united with the enabled
        /// references and any non-empty text. Each enabled terminal then adds its top part to one
        /// rectangle and its bottom part to the other.
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // The mapping here comes from operation.GetMatrix2D rather than from
            // OperationElementModifier.GetElementToSectionMatrix2D as in the draw code. The same
            // value goes to the reference bounds.
            var elements2DToSectionMatrix2D = operation.GetMatrix2D(modifier);
            var line2D = this.Line;
            bool requiresExact = operation.RequiresExact;

            if (elements2DToSectionMatrix2D.HasValue)
            {
                line2D.Transform(elements2DToSectionMatrix2D.Value);
            }
            // Box of the transformed line alone, before any component is added.
            Rect2D bounds = line2D.Bounds;

            if ((Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
            {
                Rect2D reference0Bounds = Reference0.GetBounds(elements2DToSectionMatrix2D);
                bounds.Unite(reference0Bounds);
            }
            if ((Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
            {
                Rect2D reference1Bounds = Reference1.GetBounds(elements2DToSectionMatrix2D);
                bounds.Unite(reference1Bounds);
            }
            if ((Component & DimensionComponents2D.Text) != DimensionComponents2D.None && !String.IsNullOrEmpty(Text.Text))
            {
                // The text computes its own bounds from the operation and modifier rather than
                // from the matrix above.
                Rect2D tmpText = Text.GetBounds(operation, modifier);
                bounds.Unite(tmpText);
            }

            // Both copies carry the shared line, reference and text extent, so each reported
            // rectangle covers the whole body plus one side of the terminals.
            Rect2D top = bounds;
            Rect2D bottom = bounds;
            if ((Component & DimensionComponents2D.Terminal0) != DimensionComponents2D.None)
            {
                // Same placement rule as in the draw code, computed on the transformed line, so
                // the position is already in section coordinates.
                Vector2 tmpPos = line2D.Origin + line2D.Vector * Terminal0.Position;
                double tmpSize = Dimension2DElement.GetTerminalSize(operation.Model, Terminal0);
                Rect2D terminalTop;
                Rect2D terminalBottom;
                // Terminal0.GetBounds splits the terminal's extent at that position and size into
                // a top and a bottom rectangle.
                Terminal0.GetBounds(tmpPos, tmpSize, out terminalTop, out terminalBottom);
                top.Unite(terminalTop);
                bottom.Unite(terminalBottom);
            }
            if ((Component & DimensionComponents2D.Terminal1) != DimensionComponents2D.None)
            {
                // Position measured back from the far end, as for Terminal1 in the draw code.
                Vector2 tmpPos1 = line2D.Origin + line2D.Vector * (1 - Terminal1.Position);
                double tmpSize1 = Dimension2DElement.GetTerminalSize(operation.Model, Terminal1);
                Rect2D terminalTop1;
                Rect2D terminalBottom1;
                Terminal1.GetBounds(tmpPos1, tmpSize1, out terminalTop1, out terminalBottom1);
                top.Unite(terminalTop1);
                bottom.Unite(terminalBottom1);
            }

            // tmpPurpose1 masks out every bit that tmpPurpose0 has, so the two SetBounds calls
            // never claim the same purpose bit.
            var tmpPurpose0 = (ElementBoundsPurpose.DoubleSide | ElementBoundsPurpose.Outside | ElementBoundsPurpose.DimensionGuideline);
            var tmpPurpose1 = (ElementBoundsPurpose.OperationTargetBounds | ElementBoundsPurpose.Blur) & (~tmpPurpose0);

            // top is reported with the operation-target and blur purposes, bottom with the
            // double-side, outside and dimension-guideline purposes. Both calls pass requiresExact
            // through and false as the last argument.
            operation.SetBounds(top, tmpPurpose1, requiresExact, false);
            operation.SetBounds(bottom, tmpPurpose0, requiresExact, false);
            return true;
        }

        /// <summary>
        /// Reports the main pen in full. Enabled references add only thickness and dash style,
        /// since the draw code colours them with this element's PenColor.
        /// </summary>
        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            operation.Add(this.PenThickness, this.PenDashStyle, this.PenColor);
            if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
            {
                operation.AddThickness(this.Reference0.PenThickness);
                operation.AddDashStyle(this.Reference0.PenDashStyle);
            }
            if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
            {
                operation.AddThickness(this.Reference1.PenThickness);
                operation.AddDashStyle(this.Reference1.PenDashStyle);
            }
            return true;
        }

        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            // Apply may rewrite any of the three main pen fields through ref. The references' own
            // pen settings are not touched.
            operation.Apply(ref this.PenThickness, ref this.PenDashStyle, ref this.PenColor);
            return true;
        }

        /// <summary>
        /// Returns false when the Text bit is off, so this element adds nothing. Otherwise it
        /// reports the label font together with the angle of its alignment rectangle.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.GetFontElementOperation operation, OperationElementModifier modifier)
        {
            if ((this.Component & DimensionComponents2D.Text) == DimensionComponents2D.None)
            {
                return false;
            }
            operation.Add(this.Text.Font, modifier, this.Text.AlignmentRect.Angle, false);
            return true;
        }

        /// <summary>
        /// Returns false both when the Text bit is off and when Apply reports no change. Only an
        /// applied change goes on to release the text resources.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.SetFontElementOperation operation, OperationElementModifier modifier)
        {
            if ((this.Component & DimensionComponents2D.Text) == DimensionComponents2D.None)
            {
                return false;
            }

            if (!operation.Apply(ref this.Text.Font, modifier, this.Text.AlignmentRect.Angle, false))
            {
                return false;
            }
            // After the font changes, the text resources are released with no dispose context and
            // the completely flag false.
            this.Text.DisposeResource(null, false);
            return true;
        }

        /// <summary>
        /// Same Text-bit rule as for fonts; the label string and its alignment are reported.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.GetTextElementOperation operation, OperationElementModifier modifier)
        {
            if ((this.Component & DimensionComponents2D.Text) == DimensionComponents2D.None)
            {
                return false;
            }
            operation.Add(this.Text.Text, this.Text.Alignment, false);
            return true;
        }

        /// <summary>
        /// Apply may change the string and alignment through ref. On success the text resources are
        /// released as after a font change.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.SetTextElementOperation operation, OperationElementModifier modifier)
        {
            if ((this.Component & DimensionComponents2D.Text) == DimensionComponents2D.None)
            {
                return false;
            }

            if (!operation.Apply(ref this.Text.Text, ref this.Text.Alignment, false))
            {
                return false;
            }
            this.Text.DisposeResource(null, false);
            return true;
        }

        /// <summary>
        /// Appends exactly one item built from the label's font, string, alignment and rectangle.
        /// SetTexts later takes one item back in the same way.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.GetTextsElementOperation operation, OperationElementModifier modifier)
        {
            if ((this.Component & DimensionComponents2D.Text) == DimensionComponents2D.None)
            {
                return false;
            }
            TextItem item = new TextItem(this.Text.Font, this.Text.Text, this.Text.Alignment, this.Text.AlignmentRect, false);
            operation.Texts.Add(item);
            return true;
        }

        /// <summary>
        /// Takes the first item of the shared list and removes it, so elements handled in the same
        /// order as GetTexts each take their own item back. The list must hold at least one item
        /// when the Text bit is set.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.SetTextsElementOperation operation, OperationElementModifier modifier)
        {
            if ((this.Component & DimensionComponents2D.Text) == DimensionComponents2D.None)
            {
                return false;
            }
            TextItem item = operation.Texts[0];
            // Font, string, alignment and rectangle may all be rewritten through ref before the
            // item is removed.
            item.Apply(ref this.Text.Font, ref this.Text.Text, ref this.Text.Alignment, ref this.Text.AlignmentRect);
            operation.Texts.RemoveAt(0);
            this.Text.DisposeResource(null, false);
            return true;
        }

        /// <summary>
        /// The line, the enabled terminal points and the text are enumerated for every purpose. The
        /// reference guide lines are added only for the Snap and Select purposes.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            bool terminal0 = (Component & DimensionComponents2D.Terminal0) != DimensionComponents2D.None;
            bool terminal1 = (Component & DimensionComponents2D.Terminal1) != DimensionComponents2D.None;
            bool guide0 = false;
            bool guide1 = false;
            bool text = (Component & DimensionComponents2D.Text) != DimensionComponents2D.None;
            EnumeratePrimitives2DPurpose purpose = operation.Purpose;
            switch (purpose)
            {
                case EnumeratePrimitives2DPurpose.Snap:
                case EnumeratePrimitives2DPurpose.Select:
                    guide0 = (Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None;
                    guide1 = (Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None;
                    break;
            }

            // The line and terminal points are transformed here and then passed with a null
            // modifier. The guide lines are passed untransformed together with the modifier.
            // Swapping the two conventions would transform a primitive twice or not at all.
            Matrix2D? matrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            Line2D line = this.Line;
            if (matrix2D.HasValue)
            {
                line.Transform(matrix2D.Value);
            }
            operation.Act((OperationElementModifier)null, line);
            if (terminal0)
            {
                // Same terminal placement as in drawing and bounds, on the transformed line.
                Vector2 position0 = line.Origin + line.Vector * Terminal0.Position;
                operation.Act((OperationElementModifier)null, position0);
            }
            if (terminal1)
            {
                Vector2 position1 = line.Origin + line.Vector * (1.0 - Terminal1.Position);
                operation.Act((OperationElementModifier)null, position1);
            }
            if (guide0)
            {
                // The guide starts at the reference's Point plus its line origin, which is also
                // where the tracker for tags 10 and 11 sits.
                Line2D line0Guid = Reference0.Line;
                line0Guid.Origin += Reference0.Point;
                operation.Act(modifier, line0Guid);
            }
            if (guide1)
            {
                Line2D line1Guid = Reference1.Line;
                line1Guid.Origin += Reference1.Point;
                operation.Act(modifier, line1Guid);
            }
            if (text)
            {
                // The text enumerates its own primitives with the original modifier.
                Text.EnumeratePrimitives2D(operation, modifier);
            }
            return true;
        }

        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            // Hit testing is handled entirely by HitTest2DElementImplementer, given this element.
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }

        /// <summary>
        /// Returns false without changing anything when the operation yields no matrix. Terminals
        /// need no transform because they are fractions of Line.
        /// </summary>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D? actualMatrix = operation.GetActualMatrix(modifier);
            if (actualMatrix == null)
            {
                return false;
            }
            Matrix2D value = actualMatrix.Value;
            this.Line.Transform(value);
            this.Reference0.Transform(value);
            this.Reference1.Transform(value);
            this.Text.Transform(value);
            return true;
        }

        /// <summary>
        /// Only the line origin moves, so its length and direction stay the same; each component
        /// applies the same translation to itself.
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            Vector2 translationVector2D = operation.GetTranslationVector2D(modifier);
            this.Line.Origin += translationVector2D;
            this.Reference0.Translate(translationVector2D);
            this.Reference1.Translate(translationVector2D);
            this.Text.Translate(translationVector2D);
            return true;
        }

        /// <summary>
        /// The scaling matrix goes through the same Transform calls as a coordinate-system change,
        /// applied to the line, both references and the text.
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D scalingMatrix2D = operation.GetScalingMatrix2D(modifier);
            this.Line.Transform(scalingMatrix2D);
            this.Reference0.Transform(scalingMatrix2D);
            this.Reference1.Transform(scalingMatrix2D);
            this.Text.Transform(scalingMatrix2D);
            return true;
        }

        /// <summary>
        /// Unlike scaling and coordinate change, the text also receives the operation's direction
        /// transform method and adjust range.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            Matrix2D actualMatrix = operation.GetActualMatrix(modifier);
            this.Line.Transform(actualMatrix);
            this.Reference0.Transform(actualMatrix);
            this.Reference1.Transform(actualMatrix);
            this.Text.Transform(actualMatrix, operation.DirectionTransformMethod, operation.DirectionAdjustRange);
            return true;
        }

        /// <summary>
        /// Adds a clone when ClonesStandardElement is set, otherwise this very instance. Either way
        /// exactly one element is added and the result is true.
        /// </summary>
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            Element element;
            if (operation.ClonesStandardElement)
            {
                Element tmp = Clone();
                element = tmp;
            }
            else
            {
                Element tmp = this;
                element = tmp;
            }
            Element value = element;
            operation.AddElement(value);
            return true;
        }

        /// <summary>
        /// Reports the line's Start and End in element coordinates, each coordinate formatted with
        /// the XY coordinate-system notation. X is added before Y under the same label.
        /// </summary>
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            Vector2 start = this.Line.Start;
            Vector2 end = this.Line.End;
            OutputNotation notation = operation.GetNotation(NotationPurpose.XYCoordinateSystem);
            String startX = notation.ToString(start.X);
            String startY = notation.ToString(start.Y);
            String endX = notation.ToString(end.X);
            String endY = notation.ToString(end.Y);

            operation.AddInformation("Line", "Line");
            operation.AddLayerInformation(new uint?(this.Header.Layer));
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(this.PenThickness);
            operation.AddPenDashStyleInformation(this.PenDashStyle);
            operation.AddPenColorInformation(this.PenColor);
            operation.AddInformation("Start", startX);
            operation.AddInformation("Start", startY);
            operation.AddInformation("End", endX);
            operation.AddInformation("End", endY);

            // Enabled references report their thickness and dash style under their own names.
            // Their colour is not reported, as with GetPens.
            if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
            {
                operation.AddPenThicknessInformation("Reference0", this.Reference0.PenThickness);
                operation.AddPenDashStyleInformation("Reference0", this.Reference0.PenDashStyle);
            }
            if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
            {
                operation.AddPenThicknessInformation("Reference1", this.Reference1.PenThickness);
                operation.AddPenDashStyleInformation("Reference1", this.Reference1.PenDashStyle);
            }
            if ((this.Component & DimensionComponents2D.Text) != DimensionComponents2D.None)
            {
                this.Text.GetInformation(operation, modifier);
            }
            return true;
        }

        /// <summary>
        /// A disabled terminal reports type None, but the stored size of each terminal is reported
        /// whether or not it is enabled.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.GetTerminalTypeElementOperation operation, OperationElementModifier modifier)
        {
            if ((this.Component & DimensionComponents2D.Terminal0) != DimensionComponents2D.None)
            {
                operation.AddStartTerminalType(this.Terminal0.Type);
            }
            else
            {
                operation.AddStartTerminalType(TerminalType.None);
            }
            operation.AddStartTerminalSize(this.Terminal0.Size);
            if ((this.Component & DimensionComponents2D.Terminal1) != DimensionComponents2D.None)
            {
                operation.AddEndTerminalType(this.Terminal1.Type);
            }
            else
            {
                operation.AddEndTerminalType(TerminalType.None);
            }
            operation.AddEndTerminalSize(this.Terminal1.Size);
            return true;
        }

        /// <summary>
        /// Every value is optional and only non-null ones are applied. Setting a type also switches
        /// the terminal's Component bit: None clears it, any other type sets it. Sizes are applied
        /// independently and never touch Component.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.SetTerminalTypeElementOperation operation, OperationElementModifier modifier)
        {
            TerminalType? startTerminalType = operation.StartTerminalType;
            if (startTerminalType != null)
            {
                if (startTerminalType.Value != TerminalType.None)
                {
                    this.Component |= DimensionComponents2D.Terminal0;
                }
                else
                {
                    this.Component &= ~DimensionComponents2D.Terminal0;
                }
                // The type is stored even when it is None, so the stored type and the Component
                // bit agree after this call.
                this.Terminal0.Type = startTerminalType.Value;
            }
            double? startTerminalSize = operation.StartTerminalSize;
            if (startTerminalSize != null)
            {
                this.Terminal0.Size = startTerminalSize.Value;
            }
            TerminalType? endTerminalType = operation.EndTerminalType;
            if (endTerminalType != null)
            {
                if (endTerminalType.Value != TerminalType.None)
                {
                    this.Component |= DimensionComponents2D.Terminal1;
                }
                else
                {
                    this.Component &= ~DimensionComponents2D.Terminal1;
                }
                this.Terminal1.Type = endTerminalType.Value;
            }
            double? endTerminalSize = operation.EndTerminalSize;
            if (endTerminalSize != null)
            {
                this.Terminal1.Size = endTerminalSize.Value;
            }
            return true;
        }

        /// <summary>
        /// Forwards to the matching OperateCore overload. Each of the following Operate methods
        /// does the same for its own operation type.
        /// </summary>
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetFontElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(GetFontElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetFontElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.SetFontElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetTextElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.GetTextElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetTextElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.SetTextElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetTextsElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.GetTextsElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetTextsElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.SetTextsElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetTerminalTypeElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.GetTerminalTypeElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetTerminalTypeElementOperation,OperationElementModifier )"), EditorBrowsableAttribute(EditorBrowsableState.Never)]
        protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.SetTerminalTypeElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        /// <summary>
        /// Tests the operation against each supported type with as, in the listed order; the first
        /// match handles it. If one listed type derived from another, the earlier test would take
        /// it. Anything that matches none of them goes to the base class.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            GetBoundsElementOperation o_GetBoundsElementOperation = operation as GetBoundsElementOperation;
            if (o_GetBoundsElementOperation != null)
            {
                return OperateCore(o_GetBoundsElementOperation, modifier);
            }
            GetPensElementOperation o_GetPensElementOperation = operation as GetPensElementOperation;
            if (o_GetPensElementOperation != null)
            {
                return OperateCore(o_GetPensElementOperation, modifier);
            }
            SetPenElementOperation o_SetPenElementOperation = operation as SetPenElementOperation;
            if (o_SetPenElementOperation != null)
            {
                return OperateCore(o_SetPenElementOperation, modifier);
            }
            GetFontElementOperation o_GetFontElementOperation = operation as GetFontElementOperation;
            if (o_GetFontElementOperation != null)
            {
                return OperateCore(o_GetFontElementOperation, modifier);
            }
            SetFontElementOperation o_SetFontElementOperation = operation as SetFontElementOperation;
            if (o_SetFontElementOperation != null)
            {
                return OperateCore(o_SetFontElementOperation, modifier);
            }
            GetTextElementOperation o_GetTextElementOperation = operation as GetTextElementOperation;
            if (o_GetTextElementOperation != null)
            {
                return OperateCore(o_GetTextElementOperation, modifier);
            }
            SetTextElementOperation o_SetTextElementOperation = operation as SetTextElementOperation;
            if (o_SetTextElementOperation != null)
            {
                return OperateCore(o_SetTextElementOperation, modifier);
            }
            GetTextsElementOperation o_GetTextsElementOperation = operation as GetTextsElementOperation;
            if (o_GetTextsElementOperation != null)
            {
                return OperateCore(o_GetTextsElementOperation, modifier);
            }
            SetTextsElementOperation o_SetTextsElementOperation = operation as SetTextsElementOperation;
            if (o_SetTextsElementOperation != null)
            {
                return OperateCore(o_SetTextsElementOperation, modifier);
            }
            EnumeratePrimitives2DElementOperation o_EnumeratePrimitives2DElementOperation = operation as EnumeratePrimitives2DElementOperation;
            if (o_EnumeratePrimitives2DElementOperation != null)
            {
                return OperateCore(o_EnumeratePrimitives2DElementOperation, modifier);
            }
            HitTestElementOperation o_HitTestElementOperation = operation as HitTestElementOperation;
            if (o_HitTestElementOperation != null)
            {
                return OperateCore(o_HitTestElementOperation, modifier);
            }
            ChangeCoordinateSystem2DElementOperation o_ChangeCoordinateSystem2DElementOperation = operation as ChangeCoordinateSystem2DElementOperation;
            if (o_ChangeCoordinateSystem2DElementOperation != null)
            {
                return OperateCore(o_ChangeCoordinateSystem2DElementOperation, modifier);
            }
            TranslateElementOperation o_TranslateElementOperation = operation as TranslateElementOperation;
            if (o_TranslateElementOperation != null)
            {
                return OperateCore(o_TranslateElementOperation, modifier);
            }
            ScaleElementOperation o_ScaleElementOperation = operation as ScaleElementOperation;
            if (o_ScaleElementOperation != null)
            {
                return OperateCore(o_ScaleElementOperation, modifier);
            }
            Transform2DElementOperation o_Transform2DElementOperation = operation as Transform2DElementOperation;
            if (o_Transform2DElementOperation != null)
            {
                return OperateCore(o_Transform2DElementOperation, modifier);
            }
            GetGeometriesElementOperation o_GetGeometriesElementOperation = operation as GetGeometriesElementOperation;
            if (o_GetGeometriesElementOperation != null)
            {
                return OperateCore(o_GetGeometriesElementOperation, modifier);
            }
            SetGeometriesElementOperation o_SetGeometriesElementOperation = operation as SetGeometriesElementOperation;
            if (o_SetGeometriesElementOperation != null)
            {
                return OperateCore(o_SetGeometriesElementOperation, modifier);
            }
            GetTrackersElementOperation o_GetTrackersElementOperation = operation as GetTrackersElementOperation;
            if (o_GetTrackersElementOperation != null)
            {
                return OperateCore(o_GetTrackersElementOperation, modifier);
            }
            TrackElementOperation o_TrackElementOperation = operation as TrackElementOperation;
            if (o_TrackElementOperation != null)
            {
                return OperateCore(o_TrackElementOperation, modifier);
            }
            DisassembleElementOperation o_DisassembleElementOperation = operation as DisassembleElementOperation;
            if (o_DisassembleElementOperation != null)
            {
                return OperateCore(o_DisassembleElementOperation, modifier);
            }
            GetInformationElementOperation o_GetInformationElementOperation = operation as GetInformationElementOperation;
            if (o_GetInformationElementOperation != null)
            {
                return OperateCore(o_GetInformationElementOperation, modifier);
            }
            CyteNo.TrendX.VisualModel.Base2D.GetTerminalTypeElementOperation o_GetTerminalTypeElementOperation = operation as CyteNo.TrendX.VisualModel.Base2D.GetTerminalTypeElementOperation;
            if (o_GetTerminalTypeElementOperation != null)
            {
                return OperateCore(o_GetTerminalTypeElementOperation, modifier);
            }
            CyteNo.TrendX.VisualModel.Base2D.SetTerminalTypeElementOperation o_SetTerminalTypeElementOperation = operation as CyteNo.TrendX.VisualModel.Base2D.SetTerminalTypeElementOperation;
            if (o_SetTerminalTypeElementOperation != null)
            {
                return OperateCore(o_SetTerminalTypeElementOperation, modifier);
            }
            // Any operation type not listed above is handled by Dimension2DElement.
            return base.OperateCore(operation, modifier);
        }

        /// <summary>
        /// Picks the editable start point by priority: Reference0's point if that reference is
        /// enabled, else the start terminal's position, else nothing when ClippedLine is set, else
        /// Line.Start. GetGeometries and SetGeometries both call this, so a new priority also
        /// changes which list entry SetGeometries reads.
        /// </summary>
        private Vector2? GetGeometriesStart()
        {
            if ((this.Component & DimensionComponents2D.Reference0) != DimensionComponents2D.None)
            {
                return new Vector2?(this.Reference0.Point);
            }
            if ((this.Component & DimensionComponents2D.Terminal0) != DimensionComponents2D.None)
            {
                // Terminal0.Position is taken as a fraction of Line.Vector from Line.Start.
                return new Vector2?(this.Line.Start + this.Line.Vector * this.Terminal0.Position);
            }
            if ((this.Component & DimensionComponents2D.ClippedLine) != DimensionComponents2D.None)
            {
                return null;
            }
            return new Vector2?(this.Line.Start);
        }

        /// <summary>
        /// Counterpart of the start rule: Reference1's point, then the end terminal's position,
        /// then null for ClippedLine, else Line.End.
        /// </summary>
        private Vector2? GetGeometriesEnd()
        {
            if ((this.Component & DimensionComponents2D.Reference1) != DimensionComponents2D.None)
            {
                return new Vector2?(this.Reference1.Point);
            }
            if ((this.Component & DimensionComponents2D.Terminal1) != DimensionComponents2D.None)
            {
                // Terminal1.Position is measured back from Line.End. With End (50,0), Vector
                // (50,0) and Position 0.1, the point is (45,0).
                return new Vector2?(this.Line.End - this.Line.Vector * this.Terminal1.Position);
            }
            if ((this.Component & DimensionComponents2D.ClippedLine) != DimensionComponents2D.None)
            {
                return null;
            }
            return new Vector2?(this.Line.End);
        }

        /// <summary>
        /// The label's alignment origin from TextUtility, or null when the Text bit is off.
        /// </summary>
        private Vector2? GetGeometriesText()
        {
            if ((Component & DimensionComponents2D.Text) == DimensionComponents2D.None)
            {
                return null;
            }
            return new Vector2?(TextUtility.GetAlignmentOrigin(this.Text.AlignmentRect, this.Text.Alignment));
        }

        /// <summary>
        /// Appends up to three points in the fixed order start, end, text, skipping any null.
        /// SetGeometries reads them back in that same order.
        /// </summary>
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            Vector2? geometriesStart = this.GetGeometriesStart();
            Vector2? geometriesEnd = this.GetGeometriesEnd();
            Vector2? geometriesText = this.GetGeometriesText();
            if (geometriesStart != null)
            {
                operation.Geometries.Add(geometriesStart.Value);
            }
            if (geometriesEnd != null)
            {
                operation.Geometries.Add(geometriesEnd.Value);
            }
            if (geometriesText != null)
            {
                operation.Geometries.Add(geometriesText.Value);
            }
            return true;
        }

        /// <summary>
        /// Takes one entry from the front of Geometries for each non-null point, in the order
        /// GetGeometries wrote them, and applies the difference between the new and current value.
        /// Returns false when no entry was applied.
        /// </summary>
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            bool result = false;
            // All three current points are computed before any edit, so each delta is measured
            // against the element as it was on entry.
            Vector2? geometriesStart = this.GetGeometriesStart();
            Vector2? geometriesEnd = this.GetGeometriesEnd();
            Vector2? geometriesText = this.GetGeometriesText();
            if (geometriesStart != null)
            {
                object startGeometry = operation.Geometries[0];
                operation.Geometries.RemoveAt(0);
                // An entry that is not a Vector2 is still removed, keeping later entries aligned,
                // but it changes nothing.
                if (startGeometry is Vector2)
                {
                    // Same start-only move as tracker tag 90: the origin gains the delta and the
                    // vector loses it, so origin plus vector stays put. Moving the start from
                    // (0,0) to (2,1) on a vector of (10,0) gives origin (2,1) and vector (8,-1).
                    Vector2 b = (Vector2)startGeometry - geometriesStart.Value;
                    this.Line.Vector -= b;
                    this.Line.Origin += b;
                    this.Reference0.Point += b;
                    result = true;
                }
            }
            if (geometriesEnd != null)
            {
                object endGeometry = operation.Geometries[0];
                operation.Geometries.RemoveAt(0);
                if (endGeometry is Vector2)
                {
                    // Moves the far end by lengthening the vector and moves Reference1's point
                    // with it; the origin stays.
                    Vector2 b2 = (Vector2)endGeometry - geometriesEnd.Value;
                    this.Line.Vector += b2;
                    this.Reference1.Point += b2;
                    result = true;
                }
            }
            if (geometriesText != null)
            {
                object textGeometry = operation.Geometries[0];
                operation.Geometries.RemoveAt(0);
                if (textGeometry is Vector2)
                {
                    // Only the label's alignment rectangle moves; its font, string and alignment
                    // are unchanged.
                    Vector2 b3 = (Vector2)textGeometry - geometriesText.Value;
                    this.Text.AlignmentRect.Origin += b3;
                    result = true;
                }
            }
            return result;
        }
    }
}
