/*
 * Creates PolyBezierArea2DElement objects and the UI used to edit them, a PropertyCommandView13
 * and the material general UI, from one shared factory that the static constructor makes. Behavior
 * flags are set once in the protected constructor. The UI methods build fresh arrays on every
 * call, so results from different calls do not share arrays.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI2D;
using System.Xaml;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// PolyBezier面2次元要素ファクトリークラス
    /// </summary>
    public class PolyBezierArea2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="PolyBezierArea2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected PolyBezierArea2DElementFactory()
            :base()
        {
            // Uses the same three OR-ed flags as the plain PolyBezier factory. The area version
            // adds UI methods but not Editable.
            this.Behavior = ElementBehavior.Overall	| ElementBehavior.Movable | ElementBehavior.Apperance;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static PolyBezierArea2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// <see cref="PolyBezierArea2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="PolyBezierArea2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new PolyBezierArea2DElement();
        }
        /// <summary>
        /// 個別のUIを取得します。
        /// </summary>
        /// <returns>生成されたUI要素の配列です。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // The array's element type is PropertyCommandView13, so storing another CommandUI into
            // it throws ArrayTypeMismatchException.
            return new PropertyCommandView13[] { new PropertyCommandView13()};
        }

        /// <summary>
        /// 各種オブジェクトの一般UIを取得します。
        /// </summary>
        /// <returns>生成された一般UIの配列です。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            // Material is the only general UI, as for the circle, ellipse and polygon factories.
            return new GeneralElementUI[] { 
                Standard2DGeneralUIs.Material};
        }
        #endregion
        #region 内部変数
        private static PolyBezierArea2DElementFactory instance;
        #endregion

        static PolyBezierArea2DElementFactory()
        {
            instance = new PolyBezierArea2DElementFactory();
        }
    }
}
