/*
 * Provides the single shared factory for HoledPolyCurveArea2DElement and marks its elements
 * drawable, editable and assistant-drawable. Besides creating elements, it supplies the individual
 * command UIs and the general UIs used with those elements.
 */
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Graphics.Direct3D11;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public class HoledPolyCurveArea2DElementFactory
        : ElementFactory
    {
        private static HoledPolyCurveArea2DElementFactory _Instance
            = new HoledPolyCurveArea2DElementFactory();

        protected HoledPolyCurveArea2DElementFactory()
            : base()
        {
            Behavior = ElementBehavior.Drawable
                | ElementBehavior.Editable
                | ElementBehavior.AssistantDrawable;
        }

        public static HoledPolyCurveArea2DElementFactory Instance
        {
            get {
                return _Instance;
            }
        }

        public override Element CreateElement()
        {
            return new HoledPolyCurveArea2DElement();
        }

        /// <summary>
        /// Builds a new array and a new PropertyCommandView14 on every call, so callers never share
        /// these UI objects.
        /// </summary>
        public override CommandUI[] CreateIndividualUIs()
        {
            return new CommandUI[]{
                new PropertyCommandView14()
            };
        }

        /// <summary>
        /// The array is new on each call, but its Material entry is the shared
        /// Standard2DGeneralUIs.Material object.
        /// </summary>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[] { 
                 Standard2DGeneralUIs.Material
             };
        }
    }
}
