/*
 * Gathers the 2D drawings that Material.Disassemble yields for each material passed to AddMaterial
 * into one list, which is read through Drawings and emptied by Reset. The Matrix field is read at
 * each AddMaterial call, so it must be set before the materials it should apply to are added.
 */
using System.Collections.Generic;
using CyteNo.TrendX.Data;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public sealed class DisassembleMaterial2DElementOperation : ElementOperation
    {
        #region Fields

        readonly Model model;
        readonly List<Material.DisassembledDrawing2D> drawings = new List<Material.DisassembledDrawing2D>();
        /// <summary>
        /// Passed by value to each Disassemble call as it stands at that moment, so changing it
        /// later leaves already collected drawings alone.
        /// </summary>
        public Matrix2D? Matrix;

        #endregion
        #region Construction and Destruction

        public DisassembleMaterial2DElementOperation(Model model)
            :base(true, false, false, false)
        {
            this.model = model;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Returns the operation's own list, not a copy, so callers see later additions and the
        /// clearing done by Reset.
        /// </summary>
        public List<Material.DisassembledDrawing2D> Drawings
        {
            get
            {
                return drawings;
            }
        }

        #endregion
        #region Methods

        public void AddMaterial(
                    Material material,
                    OperationElementModifier modifier,
                    Material.GetElementBounds2D getElementBounds)
        {
            // A null material adds nothing and raises no error.
            if (material == null)
                return;

            IEnumerable<Material.DisassembledDrawing2D> items = material.Disassemble(model, modifier, getElementBounds, Matrix);
            drawings.AddRange(items);
        }

        protected override void Reset()
        {
            base.Reset();

            drawings.Clear();
        }

        #endregion

    }
}
