/*
 * Provides the single shared factory for Symbol2DElement. It marks elements drawable and editable,
 * but unlike the arc and curve factories it does not mark them assistant-drawable.
 */
using CyteNo.TrendX.VisualModel.UI2D;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public class Symbol2DElementFactory 
        : ElementFactory
    {
        private static Symbol2DElementFactory _Instance
            = new Symbol2DElementFactory();

        protected Symbol2DElementFactory() : base()
        {
            Behavior = ElementBehavior.Drawable |  ElementBehavior.Editable;
        }

        public static Symbol2DElementFactory Instance
        {
            get { return _Instance; }
        }

        public override Element CreateElement()
        {
            return new Symbol2DElement();
        }

        /// <summary>
        /// Each call creates new UI objects, so no instance is shared between callers.
        /// </summary>
        public override CommandUI[] CreateIndividualUIs()
        {
            return new CommandUI[]{
                new PropertyCommandView7()
            };
        }
    }    
}
