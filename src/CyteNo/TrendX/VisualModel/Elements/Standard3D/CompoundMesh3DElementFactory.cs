/*
 * Provides compound 3D mesh elements through one shared factory object. The static field builds it
 * once with the protected constructor, which sets the allowed behaviors. CreateElement returns a
 * new CompoundMesh3DElement on every call. The factory also supplies a mesh command UI and the
 * shared material general UI.
 */
using CyteNo.TrendX.VisualModel.Elements.Standard;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.UI3D;
using System.Windows.Media.Media3D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    public class CompoundMesh3DElementFactory : ElementFactory
    {
        public static CompoundMesh3DElementFactory Instance
        {
            get
            {
                return instance;
            }
        }

        protected CompoundMesh3DElementFactory()
        {
            // Assigning Behavior replaces any value left by the base constructor, so only hit
            // testing, dragging, copying and cutting are enabled.
            this.Behavior = ElementBehavior.HitTest | ElementBehavior.Drag | ElementBehavior.Copy | ElementBehavior.Cut;
        }

        public override Element CreateElement()
        {
            return new CompoundMesh3DElement();
        }

        /// <summary>
        /// Each call builds a new array holding a new Mesh3DCommandUI.
        /// </summary>
        public override CommandUI[] CreateIndividualUIs()
        {
            return new CommandUI[]
            {
                new Mesh3DCommandUI(),
            };
        }

        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[]
                       {
                           Standard3DGeneralUIs.Material,
                       };
        }

        private static CompoundMesh3DElementFactory instance = new CompoundMesh3DElementFactory();
    }
}
