/*
 * Holds one glyphs resource per table cell, built once from a font when the object is constructed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CyteNo.TrendX.Collections;
using CyteNo.TrendX.Converters.Excel;
using CyteNo.TrendX.Converters.Excel.Book;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>表(2Dエレメント)用GlyphsエレメントResourceの配列。</summary>
    public sealed class Table2DGlyphsElementResource {
        #region Field

        private GlyphsElementResource[] items;

        #endregion

        #region Constructor

        internal Table2DGlyphsElementResource(Font font, IEnumerable<Table2DElement.CellItem> cells) {
            // Keeps one entry per cell in the cells' order, with null for cells whose text is null
            // or empty. For three cells with texts "A", "", "B", Items holds resource, null,
            // resource, so an index still matches its cell. ToArray builds every resource
            // immediately.
            this.Items = cells.Select(x => string.IsNullOrEmpty(x.Cell.Text) ? null : new GlyphsElementResource(font, x.Cell.Text)).ToArray();
        }

        #endregion

        #region Property

        internal GlyphsElementResource[] Items {
            get { return this.items; }
            private set { this.items = value; }
        }

        #endregion
    }
}
