/*
 * Draws 3D elements by running the base drawer's pass once per draw state: an opaque pass first,
 * then, only if that pass met an element with transparency, a transparent pass reached by
 * rewinding the base iteration. For a cursor block the state becomes All, so both kinds are drawn
 * in a single pass. OnBeginBlock writes the current pass's condition flags into the context, and
 * FilterElement lets through only elements whose own flags match them. For the main block with a
 * clip rectangle, a frustum geometry query is begun per block, ended at block end, and suspended
 * and resumed around each installment.
 */
using CyteNo.TrendX.Collections.Tree;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    public class ElementsDrawer3D : ElementsDrawer
    {
        /// <summary>
        /// OnEnd advances passes with ++ and a greater-than test, so Opacity and Transparent must
        /// stay consecutive and last; Start and End only alias them.
        /// </summary>
        protected enum State
        {
            None = 0,
            All = 1,
            Opacity = 2,
            Transparent = 3,
            Start = Opacity,
            End = Transparent,
        };

        public ElementsDrawer3D(View3D view)
            : base(view)
        {
            base.IsUnorderable = true;
        }

        public new View3D View { get { return (View3D)base.View; } }

        /// <summary>
        /// Created on first use and reused for every element; its HasOpacity and HasTransparency
        /// are read right after each Operate call.
        /// </summary>
        private GetDrawCondition3DElementOperation _FindActiveAssistForDraw;
        /// <summary>
        /// Set when any element filtered in the current pass reports transparency; OnBegin clears
        /// it, and OnEnd reads it to decide whether a transparent pass is needed.
        /// </summary>
        private bool _HasFindActiveAssistForDraw;
        private bool _HasQueryRange;

        private GeometryQueryRange _QueryRange;
        private GeometryQueryState _GeometryQueryState;

        /// <summary>
        /// OR'd into the context condition of every pass, alongside the pass's own Opacity or
        /// Transparency flag.
        /// </summary>
        private ElementDrawCondition3D _BaseCondition;
        public ElementDrawCondition3D BaseCondition
        {
            get { return this._BaseCondition; }
            set { this._BaseCondition = value; }
        }

        private new ElementDrawContext3D Context
        {
            get { return (ElementDrawContext3D)base.Context; }
        }

        private State _CurrentState;
        protected State CurrentState
        {
            get { return this._CurrentState; }
            private set { this._CurrentState = value; }
        }

        /// <summary>
        /// Starts a frustum query only for the main element block when a clip rectangle is set;
        /// other blocks draw without one.
        /// </summary>
        private void SetupGeometryQuery()
        {
            Rect3D? clipRect = base.ClipRect;
            if (base.Iterator.Block == base.Model.ElementBlocks.Main && clipRect.HasValue == true)
            {
                GeometryQueryRange range;
                if (clipRect.HasValue == true)
                    range = Frustum3DGeometryQueryRange.CreateFromWorldBounds(this.View, clipRect.Value);
                else
                    range = Frustum3DGeometryQueryRange.CreateFromViewport(this.View);
                // Recording the range lets Unsetup, Suspend and Resume tell that a query is open
                // and restart it with the same range and state.
                this._HasQueryRange = true;
                this._QueryRange = range;
                base.Model.BeginGeometryQuery(base.Section, this._QueryRange, this._GeometryQueryState);
            }
        }

        private void UnsetupGeometryQuery()
        {
            if (this._HasQueryRange == true)
            {
                // Cleared before the query ends, so later Suspend or Resume calls in the same
                // block do nothing.
                this._HasQueryRange = false;
                base.Model.EndGeometryQuery(ref this._GeometryQueryState);
            }
        }

        /// <summary>
        /// Ends the query but keeps _HasQueryRange set, so ResumeGeometryQuery can begin it again
        /// with the stored range.
        /// </summary>
        private void SuspendGeometryQuery()
        {
            if (this._HasQueryRange == true)
                base.Model.EndGeometryQuery(ref this._GeometryQueryState);
        }

        private void ResumeGeometryQuery()
        {
            if (this._HasQueryRange == true)
                base.Model.BeginGeometryQuery(base.Section, this._QueryRange, this._GeometryQueryState);
        }

        /// <summary>
        /// A fresh draw moves from None to the opaque pass; a rewound draw keeps the state that
        /// OnEnd advanced to.
        /// </summary>
        protected override void OnBegin()
        {
            base.OnBegin();
            if (this.CurrentState == ElementsDrawer3D.State.None)
                this.CurrentState = ElementsDrawer3D.State.Opacity;

            this._HasFindActiveAssistForDraw = false;
        }

        protected override void OnEnd()
        {
            switch (this.CurrentState)
            {
                case State.All:
                    {
                        this.CurrentState = State.None;
                        break;
                    }
                case State.Opacity:
                case State.Transparent:
                    {
                        // Trace: an opaque pass (2) becomes Transparent (3) and rewinds; if no
                        // transparent element was found it goes on to 4, which is past
                        // Transparent, so the state becomes None and no rewind happens. After a
                        // transparent pass, 3 becomes 4 and drawing ends.
                        this.CurrentState++;
                        if (this.CurrentState == State.Transparent && this._HasFindActiveAssistForDraw == false)
                            this.CurrentState++;

                        if (this.CurrentState > State.Transparent)
                            this.CurrentState = State.None;
                        else
                            base.Rewind();
                        break;
                    }
            }

            base.OnEnd();
        }

        protected override void OnBeginBlock()
        {
            base.OnBeginBlock();

            // Cursor blocks force State.All, drawing opaque and transparent elements in one pass;
            // OnEnd then returns All to None without a rewind.
            if (this.Context.ReferentialBlock.IsCursor == true)
                this.CurrentState = State.All;

            this.SetupGeometryQuery();

            switch (this.CurrentState)
            {
                case State.All:
                    {
                        this.Context.Condition = this.BaseCondition |
                            ElementDrawCondition3D.Opacity | ElementDrawCondition3D.Transparency;
                        break;
                    }
                case State.Opacity:
                    {
                        this.Context.Condition = this.BaseCondition | ElementDrawCondition3D.Opacity;
                        break;
                    }
                case State.Transparent:
                    {
                        this.Context.Condition = this.BaseCondition | ElementDrawCondition3D.Transparency;
                        break;
                    }
            }
        }

        protected override void OnEndBlock()
        {
            // The query ends before the base block ends, mirroring the setup order in
            // OnBeginBlock.
            this.UnsetupGeometryQuery();

            base.OnEndBlock();
        }

        protected override void OnBeginInstallment()
        {
            // Resumed before the base installment starts and suspended after it ends, so the query
            // brackets all of the installment's work.
            this.ResumeGeometryQuery();

            base.OnBeginInstallment();
        }

        protected override void OnEndInstallment()
        {
            base.OnEndInstallment();

            this.SuspendGeometryQuery();
        }

        /// <summary>
        /// Runs the base filter first, and only elements it passes get the opacity and transparency
        /// test.
        /// </summary>
        protected override bool FilterElement()
        {
            if (base.FilterElement() == false)
                return false;

            ElementIterator iterator = base.Iterator;
            State state = this.CurrentState;

            switch (state)
            {
                case State.Opacity:
                case State.Transparent:
                    {
                        if (this._FindActiveAssistForDraw == null)
                            this._FindActiveAssistForDraw = new GetDrawCondition3DElementOperation(base.Model);

                        // If Operate returns false, the element is treated as opaque, so it is
                        // drawn in the opaque pass.
                        if (iterator.Operate(this._FindActiveAssistForDraw) == false)
                            this._FindActiveAssistForDraw.HasOpacity = true;

                        if (this._FindActiveAssistForDraw.HasTransparency == true)
                            this._HasFindActiveAssistForDraw = true;

                        ElementDrawCondition3D condition = this.Context.Condition;

                        // An element passes when its flags share a kind with the pass condition:
                        // in the transparent pass, an element with HasOpacity only is rejected,
                        // while one with both flags is drawn in both passes.
                        if ((condition & ElementDrawCondition3D.Opacity) != 0 &&
                            this._FindActiveAssistForDraw.HasOpacity == true)
                            return true;

                        if ((condition & ElementDrawCondition3D.Transparency) != 0 &&
                            this._FindActiveAssistForDraw.HasTransparency == true)
                            return true;

                        return false;
                    }
                // All and None skip the per-element test, so every element that passed the base
                // filter is drawn.
                default:
                    {
                        return true;
                    }
            }
        }
    }
}
