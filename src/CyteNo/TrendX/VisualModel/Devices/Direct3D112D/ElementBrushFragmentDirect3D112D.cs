/*
 * Base for brush fragments that build an ElementBrushDirect3D112D for an element from a draw
 * context, the element's position and an optional translation, passing stateColor on to the 2D
 * base.
 */
using System;
using CyteNo.TrendX.VisualModel.Base2D;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    public abstract class ElementBrushFragmentDirect3D112D
        : ElementBrushFragment2D
    {
        protected ElementBrushFragmentDirect3D112D(uint stateColor)
            : base(stateColor)
        {
        }

        public abstract ElementBrushDirect3D112D CreateBrush(ElementDrawFragmentContextDirect3D112D context, Math.Geometry.Vector2 elementPosition, Math.Geometry.Vector2? translation);

        /// <summary>
        /// By default it reports true and UnkeepResources does nothing; subclasses that hold
        /// resources can override both.
        /// </summary>
        public virtual bool KeepResources()
        {
            return true;
        }

        public virtual void UnkeepResources()
        {

        }
    }
}
