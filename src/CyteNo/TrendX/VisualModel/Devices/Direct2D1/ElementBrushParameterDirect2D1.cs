/*
 * Direct2D1 variant of the 2D element brush parameter: it forwards every argument to the base
 * constructor and re-exposes Context as ElementDrawContextDirect2D1 by casting the base value.
 */
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
    public sealed class ElementBrushParameterDirect2D1 : ElementBrushParameter2D
    {
        public ElementBrushParameterDirect2D1(ElementDrawContextDirect2D1 context, OperationElementModifier modifier, ElementStates states,
            uint stateColor, Material.GetElementBounds2D getBounds)
            : base(context, modifier, states, stateColor, getBounds)
        {
        }
        public new ElementDrawContextDirect2D1 Context { get { return (ElementDrawContextDirect2D1)base.Context; } }
    }

}
