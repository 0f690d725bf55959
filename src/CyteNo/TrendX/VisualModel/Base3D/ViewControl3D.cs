/*
 * Typed 3D counterparts of base view classes. ViewControl3D passes its render targets to the base
 * control and exposes the view as View3D. SnapResult3D copies a base snap result through the base
 * constructor, then adds AngleX, AngleY and RestrictAngle as plain settable values.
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
    public abstract class ViewControl3D : ViewControl
    {
        protected ViewControl3D(params RenderTarget[] renderTargets)
            : base(renderTargets) { }
        
        /// <summary>
        /// The cast throws InvalidCastException if the base view is not a View3D.
        /// </summary>
        public new View3D View { get { return (View3D)base.View; } }
    }

    public sealed class SnapResult3D : SnapResult
    {
        /// <summary>
        /// The three angle values are not copied from result; they start at zero until set.
        /// </summary>
        public SnapResult3D(SnapResult result) : base(result) { }

        private double _AngleX;
        public double AngleX
        {
            get { return this._AngleX; }
            set { this._AngleX = value; }
        }

        private double _AngleY;
        public double AngleY
        {
            get { return this._AngleY; }
            set { this._AngleY = value; }
        }

        private double _RestrictAngle;
        public double RestrictAngle
        {
            get { return this._RestrictAngle; }
            set { this._RestrictAngle = value; }
        }
    }
}
