/*
 * Makes Polygon2DElement objects, together with a PropertyCommandView16 and the material general
 * UI for editing them, all through one shared factory that the static constructor creates. The
 * protected constructor sets the behavior once, including Editable, and the UI methods rebuild
 * their arrays on every call.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI2D;
using System.Xaml;
using CyteNo.TrendX.Collections;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// ポリゴン要素2次元要素ファクトリークラス
    /// </summary>
    public class Polygon2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="Polygon2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Polygon2DElementFactory()
            :base()
        {
            // Four flags OR-ed together, the same set as the circle, polyline and rectangle
            // factories.
            this.Behavior = ElementBehavior.Overall	| ElementBehavior.Movable | ElementBehavior.Apperance | ElementBehavior.Editable;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static Polygon2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// <see cref="Polygon2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="Polygon2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new Polygon2DElement();
        }
        /// <summary>
        /// 独自の編集UIを取得します。
        /// </summary>
        /// <returns>生成されたUIを返します。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // The array's runtime element type is PropertyCommandView16, so assigning another
            // CommandUI into it throws ArrayTypeMismatchException.
            return new PropertyCommandView16[] { new PropertyCommandView16()};
        }
        /// <summary>
        /// 各種オブジェクトの一般UIを取得します。
        /// </summary>
        /// <returns>生成された一般UIの配列です。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[] { 
                Standard2DGeneralUIs.Material};
        }
        #endregion
        #region 内部変数
        private static Polygon2DElementFactory instance;
        #endregion
        static Polygon2DElementFactory()
        {
            // The runtime runs this once before the type is first used, so Instance is set before
            // it can be read.
            instance = new Polygon2DElementFactory();
        }
    }
}
