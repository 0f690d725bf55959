/*
 * Base factory for text-based 2D elements; its constructor sets the behavior flags that every
 * derived factory starts with.
 */
using System.Windows;
using CyteNo.TrendX.Collections;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>文字系2Dエレメント用エレメントファクトリ。</summary>
    public abstract class BaseText2DElementFactory : ElementFactory {
        #region Constructor

        /// <summary>コンストラクタ。</summary>
        protected BaseText2DElementFactory() {
            // The flags are OR-ed together, so each derived factory starts with all four
            // behaviors. A subclass that wants a different set has to reassign Behavior after this
            // base constructor has run.
            base.Behavior = ElementBehavior.Movable | ElementBehavior.Rotatable | ElementBehavior.Notified | ElementBehavior.Attributable;
        }

        #endregion
    }
}
