/*
 * Provides one shared factory that creates table elements marked NoUndo and Cacheable. It supplies
 * a fresh property command view as their individual UI and the standard 2D font UI as their
 * general UI.
 */
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public class Table2DElementFactory : ElementFactory
    {
        /// <summary>
        /// Set once by the static constructor and returned unchanged by Instance.
        /// </summary>
        private static Table2DElementFactory instance;
        protected Table2DElementFactory() : base()
        {
            this.Behavior = ElementBehavior.NoUndo | ElementBehavior.Cacheable;
        }

        static Table2DElementFactory()
        {
            instance = new Table2DElementFactory();
        }

        public static Table2DElementFactory Instance
        {
            get
            {
                return instance;
            }
        }

        public override Element CreateElement()
        {
            return new Table2DElement();
        }

        public override CommandUI[] CreateIndividualUIs()
        {
            CommandUI[] commandUIs = new CommandUI[1];
            // Each call builds a new array and a new view, so callers never share these objects.
            commandUIs[0] = new PropertyCommandView9();
            return commandUIs;
        }
        public override GeneralElementUI[] GetGeneralUIs()
        {
            GeneralElementUI[] uis = new GeneralElementUI[1];
            uis[0] = UI2D.Standard2DGeneralUIs.Font;
            return uis;
        }
    }
}
