using CyteNo.TrendX.Collections.Tree;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// Render target for a 3D view; View narrows the base view to View3D with a cast that throws if
    /// the base view is of another type.
    /// </summary>
    public abstract class RenderTarget3D : RenderTarget
    {
        public new View3D View { get { return (View3D)base.View; } }

        private bool _EnablesLightweightDraw;
        public bool EnablesLightweightDraw
        {
            get { return this._EnablesLightweightDraw; }
            set { this._EnablesLightweightDraw = value; }
        }
    }
}
